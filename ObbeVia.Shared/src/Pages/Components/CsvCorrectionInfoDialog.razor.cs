/*
 * Shows a modal dialog summarising the corrections recorded for a CSV file. A caller invokes Open
 * with the serialized CsvCorrectionInfo and the file name. Open deserializes the JSON into _info,
 * makes the dialog visible and requests a re-render. BuildRenderTree wraps RenderHeader and
 * RenderContent in an SfDialog, and both read the shared fields _fileName and _info. The content
 * lists search/replace steps and manual cell changes, each turned into one text line by
 * DescribeStep or DescribeManualChange.
 */
using ObbeVia.BO.Common;
using ObbeVia.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Popups;
using System.Linq;
using System.Text.Json;

namespace ObbeVia.Shared.Pages.Components
{
    /// <summary>
    /// Zeigt die im Editor archivierten Korrektur-/Bearbeitungsinformationen einer CSV-Datei an
    /// (angewandte Suchen/Ersetzen-Schritte und manuelle Zellenänderungen).
    /// </summary>
    public class CsvCorrectionInfoDialog : ComponentBase
    {
        /// <summary>
        /// Used only to log a correction payload that fails to deserialize.
        /// </summary>
        [Inject] private ILogService LogService { get; set; } = null!;

        private bool _visible;
        private CsvCorrectionInfo? _info;
        private string _fileName = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "IsModal", true);
            builder.AddComponentParameter(2, "Width", "640px");
            builder.AddComponentParameter(3, "ShowCloseIcon", true);
            builder.AddComponentParameter(4, "CssClass", "csv-correction-info-dialog");
            builder.AddComponentParameter(5, "Visible", _visible);
            // Writes the dialog's own visibility changes back into _visible, so closing via the
            // close icon is not undone by the next render.
            builder.AddComponentParameter(6, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _visible = value));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(templateBuilder =>
            {
                templateBuilder.OpenComponent<DialogTemplates>(8);
                templateBuilder.AddAttribute(9, "Header", (RenderFragment)RenderHeader);
                templateBuilder.AddAttribute(12, "Content", (RenderFragment)RenderContent);
                templateBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(10, "<span class=\"fa-sharp-duotone fa-light fa-wand-magic-sparkles pe-2\"></span>Vorgenommene Korrekturen – ");
            builder.AddContent(11, _fileName);
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            // Null when Open got an empty string, when parsing failed, or when the JSON itself was
            // the literal null.
            if (_info == null)
            {
                builder.AddMarkupContent(13, "<div>Keine Korrekturinformationen vorhanden.</div>");
                return;
            }

            // Missing lists are treated as empty, so the count checks below never dereference
            // null.
            var steps = _info.AdjustmentSet?.Steps ?? new List<CsvAdjustmentStep>();
            var manualChanges = _info.ManualChanges ?? new List<CsvManualChange>();

            // When both lists are empty, this message is the only output, because neither section
            // below renders.
            if (steps.Count == 0 && manualChanges.Count == 0)
            {
                builder.AddMarkupContent(14, "<div>Es wurden keine Änderungen dokumentiert.</div>");
            }

            if (steps.Count > 0)
            {
                builder.OpenElement(15, "h6");
                builder.AddAttribute(16, "class", "csv-correction-section");
                builder.AddContent(17, "Suchen / Ersetzen (");
                builder.AddContent(18, steps.Count);
                builder.AddContent(19, ")");
                builder.CloseElement();
                builder.AddMarkupContent(20, "\n");
                builder.OpenElement(21, "ul");
                builder.AddAttribute(22, "class", "csv-correction-list");
                // Steps are listed sorted by their Order value, not by their position in the list.
                foreach (var step in steps.OrderBy(s => s.Order))
                {
                    builder.OpenElement(23, "li");
                    builder.AddContent(24, DescribeStep(step));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            if (manualChanges.Count > 0)
            {
                builder.OpenElement(25, "h6");
                builder.AddAttribute(26, "class", "csv-correction-section");
                builder.AddMarkupContent(27, "Manuelle Änderungen (");
                builder.AddContent(28, manualChanges.Count);
                builder.AddContent(29, ")");
                builder.CloseElement();
                builder.AddMarkupContent(30, "\n");
                builder.OpenElement(31, "ul");
                builder.AddAttribute(32, "class", "csv-correction-list");
                // Manual changes keep the order in which they are stored.
                foreach (var change in manualChanges)
                {
                    builder.OpenElement(33, "li");
                    builder.AddContent(34, DescribeManualChange(change));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Öffnet den Dialog mit den serialisierten Korrekturinformationen einer Datei.
        /// </summary>
        public void Open(string? correctionInfoJson, string fileName)
        {
            _fileName = fileName;
            // Cleared first so that a failed or empty payload never shows the previous file's
            // corrections.
            _info = null;

            if (!string.IsNullOrEmpty(correctionInfoJson))
            {
                try
                {
                    _info = JsonSerializer.Deserialize<CsvCorrectionInfo>(correctionInfoJson);
                }
                catch (Exception ex)
                {
                    // A parse failure is logged and not rethrown, so the dialog still opens and
                    // shows the no-information message.
                    LogService.Log(MMLogLevel.Error, "Korrekturinformationen konnten nicht gelesen werden: " + ex.Message, ex);
                }
            }

            _visible = true;
            // Open is called from outside this component's own event handling, so a re-render has
            // to be requested explicitly for the dialog to appear.
            StateHasChanged();
        }

        /// <summary>
        /// Prefers the column name, quoted. Without a name, it falls back to the one-based index,
        /// e.g. null name with index 2 gives Spalte 3.
        /// </summary>
        private static string ColumnLabel(string? columnName, int columnIndex)
            => string.IsNullOrEmpty(columnName) ? $"Spalte {columnIndex + 1}" : $"\"{columnName}\"";

        private static string DescribeStep(CsvAdjustmentStep step)
        {
            // Any scope other than WholeFile is described as a single column. Index 0 is passed,
            // so a step without a column name is labelled as the first column.
            var target = step.Scope == ReplaceScope.WholeFile ? "ganze Datei" : "Spalte " + ColumnLabel(step.ColumnName, 0);
            var mode = step.IsRegex ? "Regex" : "Text";
            return $"{mode}: \"{step.SearchPattern}\" → \"{step.ReplaceValue}\" ({target})";
        }

        private static string DescribeManualChange(CsvManualChange change)
        {
            var column = ColumnLabel(change.ColumnName, change.ColumnIndex);
            // A CellDelete entry shows only the old value. Every other change type shows the old
            // and the new value.
            return change.Type == CsvManualChangeType.CellDelete
                ? $"Zeile {change.RowNumber}, Spalte {column} gelöscht (Wert: \"{change.OldValue}\")"
                : $"Zeile {change.RowNumber}, Spalte {column}: \"{change.OldValue}\" → \"{change.NewValue}\"";
        }
    }
}
