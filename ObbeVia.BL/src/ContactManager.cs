/*
 * Checks and stores contact data for a screening, keyed by ScreeningID. SaveContactAsync first
 * rejects addresses that end in a blocked suffix, then addresses whose domain matches a known
 * misspelling, in which case it returns the suggested correction. Only after both checks does it
 * query the database to insert, leave unchanged, overwrite or report a conflict. Every outcome,
 * including an exception, comes back as a ContactSaveResult with a message and an HTTP status code
 * instead of being thrown.
 */
using System.Net;
using ObbeVia.BO;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.BL;

/// <summary>
/// StatusCode defaults to OK, so success results never set it. ExistingEmail carries the stored
/// address on a conflict and the suggested correction when a typo is detected.
/// </summary>
public class ContactSaveResult
{
    public bool Success { get; set; }
    public string? Message { get; set; }
    public string? ExistingEmail { get; set; }
    public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
}

public class ContactManager
{
    /// <summary>
    /// Keys are matched as case-insensitive suffixes of the whole address rather than of the domain
    /// alone, and each value is the message returned to the caller.
    /// </summary>
    private static readonly Dictionary<string, string> InvalidEmailPatterns = new(StringComparer.OrdinalIgnoreCase)
    {
        ["kim.telematik"] = "Die angegebene Adresse ist keine reguläre E-Mail-Adresse und kann vom ObbeVia daher nicht verschickt werden."
    };

    /// <summary>
    /// Maps a misspelled domain suffix, including its @, to the correct one; the first entry whose
    /// key ends the address wins.
    /// </summary>
    private static readonly Dictionary<string, string> EmailCorrectionPatterns = new(StringComparer.OrdinalIgnoreCase)
    {
        // T-Online fixes
        ["@tonline.de"] = "@t-online.de",
        ["@t-ouline.de"] = "@t-online.de",
        ["@t-onlien.de"] = "@t-online.de",
        ["@t-onlin.de"] = "@t-online.de",
        // Gmail fixes
        ["@gail.com"] = "@gmail.com",
        ["@gmal.com"] = "@gmail.com",
        ["@gmai.com"] = "@gmail.com",
        ["@gmial.com"] = "@gmail.com",
        ["@gamil.com"] = "@gmail.com",
        // Microsoft/Outlook fixes
        ["@outook.de"] = "@outlook.de",
        ["@outlok.de"] = "@outlook.de",
        ["@hotail.com"] = "@hotmail.com",
        ["@hottmail.com"] = "@hotmail.com",
        ["@hotmai.com"] = "@hotmail.com",
        ["@hotmial.com"] = "@hotmail.com",
        // GMX/Yahoo fixes
        ["@gmx.dee"] = "@gmx.de",
        ["@yaho.de"] = "@yahoo.de",
        ["@yahooo.de"] = "@yahoo.de"
    };

    private readonly ILogService _logger;
    private readonly IAppState _appState;

    public ContactManager(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
    }

