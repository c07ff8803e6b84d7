/*
 * Key-value row for persisted program state. [Key] makes Key the primary key, and the constants
 * name known keys.
 */
using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO
{
    public class ProgramStateEntry
    {
        public const string LastBounceCheckUtcKey = "Healthy.LastBounceCheckUtc";
        public const string LicenseFirstFailedFetchUtcKey = "License.FirstFailedFetchUtc";

        [Key]
        public string Key { get; set; } = string.Empty;

        public string? Value { get; set; }
    }
}
