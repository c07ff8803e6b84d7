namespace ObbeVia.Shared.Resources {
    public partial class SfResources {
        
        public static string QueryBuilder_NotEmpty {
            get {
                return ResourceManager.GetString("QueryBuilder_NotEmpty", resourceCulture);
            }
        }
        
        public static string QueryBuilder_NotEndsWith {
            get {
                return ResourceManager.GetString("QueryBuilder_NotEndsWith", resourceCulture);
            }
        }

        public static string QueryBuilder_NotEqual {
            get {
                return ResourceManager.GetString("QueryBuilder_NotEqual", resourceCulture);
            }
        }
        
        public static string QueryBuilder_NotIn {
            get {
                return ResourceManager.GetString("QueryBuilder_NotIn", resourceCulture);
            }
        }
        
        public static string QueryBuilder_NotNull {
            get {
                return ResourceManager.GetString("QueryBuilder_NotNull", resourceCulture);
            }
        }
        
        public static string QueryBuilder_NotStartsWith {
            get {
                return ResourceManager.GetString("QueryBuilder_NotStartsWith", resourceCulture);
            }
        }
        
        public static string QueryBuilder_Null {
            get {
                return ResourceManager.GetString("QueryBuilder_Null", resourceCulture);
            }
        }
        
        public static string QueryBuilder_OR {
            get {
                return ResourceManager.GetString("QueryBuilder_OR", resourceCulture);
            }
        }
        
        public static string QueryBuilder_OtherFields {
            get {
                return ResourceManager.GetString("QueryBuilder_OtherFields", resourceCulture);
            }
        }
        
        public static string QueryBuilder_PlaceholderDateRangeValue {
            get {
                return ResourceManager.GetString("QueryBuilder_PlaceholderDateRangeValue", resourceCulture);
            }
        }
        
        public static string QueryBuilder_PlaceholderDateValue {
            get {
                return ResourceManager.GetString("QueryBuilder_PlaceholderDateValue", resourceCulture);
            }
        }
        
        public static string QueryBuilder_PlaceholderValue {
            get {
                return ResourceManager.GetString("QueryBuilder_PlaceholderValue", resourceCulture);
            }
        }
        
        public static string QueryBuilder_Remove {
            get {
                return ResourceManager.GetString("QueryBuilder_Remove", resourceCulture);
            }
        }
        
        public static string QueryBuilder_SelectField {
            get {
                return ResourceManager.GetString("QueryBuilder_SelectField", resourceCulture);
            }
        }
        
        public static string QueryBuilder_SelectOperator {
            get {
                return ResourceManager.GetString("QueryBuilder_SelectOperator", resourceCulture);
            }
        }
        
        public static string QueryBuilder_SelectValue {
            get {
                return ResourceManager.GetString("QueryBuilder_SelectValue", resourceCulture);
            }
        }
        
        public static string QueryBuilder_StartsWith {
            get {
                return ResourceManager.GetString("QueryBuilder_StartsWith", resourceCulture);
            }
        }
        
        public static string QueryBuilder_SummaryViewTitle {
            get {
                return ResourceManager.GetString("QueryBuilder_SummaryViewTitle", resourceCulture);
            }
        }
        
        public static string QueryBuilder_UnlockGroup {
            get {
                return ResourceManager.GetString("QueryBuilder_UnlockGroup", resourceCulture);
            }
        }
        
        public static string QueryBuilder_UnlockRule {
            get {
                return ResourceManager.GetString("QueryBuilder_UnlockRule", resourceCulture);
            }
        }
        
        public static string QueryBuilder_ValidationMessage {
            get {
                return ResourceManager.GetString("QueryBuilder_ValidationMessage", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Count {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Count", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Daily {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Daily", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Days {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Days", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_End {
            get {
                return ResourceManager.GetString("RecurrenceEditor_End", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Every {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Every", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_First {
            get {
                return ResourceManager.GetString("RecurrenceEditor_First", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Fourth {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Fourth", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Last {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Last", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Month {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Month", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_MonthExpander {
            get {
                return ResourceManager.GetString("RecurrenceEditor_MonthExpander", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Monthly {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Monthly", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_MonthPosition {
            get {
                return ResourceManager.GetString("RecurrenceEditor_MonthPosition", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Months {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Months", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_MonthWeek {
            get {
                return ResourceManager.GetString("RecurrenceEditor_MonthWeek", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Never {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Never", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_None {
            get {
                return ResourceManager.GetString("RecurrenceEditor_None", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_On {
            get {
                return ResourceManager.GetString("RecurrenceEditor_On", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_OnDay {
            get {
                return ResourceManager.GetString("RecurrenceEditor_OnDay", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Repeat {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Repeat", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_RepeatEvery {
            get {
                return ResourceManager.GetString("RecurrenceEditor_RepeatEvery", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_RepeatInterval {
            get {
                return ResourceManager.GetString("RecurrenceEditor_RepeatInterval", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Second {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Second", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_SummaryDay {
            get {
                return ResourceManager.GetString("RecurrenceEditor_SummaryDay", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_SummaryMonth {
            get {
                return ResourceManager.GetString("RecurrenceEditor_SummaryMonth", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_SummaryOn {
            get {
                return ResourceManager.GetString("RecurrenceEditor_SummaryOn", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_SummaryRepeat {
            get {
                return ResourceManager.GetString("RecurrenceEditor_SummaryRepeat", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_SummaryTimes {
            get {
                return ResourceManager.GetString("RecurrenceEditor_SummaryTimes", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_SummaryUntil {
            get {
                return ResourceManager.GetString("RecurrenceEditor_SummaryUntil", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_SummaryWeek {
            get {
                return ResourceManager.GetString("RecurrenceEditor_SummaryWeek", resourceCulture);
            }
        }

        public static string RecurrenceEditor_SummaryYear {
            get {
                return ResourceManager.GetString("RecurrenceEditor_SummaryYear", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Third {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Third", resourceCulture);
            }
        }

        public static string RecurrenceEditor_Until {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Until", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Weekly {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Weekly", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Weeks {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Weeks", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_YearExpander {
            get {
                return ResourceManager.GetString("RecurrenceEditor_YearExpander", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Yearly {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Yearly", resourceCulture);
            }
        }
        
        public static string RecurrenceEditor_Years {
            get {
                return ResourceManager.GetString("RecurrenceEditor_Years", resourceCulture);
            }
        }

        public static string RichTextEditor_Align {
            get {
                return ResourceManager.GetString("RichTextEditor_Align", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Alignments {
            get {
                return ResourceManager.GetString("RichTextEditor_Alignments", resourceCulture);
            }
        }

        public static string RichTextEditor_AlignmentsDropDownCenter {
            get {
                return ResourceManager.GetString("RichTextEditor_AlignmentsDropDownCenter", resourceCulture);
            }
        }

        public static string RichTextEditor_AlignmentsDropDownJustify {
            get {
                return ResourceManager.GetString("RichTextEditor_AlignmentsDropDownJustify", resourceCulture);
            }
        }

        public static string RichTextEditor_AlignmentsDropDownLeft {
            get {
                return ResourceManager.GetString("RichTextEditor_AlignmentsDropDownLeft", resourceCulture);
            }
        }

        public static string RichTextEditor_AlignmentsDropDownRight {
            get {
                return ResourceManager.GetString("RichTextEditor_AlignmentsDropDownRight", resourceCulture);
            }
        }

        public static string RichTextEditor_AlternateHeader {
            get {
                return ResourceManager.GetString("RichTextEditor_AlternateHeader", resourceCulture);
            }
        }
        
        public static string RichTextEditor_AltText {
            get {
                return ResourceManager.GetString("RichTextEditor_AltText", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Audio {
            get {
                return ResourceManager.GetString("RichTextEditor_Audio", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Audio_Display {
            get {
                return ResourceManager.GetString("RichTextEditor_Audio_Display", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Audio_Remove {
            get {
                return ResourceManager.GetString("RichTextEditor_Audio_Remove", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Audio_Replace {
            get {
                return ResourceManager.GetString("RichTextEditor_Audio_Replace", resourceCulture);
            }
        }
        
        public static string RichTextEditor_AudioDeviceUploadMessage {
            get {
                return ResourceManager.GetString("RichTextEditor_AudioDeviceUploadMessage", resourceCulture);
            }
        }
        
        public static string RichTextEditor_AudioHeader {
            get {
                return ResourceManager.GetString("RichTextEditor_AudioHeader", resourceCulture);
            }
        }
        
        public static string RichTextEditor_AudioUploadMessage {
            get {
                return ResourceManager.GetString("RichTextEditor_AudioUploadMessage", resourceCulture);
            }
        }
        
        public static string RichTextEditor_BackgroundColor {
            get {
                return ResourceManager.GetString("RichTextEditor_BackgroundColor", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Bold {
            get {
                return ResourceManager.GetString("RichTextEditor_Bold", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Browse {
            get {
                return ResourceManager.GetString("RichTextEditor_Browse", resourceCulture);
            }
        }
        
        public static string RichTextEditor_BulletFormatList {
            get {
                return ResourceManager.GetString("RichTextEditor_BulletFormatList", resourceCulture);
            }
        }
        
        public static string RichTextEditor_BulletFormatListCircle {
            get {
                return ResourceManager.GetString("RichTextEditor_BulletFormatListCircle", resourceCulture);
            }
        }
        
        public static string RichTextEditor_BulletFormatListDisc {
            get {
                return ResourceManager.GetString("RichTextEditor_BulletFormatListDisc", resourceCulture);
            }
        }
        
        public static string RichTextEditor_BulletFormatListNone {
            get {
                return ResourceManager.GetString("RichTextEditor_BulletFormatListNone", resourceCulture);
            }
        }
        
        public static string RichTextEditor_BulletFormatListSquare {
            get {
                return ResourceManager.GetString("RichTextEditor_BulletFormatListSquare", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Caption {
            get {
                return ResourceManager.GetString("RichTextEditor_Caption", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Cellpadding {
            get {
                return ResourceManager.GetString("RichTextEditor_Cellpadding", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Cellspacing {
            get {
                return ResourceManager.GetString("RichTextEditor_Cellspacing", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Checklist {
            get {
                return ResourceManager.GetString("RichTextEditor_Checklist", resourceCulture);
            }
        }
        
        public static string RichTextEditor_CleanFormat {
            get {
                return ResourceManager.GetString("RichTextEditor_CleanFormat", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ClearAll {
            get {
                return ResourceManager.GetString("RichTextEditor_ClearAll", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ClearFormat {
            get {
                return ResourceManager.GetString("RichTextEditor_ClearFormat", resourceCulture);
            }
        }
        
        public static string RichTextEditor_CodeBlock {
            get {
                return ResourceManager.GetString("RichTextEditor_CodeBlock", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Columns {
            get {
                return ResourceManager.GetString("RichTextEditor_Columns", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Copy {
            get {
                return ResourceManager.GetString("RichTextEditor_Copy", resourceCulture);
            }
        }
        
        public static string RichTextEditor_CreateLink {
            get {
                return ResourceManager.GetString("RichTextEditor_CreateLink", resourceCulture);
            }
        }
        
        public static string RichTextEditor_CreateTable {
            get {
                return ResourceManager.GetString("RichTextEditor_CreateTable", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Cut {
            get {
                return ResourceManager.GetString("RichTextEditor_Cut", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Default {
            get {
                return ResourceManager.GetString("RichTextEditor_Default", resourceCulture);
            }
        }
        
        public static string RichTextEditor_DeleteColumn {
            get {
                return ResourceManager.GetString("RichTextEditor_DeleteColumn", resourceCulture);
            }
        }
        
        public static string RichTextEditor_DeleteRow {
            get {
                return ResourceManager.GetString("RichTextEditor_DeleteRow", resourceCulture);
            }
        }
        
        public static string RichTextEditor_DialogCancel {
            get {
                return ResourceManager.GetString("RichTextEditor_DialogCancel", resourceCulture);
            }
        }

        public static string RichTextEditor_DialogImport {
            get {
                return ResourceManager.GetString("RichTextEditor_DialogImport", resourceCulture);
            }
        }
        
        public static string RichTextEditor_DialogInsert {
            get {
                return ResourceManager.GetString("RichTextEditor_DialogInsert", resourceCulture);
            }
        }
        
        public static string RichTextEditor_DialogUpdate {
            get {
                return ResourceManager.GetString("RichTextEditor_DialogUpdate", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Dimension {
            get {
                return ResourceManager.GetString("RichTextEditor_Dimension", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Display {
            get {
                return ResourceManager.GetString("RichTextEditor_Display", resourceCulture);
            }
        }
        
        public static string RichTextEditor_EditAudioHeader {
            get {
                return ResourceManager.GetString("RichTextEditor_EditAudioHeader", resourceCulture);
            }
        }
        
        public static string RichTextEditor_EditImageHeader {
            get {
                return ResourceManager.GetString("RichTextEditor_EditImageHeader", resourceCulture);
            }
        }
        
        public static string RichTextEditor_EditLink {
            get {
                return ResourceManager.GetString("RichTextEditor_EditLink", resourceCulture);
            }
        }
        
        public static string RichTextEditor_EditVideoHeader {
            get {
                return ResourceManager.GetString("RichTextEditor_EditVideoHeader", resourceCulture);
            }
        }
        
        public static string RichTextEditor_EmbedUrl {
            get {
                return ResourceManager.GetString("RichTextEditor_EmbedUrl", resourceCulture);
            }
        }
        
        public static string RichTextEditor_EmbedVideoUploadMessage {
            get {
                return ResourceManager.GetString("RichTextEditor_EmbedVideoUploadMessage", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Export_To_PDF {
            get {
                return ResourceManager.GetString("RichTextEditor_Export_To_PDF", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Export_To_Word {
            get {
                return ResourceManager.GetString("RichTextEditor_Export_To_Word", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FontColor {
            get {
                return ResourceManager.GetString("RichTextEditor_FontColor", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FontName {
            get {
                return ResourceManager.GetString("RichTextEditor_FontName", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FontNameArial {
            get {
                return ResourceManager.GetString("RichTextEditor_FontNameArial", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FontNameGeorgia {
            get {
                return ResourceManager.GetString("RichTextEditor_FontNameGeorgia", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FontNameImpact {
            get {
                return ResourceManager.GetString("RichTextEditor_FontNameImpact", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FontNameSegoeUI {
            get {
                return ResourceManager.GetString("RichTextEditor_FontNameSegoeUI", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FontNameTahoma {
            get {
                return ResourceManager.GetString("RichTextEditor_FontNameTahoma", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FontNameTimesNewRoman {
            get {
                return ResourceManager.GetString("RichTextEditor_FontNameTimesNewRoman", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FontNameVerdana {
            get {
                return ResourceManager.GetString("RichTextEditor_FontNameVerdana", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FontSize {
            get {
                return ResourceManager.GetString("RichTextEditor_FontSize", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatPainter {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatPainter", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Formats {
            get {
                return ResourceManager.GetString("RichTextEditor_Formats", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownCode {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownCode", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownHeading1 {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownHeading1", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownHeading2 {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownHeading2", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownHeading3 {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownHeading3", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownHeading4 {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownHeading4", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownHeading5 {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownHeading5", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownHeading6 {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownHeading6", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownHeading7 {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownHeading7", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownHeading8 {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownHeading8", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownHeading9 {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownHeading9", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownParagraph {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownParagraph", resourceCulture);
            }
        }
        
        public static string RichTextEditor_FormatsDropDownQuotation {
            get {
                return ResourceManager.GetString("RichTextEditor_FormatsDropDownQuotation", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Fullscreen {
            get {
                return ResourceManager.GetString("RichTextEditor_Fullscreen", resourceCulture);
            }
        }
        
        public static string RichTextEditor_HorizontalLine {
            get {
                return ResourceManager.GetString("RichTextEditor_HorizontalLine", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Image {
            get {
                return ResourceManager.GetString("RichTextEditor_Image", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Image_Link_AriaLabel {
            get {
                return ResourceManager.GetString("RichTextEditor_Image_Link_AriaLabel", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageAlternateText {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageAlternateText", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageCaption {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageCaption", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageDeviceUploadMessage {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageDeviceUploadMessage", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageDisplayDropDownBreak {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageDisplayDropDownBreak", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageDisplayDropDownInline {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageDisplayDropDownInline", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageHeader {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageHeader", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageHeight {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageHeight", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageInsertLinkHeader {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageInsertLinkHeader", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageLinkHeader {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageLinkHeader", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageSizeHeader {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageSizeHeader", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageUploadMessage {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageUploadMessage", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageUrl {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageUrl", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImageWidth {
            get {
                return ResourceManager.GetString("RichTextEditor_ImageWidth", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Import_From_Word {
            get {
                return ResourceManager.GetString("RichTextEditor_Import_From_Word", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImportDeviceUploadMessage {
            get {
                return ResourceManager.GetString("RichTextEditor_ImportDeviceUploadMessage", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImportHeader {
            get {
                return ResourceManager.GetString("RichTextEditor_ImportHeader", resourceCulture);
            }
        }
        
        public static string RichTextEditor_ImportUploadMessage {
            get {
                return ResourceManager.GetString("RichTextEditor_ImportUploadMessage", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Indent {
            get {
                return ResourceManager.GetString("RichTextEditor_Indent", resourceCulture);
            }
        }
        
        public static string RichTextEditor_InlineCode {
            get {
                return ResourceManager.GetString("RichTextEditor_InlineCode", resourceCulture);
            }
        }
        
        public static string RichTextEditor_InsertCode {
            get {
                return ResourceManager.GetString("RichTextEditor_InsertCode", resourceCulture);
            }
        }
        
        public static string RichTextEditor_InsertColumnLeft {
            get {
                return ResourceManager.GetString("RichTextEditor_InsertColumnLeft", resourceCulture);
            }
        }
        
        public static string RichTextEditor_InsertColumnRight {
            get {
                return ResourceManager.GetString("RichTextEditor_InsertColumnRight", resourceCulture);
            }
        }
        
        public static string RichTextEditor_InsertLink {
            get {
                return ResourceManager.GetString("RichTextEditor_InsertLink", resourceCulture);
            }
        }
        
        public static string RichTextEditor_InsertRowAfter {
            get {
                return ResourceManager.GetString("RichTextEditor_InsertRowAfter", resourceCulture);
            }
        }
        
        public static string RichTextEditor_InsertRowBefore {
            get {
                return ResourceManager.GetString("RichTextEditor_InsertRowBefore", resourceCulture);
            }
        }
        
        public static string RichTextEditor_InsertTableBtn {
            get {
                return ResourceManager.GetString("RichTextEditor_InsertTableBtn", resourceCulture);
            }
        }
        
        public static string RichTextEditor_InsertTableColumnTitle {
            get {
                return ResourceManager.GetString("RichTextEditor_InsertTableColumnTitle", resourceCulture);
            }
        }
        
        public static string RichTextEditor_InsertTableRowTitle {
            get {
                return ResourceManager.GetString("RichTextEditor_InsertTableRowTitle", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Italic {
            get {
                return ResourceManager.GetString("RichTextEditor_Italic", resourceCulture);
            }
        }
        
        public static string RichTextEditor_JustifyCenter {
            get {
                return ResourceManager.GetString("RichTextEditor_JustifyCenter", resourceCulture);
            }
        }
        
        public static string RichTextEditor_JustifyFull {
            get {
                return ResourceManager.GetString("RichTextEditor_JustifyFull", resourceCulture);
            }
        }
        
        public static string RichTextEditor_JustifyLeft {
            get {
                return ResourceManager.GetString("RichTextEditor_JustifyLeft", resourceCulture);
            }
        }
        
        public static string RichTextEditor_JustifyRight {
            get {
                return ResourceManager.GetString("RichTextEditor_JustifyRight", resourceCulture);
            }
        }
        
        public static string RichTextEditor_KeepFormat {
            get {
                return ResourceManager.GetString("RichTextEditor_KeepFormat", resourceCulture);
            }
        }
        
        public static string RichTextEditor_LineHeight {
            get {
                return ResourceManager.GetString("RichTextEditor_LineHeight", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Link_AriaLabel {
            get {
                return ResourceManager.GetString("RichTextEditor_Link_AriaLabel", resourceCulture);
            }
        }
        
        public static string RichTextEditor_LinkHeader {
            get {
                return ResourceManager.GetString("RichTextEditor_LinkHeader", resourceCulture);
            }
        }
        
        public static string RichTextEditor_LinkOpenInNewWindow {
            get {
                return ResourceManager.GetString("RichTextEditor_LinkOpenInNewWindow", resourceCulture);
            }
        }
        
        public static string RichTextEditor_LinkText {
            get {
                return ResourceManager.GetString("RichTextEditor_LinkText", resourceCulture);
            }
        }
        
        public static string RichTextEditor_LinkTitle {
            get {
                return ResourceManager.GetString("RichTextEditor_LinkTitle", resourceCulture);
            }
        }
        
        public static string RichTextEditor_LinkTooltipLabel {
            get {
                return ResourceManager.GetString("RichTextEditor_LinkTooltipLabel", resourceCulture);
            }
        }
        
        public static string RichTextEditor_LinkUrl {
            get {
                return ResourceManager.GetString("RichTextEditor_LinkUrl", resourceCulture);
            }
        }
        
        public static string RichTextEditor_LinkWebUrl {
            get {
                return ResourceManager.GetString("RichTextEditor_LinkWebUrl", resourceCulture);
            }
        }
        
        public static string RichTextEditor_LowerCase {
            get {
                return ResourceManager.GetString("RichTextEditor_LowerCase", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Maximize {
            get {
                return ResourceManager.GetString("RichTextEditor_Maximize", resourceCulture);
            }
        }
        
        public static string RichTextEditor_MdImageLink {
            get {
                return ResourceManager.GetString("RichTextEditor_MdImageLink", resourceCulture);
            }
        }
        
        public static string RichTextEditor_Minimize {
            get {
                return ResourceManager.GetString("RichTextEditor_Minimize", resourceCulture);
            }
        }
        
        public static string RichTextEditor_NumberFormatList {
            get {
                return ResourceManager.GetString("RichTextEditor_NumberFormatList", resourceCulture);
            }
        }

        public static string RichTextEditor_NumberFormatListLowerAlpha {
            get {
                return ResourceManager.GetString("RichTextEditor_NumberFormatListLowerAlpha", resourceCulture);
            }
        }
        
        public static string RichTextEditor_NumberFormatListLowerGreek {
            get {
                return ResourceManager.GetString("RichTextEditor_NumberFormatListLowerGreek", resourceCulture);
            }
        }
        
        public static string RichTextEditor_NumberFormatListLowerRoman {
            get {
                return ResourceManager.GetString("RichTextEditor_NumberFormatListLowerRoman", resourceCulture);
            }
        }
        
        public static string RichTextEditor_NumberFormatListNone {
            get {
                return ResourceManager.GetString("RichTextEditor_NumberFormatListNone", resourceCulture);
            }
        }
        
        public static string RichTextEditor_NumberFormatListNumber {
            get {
                return ResourceManager.GetString("RichTextEditor_NumberFormatListNumber", resourceCulture);
            }
        }
    }
}
