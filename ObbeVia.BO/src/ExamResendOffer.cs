namespace ObbeVia.BO
{
    /// <summary>
    /// Momentaufnahme des Empfaengerbezugs einer Untersuchung, bevor ein
    /// Importdatensatz sie aktualisiert. Dient der Erkennung, ob der Eintrag
    /// durch den Import geaendert wurde.
    /// </summary>
    public readonly record struct ExamAddressSnapshot(int ExamID, string Email, string AddressKey)
    {
        public static ExamAddressSnapshot Capture(BaseExam exam)
        {
            if (exam == null) return default;
            return new ExamAddressSnapshot(exam.ExamID, ExamResendOffer.NormalizeEmail(exam.Email), ExamResendOffer.BuildAddressKey(exam));
        }
    }

    /// <summary>
    /// Ergebnis der Nachversand-Entscheidung fuer einen importierten Eintrag.
    /// </summary>
    public readonly record struct ExamResendDecision(bool OfferMail, bool OfferPrint, SendStates? AutoSendState)
    {
        public bool HasOffer => OfferMail || OfferPrint;
        public bool HasAnyChange => HasOffer || AutoSendState != null;
    }

    public static class ExamResendOffer
    {
        public static string BuildAddressKey(BaseExam exam)
        {
            return exam switch
            {
                MammaSoftExam m => Join(m.Titel, m.Vorname, m.Nachname, m.Namenszusatz,
                    m.StrasseHausnummer, m.Adresszusatz, m.PLZ, m.Wohnort, m.Teilort),
                QuadeNoExam c => Join(c.TeilnehmerinTitel, c.TeilnehmerinVornamen, c.TeilnehmerinNachname,
                    c.TeilnehmerinStrasseHausnummer, c.TeilnehmerinAnschriftenzusatz, c.TeilnehmerinPLZ, c.TeilnehmerinOrt),
                _ => string.Empty
            };
        }

        public static string NormalizeEmail(string? email) => (email ?? string.Empty).Trim();

        /// <summary>
        /// Vergleicht den vor dem Import beobachteten Bezug mit dem jetzigen
        /// Eintrag.
        /// </summary>
        public static ExamResendDecision Evaluate(BaseExam? exam, ExamAddressSnapshot before)
        {
            if (exam == null || before.ExamID == 0 || before.ExamID != exam.ExamID)
                return default;

            bool emailChanged = !string.Equals(NormalizeEmail(exam.Email), before.Email ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            bool addressChanged = !string.Equals(BuildAddressKey(exam), before.AddressKey ?? string.Empty, StringComparison.OrdinalIgnoreCase);

            // E-Mail-Adresse entfernt: ausstehender E-Mail-Versand wird zum Druckversand.
            var current = exam.SendState;
            SendStates? changedState = null;
            bool offerMail = false;
            if (emailChanged && string.IsNullOrWhiteSpace(exam.Email))
            {
                if (current == SendStates.Mailing)
                {
                    changedState = SendStates.Printing;
                    current = SendStates.Printing;
                }
            }
            else if (emailChanged)
            {
                offerMail = current != SendStates.Mailing;
            }

            // Geaenderte Anschrift: Druck anbieten, sofern nicht ohnehin Druckversand aussteht.
            bool offerPrint = addressChanged && current != SendStates.Printing;
            return new ExamResendDecision(offerMail, offerPrint, changedState);
        }

        private static string Join(params string?[] values)
            => string.Join(FieldSeparator, values.Select(v => (v ?? string.Empty).Trim()));

        // Steuerzeichen, das in Adressfeldern praktisch nicht vorkommt; verhindert
        // Kollisionen wie ("A|B","") zu ("A","B|").
        private const char FieldSeparator = '\u0001';
    }
}
