using ObbeVia.BL.Common;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;

namespace ObbeVia.BL.Common
{
    public static class SectionedMailMerge
    {
        /// <summary>
        /// Separate merging per record is needed when any section uses a distinct first page or
        /// odd/even headers. A single merge pass would lose per-letter header placement. A null
        /// template needs none.
        /// </summary>
        public static bool IsRequired(WordDocument? preparedTemplate)
        {
            if (preparedTemplate == null) return false;
            foreach (WSection section in preparedTemplate.Sections)
            {
                if (section.PageSetup.DifferentFirstPage || section.PageSetup.DifferentOddAndEvenPages)
                {
                    return true;
                }
            }
            return false;
        }

        // Convenience wrapper for templates that need a single mail merge per record.
        public static WordDocument? Execute<TRecord>(Func<WordDocument?> templateFactory, IReadOnlyList<TRecord> records, Action<int>? onRecordMerged = null)
        {
            return Merge(
                templateFactory,
                records,
                (doc, record) =>
                {
                    doc.MailMerge.Execute(new List<TRecord> { record });
                    ConditionalFields.UpdateAfterMerge(doc);
                },
                onRecordMerged);
        }

        // Builds one letter per record from a fresh template, runs the caller's merge step on it and appends it to
        // the output document. The first letter becomes the output itself; every later letter is disposed after import.
        // If anything fails, the output is disposed as well.
        public static WordDocument? Merge<TRecord>(
            Func<WordDocument?> templateFactory,
            IReadOnlyList<TRecord> records,
            Action<WordDocument, TRecord> mergeRecord,
            Action<int>? onRecordMerged = null)
        {
            ArgumentNullException.ThrowIfNull(templateFactory);
            ArgumentNullException.ThrowIfNull(records);
            ArgumentNullException.ThrowIfNull(mergeRecord);

            // With no records the raw template is returned, with fields unmerged. It may be null
            // if the factory returns null.
            if (records.Count == 0)
            {
                return templateFactory();
            }

            WordDocument? output = null;
            SectionBreakCode breakCode = SectionBreakCode.NewPage;

            try
            {
                for (int i = 0; i < records.Count; i++)
                {
                    WordDocument? letter = templateFactory();
                    try
                    {
                        TRecord record = records[i];
                        // The factory is assumed to return a document here. A null letter fails at
                        // the merge.
                        WordDocument current = letter!;
                        MailMergeGuard.Run(() => mergeRecord(current, record));
                        // Numbering is applied before import, so every letter restarts at page 1
                        // within the combined document.
                        ApplyPerLetterPageNumbering(current, current.Sections.Count);

                        if (output == null)
                        {
                            output = current;
                            letter = null; // ownership passes to the output
                            // Keeps imported list definitions cached during the appends, so
                            // numbered lists from each letter resolve consistently. The cache is
                            // switched off again after the loop.
                            output.Settings.MaintainImportedListCache = true;
                            // The first letter's break code is reused for every appended letter.
                            breakCode = ChooseBreakCode(output);
                        }
                        else
                        {
                            // Sets the break on the letter's first section before import, so each
                            // letter starts on a new page, or on an even or odd page.
                            current.Sections[0].BreakCode = breakCode;
                            // Records where the imported sections will begin, so their flags can
                            // be copied onto them.
                            int firstNewSection = output.Sections.Count;
                            output.ImportContent(current, ImportOptions.UseDestinationStyles);
                            // The section flags are copied explicitly after ImportContent. Without
                            // this, appended letters would lose distinct first-page or odd/even
                            // headers.
                            CopySectionFlags(current, output, firstNewSection);
                        }

                        onRecordMerged?.Invoke(i + 1);
                    }
                    finally
                    {
                        letter?.Dispose();
                    }
                }

                // Non-null here because records.Count > 0 guarantees the loop set the output on
                // its first pass.
                output!.Settings.MaintainImportedListCache = false;
                WordDocument final = output;
                output = null; // ownership passes to the caller
                return final;
            }
            finally
            {
                output?.Dispose();
            }
        }

        // Even and odd page breaks of the template are kept; any other break becomes a new page.
        private static SectionBreakCode ChooseBreakCode(WordDocument preparedTemplate)
        {
            if (preparedTemplate.Sections.Count == 0)
            {
                return SectionBreakCode.NewPage;
            }

            SectionBreakCode code = preparedTemplate.Sections[0].BreakCode;
            // Column or continuous breaks would run letters together, so they are replaced by a
            // page break.
            if (code == SectionBreakCode.NewPage || code == SectionBreakCode.EvenPage || code == SectionBreakCode.Oddpage)
            {
                return code;
            }

            return SectionBreakCode.NewPage;
        }

        // Restarts page numbering at 1 at the start of every letter (every sectionsPerRecord sections).
        // For single-section letters, NUMPAGES fields are turned into SECTIONPAGES fields so the page total
        // counts only the pages of the letter itself.
        public static void ApplyPerLetterPageNumbering(WordDocument? doc, int sectionsPerRecord = 1)
        {
            if (doc == null || doc.Sections.Count == 0)
            {
                return;
            }

            // A value of 0 or less is treated as 1, which avoids an infinite loop.
            int step = Math.Max(1, sectionsPerRecord);
            for (int i = 0; i < doc.Sections.Count; i += step)
            {
                WPageSetup setup = doc.Sections[i].PageSetup;
                setup.RestartPageNumbering = true;
                setup.PageStartingNumber = 1;
            }

            // With multi-section letters a section-page total would count only one section, so
            // NUMPAGES is left unchanged there.
            if (step == 1)
            {
                ConvertNumPagesToSectionPages(doc);
            }
        }

        private static void ConvertNumPagesToSectionPages(WordDocument doc)
        {
            // Fields are collected first and changed afterwards, so the child collections are not
            // altered while being enumerated.
            List<WField> numPagesFields = new List<WField>();
            foreach (WParagraph paragraph in TextBodyWalker.CollectParagraphs(doc))
            {
                foreach (Entity child in paragraph.ChildEntities)
                {
                    if (child is WField field && field.FieldType == FieldType.FieldNumPages)
                    {
                        numPagesFields.Add(field);
                    }
                }
            }

            foreach (WField field in numPagesFields)
            {
                field.FieldType = FieldType.FieldSectionPages;
            }
        }

        // Copies the first-page and odd/even header flags of the imported letter's sections onto the appended sections.
        private static void CopySectionFlags(WordDocument source, WordDocument output, int firstNewSection)
        {
            for (int i = firstNewSection; i < output.Sections.Count; i++)
            {
                int sourceIndex = i - firstNewSection;
                // Stops if the output holds more new sections than the source letter, which avoids
                // an index out of range.
                if (sourceIndex >= source.Sections.Count)
                {
                    break;
                }

                WPageSetup src = source.Sections[sourceIndex].PageSetup;
                WPageSetup dst = output.Sections[i].PageSetup;
                dst.DifferentFirstPage = src.DifferentFirstPage;
                dst.DifferentOddAndEvenPages = src.DifferentOddAndEvenPages;
            }
        }
    }
}
