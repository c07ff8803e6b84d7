/*
 * Data shapes for CSV correction: a named, ordered list of search-and-replace steps for a
 * screening system, optionally tied to a program module and variant, plus a record of manual cell
 * edits. CsvAdjustmentStep links back to its set through CsvAdjustmentSetId and the Set
 * navigation. Set is left out of JSON, so serializing a set with its steps does not loop back into
 * the set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ObbeVia.BO.Common
{
    public class CsvAdjustmentSet
    {
        [Key]
        public int Id { get; set; }

        public string Name { get; set; } = string.Empty;

        public string ScreeningSystem { get; set; } = string.Empty;

        public ProgramModule? ProgramModule { get; set; }

        public string? Variant { get; set; }

        /// <summary>
        /// Set from local clock time when the object is constructed.
        /// </summary>
        public DateTime CreatedAt { get; set; } = DateTime.Now;

        public List<CsvAdjustmentStep> Steps { get; set; } = new List<CsvAdjustmentStep>();
    }

    public class CsvAdjustmentStep
    {
        [Key]
        public int Id { get; set; }

        public int CsvAdjustmentSetId { get; set; }

        public int Order { get; set; }

        public ReplaceScope Scope { get; set; }

        public string? ColumnName { get; set; }

        public string SearchPattern { get; set; } = string.Empty;

        public string ReplaceValue { get; set; } = string.Empty;

        /// <summary>
        /// Marks SearchPattern as a regular expression rather than literal text.
        /// </summary>
        public bool IsRegex { get; set; }

        [JsonIgnore]
        public CsvAdjustmentSet? Set { get; set; }
    }

    public class CsvCorrectionInfo
    {
        public CsvAdjustmentSet AdjustmentSet { get; set; } = new CsvAdjustmentSet();

        public List<CsvManualChange> ManualChanges { get; set; } = new List<CsvManualChange>();

        /// <summary>
        /// Set from local clock time when the object is constructed.
        /// </summary>
        public DateTime CorrectedAt { get; set; } = DateTime.Now;
    }

    public class CsvManualChange
    {
        public CsvManualChangeType Type { get; set; }

        public int RowNumber { get; set; }

        public int ColumnIndex { get; set; }

        public string? ColumnName { get; set; }

        public string OldValue { get; set; } = string.Empty;

        public string? NewValue { get; set; }
    }
}
