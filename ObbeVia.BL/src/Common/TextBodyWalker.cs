using Syncfusion.DocIO.DLS;

namespace ObbeVia.BL.Common
{
    /// <summary>
    /// Sammelt alle Textabsätze eines DocIO-Textkörpers, auch solche hinter Konstrukten,
    /// die DocIO nicht direkt als Kindabsätze dieses Körpers führt:
    /// • Tabellenzellen (WTable),
    /// • Absatz-Inhaltssteuerungen (BlockContentControl),
    /// • Textfelder, Formen, Inline-Inhaltssteuerungen und Fußnoten innerhalb von Absätzen.
    /// </summary>
    public static class TextBodyWalker
    {
        /// <summary>Alle Textabsätze des Körpers samt aller weiter verschachtelten Absätze als flache Liste.</summary>
        public static List<WParagraph> CollectParagraphs(WTextBody body)
        {
            var found = new List<WParagraph>();
            CollectParagraphs(body, found);
            return found;
        }

        /// <summary>Alle Textabsätze aller Abschnitte des Dokuments als flache Liste.</summary>
        public static List<WParagraph> CollectParagraphs(WordDocument doc)
        {
            var found = new List<WParagraph>();
            foreach (WSection section in doc.Sections)
                CollectParagraphs(section.Body, found);
            return found;
        }

        private static void CollectParagraphs(WTextBody? body, List<WParagraph> found)
        {
            if (body == null)
                return;
            foreach (Entity child in body.ChildEntities)
            {
                if (child is WParagraph paragraph)
                {
                    found.Add(paragraph);
                    // Elemente des Absatzes nach weiteren eingebetteten Textkörpern durchsuchen.
                    foreach (Entity paragraphItem in paragraph.ChildEntities)
                        CollectParagraphsInItem(paragraphItem, found);
                }
                else if (child is WTable table)
                    foreach (WTableRow row in table.Rows)
                        foreach (WTableCell cell in row.Cells)
                            CollectParagraphs(cell, found);
                else if (child is BlockContentControl blockControl)
                    CollectParagraphs(blockControl.TextBody, found);
            }
        }

        private static void CollectParagraphsInItem(Entity item, List<WParagraph> found)
        {
            switch (item)
            {
                case WTextBox textBox:
                    CollectParagraphs(textBox.TextBoxBody, found);
                    break;
                case Shape shape:
                    CollectParagraphs(shape.TextBody, found);
                    break;
                case InlineContentControl inlineControl:
                    // Inline content controls contain paragraph items, not a text body, so their
                    // items are searched by the same item walk.
                    foreach (Entity inlineItem in inlineControl.ParagraphItems)
                        CollectParagraphsInItem(inlineItem, found);
                    break;
                case WFootnote footnote:
                    CollectParagraphs(footnote.TextBody, found);
                    break;
            }
        }
    }
}
