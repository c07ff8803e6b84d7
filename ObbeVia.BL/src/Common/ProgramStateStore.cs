/*
 * Keeps UTC timestamps in a key/value table, stored as invariant round-trip strings and read back
 * as UTC DateTime values. Reads and removal work on the caller's ConfigDbContext; writes open
 * their own context and save at once.
 */
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.DA;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.BL.Common
{
    public static class ProgramStateStore
    {
        private const string LicenseFirstFailedFetchKey = "License.FirstFailedFetchUtc";

        public static Task<DateTime?> GetLastBounceCheckUtcAsync(ConfigDbContext ctx)
        {
            return ReadUtcAsync(ctx, "Healthy.LastBounceCheckUtc");
        }
        public static Task SetLastBounceCheckUtcAsync(DateTime utcNow)
        {
            return WriteUtcAsync("Healthy.LastBounceCheckUtc", utcNow);
        }
        public static Task<DateTime?> GetLicenseFirstFailedFetchUtcAsync(ConfigDbContext ctx)
        {
            return ReadUtcAsync(ctx, LicenseFirstFailedFetchKey);
        }
        public static Task SetLicenseFirstFailedFetchUtcAsync(DateTime utcNow)
        {
            return WriteUtcAsync(LicenseFirstFailedFetchKey, utcNow);
        }

        /// <summary>
        /// Only marks the entry for removal on the caller's context, so nothing is deleted until
        /// the caller saves. A missing entry is ignored.
        /// </summary>
        public static async Task RemoveLicenseFirstFailedFetchAsync(ConfigDbContext ctx)
        {
            ProgramStateEntry? entry = await ctx.ProgramStateSet.FirstOrDefaultAsync(e => e.Key == LicenseFirstFailedFetchKey);
            if (entry != null) ctx.ProgramStateSet.Remove(entry);
        }
        private static async Task<DateTime?> ReadUtcAsync(ConfigDbContext ctx, string key)
        {
            string? raw = await ctx.ProgramStateSet.Where(e => e.Key == key).Select(e => e.Value).FirstOrDefaultAsync();
            // A missing key, a blank value and an unparseable value all return null, so callers
            // cannot tell these cases apart.
            if (string.IsNullOrWhiteSpace(raw)) return null;
            if (!DateTime.TryParse(raw, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out DateTime parsed)) return null;
            // parsed carries Utc kind when the stored value was a Utc round-trip; otherwise it is converted to UTC
            return parsed.Kind == DateTimeKind.Utc ? parsed : parsed.ToUniversalTime();
        }

        /// <summary>
        /// Adds the entry when the key is missing and otherwise overwrites its value, then saves on
        /// its own context, so the write is committed independently of any context the caller
        /// holds.
        /// </summary>
        private static async Task WriteUtcAsync(string key, DateTime utcNow)
        {
            using ConfigDbContext ctx = new ConfigDbContext();
            ProgramStateEntry? entry = await ctx.ProgramStateSet.FirstOrDefaultAsync(e => e.Key == key);
            if (entry == null)
            {
                entry = new ProgramStateEntry { Key = key };
                ctx.ProgramStateSet.Add(entry);
            }
            // ToUniversalTime treats a Local or Unspecified value as local time. The "O" string
            // then ends in Z, which RoundtripKind parsing reads back with Utc kind.
            entry.Value = utcNow.ToUniversalTime().ToString("O", System.Globalization.CultureInfo.InvariantCulture);
            await ctx.SaveChangesAsync();
        }
    }
}
