/*
 * Reads a counter marker at the very start of SendLog.FailureReason. TryParse extracts the version
 * and counts, and StripMarker returns the remaining text; both use the same anchored regex.
 */
using System.Text.RegularExpressions;

namespace ObbeVia.BO
{
    /// <summary>
    /// Versionierter Zaehlersatz, der als Markierung am Anfang von
    /// SendLog.FailureReason abgelegt wird.
    /// </summary>
    public readonly record struct SendLogCounts(int Version, int Sent, int Failed, int Planned);

    public static class SendLogStats
    {
        public const int CurrentVersion = 1;

        // Metadaten stehen in einer eigenen Markierung am Anfang von FailureReason,
        // sodass Log-/Statusanzeigen weiterhin reine Fehlertexte sehen.
        private static readonly Regex MarkerRegex = new(@"\A#SND\{(?<body>[^}]*)\}[ \t]*(\r?\n)?", RegexOptions.Compiled);

        /// <summary>
        /// Example: "#SND{v=1;sent=3;failed=1}\nTimeout" yields Version 1, Sent 3, Failed 1,
        /// Planned 0 and true. Parts without '=' or with non-numeric values are skipped, unknown
        /// keys are ignored, missing keys keep their defaults, and a repeated key takes its last
        /// value. Even "#SND{}" returns true.
        /// </summary>
        public static bool TryParse(string? failureReason, out SendLogCounts counts)
        {
            counts = default;
            if (string.IsNullOrEmpty(failureReason)) return false;
            var m = MarkerRegex.Match(failureReason);
            if (!m.Success) return false;

            int version = 1, sent = 0, failed = 0, planned = 0;
            foreach (var part in m.Groups["body"].Value.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int idx = part.IndexOf('=');
                if (idx <= 0) continue;
                string key = part[..idx].Trim();
                if (!int.TryParse(part[(idx + 1)..].Trim(), out int value)) continue;
                switch (key)
                {
                    case "v": version = value; break;
                    case "sent": sent = value; break;
                    case "failed": failed = value; break;
                    case "planned": planned = value; break;
                }
            }

            counts = new SendLogCounts(version, sent, failed, planned);
            return true;
        }

        public static string StripMarker(string? failureReason)
        {
            if (string.IsNullOrEmpty(failureReason)) return string.Empty;
            var m = MarkerRegex.Match(failureReason);
            // Cuts off the marker together with trailing spaces or tabs and one line break, so the
            // example above leaves just Timeout.
            return m.Success ? failureReason[m.Length..] : failureReason;
        }
    }
}
