/*
 * Exposes a set of localized UI strings as static read-only properties, each of which looks up one
 * fixed key through the class's ResourceManager, using the class's resourceCulture value as the
 * culture. Every getter is a single call with no caching, checks or fallback text of its own, so
 * each read goes straight to the resource lookup. The keys fall into groups by prefix: the rich
 * text editor, the scheduler, a skeleton label, slider buttons, and a PDF viewer. No getter
 * depends on another, so they can be read in any order and no setup call is needed here beyond
 * what the shared ResourceManager and resourceCulture members provide.
 */
namespace ObbeVia.Shared.Resources
{
    public partial class SfResources
    {
        /// <summary>
        /// Every getter below follows this shape: the string literal passed to GetString is the
        /// only input to the lookup, and the property name itself plays no part at run time.
        /// Renaming the property is safe for the lookup, but changing the literal points it at a
        /// different resource entry. If the literal matches no entry in the resolved resource set,
        /// GetString returns null rather than throwing, so callers receive null for an unknown key.
        /// </summary>
        public static string RichTextEditor_NumberFormatListUpperAlpha
        {
            get
            {
                // The culture argument is read on every access, not captured once. If
                // resourceCulture is later set to another culture, the next read of this property
                // returns that culture's text, while strings already handed out keep the old text.
                // A null culture makes the standard ResourceManager use the current thread's UI
                // culture instead, so in that case the result can differ from thread to thread.
                return ResourceManager.GetString("RichTextEditor_NumberFormatListUpperAlpha", resourceCulture);
            }
        }

