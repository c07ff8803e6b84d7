/*
 * Deletes a named bookmark's content and the bookmark itself, then removes its start and end
 * paragraphs if they hold only bookmark nodes and whitespace text. The owner paragraphs and their
 * emptiness are captured after the content is deleted but before the bookmark is removed. A
 * paragraph is never removed when it is the only child of its text body.
 */
using Syncfusion.DocIO.DLS;

namespace ObbeVia.BL.Healthy
{
    public static class BookmarkCleanup
    {
        /// <summary>
        /// Deletes the content inside a bookmark and removes the empty paragraphs that held the bookmark nodes.
        /// Returns true when at least one empty paragraph was removed.
        /// </summary>
        public static bool DeleteBookmarkAndEmptyParagraphs(WordDocument document, string bookmarkName)
        {
            Bookmark? bookmark = document.Bookmarks.FindByName(bookmarkName);
            if (bookmark == null)
                return false;

            BookmarksNavigator navigator = new(document);
            navigator.MoveToBookmark(bookmarkName);
            navigator.DeleteBookmarkContent(false);

            WParagraph? startParagraph = bookmark.BookmarkStart?.OwnerParagraph;
            WParagraph? endParagraph = bookmark.BookmarkEnd?.OwnerParagraph;

            bool startWasEmpty = startParagraph != null && IsParagraphEmpty(startParagraph);
            // The end paragraph is tested only when it differs from the start, so a bookmark
            // within one paragraph removes at most one paragraph.
            bool endWasEmpty = endParagraph != null && endParagraph != startParagraph && IsParagraphEmpty(endParagraph);

            document.Bookmarks.Remove(bookmark);

            bool removedAny = false;

            if (startWasEmpty && TryRemoveParagraph(startParagraph!))
                removedAny = true;

            if (endWasEmpty && TryRemoveParagraph(endParagraph!))
                removedAny = true;

            return removedAny;
        }

        private static bool IsParagraphEmpty(WParagraph paragraph)
        {
            foreach (ParagraphItem item in paragraph.Items)
            {
                // Bookmark nodes and whitespace-only text ranges are ignored; any other item, such
                // as a field or image, makes the paragraph non-empty, while a paragraph with no
                // items counts as empty.
                if (item is BookmarkStart or BookmarkEnd)
                    continue;

                if (item is WTextRange textRange && string.IsNullOrWhiteSpace(textRange.Text))
                    continue;

                return false;
            }

            return true;
        }

        private static bool TryRemoveParagraph(WParagraph paragraph)
        {
            WTextBody? owner = paragraph.OwnerTextBody;
            if (owner == null)
                return false;

            // The last remaining child of a text body, such as a cell's only paragraph, is kept,
            // and false is returned so the result counts only actual removals.
            if (owner.ChildEntities.Count <= 1)
                return false;

            owner.ChildEntities.Remove(paragraph);
            return true;
        }
    }
}
