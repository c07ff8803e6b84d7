/*
 * Removes the Begin and End group merge fields for Aerzte from a Syncfusion DocIO Word document.
 * Remove looks up each marker separately, searching sections in order and walking paragraphs, the
 * text boxes inside them, and table cells recursively. The first merge field whose code contains
 * the marker is deleted together with the items up to its field-end mark. A paragraph left with no
 * items is then dropped. Only the first match of each marker is removed per call.
 */
using Syncfusion.DocIO.DLS;

namespace ObbeVia.BL.Doctors
{
    /// <summary>
    /// Removes legacy Begin/End group merge fields used in doctor templates.
    /// </summary>
    public static class AerzteGroupMarkers
    {
        public const string BeginField = "BeginGroup:Aerzte";
        public const string EndField = "EndGroup:Aerzte";

        public static bool Remove(WordDocument doc)
        {
            bool changed = false;

            if (doc == null)
                return false;

            // The |= operator runs both removals even if the first one succeeds, so the result is
            // true when either marker was found.
            changed |= RemoveMarker(doc, BeginField);
            changed |= RemoveMarker(doc, EndField);

            return changed;
        }

        private static bool RemoveMarker(WordDocument doc, string marker)
        {
            WMergeField? merge = FindMergeField(doc, marker);
            if (merge == null)
                return false;

            RemoveFieldRun(merge);
            return true;
        }

        private static void RemoveFieldRun(WMergeField field)
        {
            WParagraph? paragraph = field.OwnerParagraph;
            if (paragraph == null) return;

            EntityCollection items = paragraph.ChildEntities;
            int start = items.IndexOf(field);
            if (start < 0) return;

            int end = start;

            // This finds the first FieldEnd mark after the merge field. If there is none, end
            // stays equal to start and only the merge field item itself is removed.
            for (int i = start + 1; i < items.Count; i++)
            {
                if (items[i] is WFieldMark fieldMark && fieldMark.Type == FieldMarkType.FieldEnd)
                {
                    end = i;
                    break;
                }
            }

            // Removal runs backwards so the indexes of items not yet removed stay valid; for
            // example, with start 2 and end 5 it removes 5, 4, 3 and then 2.
            for (int i = end; i >= start; i--)
                items.RemoveAt(i);

            // Only a paragraph with no items left is removed, and only when it has an owning text
            // body.
            if (items.Count == 0)
            {
                WTextBody? body = paragraph.OwnerTextBody;
                body?.ChildEntities.Remove(paragraph);
            }
        }

        internal static bool IsGroupMarker(WMergeField field, string marker)
        {
            string fieldCode = field.FieldCode ?? string.Empty;
            // The match is a case-insensitive substring test, so a field code with extra switches,
            // or with a longer name that contains the marker, also matches; a null field code
            // never matches.
            return fieldCode.IndexOf(marker, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static WMergeField? FindMergeField(WordDocument doc, string marker)
        {
            foreach (WSection section in doc.Sections)
            {
                var found = FindInTextBody(section.Body, marker);
                if (found != null) return found;
            }
            return null;
        }

        internal static WMergeField? FindInTextBody(WTextBody body, string marker)
        {
            // The search is depth-first in document order and returns the first hit. Text boxes
            // nested in paragraphs and table cells, which are themselves text bodies, are searched
            // recursively.
            foreach (Entity entity in body.ChildEntities)
            {
                if (entity is WParagraph paragraph)
                {
                    foreach (Entity child in paragraph.ChildEntities)
                    {
                        if (child is WMergeField field && IsGroupMarker(field, marker))
                            return field;

                        if (child is WTextBox textBox)
                        {
                            var found = FindInTextBody(textBox.TextBoxBody, marker);
                            if (found != null) return found;
                        }
                    }
                }
                else if (entity is WTable table)
                {
                    foreach (WTableRow row in table.Rows)
                    {
                        foreach (WTableCell cell in row.Cells)
                        {
                            var found = FindInTextBody(cell, marker);
                            if (found != null) return found;
                        }
                    }
                }
            }

            return null;
        }
    }
}
