/*
 * One MammaSoft import row as an exam. It holds participant identity and address, examination data
 * and findings, and two parallel contact groups prefixed HA and FA. Each group has
 * Ergebnismitteilung, names, two salutations, phone, fax, mail, street, PLZ, Ort and a
 * StandortName.
 */
namespace ObbeVia.BO
{
    public class MammaSoftExam : BaseExam
    {
        /// <summary>
        /// Every field is nullable, so an import row may leave any column empty.
        /// </summary>
        public string? ScreeningID { get; set; }
        public string? Titel { get; set; }
        public string? Vorname { get; set; }
        public string? Nachname { get; set; }
        public string? Namenszusatz { get; set; }
        /// <summary>
        /// Titel, Vorname, Nachname, Namenszusatz, StrasseHausnummer, Adresszusatz, PLZ, Wohnort
        /// and Teilort form the address key in ExamResendOffer.BuildAddressKey. A change to any of
        /// them, after trimming and ignoring case, can make Evaluate offer a new print.
        /// </summary>
        public string? StrasseHausnummer { get; set; }
        public string? PLZ { get; set; }
        public string? Wohnort { get; set; }
        public string? Teilort { get; set; }
        public DateOnly? Geburtsdatum { get; set; }
        public DateOnly? Untersuchungsdatum { get; set; }
        public string? MEName { get; set; }
        /// <summary>
        /// Counts, density values and findings are plain strings, so no numeric parsing or
        /// validation happens in this class.
        /// </summary>
        public string? AnzahlVerwandteMitMammakarzinom { get; set; }
        public string? AnzahlVerwandteMitOvarialkarzinom { get; set; }
        public string? DruesenkoerperdichteRechts { get; set; }
        public string? DruesenkoerperdichteLinks { get; set; }
        public string? Erstbefund { get; set; }
        public string? Zweitbefund { get; set; }
        public string? Supervision { get; set; }
        public string? Konsensuskonferenz { get; set; }
        /// <summary>
        /// Abklaerungstermin carries a time of day, unlike the DateOnly birth and examination
        /// dates.
        /// </summary>
        public DateTime? Abklaerungstermin { get; set; }
        public string? HAErgebnismitteilung { get; set; }
        public string? HATitel { get; set; }
        public string? HAVorname { get; set; }
        public string? HANachname { get; set; }
        public string? HANamenszusatz { get; set; }
        public string? HAAnredeKollegial { get; set; }
        public string? HAAnredeFoermlich { get; set; }
        public string? HATelefon { get; set; }
        public string? HAFax { get; set; }
        public string? HAMail { get; set; }
        public string? HAStrasseHausnummer { get; set; }
        public string? HAPLZ { get; set; }
        public string? HAOrt { get; set; }
        public string? FAErgebnismitteilung { get; set; }
        public string? FATitel { get; set; }
        public string? FAVorname { get; set; }
        public string? FANachname { get; set; }
        public string? FANamenszusatz { get; set; }
        public string? FAAnredeKollegial { get; set; }
        public string? FAAnredeFoermlich { get; set; }
        public string? FATelefon { get; set; }
        public string? FAFax { get; set; }
        public string? FAMail { get; set; }
        public string? FAStrasseHausnummer { get; set; }
        public string? FAPLZ { get; set; }
        public string? FAOrt { get; set; }
        public string? EmpfehlungRechts1 { get; set; }
        public string? EmpfehlungRechts2 { get; set; }
        public string? EmpfehlungLinks1 { get; set; }
        public string? EmpfehlungLinks2 { get; set; }
        public string? HAStandortName { get; set; }
        public string? FAStandortName { get; set; }
        /// <summary>
        /// Adresszusatz is declared last but belongs to the address fields used for the address
        /// key.
        /// </summary>
        public string? Adresszusatz { get; set; }
    }
}
