/*
 * Plain data holders that describe CSV imports and their result counts. CsvImport and ImportInfo
 * each carry one CsvImportStats for exams and one for doctors, created at construction.
 * CsvImportExamsInfo and CsvImportDoctorsInfo instead repeat the counters as flat properties of
 * their own.
 */
using System;

namespace ObbeVia.BO.Common
{
    public class CsvImport
    {
        public int CsvImportID { get; set; } = 0;

        public DateTime? ImportDateTime { get; set; } = null;

        public ProgramModule ImportType { get; set; }

        public bool updated { get; set; } = false;

        public string? CorrectionInfoJson { get; set; }

        public string FileName { get; set; } = string.Empty;

        public CsvImportStats ExamsStats { get; set; } = new CsvImportStats();

        public CsvImportStats DoctorsStats { get; set; } = new CsvImportStats();

        public bool doctorsGrouped { get; set; } = false;
    }

    public class ImportInfo
    {

        public int LastImportID { get; set; } = 0;

        public DateTime? LastImportDateTime { get; set; } = null;

        public ProgramModule LastImportType { get; set; }

        /// <summary>
        /// Defaults describe an import still in progress: status "In Bearbeitung" together with the
        /// CSS class "warning".
        /// </summary>
        public string Status { get; set; } = "In Bearbeitung";

        public string CssClass { get; set; } = "warning";

        public CsvImportStats ExamsStats { get; set; } = new CsvImportStats();

        public CsvImportStats DoctorsStats { get; set; } = new CsvImportStats();

        public string LastImportFileName { get; set; } = string.Empty;

        public bool KimSearchStarted { get; set; } = false;

        /// <summary>
        /// Starts as an empty list, so errors can be added without a null check.
        /// </summary>
        public System.Collections.Generic.List<string> Errors { get; set; } = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Correction is allowed unless this is set to false.
        /// </summary>
        public bool AllowCorrection { get; set; } = true;
    }

    public class CsvImportExamsInfo
    {
        public int CsvImportID { get; set; } = 0;

        public DateTime? ImportDateTime { get; set; } = null;

        public ProgramModule ImportType { get; set; }

        public bool updated { get; set; } = false;

        public int imported { get; set; } = 0;

        public int mailed { get; set; } = 0;

        public int printed { get; set; } = 0;

        public int returned { get; set; } = 0;

        public int mailedLater { get; set; } = 0;

        public int printedLater { get; set; } = 0;

        public string FileName { get; set; } = string.Empty;

        public string? CorrectionInfoJson { get; set; }
    }

    /// <summary>
    /// Unlike the exams info, this adds doctor counts with and without KIM, exam mail and print
    /// counts, and the grouping flag.
    /// </summary>
    public class CsvImportDoctorsInfo
    {
        public int CsvImportID { get; set; } = 0;

        public DateTime? ImportDateTime { get; set; } = null;

        public ProgramModule ImportType { get; set; }

        public bool updated { get; set; } = false;

        public int imported { get; set; } = 0;

        public int mailed { get; set; } = 0;

        public int printed { get; set; } = 0;

        public int returned { get; set; } = 0;

        public int mailedLater { get; set; } = 0;

        public int printedLater { get; set; } = 0;

        public bool doctorsGrouped { get; set; } = false;

        public string FileName { get; set; } = string.Empty;

        public string? CorrectionInfoJson { get; set; }

        public int DoctorsCount { get; set; } = 0;
        public int DoctorsKimCount { get; set; } = 0;

        public int DoctorsNoKimCount { get; set; } = 0;

        public int ExamsMailCount { get; set; } = 0;

        public int ExamsPrintCount { get; set; } = 0;
    }

    /// <summary>
    /// Counter set held by CsvImport and ImportInfo; every count starts at zero, and duplicates and
    /// deleted are counted here but not in the flat info classes.
    /// </summary>
    public class CsvImportStats
    {
        public int imported { get; set; } = 0;

        public int mailed { get; set; } = 0;

        public int printed { get; set; } = 0;

        public int returned { get; set; } = 0;

        public int mailedLater { get; set; } = 0;

        public int printedLater { get; set; } = 0;

        public int duplicates { get; set; } = 0;

        public int deleted { get; set; } = 0;
    }
}
