namespace ObbeVia.Shared.Resources {
    public partial class SfResources {
        
        public static string DocumentEditor_Arabic {
            get {
                return ResourceManager.GetString("DocumentEditor_Arabic", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ArabicLetter {
            get {
                return ResourceManager.GetString("DocumentEditor_ArabicLetter", resourceCulture);
            }
        }
        
        public static string DocumentEditor_At {
            get {
                return ResourceManager.GetString("DocumentEditor_At", resourceCulture);
            }
        }
        
        public static string DocumentEditor_AtLeast {
            get {
                return ResourceManager.GetString("DocumentEditor_AtLeast", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Auto {
            get {
                return ResourceManager.GetString("DocumentEditor_Auto", resourceCulture);
            }
        }
        
        public static string DocumentEditor_AutoFit {
            get {
                return ResourceManager.GetString("DocumentEditor_AutoFit", resourceCulture);
            }
        }
        
        public static string DocumentEditor_AutoFitToContents {
            get {
                return ResourceManager.GetString("DocumentEditor_AutoFitToContents", resourceCulture);
            }
        }
        
        public static string DocumentEditor_AutoFitToWindow {
            get {
                return ResourceManager.GetString("DocumentEditor_AutoFitToWindow", resourceCulture);
            }
        }
        
        public static string DocumentEditor_AvailableStyles {
            get {
                return ResourceManager.GetString("DocumentEditor_AvailableStyles", resourceCulture);
            }
        }
        
        public static string DocumentEditor_B4 {
            get {
                return ResourceManager.GetString("DocumentEditor_B4", resourceCulture);
            }
        }
        
        public static string DocumentEditor_B5 {
            get {
                return ResourceManager.GetString("DocumentEditor_B5", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Bar {
            get {
                return ResourceManager.GetString("DocumentEditor_Bar", resourceCulture);
            }
        }
        
        public static string DocumentEditor_BarTab {
            get {
                return ResourceManager.GetString("DocumentEditor_BarTab", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Before {
            get {
                return ResourceManager.GetString("DocumentEditor_Before", resourceCulture);
            }
        }
        
        public static string DocumentEditor_BeforeText {
            get {
                return ResourceManager.GetString("DocumentEditor_BeforeText", resourceCulture);
            }
        }
        
        public static string DocumentEditor_BodyText {
            get {
                return ResourceManager.GetString("DocumentEditor_BodyText", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Bold {
            get {
                return ResourceManager.GetString("DocumentEditor_Bold", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Bookmark {
            get {
                return ResourceManager.GetString("DocumentEditor_Bookmark", resourceCulture);
            }
        }
        
        public static string DocumentEditor_BookmarkName {
            get {
                return ResourceManager.GetString("DocumentEditor_BookmarkName", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Borders {
            get {
                return ResourceManager.GetString("DocumentEditor_Borders", resourceCulture);
            }
        }
        
        public static string DocumentEditor_BordersAndShading {
            get {
                return ResourceManager.GetString("DocumentEditor_BordersAndShading", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Bottom {
            get {
                return ResourceManager.GetString("DocumentEditor_Bottom", resourceCulture);
            }
        }
        
        public static string DocumentEditor_BottomMargin {
            get {
                return ResourceManager.GetString("DocumentEditor_BottomMargin", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Box {
            get {
                return ResourceManager.GetString("DocumentEditor_Box", resourceCulture);
            }
        }
        
        public static string DocumentEditor_BuildTableOfContentsFrom {
            get {
                return ResourceManager.GetString("DocumentEditor_BuildTableOfContentsFrom", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Bullet {
            get {
                return ResourceManager.GetString("DocumentEditor_Bullet", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Bullets {
            get {
                return ResourceManager.GetString("DocumentEditor_Bullets", resourceCulture);
            }
        }
        
        public static string DocumentEditor_By {
            get {
                return ResourceManager.GetString("DocumentEditor_By", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Cancel {
            get {
                return ResourceManager.GetString("DocumentEditor_Cancel", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Cell {
            get {
                return ResourceManager.GetString("DocumentEditor_Cell", resourceCulture);
            }
        }
        
        public static string DocumentEditor_CellMargins {
            get {
                return ResourceManager.GetString("DocumentEditor_CellMargins", resourceCulture);
            }
        }
        
        public static string DocumentEditor_CellOptions {
            get {
                return ResourceManager.GetString("DocumentEditor_CellOptions", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Center {
            get {
                return ResourceManager.GetString("DocumentEditor_Center", resourceCulture);
            }
        }
        
        public static string DocumentEditor_CenterTab {
            get {
                return ResourceManager.GetString("DocumentEditor_CenterTab", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Change {
            get {
                return ResourceManager.GetString("DocumentEditor_Change", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ChangeAll {
            get {
                return ResourceManager.GetString("DocumentEditor_ChangeAll", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Changes {
            get {
                return ResourceManager.GetString("DocumentEditor_Changes", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Character {
            get {
                return ResourceManager.GetString("DocumentEditor_Character", resourceCulture);
            }
        }
        
        public static string DocumentEditor_CheckBoxEnabled {
            get {
                return ResourceManager.GetString("DocumentEditor_CheckBoxEnabled", resourceCulture);
            }
        }
        
        public static string DocumentEditor_CheckBoxFormField {
            get {
                return ResourceManager.GetString("DocumentEditor_CheckBoxFormField", resourceCulture);
            }
        }
        
        public static string DocumentEditor_CheckBoxSize {
            get {
                return ResourceManager.GetString("DocumentEditor_CheckBoxSize", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Checked {
            get {
                return ResourceManager.GetString("DocumentEditor_Checked", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ChooseLevelToModify {
            get {
                return ResourceManager.GetString("DocumentEditor_ChooseLevelToModify", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Clear {
            get {
                return ResourceManager.GetString("DocumentEditor_Clear", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ClearAll {
            get {
                return ResourceManager.GetString("DocumentEditor_ClearAll", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ClickToFollowLink {
            get {
                return ResourceManager.GetString("DocumentEditor_ClickToFollowLink", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ClickToSeeThisComment {
            get {
                return ResourceManager.GetString("DocumentEditor_ClickToSeeThisComment", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Close {
            get {
                return ResourceManager.GetString("DocumentEditor_Close", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Color {
            get {
                return ResourceManager.GetString("DocumentEditor_Color", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Column {
            get {
                return ResourceManager.GetString("DocumentEditor_Column", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ColumnBreak {
            get {
                return ResourceManager.GetString("DocumentEditor_ColumnBreak", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ColumnRange {
            get {
                return ResourceManager.GetString("DocumentEditor_ColumnRange", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Columns {
            get {
                return ResourceManager.GetString("DocumentEditor_Columns", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Comments {
            get {
                return ResourceManager.GetString("DocumentEditor_Comments", resourceCulture);
            }
        }
        
        public static string DocumentEditor_CommentsOnly {
            get {
                return ResourceManager.GetString("DocumentEditor_CommentsOnly", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ContextualSpacing {
            get {
                return ResourceManager.GetString("DocumentEditor_ContextualSpacing", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ContinueNumbering {
            get {
                return ResourceManager.GetString("DocumentEditor_ContinueNumbering", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Copy {
            get {
                return ResourceManager.GetString("DocumentEditor_Copy", resourceCulture);
            }
        }
        
        public static string DocumentEditor_CopyHyperlink {
            get {
                return ResourceManager.GetString("DocumentEditor_CopyHyperlink", resourceCulture);
            }
        }
        
        public static string DocumentEditor_CreateNewStyle {
            get {
                return ResourceManager.GetString("DocumentEditor_CreateNewStyle", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Custom {
            get {
                return ResourceManager.GetString("DocumentEditor_Custom", resourceCulture);
            }
        }
        
        public static string DocumentEditor_CustomSize {
            get {
                return ResourceManager.GetString("DocumentEditor_CustomSize", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Cut {
            get {
                return ResourceManager.GetString("DocumentEditor_Cut", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DashDot {
            get {
                return ResourceManager.GetString("DocumentEditor_DashDot", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DashDotDot {
            get {
                return ResourceManager.GetString("DocumentEditor_DashDotDot", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DashDotStroked {
            get {
                return ResourceManager.GetString("DocumentEditor_DashDotStroked", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DashLargeGap {
            get {
                return ResourceManager.GetString("DocumentEditor_DashLargeGap", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DashSmallGap {
            get {
                return ResourceManager.GetString("DocumentEditor_DashSmallGap", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Date {
            get {
                return ResourceManager.GetString("DocumentEditor_Date", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DateFormat {
            get {
                return ResourceManager.GetString("DocumentEditor_DateFormat", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Decimal {
            get {
                return ResourceManager.GetString("DocumentEditor_Decimal", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DecimalTab {
            get {
                return ResourceManager.GetString("DocumentEditor_DecimalTab", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DefaultCellMargins {
            get {
                return ResourceManager.GetString("DocumentEditor_DefaultCellMargins", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DefaultCellSpacing {
            get {
                return ResourceManager.GetString("DocumentEditor_DefaultCellSpacing", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DefaultDate {
            get {
                return ResourceManager.GetString("DocumentEditor_DefaultDate", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DefaultNumber {
            get {
                return ResourceManager.GetString("DocumentEditor_DefaultNumber", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DefaultText {
            get {
                return ResourceManager.GetString("DocumentEditor_DefaultText", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DefaultValue {
            get {
                return ResourceManager.GetString("DocumentEditor_DefaultValue", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DefineNewMultilevelList {
            get {
                return ResourceManager.GetString("DocumentEditor_DefineNewMultilevelList", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Delete {
            get {
                return ResourceManager.GetString("DocumentEditor_Delete", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DeleteColumn {
            get {
                return ResourceManager.GetString("DocumentEditor_DeleteColumn", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Deleted {
            get {
                return ResourceManager.GetString("DocumentEditor_Deleted", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DeleteRow {
            get {
                return ResourceManager.GetString("DocumentEditor_DeleteRow", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DeleteTable {
            get {
                return ResourceManager.GetString("DocumentEditor_DeleteTable", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Description {
            get {
                return ResourceManager.GetString("DocumentEditor_Description", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DestinationFormat {
            get {
                return ResourceManager.GetString("DocumentEditor_DestinationFormat", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DifferentFirstPage {
            get {
                return ResourceManager.GetString("DocumentEditor_DifferentFirstPage", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DifferentOddAndEven {
            get {
                return ResourceManager.GetString("DocumentEditor_DifferentOddAndEven", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Direction {
            get {
                return ResourceManager.GetString("DocumentEditor_Direction", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DiscardComment {
            get {
                return ResourceManager.GetString("DocumentEditor_DiscardComment", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Dot {
            get {
                return ResourceManager.GetString("DocumentEditor_Dot", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DoubleStrikethrough {
            get {
                return ResourceManager.GetString("DocumentEditor_DoubleStrikethrough", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DoubleWavy {
            get {
                return ResourceManager.GetString("DocumentEditor_DoubleWavy", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DropDownEnabled {
            get {
                return ResourceManager.GetString("DocumentEditor_DropDownEnabled", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DropDownFormField {
            get {
                return ResourceManager.GetString("DocumentEditor_DropDownFormField", resourceCulture);
            }
        }
        
        public static string DocumentEditor_DropDownItems {
            get {
                return ResourceManager.GetString("DocumentEditor_DropDownItems", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Edit {
            get {
                return ResourceManager.GetString("DocumentEditor_Edit", resourceCulture);
            }
        }
        
        public static string DocumentEditor_EditField {
            get {
                return ResourceManager.GetString("DocumentEditor_EditField", resourceCulture);
            }
        }
        
        public static string DocumentEditor_EditHyperlink {
            get {
                return ResourceManager.GetString("DocumentEditor_EditHyperlink", resourceCulture);
            }
        }
        
        public static string DocumentEditor_EditingRestrictions {
            get {
                return ResourceManager.GetString("DocumentEditor_EditingRestrictions", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Effects {
            get {
                return ResourceManager.GetString("DocumentEditor_Effects", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Emboss3D {
            get {
                return ResourceManager.GetString("DocumentEditor_Emboss3D", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Endnotes {
            get {
                return ResourceManager.GetString("DocumentEditor_Endnotes", resourceCulture);
            }
        }
        
        public static string DocumentEditor_EnforcingProtection {
            get {
                return ResourceManager.GetString("DocumentEditor_EnforcingProtection", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Engrave3D {
            get {
                return ResourceManager.GetString("DocumentEditor_Engrave3D", resourceCulture);
            }
        }
        
        public static string DocumentEditor_EnterFormattingForNumber {
            get {
                return ResourceManager.GetString("DocumentEditor_EnterFormattingForNumber", resourceCulture);
            }
        }
        
        public static string DocumentEditor_EnterNewPassword {
            get {
                return ResourceManager.GetString("DocumentEditor_EnterNewPassword", resourceCulture);
            }
        }
        
        public static string DocumentEditor_EnterUser {
            get {
                return ResourceManager.GetString("DocumentEditor_EnterUser", resourceCulture);
            }
        }
        
        public static string DocumentEditor_EqualColumnWidth {
            get {
                return ResourceManager.GetString("DocumentEditor_EqualColumnWidth", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ErrorInEstablishingConnectionWithWebServer {
            get {
                return ResourceManager.GetString("DocumentEditor_ErrorInEstablishingConnectionWithWebServer", resourceCulture);
            }
        }
        
        public static string DocumentEditor_EvenPageFooter {
            get {
                return ResourceManager.GetString("DocumentEditor_EvenPageFooter", resourceCulture);
            }
        }
        
        public static string DocumentEditor_EvenPageHeader {
            get {
                return ResourceManager.GetString("DocumentEditor_EvenPageHeader", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Everyone {
            get {
                return ResourceManager.GetString("DocumentEditor_Everyone", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Exactly {
            get {
                return ResourceManager.GetString("DocumentEditor_Exactly", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ExceptionsOptional {
            get {
                return ResourceManager.GetString("DocumentEditor_ExceptionsOptional", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Executive {
            get {
                return ResourceManager.GetString("DocumentEditor_Executive", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FieldSettings {
            get {
                return ResourceManager.GetString("DocumentEditor_FieldSettings", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FileName {
            get {
                return ResourceManager.GetString("DocumentEditor_FileName", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Fill {
            get {
                return ResourceManager.GetString("DocumentEditor_Fill", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FillInEnabled {
            get {
                return ResourceManager.GetString("DocumentEditor_FillInEnabled", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Find {
            get {
                return ResourceManager.GetString("DocumentEditor_Find", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FindNextRegionICanEdit {
            get {
                return ResourceManager.GetString("DocumentEditor_FindNextRegionICanEdit", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FirstCapital {
            get {
                return ResourceManager.GetString("DocumentEditor_FirstCapital", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FirstLine {
            get {
                return ResourceManager.GetString("DocumentEditor_FirstLine", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FirstLineIndent {
            get {
                return ResourceManager.GetString("DocumentEditor_FirstLineIndent", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FirstPageFooter {
            get {
                return ResourceManager.GetString("DocumentEditor_FirstPageFooter", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FirstPageHeader {
            get {
                return ResourceManager.GetString("DocumentEditor_FirstPageHeader", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FixedColumnWidth {
            get {
                return ResourceManager.GetString("DocumentEditor_FixedColumnWidth", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FollowNumberWith {
            get {
                return ResourceManager.GetString("DocumentEditor_FollowNumberWith", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Font {
            get {
                return ResourceManager.GetString("DocumentEditor_Font", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FontColor {
            get {
                return ResourceManager.GetString("DocumentEditor_FontColor", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FontStyle {
            get {
                return ResourceManager.GetString("DocumentEditor_FontStyle", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Footer {
            get {
                return ResourceManager.GetString("DocumentEditor_Footer", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Footnotes {
            get {
                return ResourceManager.GetString("DocumentEditor_Footnotes", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ForEast {
            get {
                return ResourceManager.GetString("DocumentEditor_ForEast", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Format {
            get {
                return ResourceManager.GetString("DocumentEditor_Format", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Formatting {
            get {
                return ResourceManager.GetString("DocumentEditor_Formatting", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FormattingRestrictions {
            get {
                return ResourceManager.GetString("DocumentEditor_FormattingRestrictions", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FormatType {
            get {
                return ResourceManager.GetString("DocumentEditor_FormatType", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FormFieldsOnly {
            get {
                return ResourceManager.GetString("DocumentEditor_FormFieldsOnly", resourceCulture);
            }
        }
        
        public static string DocumentEditor_FromEdge {
            get {
                return ResourceManager.GetString("DocumentEditor_FromEdge", resourceCulture);
            }
        }
        
        public static string DocumentEditor_General {
            get {
                return ResourceManager.GetString("DocumentEditor_General", resourceCulture);
            }
        }
        
        public static string DocumentEditor_GoTo {
            get {
                return ResourceManager.GetString("DocumentEditor_GoTo", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Hanging {
            get {
                return ResourceManager.GetString("DocumentEditor_Hanging", resourceCulture);
            }
        }
        
        public static string DocumentEditor_HangingIndent {
            get {
                return ResourceManager.GetString("DocumentEditor_HangingIndent", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Header {
            get {
                return ResourceManager.GetString("DocumentEditor_Header", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Heading {
            get {
                return ResourceManager.GetString("DocumentEditor_Heading", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Heading1 {
            get {
                return ResourceManager.GetString("DocumentEditor_Heading1", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Heading2 {
            get {
                return ResourceManager.GetString("DocumentEditor_Heading2", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Heading3 {
            get {
                return ResourceManager.GetString("DocumentEditor_Heading3", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Heading4 {
            get {
                return ResourceManager.GetString("DocumentEditor_Heading4", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Heading5 {
            get {
                return ResourceManager.GetString("DocumentEditor_Heading5", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Heading6 {
            get {
                return ResourceManager.GetString("DocumentEditor_Heading6", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Heading7 {
            get {
                return ResourceManager.GetString("DocumentEditor_Heading7", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Heading8 {
            get {
                return ResourceManager.GetString("DocumentEditor_Heading8", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Heading9 {
            get {
                return ResourceManager.GetString("DocumentEditor_Heading9", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Headings {
            get {
                return ResourceManager.GetString("DocumentEditor_Headings", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Height {
            get {
                return ResourceManager.GetString("DocumentEditor_Height", resourceCulture);
            }
        }
        
        public static string DocumentEditor_HighlightTheRegionsICanEdit {
            get {
                return ResourceManager.GetString("DocumentEditor_HighlightTheRegionsICanEdit", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Hyperlink {
            get {
                return ResourceManager.GetString("DocumentEditor_Hyperlink", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Ignore {
            get {
                return ResourceManager.GetString("DocumentEditor_Ignore", resourceCulture);
            }
        }
        
        public static string DocumentEditor_IgnoreAll {
            get {
                return ResourceManager.GetString("DocumentEditor_IgnoreAll", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Indentation {
            get {
                return ResourceManager.GetString("DocumentEditor_Indentation", resourceCulture);
            }
        }
        
        public static string DocumentEditor_IndentFromLeft {
            get {
                return ResourceManager.GetString("DocumentEditor_IndentFromLeft", resourceCulture);
            }
        }
        
        public static string DocumentEditor_IndentFromRight {
            get {
                return ResourceManager.GetString("DocumentEditor_IndentFromRight", resourceCulture);
            }
        }
        
        public static string DocumentEditor_IndentsAndSpacing {
            get {
                return ResourceManager.GetString("DocumentEditor_IndentsAndSpacing", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Information {
            get {
                return ResourceManager.GetString("DocumentEditor_Information", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Insert {
            get {
                return ResourceManager.GetString("DocumentEditor_Insert", resourceCulture);
            }
        }
        
        public static string DocumentEditor_InsertAbove {
            get {
                return ResourceManager.GetString("DocumentEditor_InsertAbove", resourceCulture);
            }
        }
        
        public static string DocumentEditor_InsertBelow {
            get {
                return ResourceManager.GetString("DocumentEditor_InsertBelow", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Inserted {
            get {
                return ResourceManager.GetString("DocumentEditor_Inserted", resourceCulture);
            }
        }
        
        public static string DocumentEditor_InsertHyperlink {
            get {
                return ResourceManager.GetString("DocumentEditor_InsertHyperlink", resourceCulture);
            }
        }
        
        public static string DocumentEditor_InsertLeft {
            get {
                return ResourceManager.GetString("DocumentEditor_InsertLeft", resourceCulture);
            }
        }
        
        public static string DocumentEditor_InsertRight {
            get {
                return ResourceManager.GetString("DocumentEditor_InsertRight", resourceCulture);
            }
        }
        
        public static string DocumentEditor_InsertTable {
            get {
                return ResourceManager.GetString("DocumentEditor_InsertTable", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Inset {
            get {
                return ResourceManager.GetString("DocumentEditor_Inset", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Instances {
            get {
                return ResourceManager.GetString("DocumentEditor_Instances", resourceCulture);
            }
        }
        
        public static string DocumentEditor_InvalidFile {
            get {
                return ResourceManager.GetString("DocumentEditor_InvalidFile", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Italic {
            get {
                return ResourceManager.GetString("DocumentEditor_Italic", resourceCulture);
            }
        }
        
        public static string DocumentEditor_ItemsInDropDownList {
            get {
                return ResourceManager.GetString("DocumentEditor_ItemsInDropDownList", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Justify {
            get {
                return ResourceManager.GetString("DocumentEditor_Justify", resourceCulture);
            }
        }
        
        public static string DocumentEditor_KeepLinesTogether {
            get {
                return ResourceManager.GetString("DocumentEditor_KeepLinesTogether", resourceCulture);
            }
        }
        
        public static string DocumentEditor_KeepSource {
            get {
                return ResourceManager.GetString("DocumentEditor_KeepSource", resourceCulture);
            }
        }
        
        public static string DocumentEditor_KeepSourceFormatting {
            get {
                return ResourceManager.GetString("DocumentEditor_KeepSourceFormatting", resourceCulture);
            }
        }
        
        public static string DocumentEditor_KeepWithNext {
            get {
                return ResourceManager.GetString("DocumentEditor_KeepWithNext", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Landscape {
            get {
                return ResourceManager.GetString("DocumentEditor_Landscape", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Layout {
            get {
                return ResourceManager.GetString("DocumentEditor_Layout", resourceCulture);
            }
        }
        
        public static string DocumentEditor_LeadingZero {
            get {
                return ResourceManager.GetString("DocumentEditor_LeadingZero", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Left {
            get {
                return ResourceManager.GetString("DocumentEditor_Left", resourceCulture);
            }
        }
        
        public static string DocumentEditor_LeftIndent {
            get {
                return ResourceManager.GetString("DocumentEditor_LeftIndent", resourceCulture);
            }
        }
        
        public static string DocumentEditor_LeftMargin {
            get {
                return ResourceManager.GetString("DocumentEditor_LeftMargin", resourceCulture);
            }
        }
        
        public static string DocumentEditor_LeftTab {
            get {
                return ResourceManager.GetString("DocumentEditor_LeftTab", resourceCulture);
            }
        }
        
        public static string DocumentEditor_LeftToRight {
            get {
                return ResourceManager.GetString("DocumentEditor_LeftToRight", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Legal {
            get {
                return ResourceManager.GetString("DocumentEditor_Legal", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Letter {
            get {
                return ResourceManager.GetString("DocumentEditor_Letter", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Level {
            get {
                return ResourceManager.GetString("DocumentEditor_Level", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Level1 {
            get {
                return ResourceManager.GetString("DocumentEditor_Level1", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Level2 {
            get {
                return ResourceManager.GetString("DocumentEditor_Level2", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Level3 {
            get {
                return ResourceManager.GetString("DocumentEditor_Level3", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Level4 {
            get {
                return ResourceManager.GetString("DocumentEditor_Level4", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Level5 {
            get {
                return ResourceManager.GetString("DocumentEditor_Level5", resourceCulture);
            }
        }
        
        public static string DocumentEditor_Level6 {
            get {
                return ResourceManager.GetString("DocumentEditor_Level6", resourceCulture);
            }
        }
    }
}