        /// <summary>
        /// Culture fallback happens inside GetString, not here. For example, with a culture of
        /// fr-CA, the lookup tries fr-CA resources, then fr, then the neutral resources, and
        /// returns the first entry found for this key. A translation only needs to override the
        /// keys that differ, and untranslated keys still resolve to the neutral text.
        /// </summary>
        public static string RichTextEditor_NumberFormatListUpperRoman
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_NumberFormatListUpperRoman", resourceCulture);
            }
        }

        /// <summary>
        /// A fresh lookup runs on each access because nothing is stored in a field. Code that reads
        /// the same label many times in a tight loop pays for each lookup, so holding the returned
        /// string in a local for the duration of one render keeps the culture consistent and avoids
        /// repeated work.
        /// </summary>
        public static string RichTextEditor_OpenLink
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_OpenLink", resourceCulture);
            }
        }

        /// <summary>
        /// The key comparison is case-sensitive under the ResourceManager default, so
        /// RichTextEditor_OrderedList and a key differing only in letter case would be separate
        /// entries. When adding a resource entry for this property, the spelling and casing in the
        /// resource file must match this literal exactly.
        /// </summary>
        public static string RichTextEditor_OrderedList
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_OrderedList", resourceCulture);
            }
        }

        public static string RichTextEditor_Outdent
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Outdent", resourceCulture);
            }
        }

        /// <summary>
        /// Returned strings are whatever the resource file holds, passed through unchanged. Any
        /// placeholders, markup or surrounding whitespace in the stored value reach the caller as
        /// they are, because this getter does no formatting or trimming.
        /// </summary>
        public static string RichTextEditor_Paste
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Paste", resourceCulture);
            }
        }

        /// <summary>
        /// This key and the one below share the PasteDialog segment and are looked up
        /// independently. Each needs its own entry in each culture's resources; one being present
        /// says nothing about the other, and a missing one yields null for just that property.
        /// </summary>
        public static string RichTextEditor_PasteDialogCancel
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_PasteDialogCancel", resourceCulture);
            }
        }

        public static string RichTextEditor_PasteDialogOk
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_PasteDialogOk", resourceCulture);
            }
        }

        /// <summary>
        /// RichTextEditor_PasteFormat and RichTextEditor_PasteFormatContent are separate keys even
        /// though one is a prefix of the other. The lookup matches whole keys, so an entry under
        /// the shorter key is never returned for the longer one or the other way round.
        /// </summary>
        public static string RichTextEditor_PasteFormat
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_PasteFormat", resourceCulture);
            }
        }

        /// <summary>
        /// Like every other getter here, this property is static and holds no instance state, so it
        /// can be read without creating an SfResources object, from any code that can see the
        /// class.
        /// </summary>
        public static string RichTextEditor_PasteFormatContent
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_PasteFormatContent", resourceCulture);
            }
        }

        public static string RichTextEditor_PlainText
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_PlainText", resourceCulture);
            }
        }

        public static string RichTextEditor_Preview
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Preview", resourceCulture);
            }
        }

        public static string RichTextEditor_Print
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Print", resourceCulture);
            }
        }

        public static string RichTextEditor_Redo
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Redo", resourceCulture);
            }
        }

        public static string RichTextEditor_Remove
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Remove", resourceCulture);
            }
        }

        public static string RichTextEditor_RemoveLink
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_RemoveLink", resourceCulture);
            }
        }

        public static string RichTextEditor_RemoveTable
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_RemoveTable", resourceCulture);
            }
        }

        public static string RichTextEditor_Replace
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Replace", resourceCulture);
            }
        }

        public static string RichTextEditor_Rows
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Rows", resourceCulture);
            }
        }

        /// <summary>
        /// The slash menu keys come in pairs: a short item key and a matching key ending in
        /// Description. The pairing exists only in the naming; each getter performs its own lookup,
        /// so a culture can translate the item text and leave the description to fall back to
        /// neutral text, or the reverse.
        /// </summary>
        public static string RichTextEditor_SlashMenuAudio
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuAudio", resourceCulture);
            }
        }

        /// <summary>
        /// If a translator adds only the Description entry for a culture, this getter returns that
        /// culture's text while RichTextEditor_SlashMenuAudio still resolves through fallback, so
        /// the two strings shown together can come from different cultures.
        /// </summary>
        public static string RichTextEditor_SlashMenuAudioDescription
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuAudioDescription", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuBlockQuote
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuBlockQuote", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuBlockQuoteDescription
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuBlockQuoteDescription", resourceCulture);
            }
        }

        /// <summary>
        /// The item key spells CheckList with a capital L, while the description key below spells
        /// Checklist in lower case. Under the default case-sensitive matching the resource entries
        /// must keep these exact spellings; aligning one literal with the other without renaming
        /// the resource entry would make that getter return null.
        /// </summary>
        public static string RichTextEditor_SlashMenuCheckList
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuCheckList", resourceCulture);
            }
        }

        /// <summary>
        /// This literal must stay exactly as written, including the lower-case l in Checklist,
        /// because the resource entry is found by an exact key match and nothing here normalizes
        /// case.
        /// </summary>
        public static string RichTextEditor_SlashMenuChecklistDescription
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuChecklistDescription", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuCodeBlock
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuCodeBlock", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuCodeBlockDescription
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuCodeBlockDescription", resourceCulture);
            }
        }

        /// <summary>
        /// The four heading levels use keys Heading1 to Heading4, each with its own Description
        /// key, giving eight independent lookups. Adding a fifth level means adding both a new
        /// property pair and the matching entries in every culture that should translate them.
        /// </summary>
        public static string RichTextEditor_SlashMenuHeading1
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuHeading1", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuHeading1Description
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuHeading1Description", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuHeading2
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuHeading2", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuHeading2Description
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuHeading2Description", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuHeading3
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuHeading3", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuHeading3Description
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuHeading3Description", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuHeading4
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuHeading4", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuHeading4Description
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuHeading4Description", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuImage
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuImage", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuImageDescription
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuImageDescription", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuLink
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuLink", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuLinkDescription
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuLinkDescription", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuOrderedList
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuOrderedList", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuOrderedListDescription
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuOrderedListDescription", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuParagraph
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuParagraph", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuParagraphDescription
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuParagraphDescription", resourceCulture);
            }
        }

        /// <summary>
        /// The table slash menu entry and its description resolve independently of the
        /// RichTextEditor_Table keys further down, which are different keys with their own entries
        /// even when the stored texts are alike.
        /// </summary>
        public static string RichTextEditor_SlashMenuTable
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuTable", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuTableDescription
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuTableDescription", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuUnorderedList
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuUnorderedList", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuUnorderedListDescription
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuUnorderedListDescription", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuVideo
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuVideo", resourceCulture);
            }
        }

        public static string RichTextEditor_SlashMenuVideoDescription
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_SlashMenuVideoDescription", resourceCulture);
            }
        }

        /// <summary>
        /// The key is written Sourcecode with a lower-case c in the middle, and the lookup uses it
        /// exactly that way, so the resource entry must use the same casing.
        /// </summary>
        public static string RichTextEditor_Sourcecode
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Sourcecode", resourceCulture);
            }
        }

        public static string RichTextEditor_Strikethrough
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Strikethrough", resourceCulture);
            }
        }

        public static string RichTextEditor_Styles
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Styles", resourceCulture);
            }
        }

        public static string RichTextEditor_Subscript
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Subscript", resourceCulture);
            }
        }

        public static string RichTextEditor_Superscript
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Superscript", resourceCulture);
            }
        }

        /// <summary>
        /// The TableCell keys form a small family whose names differ only after the TableCell
        /// segment. Each is a separate whole-key lookup, so no entry is shared between them and
        /// each culture supplies or omits them one by one.
        /// </summary>
        public static string RichTextEditor_TableCell
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableCell", resourceCulture);
            }
        }

        public static string RichTextEditor_TableCellBackground
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableCellBackground", resourceCulture);
            }
        }

        public static string RichTextEditor_TableCellHorizontalAlign
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableCellHorizontalAlign", resourceCulture);
            }
        }

        public static string RichTextEditor_TableCellHorizontalSplit
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableCellHorizontalSplit", resourceCulture);
            }
        }

        public static string RichTextEditor_TableCellMerge
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableCellMerge", resourceCulture);
            }
        }

        public static string RichTextEditor_TableCellVerticalAlign
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableCellVerticalAlign", resourceCulture);
            }
        }

        public static string RichTextEditor_TableCellVerticalSplit
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableCellVerticalSplit", resourceCulture);
            }
        }

        public static string RichTextEditor_TableColText
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableColText", resourceCulture);
            }
        }

        public static string RichTextEditor_TableColumns
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableColumns", resourceCulture);
            }
        }

        public static string RichTextEditor_TableDialogHeader
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableDialogHeader", resourceCulture);
            }
        }

        public static string RichTextEditor_TableEditHeader
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableEditHeader", resourceCulture);
            }
        }

        public static string RichTextEditor_TableEditProperties
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableEditProperties", resourceCulture);
            }
        }

        public static string RichTextEditor_TableHeader
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableHeader", resourceCulture);
            }
        }

        public static string RichTextEditor_TableHeadingText
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableHeadingText", resourceCulture);
            }
        }

        /// <summary>
        /// The insert column drop-down keys end in Delete, Left and Right; the row family below
        /// ends in After, Before and Delete. The Delete entries of the two families are separate
        /// keys, so changing one stored text leaves the other unchanged.
        /// </summary>
        public static string RichTextEditor_TableInsertColumnDropDownDelete
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableInsertColumnDropDownDelete", resourceCulture);
            }
        }

        public static string RichTextEditor_TableInsertColumnDropDownLeft
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableInsertColumnDropDownLeft", resourceCulture);
            }
        }

        public static string RichTextEditor_TableInsertColumnDropDownRight
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableInsertColumnDropDownRight", resourceCulture);
            }
        }

        /// <summary>
        /// Row insertion labels After and Before are looked up as two keys, and a culture that
        /// supplies only one of them gets fallback text for the other from its parent or neutral
        /// resources.
        /// </summary>
        public static string RichTextEditor_TableInsertRowDropDownAfter
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableInsertRowDropDownAfter", resourceCulture);
            }
        }

        public static string RichTextEditor_TableInsertRowDropDownBefore
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableInsertRowDropDownBefore", resourceCulture);
            }
        }

        public static string RichTextEditor_TableInsertRowDropDownDelete
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableInsertRowDropDownDelete", resourceCulture);
            }
        }

        public static string RichTextEditor_TableRemove
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableRemove", resourceCulture);
            }
        }

        public static string RichTextEditor_TableRows
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableRows", resourceCulture);
            }
        }

        /// <summary>
        /// The table styles drop-down keys, AlternateRows and DashedBorder, are read the same way
        /// as every other key: one call, no caching, null if the key is absent from the resolved
        /// resources.
        /// </summary>
        public static string RichTextEditor_TableStylesDropDownAlternateRows
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableStylesDropDownAlternateRows", resourceCulture);
            }
        }

        public static string RichTextEditor_TableStylesDropDownDashedBorder
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableStylesDropDownDashedBorder", resourceCulture);
            }
        }

        /// <summary>
        /// The vertical align drop-down keys Bottom, Middle and Top are independent lookups and are
        /// listed here by key name, not in the order the words might appear on screen; member order
        /// in the class has no effect on lookup.
        /// </summary>
        public static string RichTextEditor_TableVerticalAlignDropDownBottom
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableVerticalAlignDropDownBottom", resourceCulture);
            }
        }

        public static string RichTextEditor_TableVerticalAlignDropDownMiddle
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableVerticalAlignDropDownMiddle", resourceCulture);
            }
        }

        public static string RichTextEditor_TableVerticalAlignDropDownTop
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableVerticalAlignDropDownTop", resourceCulture);
            }
        }

        public static string RichTextEditor_TableWidth
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TableWidth", resourceCulture);
            }
        }

        public static string RichTextEditor_TextPlaceholder
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_TextPlaceholder", resourceCulture);
            }
        }

        public static string RichTextEditor_Underline
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Underline", resourceCulture);
            }
        }

        public static string RichTextEditor_Undo
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Undo", resourceCulture);
            }
        }

        public static string RichTextEditor_UnorderedList
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_UnorderedList", resourceCulture);
            }
        }

        public static string RichTextEditor_UpperCase
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_UpperCase", resourceCulture);
            }
        }

        /// <summary>
        /// RichTextEditor_Video and the RichTextEditor_Video_ keys below differ by the underscore,
        /// and the key match treats that underscore as part of the key, so
        /// RichTextEditor_Video_Align never resolves to the RichTextEditor_Video entry.
        /// </summary>
        public static string RichTextEditor_Video
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Video", resourceCulture);
            }
        }

        /// <summary>
        /// The Video_ keys with an underscore and the VideoHeader, VideoHeight and VideoWidth keys
        /// without one are two naming patterns in the same set; each literal must match its
        /// resource entry character for character, underscore included.
        /// </summary>
        public static string RichTextEditor_Video_Align
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Video_Align", resourceCulture);
            }
        }

        public static string RichTextEditor_Video_Dimension
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Video_Dimension", resourceCulture);
            }
        }

        public static string RichTextEditor_Video_Display
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Video_Display", resourceCulture);
            }
        }

        public static string RichTextEditor_Video_Remove
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Video_Remove", resourceCulture);
            }
        }

        public static string RichTextEditor_Video_Replace
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Video_Replace", resourceCulture);
            }
        }

        /// <summary>
        /// RichTextEditor_VideoDeviceUploadMessage and RichTextEditor_VideoUploadMessage are
        /// distinct keys whose literals differ only by the Device segment, so each needs its own
        /// resource entry in each culture.
        /// </summary>
        public static string RichTextEditor_VideoDeviceUploadMessage
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_VideoDeviceUploadMessage", resourceCulture);
            }
        }

        public static string RichTextEditor_VideoHeader
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_VideoHeader", resourceCulture);
            }
        }

        public static string RichTextEditor_VideoHeight
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_VideoHeight", resourceCulture);
            }
        }

        public static string RichTextEditor_VideoUploadMessage
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_VideoUploadMessage", resourceCulture);
            }
        }

        public static string RichTextEditor_VideoWidth
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_VideoWidth", resourceCulture);
            }
        }

        public static string RichTextEditor_Viewside
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_Viewside", resourceCulture);
            }
        }

        public static string RichTextEditor_WebUrl
        {
            get
            {
                return ResourceManager.GetString("RichTextEditor_WebUrl", resourceCulture);
            }
        }

        /// <summary>
        /// The Schedule keys start here and use the same lookup as the editor keys, through the
        /// same ResourceManager and the same resourceCulture, so one culture setting governs both
        /// groups at once.
        /// </summary>
        public static string Schedule_AddTitle
        {
            get
            {
                return ResourceManager.GetString("Schedule_AddTitle", resourceCulture);
            }
        }

        public static string Schedule_Agenda
        {
            get
            {
                return ResourceManager.GetString("Schedule_Agenda", resourceCulture);
            }
        }

        public static string Schedule_Alert
        {
            get
            {
                return ResourceManager.GetString("Schedule_Alert", resourceCulture);
            }
        }

        public static string Schedule_AllDay
        {
            get
            {
                return ResourceManager.GetString("Schedule_AllDay", resourceCulture);
            }
        }

        public static string Schedule_BeginFrom
        {
            get
            {
                return ResourceManager.GetString("Schedule_BeginFrom", resourceCulture);
            }
        }

        public static string Schedule_BlockAlert
        {
            get
            {
                return ResourceManager.GetString("Schedule_BlockAlert", resourceCulture);
            }
        }

        /// <summary>
        /// Schedule_Cancel and Schedule_CancelButton are separate keys. A culture can give them
        /// different texts or translate just one; this getter has no link to the other and does not
        /// fall back to it when its own entry is absent.
        /// </summary>
        public static string Schedule_Cancel
        {
            get
            {
                return ResourceManager.GetString("Schedule_Cancel", resourceCulture);
            }
        }

        /// <summary>
        /// If this key is missing from every resource set in the fallback chain, the property
        /// returns null even when Schedule_Cancel exists, because the lookup never substitutes a
        /// similar key.
        /// </summary>
        public static string Schedule_CancelButton
        {
            get
            {
                return ResourceManager.GetString("Schedule_CancelButton", resourceCulture);
            }
        }

        public static string Schedule_Close
        {
            get
            {
                return ResourceManager.GetString("Schedule_Close", resourceCulture);
            }
        }

        public static string Schedule_CreateError
        {
            get
            {
                return ResourceManager.GetString("Schedule_CreateError", resourceCulture);
            }
        }

        public static string Schedule_CreateEvent
        {
            get
            {
                return ResourceManager.GetString("Schedule_CreateEvent", resourceCulture);
            }
        }

        public static string Schedule_Day
        {
            get
            {
                return ResourceManager.GetString("Schedule_Day", resourceCulture);
            }
        }

        public static string Schedule_Delete
        {
            get
            {
                return ResourceManager.GetString("Schedule_Delete", resourceCulture);
            }
        }

        public static string Schedule_DeleteButton
        {
            get
            {
                return ResourceManager.GetString("Schedule_DeleteButton", resourceCulture);
            }
        }

        public static string Schedule_DeleteContent
        {
            get
            {
                return ResourceManager.GetString("Schedule_DeleteContent", resourceCulture);
            }
        }

        public static string Schedule_DeleteEvent
        {
            get
            {
                return ResourceManager.GetString("Schedule_DeleteEvent", resourceCulture);
            }
        }

        /// <summary>
        /// The DeleteMultiple keys are separate from the single-item Delete keys above; the getter
        /// returns the stored text as is, so any count or placeholder in the text has to be filled
        /// in by the caller, since nothing here formats the string.
        /// </summary>
        public static string Schedule_DeleteMultipleContent
        {
            get
            {
                return ResourceManager.GetString("Schedule_DeleteMultipleContent", resourceCulture);
            }
        }

        public static string Schedule_DeleteMultipleEvent
        {
            get
            {
                return ResourceManager.GetString("Schedule_DeleteMultipleEvent", resourceCulture);
            }
        }

        public static string Schedule_DeleteSeries
        {
            get
            {
                return ResourceManager.GetString("Schedule_DeleteSeries", resourceCulture);
            }
        }

        public static string Schedule_DeleteTitle
        {
            get
            {
                return ResourceManager.GetString("Schedule_DeleteTitle", resourceCulture);
            }
        }

        public static string Schedule_Description
        {
            get
            {
                return ResourceManager.GetString("Schedule_Description", resourceCulture);
            }
        }

        public static string Schedule_Edit
        {
            get
            {
                return ResourceManager.GetString("Schedule_Edit", resourceCulture);
            }
        }

        public static string Schedule_EditContent
        {
            get
            {
                return ResourceManager.GetString("Schedule_EditContent", resourceCulture);
            }
        }

        public static string Schedule_EditEvent
        {
            get
            {
                return ResourceManager.GetString("Schedule_EditEvent", resourceCulture);
            }
        }

        public static string Schedule_EditFollowingEvent
        {
            get
            {
                return ResourceManager.GetString("Schedule_EditFollowingEvent", resourceCulture);
            }
        }

        /// <summary>
        /// Several recurrence keys follow (EditRecurrence, EditSeries, EditFollowingEvent and
        /// others); each is a separate lookup and none of them reads or derives from another, even
        /// where the names overlap.
        /// </summary>
        public static string Schedule_EditRecurrence
        {
            get
            {
                return ResourceManager.GetString("Schedule_EditRecurrence", resourceCulture);
            }
        }

        public static string Schedule_EditSeries
        {
            get
            {
                return ResourceManager.GetString("Schedule_EditSeries", resourceCulture);
            }
        }

        public static string Schedule_EditTitle
        {
            get
            {
                return ResourceManager.GetString("Schedule_EditTitle", resourceCulture);
            }
        }

        public static string Schedule_EmptyContainer
        {
            get
            {
                return ResourceManager.GetString("Schedule_EmptyContainer", resourceCulture);
            }
        }

        public static string Schedule_End
        {
            get
            {
                return ResourceManager.GetString("Schedule_End", resourceCulture);
            }
        }

        public static string Schedule_EndAt
        {
            get
            {
                return ResourceManager.GetString("Schedule_EndAt", resourceCulture);
            }
        }

        public static string Schedule_EndTime
        {
            get
            {
                return ResourceManager.GetString("Schedule_EndTime", resourceCulture);
            }
        }

        public static string Schedule_EndTimezone
        {
            get
            {
                return ResourceManager.GetString("Schedule_EndTimezone", resourceCulture);
            }
        }

        /// <summary>
        /// The error keys such as Schedule_InvalidDateError and Schedule_StartEndError only return
        /// text; no validation happens in these getters, and the returned string is the same
        /// whatever date values the caller holds.
        /// </summary>
        public static string Schedule_InvalidDateError
        {
            get
            {
                return ResourceManager.GetString("Schedule_InvalidDateError", resourceCulture);
            }
        }

        public static string Schedule_Location
        {
            get
            {
                return ResourceManager.GetString("Schedule_Location", resourceCulture);
            }
        }

        public static string Schedule_LookForMore
        {
            get
            {
                return ResourceManager.GetString("Schedule_LookForMore", resourceCulture);
            }
        }

        public static string Schedule_Month
        {
            get
            {
                return ResourceManager.GetString("Schedule_Month", resourceCulture);
            }
        }

        public static string Schedule_MonthAgenda
        {
            get
            {
                return ResourceManager.GetString("Schedule_MonthAgenda", resourceCulture);
            }
        }

        public static string Schedule_More
        {
            get
            {
                return ResourceManager.GetString("Schedule_More", resourceCulture);
            }
        }

        public static string Schedule_MoreDetails
        {
            get
            {
                return ResourceManager.GetString("Schedule_MoreDetails", resourceCulture);
            }
        }

        public static string Schedule_MoreEventPopupLabel
        {
            get
            {
                return ResourceManager.GetString("Schedule_MoreEventPopupLabel", resourceCulture);
            }
        }

        public static string Schedule_MoreEvents
        {
            get
            {
                return ResourceManager.GetString("Schedule_MoreEvents", resourceCulture);
            }
        }

        public static string Schedule_NewEvent
        {
            get
            {
                return ResourceManager.GetString("Schedule_NewEvent", resourceCulture);
            }
        }

        /// <summary>
        /// This key is written Schedule_next with a lower-case n, unlike the other Schedule keys.
        /// Lookup is by exact literal, so the resource entry must also be Schedule_next; an entry
        /// named Schedule_Next would not match under case-sensitive lookup and the getter would
        /// return null.
        /// </summary>
        public static string Schedule_next
        {
            get
            {
                return ResourceManager.GetString("Schedule_next", resourceCulture);
            }
        }

        /// <summary>
        /// Schedule_No and Schedule_Yes are looked up separately, so a culture that supplies only
        /// one of them shows a translated word next to fallback text for the other.
        /// </summary>
        public static string Schedule_No
        {
            get
            {
                return ResourceManager.GetString("Schedule_No", resourceCulture);
            }
        }

        public static string Schedule_NoEvents
        {
            get
            {
                return ResourceManager.GetString("Schedule_NoEvents", resourceCulture);
            }
        }

        public static string Schedule_NoRecords
        {
            get
            {
                return ResourceManager.GetString("Schedule_NoRecords", resourceCulture);
            }
        }

        public static string Schedule_NoTitle
        {
            get
            {
                return ResourceManager.GetString("Schedule_NoTitle", resourceCulture);
            }
        }

        public static string Schedule_Occurrence
        {
            get
            {
                return ResourceManager.GetString("Schedule_Occurrence", resourceCulture);
            }
        }

        /// <summary>
        /// Schedule_Ok resolves independently of any editor dialog key with similar wording;
        /// keeping texts in step across groups is a matter for the resource files, since each
        /// getter reads only its own key.
        /// </summary>
        public static string Schedule_Ok
        {
            get
            {
                return ResourceManager.GetString("Schedule_Ok", resourceCulture);
            }
        }

        public static string Schedule_Overlap
        {
            get
            {
                return ResourceManager.GetString("Schedule_Overlap", resourceCulture);
            }
        }

        public static string Schedule_Previous
        {
            get
            {
                return ResourceManager.GetString("Schedule_Previous", resourceCulture);
            }
        }

        public static string Schedule_Recurrence
        {
            get
            {
                return ResourceManager.GetString("Schedule_Recurrence", resourceCulture);
            }
        }

        public static string Schedule_RecurringEvent
        {
            get
            {
                return ResourceManager.GetString("Schedule_RecurringEvent", resourceCulture);
            }
        }

        public static string Schedule_Repeat
        {
            get
            {
                return ResourceManager.GetString("Schedule_Repeat", resourceCulture);
            }
        }

        public static string Schedule_Repeats
        {
            get
            {
                return ResourceManager.GetString("Schedule_Repeats", resourceCulture);
            }
        }

        public static string Schedule_SameDayAlert
        {
            get
            {
                return ResourceManager.GetString("Schedule_SameDayAlert", resourceCulture);
            }
        }

        /// <summary>
        /// Schedule_Save and Schedule_SaveButton follow the same split as the Cancel pair: two
        /// keys, two entries, two lookups, with no substitution between them when one is absent.
        /// </summary>
        public static string Schedule_Save
        {
            get
            {
                return ResourceManager.GetString("Schedule_Save", resourceCulture);
            }
        }

        public static string Schedule_SaveButton
        {
            get
            {
                return ResourceManager.GetString("Schedule_SaveButton", resourceCulture);
            }
        }

        /// <summary>
        /// Schedule_SearchTimezone is one of three timezone keys, alongside Schedule_StartTimezone,
        /// Schedule_EndTimezone and Schedule_Timezone, each read on its own with the current
        /// resourceCulture at the moment of the call.
        /// </summary>
        public static string Schedule_SearchTimezone
        {
            get
            {
                return ResourceManager.GetString("Schedule_SearchTimezone", resourceCulture);
            }
        }

        public static string Schedule_SelectedItems
        {
            get
            {
                return ResourceManager.GetString("Schedule_SelectedItems", resourceCulture);
            }
        }

        public static string Schedule_Series
        {
            get
            {
                return ResourceManager.GetString("Schedule_Series", resourceCulture);
            }
        }

        public static string Schedule_SeriesChangeAlert
        {
            get
            {
                return ResourceManager.GetString("Schedule_SeriesChangeAlert", resourceCulture);
            }
        }

        /// <summary>
        /// Any date or count that belongs in this text is not supplied here; the getter takes no
        /// arguments and returns the stored string exactly as the resource file has it.
        /// </summary>
        public static string Schedule_ShowingEventsUntil
        {
            get
            {
                return ResourceManager.GetString("Schedule_ShowingEventsUntil", resourceCulture);
            }
        }

        public static string Schedule_Start
        {
            get
            {
                return ResourceManager.GetString("Schedule_Start", resourceCulture);
            }
        }

        /// <summary>
        /// Schedule_StartEndError returns only the stored message; the ordering of start and end
        /// values is not checked in this class, and the text is the same whenever the property is
        /// read under the same culture.
        /// </summary>
        public static string Schedule_StartEndError
        {
            get
            {
                return ResourceManager.GetString("Schedule_StartEndError", resourceCulture);
            }
        }

        public static string Schedule_StartTime
        {
            get
            {
                return ResourceManager.GetString("Schedule_StartTime", resourceCulture);
            }
        }

        public static string Schedule_StartTimezone
        {
            get
            {
                return ResourceManager.GetString("Schedule_StartTimezone", resourceCulture);
            }
        }

        public static string Schedule_Subject
        {
            get
            {
                return ResourceManager.GetString("Schedule_Subject", resourceCulture);
            }
        }

        /// <summary>
        /// The five Timeline keys (Day, Week, WorkWeek, Month, Year) are independent entries;
        /// adding another view label means adding both a getter with its literal and a matching
        /// resource entry.
        /// </summary>
        public static string Schedule_TimelineDay
        {
            get
            {
                return ResourceManager.GetString("Schedule_TimelineDay", resourceCulture);
            }
        }

        public static string Schedule_TimelineMonth
        {
            get
            {
                return ResourceManager.GetString("Schedule_TimelineMonth", resourceCulture);
            }
        }

        public static string Schedule_TimelineWeek
        {
            get
            {
                return ResourceManager.GetString("Schedule_TimelineWeek", resourceCulture);
            }
        }

        public static string Schedule_TimelineWorkWeek
        {
            get
            {
                return ResourceManager.GetString("Schedule_TimelineWorkWeek", resourceCulture);
            }
        }

        public static string Schedule_TimelineYear
        {
            get
            {
                return ResourceManager.GetString("Schedule_TimelineYear", resourceCulture);
            }
        }

        public static string Schedule_Timezone
        {
            get
            {
                return ResourceManager.GetString("Schedule_Timezone", resourceCulture);
            }
        }

        public static string Schedule_Title
        {
            get
            {
                return ResourceManager.GetString("Schedule_Title", resourceCulture);
            }
        }

        public static string Schedule_Today
        {
            get
            {
                return ResourceManager.GetString("Schedule_Today", resourceCulture);
            }
        }

        public static string Schedule_Week
        {
            get
            {
                return ResourceManager.GetString("Schedule_Week", resourceCulture);
            }
        }

        public static string Schedule_WeekAgenda
        {
            get
            {
                return ResourceManager.GetString("Schedule_WeekAgenda", resourceCulture);
            }
        }

        public static string Schedule_WorkWeek
        {
            get
            {
                return ResourceManager.GetString("Schedule_WorkWeek", resourceCulture);
            }
        }

        public static string Schedule_WorkWeekAgenda
        {
            get
            {
                return ResourceManager.GetString("Schedule_WorkWeekAgenda", resourceCulture);
            }
        }

        public static string Schedule_WrongPattern
        {
            get
            {
                return ResourceManager.GetString("Schedule_WrongPattern", resourceCulture);
            }
        }

        public static string Schedule_Year
        {
            get
            {
                return ResourceManager.GetString("Schedule_Year", resourceCulture);
            }
        }

        public static string Schedule_YearLabel
        {
            get
            {
                return ResourceManager.GetString("Schedule_YearLabel", resourceCulture);
            }
        }

        public static string Schedule_Yes
        {
            get
            {
                return ResourceManager.GetString("Schedule_Yes", resourceCulture);
            }
        }

        /// <summary>
        /// Skeleton_Label is the only key here with the Skeleton prefix, and it follows the same
        /// rules: exact key match, lookup on each read, null if no resource set in the fallback
        /// chain holds it.
        /// </summary>
        public static string Skeleton_Label
        {
            get
            {
                return ResourceManager.GetString("Skeleton_Label", resourceCulture);
            }
        }

        /// <summary>
        /// The two slider keys, DecrementTitle and IncrementTitle, are separate lookups; a culture
        /// that translates only one leaves the other on fallback text.
        /// </summary>
        public static string Slider_DecrementTitle
        {
            get
            {
                return ResourceManager.GetString("Slider_DecrementTitle", resourceCulture);
            }
        }

        public static string Slider_IncrementTitle
        {
            get
            {
                return ResourceManager.GetString("Slider_IncrementTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The SmartPdfViewer keys are the last group and share the same ResourceManager and
        /// culture as all the groups above, so switching resourceCulture changes these texts
        /// together with the editor and scheduler texts on their next read.
        /// </summary>
        public static string SmartPdfViewer_AIAssistanceToolTip
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_AIAssistanceToolTip", resourceCulture);
            }
        }

        public static string SmartPdfViewer_ApplyRedact
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_ApplyRedact", resourceCulture);
            }
        }

        public static string SmartPdfViewer_CancelRedact
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_CancelRedact", resourceCulture);
            }
        }

        /// <summary>
        /// The key is spelled DisClaimerContent with a capital C in the middle, while
        /// SmartPdfViewer_RedactDisclaimer below uses a lower-case c; each literal must match its
        /// own resource entry exactly, since matching is case-sensitive.
        /// </summary>
        public static string SmartPdfViewer_DisClaimerContent
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_DisClaimerContent", resourceCulture);
            }
        }

        /// <summary>
        /// SmartPdfViewer_NoInformationErrorContent and
        /// SmartPdfViewer_NoInformationErrorContentHeader are separate keys even though one is a
        /// prefix of the other; the whole-key match keeps them apart, so each needs its own entry.
        /// </summary>
        public static string SmartPdfViewer_NoInformationErrorContent
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_NoInformationErrorContent", resourceCulture);
            }
        }

        public static string SmartPdfViewer_NoInformationErrorContentHeader
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_NoInformationErrorContentHeader", resourceCulture);
            }
        }

        /// <summary>
        /// The redact keys here (ApplyRedact, CancelRedact, RedactDisclaimer, RedactHeader,
        /// RedactOptionsHeader, ScanRedact and RedactionToolTip) only supply text; no redaction is
        /// carried out by these getters, which each perform a single string lookup.
        /// </summary>
        public static string SmartPdfViewer_RedactDisclaimer
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_RedactDisclaimer", resourceCulture);
            }
        }

        public static string SmartPdfViewer_RedactHeader
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_RedactHeader", resourceCulture);
            }
        }

        public static string SmartPdfViewer_RedactionToolTip
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_RedactionToolTip", resourceCulture);
            }
        }

        public static string SmartPdfViewer_RedactOptionsHeader
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_RedactOptionsHeader", resourceCulture);
            }
        }

        public static string SmartPdfViewer_ScanRedact
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_ScanRedact", resourceCulture);
            }
        }

        /// <summary>
        /// SmartPdfViewer_SmartFillText is read like every other key; if a maintainer adds keys
        /// after it, each new getter needs the same shape: a static property whose getter passes
        /// its exact key literal and resourceCulture to ResourceManager.GetString.
        /// </summary>
        public static string SmartPdfViewer_SmartFillText
        {
            get
            {
                return ResourceManager.GetString("SmartPdfViewer_SmartFillText", resourceCulture);
            }
        }
    }
}
