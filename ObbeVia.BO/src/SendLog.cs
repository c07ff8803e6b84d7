/*
 * Records one send attempt or batch: time, recipient, resulting state, failure details and mail
 * and exam counters. It links optionally to an exam, a doctor by normalized hash, and a CsvImport.
 */
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using System.Text.Json.Serialization;

namespace ObbeVia.BO
{
    public class SendLog
    {
        public int SendLogID { get; set; }
        public DateTime? SendDateTime { get; set; }
        public string Recipient { get; set; } = string.Empty;
        public SendStates SendState { get; set; }
        public DateTime? FailureDate { get; set; }
        /// <summary>
        /// FailureReason may start with a #SND marker carrying counters; SendLogStats.TryParse
        /// reads it and StripMarker returns the plain error text.
        /// </summary>
        public string FailureReason { get; set; } = string.Empty;
        public int SentMailCount { get; set; } = 0;
        public int FailedMailCount { get; set; } = 0;
        public int SentExamCount { get; set; } = 0;
        public int FailedExamCount { get; set; } = 0;
        public MailSendingMode? MailSendingMode { get; set; }
        public int? ExamID { get; set; }
        /// <summary>
        /// The navigation properties are left out of JSON, so only their key values are serialized.
        /// </summary>
        [JsonIgnore]
        public BaseExam? Exam { get; set; }
        public string? DoctorNormalizedHash { get; set; }
        [JsonIgnore]
        public Doctor? Doctor { get; set; }
        public string? AliasNormalizedHash { get; set; }
        public int? CsvImportID { get; set; }
        [JsonIgnore]
        public CsvImport? CsvImport { get; set; }
    }
}
