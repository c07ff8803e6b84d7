namespace ObbeVia.Shared.Resources {
    using System;
    
    
    public partial class SfResources {
        
        public static string DocumentEditor_TOC7 {
            get {
                return ResourceManager.GetString("DocumentEditor_TOC7", resourceCulture);
            }
        }
        
        public static string DocumentEditor_TOC8 {
            get {
                return ResourceManager.GetString("DocumentEditor_TOC8", resourceCulture);
            }
        }
        
        public static string DocumentEditor_TOC9 {
            get {
                return ResourceManager.GetString("DocumentEditor_TOC9", resourceCulture);
            }
        }
        
        public static string DocumentEditor_TOCLevel {
            get {
                return ResourceManager.GetString("DocumentEditor_TOCLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tooltip.
        /// </summary>
        public static string DocumentEditor_Tooltip {
            get {
                return ResourceManager.GetString("DocumentEditor_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top.
        /// </summary>
        public static string DocumentEditor_Top {
            get {
                return ResourceManager.GetString("DocumentEditor_Top", resourceCulture);
            }
        }
        
        public static string DocumentEditor_TopMargin {
            get {
                return ResourceManager.GetString("DocumentEditor_TopMargin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Triple.
        /// </summary>
        public static string DocumentEditor_Triple {
            get {
                return ResourceManager.GetString("DocumentEditor_Triple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Two Pages.
        /// </summary>
        public static string DocumentEditor_Two {
            get {
                return ResourceManager.GetString("DocumentEditor_Two", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        public static string DocumentEditor_Type {
            get {
                return ResourceManager.GetString("DocumentEditor_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type your comment.
        /// </summary>
        public static string DocumentEditor_TypeYourComment {
            get {
                return ResourceManager.GetString("DocumentEditor_TypeYourComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TYPE YOUR COMMENT HERE.
        /// </summary>
        public static string DocumentEditor_TypeYourCommentHere {
            get {
                return ResourceManager.GetString("DocumentEditor_TypeYourCommentHere", resourceCulture);
            }
        }
        
        public static string DocumentEditor_UnderlineErrors {
            get {
                return ResourceManager.GetString("DocumentEditor_UnderlineErrors", resourceCulture);
            }
        }
        
        public static string DocumentEditor_UnderlineStyle {
            get {
                return ResourceManager.GetString("DocumentEditor_UnderlineStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Un-posted Comments.
        /// </summary>
        public static string DocumentEditor_UnPostedComments {
            get {
                return ResourceManager.GetString("DocumentEditor_UnPostedComments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DocumentEditor_UnprotectDocument.
        /// </summary>
        public static string DocumentEditor_UnprotectDocument {
            get {
                return ResourceManager.GetString("DocumentEditor_UnprotectDocument", resourceCulture);
            }
        }
        
        public static string DocumentEditor_UnsupportedFormat {
            get {
                return ResourceManager.GetString("DocumentEditor_UnsupportedFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Un-Track.
        /// </summary>
        public static string DocumentEditor_UnTrack {
            get {
                return ResourceManager.GetString("DocumentEditor_UnTrack", resourceCulture);
            }
        }
        
        public static string DocumentEditor_UpdateField {
            get {
                return ResourceManager.GetString("DocumentEditor_UpdateField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change To Uppercase Letters.
        /// </summary>
        public static string DocumentEditor_UpLetter {
            get {
                return ResourceManager.GetString("DocumentEditor_UpLetter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uppercase.
        /// </summary>
        public static string DocumentEditor_Uppercase {
            get {
                return ResourceManager.GetString("DocumentEditor_Uppercase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upper Case Letter.
        /// </summary>
        public static string DocumentEditor_UpperCaseLetter {
            get {
                return ResourceManager.GetString("DocumentEditor_UpperCaseLetter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upper Case Roman.
        /// </summary>
        public static string DocumentEditor_UpperCaseRoman {
            get {
                return ResourceManager.GetString("DocumentEditor_UpperCaseRoman", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change To Upper Case Roman.
        /// </summary>
        public static string DocumentEditor_UpRoman {
            get {
                return ResourceManager.GetString("DocumentEditor_UpRoman", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use Bookmarks.
        /// </summary>
        public static string DocumentEditor_UseBookmarks {
            get {
                return ResourceManager.GetString("DocumentEditor_UseBookmarks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use Hyperlinks instead of Page numbers.
        /// </summary>
        public static string DocumentEditor_UseHyperlinksInsteadOfPageNumbers {
            get {
                return ResourceManager.GetString("DocumentEditor_UseHyperlinksInsteadOfPageNumbers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User.
        /// </summary>
        public static string DocumentEditor_User {
            get {
                return ResourceManager.GetString("DocumentEditor_User", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Users.
        /// </summary>
        public static string DocumentEditor_Users {
            get {
                return ResourceManager.GetString("DocumentEditor_Users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vertical Alignment.
        /// </summary>
        public static string DocumentEditor_VerticalAlignment {
            get {
                return ResourceManager.GetString("DocumentEditor_VerticalAlignment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View.
        /// </summary>
        public static string DocumentEditor_View {
            get {
                return ResourceManager.GetString("DocumentEditor_View", resourceCulture);
            }
        }
        
        public static string DocumentEditor_WeReplacedAll {
            get {
                return ResourceManager.GetString("DocumentEditor_WeReplacedAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Whole Word.
        /// </summary>
        public static string DocumentEditor_WholeWords {
            get {
                return ResourceManager.GetString("DocumentEditor_WholeWords", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Widow / orphan control.
        /// </summary>
        public static string DocumentEditor_WidowControl {
            get {
                return ResourceManager.GetString("DocumentEditor_WidowControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width.
        /// </summary>
        public static string DocumentEditor_Width {
            get {
                return ResourceManager.GetString("DocumentEditor_Width", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width and spacing.
        /// </summary>
        public static string DocumentEditor_WidthAndSpacing {
            get {
                return ResourceManager.GetString("DocumentEditor_WidthAndSpacing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to With.
        /// </summary>
        public static string DocumentEditor_With {
            get {
                return ResourceManager.GetString("DocumentEditor_With", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You may format text only with certain styles.
        /// </summary>
        public static string DocumentEditor_YouMayFormatTextOnlyWithCertainStyles {
            get {
                return ResourceManager.GetString("DocumentEditor_YouMayFormatTextOnlyWithCertainStyles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DocumentEditor_YourPermissions.
        /// </summary>
        public static string DocumentEditor_YourPermissions {
            get {
                return ResourceManager.GetString("DocumentEditor_YourPermissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add / Edit the Footer.
        /// </summary>
        public static string DocumentEditorContainer_AddOrEditTheFooter {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AddOrEditTheFooter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add / Edit the Header.
        /// </summary>
        public static string DocumentEditorContainer_AddOrEditTheHeader {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AddOrEditTheHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Page Numbers.
        /// </summary>
        public static string DocumentEditorContainer_AddPageNumbers {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AddPageNumbers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Bottom.
        /// </summary>
        public static string DocumentEditorContainer_AlignBottom {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AlignBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Center.
        /// </summary>
        public static string DocumentEditorContainer_AlignCenter {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AlignCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Left (Ctrl+L).
        /// </summary>
        public static string DocumentEditorContainer_AlignLeftTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AlignLeftTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alignment.
        /// </summary>
        public static string DocumentEditorContainer_Alignment {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Alignment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Right (Ctrl+R).
        /// </summary>
        public static string DocumentEditorContainer_AlignRightTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AlignRightTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Text.
        /// </summary>
        public static string DocumentEditorContainer_AlignText {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AlignText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align top.
        /// </summary>
        public static string DocumentEditorContainer_Aligntop {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Aligntop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All.
        /// </summary>
        public static string DocumentEditorContainer_All {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All borders.
        /// </summary>
        public static string DocumentEditorContainer_AllBorders {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AllBorders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All Caps.
        /// </summary>
        public static string DocumentEditorContainer_AllCaps {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AllCaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alternate Text.
        /// </summary>
        public static string DocumentEditorContainer_AlternateText {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AlternateText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to aspectRatio.
        /// </summary>
        public static string DocumentEditorContainer_AspectRatio {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_AspectRatio", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_BoldItalicTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_BoldItalicTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bold (Ctrl+B).
        /// </summary>
        public static string DocumentEditorContainer_BoldTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_BoldTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bookmark.
        /// </summary>
        public static string DocumentEditorContainer_Bookmark {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Bookmark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Border Color.
        /// </summary>
        public static string DocumentEditorContainer_BorderColor {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_BorderColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Border Style.
        /// </summary>
        public static string DocumentEditorContainer_BorderStyle {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_BorderStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Border Width.
        /// </summary>
        public static string DocumentEditorContainer_BorderWidth {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_BorderWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bottom.
        /// </summary>
        public static string DocumentEditorContainer_Bottom {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Bottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bottom Border.
        /// </summary>
        public static string DocumentEditorContainer_BottomBorder {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_BottomBorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Break.
        /// </summary>
        public static string DocumentEditorContainer_Break {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Break", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bullets.
        /// </summary>
        public static string DocumentEditorContainer_Bullets {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Bullets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to By URL.
        /// </summary>
        public static string DocumentEditorContainer_ByURL {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ByURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string DocumentEditorContainer_Cancel {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Capitalize Each Word.
        /// </summary>
        public static string DocumentEditorContainer_CapitalizeEachWord {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_CapitalizeEachWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cell.
        /// </summary>
        public static string DocumentEditorContainer_Cell {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Cell", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cell Margin.
        /// </summary>
        public static string DocumentEditorContainer_CellMargin {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_CellMargin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Centered (Ctrl+E).
        /// </summary>
        public static string DocumentEditorContainer_CenterTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_CenterTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Changecase.
        /// </summary>
        public static string DocumentEditorContainer_Changecase {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Changecase", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_CheckBox {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_CheckBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear All Formatting.
        /// </summary>
        public static string DocumentEditorContainer_ClearAllFormatting {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ClearAllFormatting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column.
        /// </summary>
        public static string DocumentEditorContainer_Column {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Column", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column Break.
        /// </summary>
        public static string DocumentEditorContainer_ColumnBreak {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ColumnBreak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Columns.
        /// </summary>
        public static string DocumentEditorContainer_Columns {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Columns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Comments.
        /// </summary>
        public static string DocumentEditorContainer_Comments {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Comments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The comments cannot be recovered if you continue with this action..
        /// </summary>
        public static string DocumentEditorContainer_CommentsCloseContent {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_CommentsCloseContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discard comments.
        /// </summary>
        public static string DocumentEditorContainer_CommentsCloseHeader {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_CommentsCloseHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create a new document.
        /// </summary>
        public static string DocumentEditorContainer_CreateANewDocument {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_CreateANewDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create Hyperlink.
        /// </summary>
        public static string DocumentEditorContainer_CreateHyperlink {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_CreateHyperlink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current Page Number.
        /// </summary>
        public static string DocumentEditorContainer_CurrentPageNumber {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_CurrentPageNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Decrease Indent.
        /// </summary>
        public static string DocumentEditorContainer_DecreaseIndent {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DecreaseIndent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default tab stops.
        /// </summary>
        public static string DocumentEditorContainer_DefaultTabStops {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DefaultTabStops", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete Columns.
        /// </summary>
        public static string DocumentEditorContainer_DeleteColumns {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DeleteColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete Rows.
        /// </summary>
        public static string DocumentEditorContainer_DeleteRows {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DeleteRows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Different First Page.
        /// </summary>
        public static string DocumentEditorContainer_DifferentFirstPage {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DifferentFirstPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Different header and footer for first page.
        /// </summary>
        public static string DocumentEditorContainer_DifferentHeaderAndFooterForFirstPage {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DifferentHeaderAndFooterForFirstPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Different header and footer for odd and even pages.
        /// </summary>
        public static string DocumentEditorContainer_DifferentHeaderAndFooterForOddAndEvenPages {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DifferentHeaderAndFooterForOddAndEvenPages", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_DifferentOddAndEvenPages {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DifferentOddAndEvenPages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discard comments.
        /// </summary>
        public static string DocumentEditorContainer_DiscardComments {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DiscardComments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distance from bottom of page to bottom of footer.
        /// </summary>
        public static string DocumentEditorContainer_DistanceFromBottomOfThePageToBottomOfTheFooter {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DistanceFromBottomOfThePageToBottomOfTheFooter", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_DistanceFromTopOfThePageToTopOfTheHeader {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DistanceFromTopOfThePageToTopOfTheHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Double.
        /// </summary>
        public static string DocumentEditorContainer_Double {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Double", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dropdown Field.
        /// </summary>
        public static string DocumentEditorContainer_DropDown {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_DropDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Endnote.
        /// </summary>
        public static string DocumentEditorContainer_Endnote_Tooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Endnote_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error in establishing connection with web server,.
        /// </summary>
        public static string DocumentEditorContainer_ErrorInEstablishingConnectionWithWebServer {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ErrorInEstablishingConnectionWithWebServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill.
        /// </summary>
        public static string DocumentEditorContainer_Fill {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Fill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill Color.
        /// </summary>
        public static string DocumentEditorContainer_FillColor {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_FillColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filling in Forms.
        /// </summary>
        public static string DocumentEditorContainer_FillingInForms {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_FillingInForms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FIND(Ctrl+F).
        /// </summary>
        public static string DocumentEditorContainer_Find {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Find", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find.
        /// </summary>
        public static string DocumentEditorContainer_FindText {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_FindText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fit one page.
        /// </summary>
        public static string DocumentEditorContainer_FitOnePage {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_FitOnePage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fit page width.
        /// </summary>
        public static string DocumentEditorContainer_FitPageWidth {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_FitPageWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Font.
        /// </summary>
        public static string DocumentEditorContainer_Font {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Font", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Font color.
        /// </summary>
        public static string DocumentEditorContainer_FontColor {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_FontColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Font size.
        /// </summary>
        public static string DocumentEditorContainer_FontSize {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_FontSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Footer.
        /// </summary>
        public static string DocumentEditorContainer_Footer {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Footer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Footer from bottom.
        /// </summary>
        public static string DocumentEditorContainer_FooterFromBottom {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_FooterFromBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Footnote.
        /// </summary>
        public static string DocumentEditorContainer_Footnote_Tooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Footnote_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Form fields.
        /// </summary>
        public static string DocumentEditorContainer_FormFields {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_FormFields", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to h.
        /// </summary>
        public static string DocumentEditorContainer_H {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_H", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Header.
        /// </summary>
        public static string DocumentEditorContainer_Header {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Header &amp; Footer.
        /// </summary>
        public static string DocumentEditorContainer_HeaderAndFooter {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_HeaderAndFooter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Header from top.
        /// </summary>
        public static string DocumentEditorContainer_HeaderFromTop {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_HeaderFromTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HEADING 1.
        /// </summary>
        public static string DocumentEditorContainer_HEADING1 {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_HEADING1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HEADING 2.
        /// </summary>
        public static string DocumentEditorContainer_HEADING2 {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_HEADING2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HEADING 3.
        /// </summary>
        public static string DocumentEditorContainer_HEADING3 {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_HEADING3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Headings.
        /// </summary>
        public static string DocumentEditorContainer_Headings {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Headings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Height.
        /// </summary>
        public static string DocumentEditorContainer_Height {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide Properties Pane.
        /// </summary>
        public static string DocumentEditorContainer_HidePropertiesPane {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_HidePropertiesPane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert picture.
        /// </summary>
        public static string DocumentEditorContainer_Image {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Increase Indent.
        /// </summary>
        public static string DocumentEditorContainer_IncreaseIndent {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_IncreaseIndent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to information.
        /// </summary>
        public static string DocumentEditorContainer_Information {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert.
        /// </summary>
        public static string DocumentEditorContainer_Insert {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Insert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Endnote.
        /// </summary>
        public static string DocumentEditorContainer_Insert_Endnote {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Insert_Endnote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Footnote.
        /// </summary>
        public static string DocumentEditorContainer_Insert_Footnote {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Insert_Footnote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert a bookmark in a specific place in this document.
        /// </summary>
        public static string DocumentEditorContainer_InsertABookmarkInASpecificPlaceInThisDocument {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_InsertABookmarkInASpecificPlaceInThisDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert a table into the document.
        /// </summary>
        public static string DocumentEditorContainer_InsertATableIntoTheDocument {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_InsertATableIntoTheDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Columns to the Left.
        /// </summary>
        public static string DocumentEditorContainer_InsertColumnsToTheLeft {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_InsertColumnsToTheLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Columns to the Right.
        /// </summary>
        public static string DocumentEditorContainer_InsertColumnsToTheRight {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_InsertColumnsToTheRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert inline picture from a file.
        /// </summary>
        public static string DocumentEditorContainer_InsertInlinePictureFromAFile {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_InsertInlinePictureFromAFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert or Delete.
        /// </summary>
        public static string DocumentEditorContainer_InsertOrDelete {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_InsertOrDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Rows Above.
        /// </summary>
        public static string DocumentEditorContainer_InsertRowsAbove {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_InsertRowsAbove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Rows Below.
        /// </summary>
        public static string DocumentEditorContainer_InsertRowsBelow {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_InsertRowsBelow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inside Borders.
        /// </summary>
        public static string DocumentEditorContainer_InsideBorders {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_InsideBorders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inside Horizontal Border.
        /// </summary>
        public static string DocumentEditorContainer_InsideHorizontalBorder {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_InsideHorizontalBorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inside Vertical Border.
        /// </summary>
        public static string DocumentEditorContainer_InsideVerticalBorder {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_InsideVerticalBorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Italic (Ctrl+I).
        /// </summary>
        public static string DocumentEditorContainer_ItalicTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ItalicTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Justify (Ctrl+J).
        /// </summary>
        public static string DocumentEditorContainer_JustifyTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_JustifyTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to KEEP editing.
        /// </summary>
        public static string DocumentEditorContainer_KeepEditing {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_KeepEditing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Leader.
        /// </summary>
        public static string DocumentEditorContainer_Leader {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Leader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left.
        /// </summary>
        public static string DocumentEditorContainer_Left {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Left", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left Border.
        /// </summary>
        public static string DocumentEditorContainer_LeftBorder {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_LeftBorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Levels.
        /// </summary>
        public static string DocumentEditorContainer_Levels {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Levels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line Spacing.
        /// </summary>
        public static string DocumentEditorContainer_LineSpacing {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_LineSpacing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link.
        /// </summary>
        public static string DocumentEditorContainer_Link {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Link", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link to previous pages.
        /// </summary>
        public static string DocumentEditorContainer_LinkToPreviousPages {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_LinkToPreviousPages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Local Clipboard.
        /// </summary>
        public static string DocumentEditorContainer_LocalClipboard {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_LocalClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lowercase.
        /// </summary>
        public static string DocumentEditorContainer_Lowercase {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Lowercase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage Styles.
        /// </summary>
        public static string DocumentEditorContainer_ManageStyles {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ManageStyles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge Cells.
        /// </summary>
        public static string DocumentEditorContainer_MergeCells {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_MergeCells", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        public static string DocumentEditorContainer_New {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_New", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Comment.
        /// </summary>
        public static string DocumentEditorContainer_NewComment {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_NewComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string DocumentEditorContainer_No {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Border.
        /// </summary>
        public static string DocumentEditorContainer_NoBorder {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_NoBorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Numbering.
        /// </summary>
        public static string DocumentEditorContainer_Numbering {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Numbering", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of heading or outline levels to be shown in table of contents.
        /// </summary>
        public static string DocumentEditorContainer_NumberOfHeadingOrOutlineLevelsToBeShownInTableOfContents {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_NumberOfHeadingOrOutlineLevelsToBeShownInTableOfContents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to of.
        /// </summary>
        public static string DocumentEditorContainer_Of {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Of", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ok.
        /// </summary>
        public static string DocumentEditorContainer_Ok {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        public static string DocumentEditorContainer_Open {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open a document.
        /// </summary>
        public static string DocumentEditorContainer_OpenADocument {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_OpenADocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open the page setup dialog.
        /// </summary>
        public static string DocumentEditorContainer_OpenThePageSetupDialog {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_OpenThePageSetupDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options.
        /// </summary>
        public static string DocumentEditorContainer_Options {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Options", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outside Borders.
        /// </summary>
        public static string DocumentEditorContainer_OutsideBorders {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_OutsideBorders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to page.
        /// </summary>
        public static string DocumentEditorContainer_Page {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page Break.
        /// </summary>
        public static string DocumentEditorContainer_PageBreak {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_PageBreak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page breaks.
        /// </summary>
        public static string DocumentEditorContainer_PageBreaks {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_PageBreaks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page Number.
        /// </summary>
        public static string DocumentEditorContainer_PageNumber {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_PageNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page Setup.
        /// </summary>
        public static string DocumentEditorContainer_PageSetup {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_PageSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paragraph.
        /// </summary>
        public static string DocumentEditorContainer_Paragraph {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Paragraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Position.
        /// </summary>
        public static string DocumentEditorContainer_Position {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Position", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print Layout.
        /// </summary>
        public static string DocumentEditorContainer_PrintLayout {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_PrintLayout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Protections.
        /// </summary>
        public static string DocumentEditorContainer_Protections {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Protections", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provide an overview of your document by adding a Table of Contents.
        /// </summary>
        public static string DocumentEditorContainer_ProvideAnOverviewOfYourDocumentByAddingATableOfContents {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ProvideAnOverviewOfYourDocumentByAddingATableOfContents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read only.
        /// </summary>
        public static string DocumentEditorContainer_ReadOnly {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to REDO.
        /// </summary>
        public static string DocumentEditorContainer_Redo {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Redo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Redo(Ctrl+Y).
        /// </summary>
        public static string DocumentEditorContainer_RedoTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_RedoTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Regular (Alt+R).
        /// </summary>
        public static string DocumentEditorContainer_RegularTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_RegularTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignore.
        /// </summary>
        public static string DocumentEditorContainer_RemovedIgnore {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_RemovedIgnore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignore Exceptions.
        /// </summary>
        public static string DocumentEditorContainer_RemovedIgnoreExceptions {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_RemovedIgnoreExceptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restrict Editing.
        /// </summary>
        public static string DocumentEditorContainer_RestrictEditing {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_RestrictEditing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Right.
        /// </summary>
        public static string DocumentEditorContainer_Right {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Right", resourceCulture);
            }
        }
    }
}
