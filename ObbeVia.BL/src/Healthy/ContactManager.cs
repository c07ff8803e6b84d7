using Microsoft.EntityFrameworkCore;
using ObbeVia.Interfaces;
using ObbeVia.BO.Healthy;
using ObbeVia.DA;
using System.Net;
using ObbeVia.BO;

namespace ObbeVia.BL.Healthy
{
    public class ContactSaveResult
    {
        public bool Success { get; set; }
        public string? Message { get; set; }
        /// <summary>
        /// Defaults to OK, so success results only set Success and Message.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
        /// <summary>
        /// On a conflict this holds the stored address, on a typo the suggested correction.
        /// </summary>
        public string? ExistingEmail { get; set; }
    }

    /// <summary>
    /// Datenzugriffsschicht für Healthy-Kontaktdaten.
    /// Verwendet ausschließlich HealthyDataDbContext (eigene personenbezogene Daten).
    /// </summary>
    public class ContactManager
    {
        private readonly ILogService _logger;
        private readonly IAppState _appState;

        /// <summary>
        /// Untersuchungen innerhalb dieses Zeitraums gelten als "aktuell" und werden bei
        /// E-Mail-Änderungen am Kontakt auf die neue E-Mail umgeschrieben. Ältere
        /// Untersuchungen behalten ihre E-Mail als Versandhistorie.
        /// </summary>
        private const int RecentExamDays = 30;

        /// <summary>Bekannte ungültige E-Mail-Domains mit Hinweis auf die erforderliche Anpassung.</summary>
        private static readonly Dictionary<string, string> InvalidEmailPatterns =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["kim.telematik"] = "Die angegebene Adresse ist keine reguläre E-Mail-Adresse und kann vom ObbeVia daher nicht verschickt werden."
            };

        /// <summary>
        /// Häufige Tippfehler in E-Mail-Domains mit ihrer korrigierten Form.
        /// Suffix-Paare – der Fehler ist immer am Ende der Domain.
        /// </summary>
        private static readonly Dictionary<string, string> EmailCorrectionPatterns =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                // t-online.de
                ["@tonline.de"]   = "@t-online.de",
                ["@t-ouline.de"]  = "@t-online.de",
                ["@t-onlien.de"]  = "@t-online.de",
                ["@t-onlin.de"]   = "@t-online.de",

                // gmail.com
                ["@gail.com"]     = "@gmail.com",
                ["@gmal.com"]     = "@gmail.com",
                ["@gmai.com"]     = "@gmail.com",
                ["@gmial.com"]    = "@gmail.com",
                ["@gamil.com"]    = "@gmail.com",

                // outlook.de / outlook.com
                ["@outook.de"]    = "@outlook.de",
                ["@outlok.de"]    = "@outlook.de",
                ["@outlock.de"]   = "@outlook.de",
                ["@outook.com"]   = "@outlook.com",
                ["@outlok.com"]   = "@outlook.com",
                ["@outlock.com"]  = "@outlook.com",

                // hotmail.com
                ["@hotail.com"]   = "@hotmail.com",
                ["@hottmail.com"] = "@hotmail.com",
                ["@hotmai.com"]   = "@hotmail.com",
                ["@hotmial.com"]  = "@hotmail.com",

                // gmx.de
                ["@gmx.dee"]      = "@gmx.de",

