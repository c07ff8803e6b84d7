/*
 * One QuadeNo import row as an exam, with participant name, address, birth and intake dates and
 * site data.
 */
namespace ObbeVia.BO
{
    public class QuadeNoExam : BaseExam
    {
        public string? Screeningfallnummer { get; set; }
        public string? TeilnehmerinTitel { get; set; }
        public string? TeilnehmerinVornamen { get; set; }
        public string? TeilnehmerinNachname { get; set; }
        /// <summary>
        /// The Teilnehmerin title, name and address fields form this type's address key in
        /// ExamResendOffer.
        /// </summary>
        public string? TeilnehmerinStrasseHausnummer { get; set; }
        public string? TeilnehmerinAnschriftenzusatz { get; set; }
        public string? TeilnehmerinPLZ { get; set; }
        public string? TeilnehmerinOrt { get; set; }
        public DateOnly? AufnahmeDatum { get; set; }
        public string? Mammographieeinheit { get; set; }
        public DateOnly? TeilnehmerinGeburtsdatum { get; set; }
        public string? Gewebedichte { get; set; } = string.Empty;
    }
}
