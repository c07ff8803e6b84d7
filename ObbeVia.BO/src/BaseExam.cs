/*
 * Common base of the imported exam types, holding contact data, the owning CsvImport, the current
 * SendState and the exam's SendLog history.
 */
using System.ComponentModel.DataAnnotations;
using ObbeVia.BO.Common;

namespace ObbeVia.BO
{
    public abstract class BaseExam
    {
        [Key]
        public int ExamID { get; set; }
        public string Email { get; set; } = string.Empty;
        public string MobilePhone { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public int CsvImportID { get; set; }
        public CsvImport CsvImport { get; set; }
        /// <summary>
        /// IsSent and IsPrinted look only at SendLogs for a Mailed or Printed entry, not at
        /// SendState; a null or empty list gives false.
        /// </summary>
        public bool IsSent()
        {
            if (SendLogs != null && SendLogs.Count > 0)
            {
                return SendLogs.Any(x => x.SendState == SendStates.Mailed);
            }
            return false;
        }

        public bool IsPrinted()
        {
            if (SendLogs != null && SendLogs.Count > 0)
            {
                return SendLogs.Any(x => x.SendState == SendStates.Printed);
            }
            return false;
        }
        public SendStates SendState { get; set; }
        public List<SendLog> SendLogs { get; set; } = new();
    }
}