                // yahoo
                ["@yaho.de"]      = "@yahoo.de",
                ["@yahooo.de"]    = "@yahoo.de",
            };

        public ContactManager(ILogService logger, IAppState appState)
        {
            _logger = logger;
            _appState = appState;
        }

        /// <summary>
        /// Ruft die E-Mail-Adresse basierend auf der ScreeningID aus der Datenbank ab.
        /// </summary>
        /// <param name="screeningId">Die ScreeningID</param>
        /// <returns>E-Mail-Adresse oder null wenn kein Kontakt gefunden wurde</returns>
        public async Task<string?> GetEmailByScreeningIdAsync(string screeningId)
        {
            if (string.IsNullOrWhiteSpace(screeningId))
                return null;

            // A fresh context per call; AsNoTracking because the contact is only read.
            await using var ctxData = new HealthyDataDbContext();
            var contact = await ctxData.ContactDataSet.AsNoTracking()
                .FirstOrDefaultAsync(c => c.ScreeningID == screeningId);

            // A stored blank address is reported as null, the same as no contact.
            return string.IsNullOrWhiteSpace(contact?.Email) ? null : contact.Email;
        }

        /// <summary>
        /// Löscht einen Kontakt und entfernt die E-Mail-Adresse aus aktuellen
        /// Benachrichtigungen der zugehörigen Untersuchung(en).
        /// Für medizinische Daten (Befunde) wird keine Löschung durchgeführt.
        /// </summary>
        /// <param name="screeningId">Die ScreeningID des zu löschenden Kontakts</param>
        /// <returns>true wenn der Kontakt und/oder Untersuchungen bereinigt wurden, false sonst</returns>
        public async Task<bool> DeleteContactAsync(string screeningId)
        {
            if (string.IsNullOrWhiteSpace(screeningId))
                return false;

            await using var ctxData = new HealthyDataDbContext();

            var contact = await ctxData.ContactDataSet
                .FirstOrDefaultAsync(c => c.ScreeningID == screeningId);
            if (contact is not null)
            {
                ctxData.ContactDataSet.Remove(contact);
                // The contact removal is saved before the exam sync, so it persists even if the
                // sync throws.
                await ctxData.SaveChangesAsync();
                _logger.Log(MMLogLevel.Info, "Kontakt wurde gelöscht", new { screeningId });
            }

            // An empty address tells SyncExamsAsync to clear the mail of recent exams and turn
            // drafts into NoEmail.
            int updated = await SyncExamsAsync(ctxData, screeningId, string.Empty);

            // True also when no contact existed but recent exams still held an address.
            return contact is not null || updated > 0;
        }

        /// <summary>
        /// Speichert Kontaktdaten. Anders als EV DATA-Importe sind manuelle Änderungen
        /// immer authoritativ: ändert sich die E-Mail des Kontakts einer Untersuchung,
        /// die in den letzten 30 Tagen verschickt wurde, dürfen deren noch nicht
        /// verschickte Benachrichtigungen nicht mehr an die alte Adresse gehen.
        /// Die neue Adresse gilt dann auch für den restlichen Ablauf.
        /// </summary>
        public async Task<ContactSaveResult> SaveContactAsync(ContactData contact)
        {
            // Every failure, including database errors, comes back as a 500 result instead of an
            // exception.
            try
            {
                // Prüfe auf ungültige E-Mail-Domain
                if (MatchesInvalidEmailPattern(contact.Email, out string matchedPattern))
                {
                    _logger.Log(MMLogLevel.Info, "Ungültige E-Mail-Domain erkannt", new { contact.ScreeningID, Email = contact.Email, Pattern = matchedPattern });
                    return new ContactSaveResult
                    {
                        Success = false,
                        Message = InvalidEmailPatterns[matchedPattern],
                        StatusCode = HttpStatusCode.UnprocessableEntity,
                        ExistingEmail = string.Empty
                    };
                }

                // Prüfe auf häufige Tippfehler und schlage Korrektur vor
                if (TryGetCorrectedEmail(contact.Email, out string? correctedEmail))
                {
                    _logger.Log(MMLogLevel.Info, "Möglicher Tippfehler in E-Mail erkannt",
                        new { contact.ScreeningID, Original = contact.Email, Korrigiert = correctedEmail });
                    return new ContactSaveResult
                    {
                        Success = false,
                        Message = "Die E-Mail-Adresse enthält vermutlich einen Tippfehler.",
                        StatusCode = HttpStatusCode.UnprocessableEntity,
                        ExistingEmail = correctedEmail
                    };
                }

                await using var ctxData = new HealthyDataDbContext();

                var existingContact = await ctxData.ContactDataSet
                    .FirstOrDefaultAsync(c => c.ScreeningID == contact.ScreeningID);

                if (existingContact is null)
                {
                    // Neuer Kontakt
                    ctxData.ContactDataSet.Add(contact);
                    await ctxData.SaveChangesAsync();

                    _logger.Log(MMLogLevel.Info, "Neuer Kontakt wurde angelegt",
                        new { contact.ScreeningID, contact.Email });

                    // Ohne Kontakt gibt es keine Benachrichtigungswege - vorhandene Exams
                    // ohne Kontakt bekommen ihre E-Mail nachträglich
                    await SyncExamsAsync(ctxData, contact.ScreeningID, contact.Email);

                    return new ContactSaveResult
                    {
                        Success = true,
                        Message = "Kontakt wurde erfolgreich angelegt"
                    };
                }
                else if (existingContact.Email.Equals(contact.Email, StringComparison.OrdinalIgnoreCase))
                {
                    _logger.Log(MMLogLevel.Info, "Kontakt existiert bereits mit gleicher E-Mail",
                        new { contact.ScreeningID, contact.Email });

                    // Exams nachsynchronisieren: existiert der Kontakt leicht kaputt
                    // (Exam-Email leer obwohl Kontakt eine hat), wird es hier repariert
                    await SyncExamsAsync(ctxData, contact.ScreeningID, contact.Email);

                    return new ContactSaveResult
                    {
                        Success = true,
                        Message = "Kontakt existiert bereits"
                    };
                }
                // Sicherstellen dass bewusstes Update möglich
                else if (contact.UpdateSID)
                {
                    string previousEmail = existingContact.Email;
                    existingContact.Email = contact.Email;
                    existingContact.MobilePhone = contact.MobilePhone;
                    // CreationDateTime is overwritten with local time and from then on holds the
                    // date of the last change.
                    existingContact.CreationDateTime = DateTime.Now; // Date of change

                    ctxData.ContactDataSet.Update(existingContact);
                    await ctxData.SaveChangesAsync();

                    _logger.Log(MMLogLevel.Info, "Kontakt wurde aktualisiert",
                        new { contact.ScreeningID, contact.Email, PreviousEmail = previousEmail });

                    // Authoritative: die neue Kontakt-E-Mail gilt sofort für die aktuellen
                    // Untersuchungen
                    await SyncExamsAsync(ctxData, contact.ScreeningID, contact.Email);

                    return new ContactSaveResult
                    {
                        Success = true,
                        Message = "Kontakt wurde aktualisiert"
                    };
                }
                else
                {
                    // ScreeningID existiert, aber mit anderer E-Mail
                    _logger.Log(MMLogLevel.Info, "Konflikt: Kontakt existiert bereits mit anderer E-Mail",
                        new { contact.ScreeningID, ExistingEmail = existingContact.Email, NewEmail = contact.Email });

                    return new ContactSaveResult
                    {
                        Success = false,
                        Message = "Ein Kontakt mit dieser ScreeningID existiert bereits mit einer anderen E-Mail-Adresse",
                        StatusCode = HttpStatusCode.Conflict,
                        ExistingEmail = existingContact.Email
                    };
                }
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, "Error saving contact data: " + ex.Message, contact);
                return new ContactSaveResult
                {
                    Success = false,
                    Message = "Fehler beim Speichern der Kontaktdaten: " + ex.Message,
                    StatusCode = HttpStatusCode.InternalServerError
                };
            }
        }

        /// <summary>
        /// Übernimmt die Kontakt-E-Mail in die aktuellen (letzten <see cref="RecentExamDays"/> Tage)
        /// Untersuchungen einer ScreeningID und passt deren SendState an.
        /// Wird leer übergeben, werden E-Mail-Entwürfe zurückgesetzt.
        /// </summary>
        /// <returns>Anzahl geänderter Untersuchungen, 0 sonst</returns>
        private async Task<int> SyncExamsAsync(HealthyDataDbContext ctxData, string screeningId, string email)
        {
            if (string.IsNullOrWhiteSpace(screeningId))
                return 0;

            // Null and whitespace both count as removal and are stored as an empty string.
            bool emailRemoved = string.IsNullOrWhiteSpace(email);
            string newEmail = emailRemoved ? string.Empty : email;
            // Cutoff is today minus 30 days, inclusive; exams with no date are never changed.
            var cutoff = DateOnly.FromDateTime(DateTime.Today.AddDays(-RecentExamDays));

            // Aktuelle Exams: typ-spezifisches Untersuchungsdatum im Zeitrahmen.
            // SendLogs werden für den SendState-Abgleich mitgeladen.
            var mammaSoftExams = await ctxData.ExamSet.OfType<MammaSoftExam>()
                .Include(e => e.SendLogs)
                .Where(e => e.ScreeningID == screeningId
                            && e.Untersuchungsdatum != null
                            && e.Untersuchungsdatum >= cutoff)
                .ToListAsync();

            // QuadeNo exams link by Screeningfallnummer, not by ScreeningID, and are dated by
            // AufnahmeDatum.
            var quadeNoExams = await ctxData.ExamSet.OfType<QuadeNoExam>()
                .Include(e => e.SendLogs)
                .Where(e => e.Screeningfallnummer == screeningId
                            && e.AufnahmeDatum != null
                            && e.AufnahmeDatum >= cutoff)
                .ToListAsync();

            var exams = new List<BaseExam>(mammaSoftExams.Count + quadeNoExams.Count);
            exams.AddRange(mammaSoftExams);
            exams.AddRange(quadeNoExams);

            if (exams.Count == 0)
                return 0;

            int updated = 0;
            int stateChanged = 0;

            foreach (var exam in exams)
            {
                string previousEmail = exam.Email;
                SendStates previousState = exam.SendState;

                // The address is set on every recent exam, whatever its SendState.
                exam.Email = newEmail;

                // Exams in state NotSending keep NotSending; only their address changes.
                if (exam.SendState != SendStates.NotSending)
                {
                    if (emailRemoved)
                    {
                        // Ohne E-Mail entfällt der Entwurf
                        if (exam.SendState == SendStates.Mailing)
                            exam.SendState = SendStates.Printing;
                    }
                    else
                    {
                        // Maßgeblich ist der SendState des letzten SendLog-Eintrags: liegt er nicht
                        // im E-Mail-Pfad, wird die Untersuchung als E-Mail-Entwurf markiert.
                        var latestSendLog = exam.SendLogs
                            .OrderByDescending(l => l.SendDateTime ?? DateTime.MinValue)
                            .ThenByDescending(l => l.SendLogID)
                            .FirstOrDefault();
                        // With no logs, the exam's own state decides.
                        SendStates sendLogState = latestSendLog?.SendState ?? exam.SendState;
                        bool isEmailMail = sendLogState == SendStates.Mailed
                                               || sendLogState == SendStates.Mailing;
                        // Any state outside Mailed and Mailing becomes Mailing, so the
                        // exam is sent again to the new address.
                        if (!isEmailMail)
                            exam.SendState = SendStates.Mailing;
                    }
                }

                if (exam.SendState != previousState)
                    stateChanged++;
                // Counted when the state or the address changed; the address is compared
                // case-sensitively.
                if (exam.SendState != previousState || !string.Equals(exam.Email, previousEmail, StringComparison.Ordinal))
                    updated++;
            }

            // Skips saving and logging when nothing changed.
            if (updated == 0)
                return 0;

            await ctxData.SaveChangesAsync();

            _logger.Log(MMLogLevel.Info,
                emailRemoved ? "E-Mail-Adresse aus aktuellen Benachrichtigungen entfernt" : "E-Mail-Adresse in aktuelle Benachrichtigungen übernommen",
                new
                {
                    screeningId,
                    NewEmail = newEmail,
                    ExamsUpdated = updated,
                    SendStateChanged = stateChanged
                });

            return updated;
        }

        /// <summary>
        /// Prüft ob die E-Mail einer bekannten ungültigen Domain entspricht.
        /// </summary>
        private static bool MatchesInvalidEmailPattern(string? email, out string matchedPattern)
        {
            matchedPattern = string.Empty;
            if (string.IsNullOrWhiteSpace(email))
                return false;

            foreach (var kvp in InvalidEmailPatterns)
            {
                // Suffix test, so any address ending in the pattern matches, a subdomain too.
                if (email.EndsWith(kvp.Key, StringComparison.OrdinalIgnoreCase))
                {
                    matchedPattern = kvp.Key;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Prüft ob die E-Mail einen bekannten Tippfehler in der Domain enthält und gibt ggf. den korrigierten Wert zurück.
        /// </summary>
        private static bool TryGetCorrectedEmail(string? email, out string? correctedEmail)
        {
            // The out value starts as the input address so a caller gets something usable when
            // nothing matches.
            correctedEmail = email;
            if (string.IsNullOrWhiteSpace(email))
                return false;

            foreach (var kvp in EmailCorrectionPatterns)
            {
                // Only the first matching suffix is used; these keys do not end in one another, so
                // dictionary order does not matter.
                if (email.EndsWith(kvp.Key, StringComparison.OrdinalIgnoreCase))
                {
                    correctedEmail = email[..^kvp.Key.Length] + kvp.Value;
                    return !string.Equals(email, correctedEmail, StringComparison.OrdinalIgnoreCase);
                }
            }

            return false;
        }
    }
}
