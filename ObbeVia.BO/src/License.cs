/*
 * Stores one license and guards its fields with a SHA-256 check value: CreateHash turns the fields
 * plus a fixed constant into text and hashes it, and IsHashValid compares the result with Hash.
 * IsValid checks the lock and the date range without looking at Hash, so callers need both checks.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Cryptography;
using System.Text;

namespace ObbeVia.BO
{
    public class License
    {
        [Key]
        public int LicenseId { get; set; }
        public int OnlineLicenseId { get; set; }
        public string Module { get; set; } = string.Empty;
        public bool Demoversion { get; set; }
        [NotMapped]
        public bool Betaversion { get; set; }
        public DateOnly ValidFrom { get; set; }
        public DateOnly? ValidTo { get; set; }
        public bool Locked { get; set; }
        public DateTime LastOnlineCheck { get; set; }
        public string Hash { get; set; }

        /// <summary>
        /// The order and format of every appended part are fixed; changing either, or any hashed
        /// field, gives a different hash, and stored values stop matching.
        /// </summary>
        public string CreateHash()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Module);
            sb.Append(Demoversion.ToString());
            sb.Append(ValidFrom.ToString("D"));
            // An open end date is written as the text null, so it still hashes to a fixed value.
            sb.Append(ValidTo.HasValue ? ValidTo.Value.ToString("D") : "null");
            sb.Append(Locked.ToString());
            sb.Append(OnlineLicenseId.ToString());
            sb.Append(LastOnlineCheck.ToString("F"));
            sb.Append(Encoding.UTF8.GetString(Convert.FromBase64String("PDAYGlRP/xOri+tj+cU+ZBA1FQIq3tTAJFh++XmJ+/+JktoPdc/EKpOs6Z0rIXxmgiokDcYlgnyDvzaMaZ6qJRhLFruwyXDNyEZfEWc0l/k=")));

            using (var sha256 = SHA256.Create())
            {
                byte[] data = sha256.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
                var builder = new StringBuilder();
                foreach (var b in data)
                {
                    // Each byte gives two lowercase hex digits, 64 characters in total; the
                    // comparison ignores case anyway.
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        public bool IsHashValid()
        {
            return string.Equals(CreateHash(), Hash, StringComparison.OrdinalIgnoreCase);
        }
        public bool IsValid()
        {
            // Uses the local date, and both bounds are inclusive: a license ending on day D is
            // valid on D and invalid on D+1.
            DateOnly today = DateOnly.FromDateTime(DateTime.Now);

            // Gesperrt?
            if (Locked)
                return false;

            // Noch nicht gültig?
            if (today < ValidFrom)
                return false;

            // Zeitlich abgelaufen?
            if (ValidTo.HasValue && today > ValidTo.Value)
                return false;

            return true;
        }
    }
}