    /// <summary>
    /// Both pattern checks run before any database access, so a rejected address never opens a
    /// context.
    /// </summary>
    public async Task<ContactSaveResult> SaveContactAsync(ContactData contact)
    {
        try
        {
            if (MatchesInvalidEmailPattern(contact.Email, out var matchedPattern))
            {
                _logger.Log(MMLogLevel.Warn, $"Ungültige E-Mail-Domain erkannt", new { contact.ScreeningID, contact.Email, matchedPattern });
                return new ContactSaveResult
                {
                    Success = false,
                    Message = InvalidEmailPatterns[matchedPattern],
                    StatusCode = HttpStatusCode.UnprocessableEntity,
                    ExistingEmail = string.Empty
                };
            }

            if (TryGetCorrectedEmail(contact.Email, out var correctedEmail))
            {
                _logger.Log(MMLogLevel.Info, $"Möglicher Tippfehler in E-Mail erkannt", new { contact.ScreeningID, contact.Email, correctedEmail });
                return new ContactSaveResult
                {
                    Success = false,
                    Message = "Die E-Mail-Adresse enthält vermutlich einen Tippfehler.",
                    StatusCode = HttpStatusCode.UnprocessableEntity,
                    ExistingEmail = correctedEmail
                };
            }

            // ScreeningID identifies the contact; the e-mail is compared only after a row for that
            // ID has been found.
            using var ctxData = new DataDbContext();
            // Check if ScreeningID already exists
            var existingContact = await ctxData.ContactDataSet
                .FirstOrDefaultAsync(c => c.ScreeningID == contact.ScreeningID);

            if (existingContact == null)
            {
                // New contact → Insert
                ctxData.ContactDataSet.Add(contact);
                await ctxData.SaveChangesAsync();
                _logger.Log(MMLogLevel.Info, $"Neuer Kontakt wurde angelegt", new { contact.ScreeningID, contact.Email });
                return new ContactSaveResult
                {
                    Success = true,
                    Message = "Kontakt wurde erfolgreich angelegt"
                };
            }
            else if (existingContact.Email.Equals(contact.Email, StringComparison.OrdinalIgnoreCase))
            {
                // The same ID with the same address, ignoring case, counts as success and writes
                // nothing.
                _logger.Log(MMLogLevel.Info, $"Kontakt existiert bereits mit gleicher E-Mail", new { contact.ScreeningID, contact.Email });
                return new ContactSaveResult
                {
                    Success = true,
                    Message = "Kontakt existiert bereits"
                };
            }
            else if (contact.UpdateSID)
            {
                // Existing contact, but updated → Update
                existingContact.Email = contact.Email;
                // With UpdateSID set, the stored row takes the new address and phone number and
                // its creation time is reset to now; its other stored fields are kept.
                existingContact.MobilePhone = contact.MobilePhone;
                existingContact.CreationDateTime = DateTime.Now;
                ctxData.ContactDataSet.Update(existingContact);
                await ctxData.SaveChangesAsync();
                _logger.Log(MMLogLevel.Info, $"Kontakt wurde aktualisiert", new { contact.ScreeningID, contact.Email, InDatabase = existingContact.Email });
                return new ContactSaveResult
                {
                    Success = true,
                    Message = "Kontakt wurde aktualisiert"
                };
            }
            else
            { // Existing contact, different Email → Conflict
                // Without UpdateSID a differing address is refused with 409, and the stored
                // address is returned so the caller can show it.
                _logger.Log(MMLogLevel.Warn, $"Konflikt: Kontakt existiert bereits mit anderer E-Mail", new { contact.ScreeningID, InDatabase = existingContact.Email, contact.Email });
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
            // Any exception from the lookup or the save becomes a 500 result carrying the
            // exception message, and the whole contact is passed to the log.
            _logger.Log(MMLogLevel.Fatal, $"Error saving contact data: {ex.Message}", contact);
            return new ContactSaveResult
            {
                Success = false,
                Message = $"Fehler beim Speichern der Kontaktdaten: {ex.Message}",
                StatusCode = HttpStatusCode.InternalServerError
            };
        }
    }

    /// <summary>
    /// Returns true together with the first matching key, which SaveContactAsync then uses to look
    /// up the message; a null or blank address never matches.
    /// </summary>
    private static bool MatchesInvalidEmailPattern(string? email, out string matchedPattern)
    {
        matchedPattern = string.Empty;
        if (string.IsNullOrWhiteSpace(email))
            return false;

        foreach (var pattern in InvalidEmailPatterns.Keys)
        {
            if (email.EndsWith(pattern, StringComparison.OrdinalIgnoreCase))
            {
                matchedPattern = pattern;
                return true;
            }
        }

        return false;
    }

    private static bool TryGetCorrectedEmail(string email, out string correctedEmail)
    {
        correctedEmail = email;
        if (string.IsNullOrWhiteSpace(email))
            return false;

        foreach (var entry in EmailCorrectionPatterns)
        {
            if (email.EndsWith(entry.Key, StringComparison.OrdinalIgnoreCase))
            {
                correctedEmail = email[..^entry.Key.Length] + entry.Value;
                // Returns true only if the correction differs when case is ignored; when no key
                // matches, correctedEmail keeps the original input.
                return !string.Equals(email, correctedEmail, StringComparison.OrdinalIgnoreCase);
            }
        }

        return false;
    }
}
