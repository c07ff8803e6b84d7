namespace ObbeVia.Shared.Resources {
    public partial class SfResources {
        
        public static string SmartPdfViewer_SmartFillToolTip {
            get {
                return ResourceManager.GetString("SmartPdfViewer_SmartFillToolTip", resourceCulture);
            }
        }
        
        public static string SmartPdfViewer_TimeOutErrorContent {
            get {
                return ResourceManager.GetString("SmartPdfViewer_TimeOutErrorContent", resourceCulture);
            }
        }
        
        public static string SmartPdfViewer_TimeOutErrorHeader {
            get {
                return ResourceManager.GetString("SmartPdfViewer_TimeOutErrorHeader", resourceCulture);
            }
        }
        
        public static string SpeechToText_Aborted_Error {
            get {
                return ResourceManager.GetString("SpeechToText_Aborted_Error", resourceCulture);
            }
        }
        
        public static string SpeechToText_AudioCapture_Error {
            get {
                return ResourceManager.GetString("SpeechToText_AudioCapture_Error", resourceCulture);
            }
        }
        
        public static string SpeechToText_Default_Error {
            get {
                return ResourceManager.GetString("SpeechToText_Default_Error", resourceCulture);
            }
        }
        
        public static string SpeechToText_Network_Error {
            get {
                return ResourceManager.GetString("SpeechToText_Network_Error", resourceCulture);
            }
        }
        
        public static string SpeechToText_NoSpeech_Error {
            get {
                return ResourceManager.GetString("SpeechToText_NoSpeech_Error", resourceCulture);
            }
        }
        
        public static string SpeechToText_NotAllowed_Error {
            get {
                return ResourceManager.GetString("SpeechToText_NotAllowed_Error", resourceCulture);
            }
        }
        
        public static string SpeechToText_ServiceNotAllowed_Error {
            get {
                return ResourceManager.GetString("SpeechToText_ServiceNotAllowed_Error", resourceCulture);
            }
        }
        
        public static string SpeechToText_Start_AriaLabel {
            get {
                return ResourceManager.GetString("SpeechToText_Start_AriaLabel", resourceCulture);
            }
        }
        
        public static string SpeechToText_Start_TooltipText {
            get {
                return ResourceManager.GetString("SpeechToText_Start_TooltipText", resourceCulture);
            }
        }
        
        public static string SpeechToText_Stop_AriaLabel {
            get {
                return ResourceManager.GetString("SpeechToText_Stop_AriaLabel", resourceCulture);
            }
        }
        
        public static string SpeechToText_Stop_TooltipText {
            get {
                return ResourceManager.GetString("SpeechToText_Stop_TooltipText", resourceCulture);
            }
        }
        
        public static string SpeechToText_UnsupportedBrowser_Error {
            get {
                return ResourceManager.GetString("SpeechToText_UnsupportedBrowser_Error", resourceCulture);
            }
        }
        
        public static string SplitButton {
            get {
                return ResourceManager.GetString("SplitButton", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ABS {
            get {
                return ResourceManager.GetString("Spreadsheet_ABS", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Accounting {
            get {
                return ResourceManager.GetString("Spreadsheet_Accounting", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ACOS {
            get {
                return ResourceManager.GetString("Spreadsheet_ACOS", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ACOSH {
            get {
                return ResourceManager.GetString("Spreadsheet_ACOSH", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AddCurrentSelectionFilter {
            get {
                return ResourceManager.GetString("Spreadsheet_AddCurrentSelectionFilter", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AddRange {
            get {
                return ResourceManager.GetString("Spreadsheet_AddRange", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ADDRESS {
            get {
                return ResourceManager.GetString("Spreadsheet_ADDRESS", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Algerian {
            get {
                return ResourceManager.GetString("Spreadsheet_Algerian", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AlignBottom {
            get {
                return ResourceManager.GetString("Spreadsheet_AlignBottom", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AlignCenter {
            get {
                return ResourceManager.GetString("Spreadsheet_AlignCenter", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AlignLeft {
            get {
                return ResourceManager.GetString("Spreadsheet_AlignLeft", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AlignMiddle {
            get {
                return ResourceManager.GetString("Spreadsheet_AlignMiddle", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AlignRight {
            get {
                return ResourceManager.GetString("Spreadsheet_AlignRight", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AlignTop {
            get {
                return ResourceManager.GetString("Spreadsheet_AlignTop", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AllBorders {
            get {
                return ResourceManager.GetString("Spreadsheet_AllBorders", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AllUsers {
            get {
                return ResourceManager.GetString("Spreadsheet_AllUsers", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AND {
            get {
                return ResourceManager.GetString("Spreadsheet_AND", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ANDFormula {
            get {
                return ResourceManager.GetString("Spreadsheet_ANDFormula", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AREAS {
            get {
                return ResourceManager.GetString("Spreadsheet_AREAS", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Arial {
            get {
                return ResourceManager.GetString("Spreadsheet_Arial", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ARRAYTOTEXT {
            get {
                return ResourceManager.GetString("Spreadsheet_ARRAYTOTEXT", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ASC {
            get {
                return ResourceManager.GetString("Spreadsheet_ASC", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Ascending {
            get {
                return ResourceManager.GetString("Spreadsheet_Ascending", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ASIN {
            get {
                return ResourceManager.GetString("Spreadsheet_ASIN", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ASINH {
            get {
                return ResourceManager.GetString("Spreadsheet_ASINH", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ATAN {
            get {
                return ResourceManager.GetString("Spreadsheet_ATAN", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ATAN2 {
            get {
                return ResourceManager.GetString("Spreadsheet_ATAN2", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ATANH {
            get {
                return ResourceManager.GetString("Spreadsheet_ATANH", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Automatic {
            get {
                return ResourceManager.GetString("Spreadsheet_Automatic", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AVEDEV {
            get {
                return ResourceManager.GetString("Spreadsheet_AVEDEV", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AVERAGE {
            get {
                return ResourceManager.GetString("Spreadsheet_AVERAGE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AVERAGEA {
            get {
                return ResourceManager.GetString("Spreadsheet_AVERAGEA", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AVERAGEIF {
            get {
                return ResourceManager.GetString("Spreadsheet_AVERAGEIF", resourceCulture);
            }
        }
        
        public static string Spreadsheet_AVERAGEIFS {
            get {
                return ResourceManager.GetString("Spreadsheet_AVERAGEIFS", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BackgroundColor {
            get {
                return ResourceManager.GetString("Spreadsheet_BackgroundColor", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BESSELI {
            get {
                return ResourceManager.GetString("Spreadsheet_BESSELI", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BESSELJ {
            get {
                return ResourceManager.GetString("Spreadsheet_BESSELJ", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BESSELK {
            get {
                return ResourceManager.GetString("Spreadsheet_BESSELK", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BESSELY {
            get {
                return ResourceManager.GetString("Spreadsheet_BESSELY", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Between {
            get {
                return ResourceManager.GetString("Spreadsheet_Between", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BIN2DEC {
            get {
                return ResourceManager.GetString("Spreadsheet_BIN2DEC", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BIN2HEX {
            get {
                return ResourceManager.GetString("Spreadsheet_BIN2HEX", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BIN2OCT {
            get {
                return ResourceManager.GetString("Spreadsheet_BIN2OCT", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BINOMDIST {
            get {
                return ResourceManager.GetString("Spreadsheet_BINOMDIST", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Blanks {
            get {
                return ResourceManager.GetString("Spreadsheet_Blanks", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Bold {
            get {
                return ResourceManager.GetString("Spreadsheet_Bold", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BookError {
            get {
                return ResourceManager.GetString("Spreadsheet_BookError", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BorderColor {
            get {
                return ResourceManager.GetString("Spreadsheet_BorderColor", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Borders {
            get {
                return ResourceManager.GetString("Spreadsheet_Borders", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BorderStyle {
            get {
                return ResourceManager.GetString("Spreadsheet_BorderStyle", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BottomBorder {
            get {
                return ResourceManager.GetString("Spreadsheet_BottomBorder", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BYCOL {
            get {
                return ResourceManager.GetString("Spreadsheet_BYCOL", resourceCulture);
            }
        }
        
        public static string Spreadsheet_BYROW {
            get {
                return ResourceManager.GetString("Spreadsheet_BYROW", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Calculatebook {
            get {
                return ResourceManager.GetString("Spreadsheet_Calculatebook", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CalculateSheet {
            get {
                return ResourceManager.GetString("Spreadsheet_CalculateSheet", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CalculationOption {
            get {
                return ResourceManager.GetString("Spreadsheet_CalculationOption", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Calibri {
            get {
                return ResourceManager.GetString("Spreadsheet_Calibri", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Cambria {
            get {
                return ResourceManager.GetString("Spreadsheet_Cambria", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CambriaMath {
            get {
                return ResourceManager.GetString("Spreadsheet_CambriaMath", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Cancel {
            get {
                return ResourceManager.GetString("Spreadsheet_Cancel", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Candara {
            get {
                return ResourceManager.GetString("Spreadsheet_Candara", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CEILING {
            get {
                return ResourceManager.GetString("Spreadsheet_CEILING", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CELL {
            get {
                return ResourceManager.GetString("Spreadsheet_CELL", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CellReference {
            get {
                return ResourceManager.GetString("Spreadsheet_CellReference", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ChangeCase {
            get {
                return ResourceManager.GetString("Spreadsheet_ChangeCase", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CHAR {
            get {
                return ResourceManager.GetString("Spreadsheet_CHAR", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CHIDIST {
            get {
                return ResourceManager.GetString("Spreadsheet_CHIDIST", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CHIINV {
            get {
                return ResourceManager.GetString("Spreadsheet_CHIINV", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CHITEST {
            get {
                return ResourceManager.GetString("Spreadsheet_CHITEST", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CHOOSE {
            get {
                return ResourceManager.GetString("Spreadsheet_CHOOSE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CHOOSECOLS {
            get {
                return ResourceManager.GetString("Spreadsheet_CHOOSECOLS", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CHOOSEROWS {
            get {
                return ResourceManager.GetString("Spreadsheet_CHOOSEROWS", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CircularReference {
            get {
                return ResourceManager.GetString("Spreadsheet_CircularReference", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CLEAN {
            get {
                return ResourceManager.GetString("Spreadsheet_CLEAN", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Clear {
            get {
                return ResourceManager.GetString("Spreadsheet_Clear", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ClearAll {
            get {
                return ResourceManager.GetString("Spreadsheet_ClearAll", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ClearContents {
            get {
                return ResourceManager.GetString("Spreadsheet_ClearContents", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ClearFilter {
            get {
                return ResourceManager.GetString("Spreadsheet_ClearFilter", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ClearFilterFrom {
            get {
                return ResourceManager.GetString("Spreadsheet_ClearFilterFrom", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ClearFormats {
            get {
                return ResourceManager.GetString("Spreadsheet_ClearFormats", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ClearHyperlinks {
            get {
                return ResourceManager.GetString("Spreadsheet_ClearHyperlinks", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Clipboard {
            get {
                return ResourceManager.GetString("Spreadsheet_Clipboard", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CODE {
            get {
                return ResourceManager.GetString("Spreadsheet_CODE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CollapseFormulaBar {
            get {
                return ResourceManager.GetString("Spreadsheet_CollapseFormulaBar", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CollapseRibbonTab {
            get {
                return ResourceManager.GetString("Spreadsheet_CollapseRibbonTab", resourceCulture);
            }
        }
        
        public static string Spreadsheet_COLUMN {
            get {
                return ResourceManager.GetString("Spreadsheet_COLUMN", resourceCulture);
            }
        }
        
        public static string Spreadsheet_COLUMNS {
            get {
                return ResourceManager.GetString("Spreadsheet_COLUMNS", resourceCulture);
            }
        }
        
        public static string Spreadsheet_COMBIN {
            get {
                return ResourceManager.GetString("Spreadsheet_COMBIN", resourceCulture);
            }
        }
        
        public static string Spreadsheet_COMPLEX {
            get {
                return ResourceManager.GetString("Spreadsheet_COMPLEX", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CONCAT {
            get {
                return ResourceManager.GetString("Spreadsheet_CONCAT", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CONCATENATE {
            get {
                return ResourceManager.GetString("Spreadsheet_CONCATENATE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CONFIDENCE {
            get {
                return ResourceManager.GetString("Spreadsheet_CONFIDENCE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ConfirmPassword {
            get {
                return ResourceManager.GetString("Spreadsheet_ConfirmPassword", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Contains {
            get {
                return ResourceManager.GetString("Spreadsheet_Contains", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CONVERT {
            get {
                return ResourceManager.GetString("Spreadsheet_CONVERT", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Copy {
            get {
                return ResourceManager.GetString("Spreadsheet_Copy", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CopyCells {
            get {
                return ResourceManager.GetString("Spreadsheet_CopyCells", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CopyCut {
            get {
                return ResourceManager.GetString("Spreadsheet_CopyCut", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CORREL {
            get {
                return ResourceManager.GetString("Spreadsheet_CORREL", resourceCulture);
            }
        }
        
        public static string Spreadsheet_COS {
            get {
                return ResourceManager.GetString("Spreadsheet_COS", resourceCulture);
            }
        }
        
        public static string Spreadsheet_COSH {
            get {
                return ResourceManager.GetString("Spreadsheet_COSH", resourceCulture);
            }
        }
        
        public static string Spreadsheet_COUNT {
            get {
                return ResourceManager.GetString("Spreadsheet_COUNT", resourceCulture);
            }
        }
        
        public static string Spreadsheet_COUNTA {
            get {
                return ResourceManager.GetString("Spreadsheet_COUNTA", resourceCulture);
            }
        }
        
        public static string Spreadsheet_COUNTBLANK {
            get {
                return ResourceManager.GetString("Spreadsheet_COUNTBLANK", resourceCulture);
            }
        }
        
        public static string Spreadsheet_COUNTIF {
            get {
                return ResourceManager.GetString("Spreadsheet_COUNTIF", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CourierNew {
            get {
                return ResourceManager.GetString("Spreadsheet_CourierNew", resourceCulture);
            }
        }
        
        public static string Spreadsheet_COVAR {
            get {
                return ResourceManager.GetString("Spreadsheet_COVAR", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CRITBINOM {
            get {
                return ResourceManager.GetString("Spreadsheet_CRITBINOM", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CUMIPMT {
            get {
                return ResourceManager.GetString("Spreadsheet_CUMIPMT", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CUMPRINC {
            get {
                return ResourceManager.GetString("Spreadsheet_CUMPRINC", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Currency {
            get {
                return ResourceManager.GetString("Spreadsheet_Currency", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Custom {
            get {
                return ResourceManager.GetString("Spreadsheet_Custom", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CustomFilter {
            get {
                return ResourceManager.GetString("Spreadsheet_CustomFilter", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CustomFilterDatePlaceHolder {
            get {
                return ResourceManager.GetString("Spreadsheet_CustomFilterDatePlaceHolder", resourceCulture);
            }
        }
        
        public static string Spreadsheet_CustomSort {
            get {
                return ResourceManager.GetString("Spreadsheet_CustomSort", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Cut {
            get {
                return ResourceManager.GetString("Spreadsheet_Cut", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Dashed {
            get {
                return ResourceManager.GetString("Spreadsheet_Dashed", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DataLimitExceed {
            get {
                return ResourceManager.GetString("Spreadsheet_DataLimitExceed", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DataOperations {
            get {
                return ResourceManager.GetString("Spreadsheet_DataOperations", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DATE {
            get {
                return ResourceManager.GetString("Spreadsheet_DATE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DateFilter {
            get {
                return ResourceManager.GetString("Spreadsheet_DateFilter", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DateTimeFilter {
            get {
                return ResourceManager.GetString("Spreadsheet_DateTimeFilter", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DATEVALUE {
            get {
                return ResourceManager.GetString("Spreadsheet_DATEVALUE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DAY {
            get {
                return ResourceManager.GetString("Spreadsheet_DAY", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DAYS360 {
            get {
                return ResourceManager.GetString("Spreadsheet_DAYS360", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DB {
            get {
                return ResourceManager.GetString("Spreadsheet_DB", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DDB {
            get {
                return ResourceManager.GetString("Spreadsheet_DDB", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DEC2BIN {
            get {
                return ResourceManager.GetString("Spreadsheet_DEC2BIN", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DEC2OCT {
            get {
                return ResourceManager.GetString("Spreadsheet_DEC2OCT", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DECHEX {
            get {
                return ResourceManager.GetString("Spreadsheet_DECHEX", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DEGREES {
            get {
                return ResourceManager.GetString("Spreadsheet_DEGREES", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Delete {
            get {
                return ResourceManager.GetString("Spreadsheet_Delete", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DeleteSheet {
            get {
                return ResourceManager.GetString("Spreadsheet_DeleteSheet", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DeleteWarning {
            get {
                return ResourceManager.GetString("Spreadsheet_DeleteWarning", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DELTA {
            get {
                return ResourceManager.GetString("Spreadsheet_DELTA", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Descending {
            get {
                return ResourceManager.GetString("Spreadsheet_Descending", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Description {
            get {
                return ResourceManager.GetString("Spreadsheet_Description", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DEVSQ {
            get {
                return ResourceManager.GetString("Spreadsheet_DEVSQ", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DISC {
            get {
                return ResourceManager.GetString("Spreadsheet_DISC", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DisplayText {
            get {
                return ResourceManager.GetString("Spreadsheet_DisplayText", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DoesNotContain {
            get {
                return ResourceManager.GetString("Spreadsheet_DoesNotContain", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DoesNotEndWith {
            get {
                return ResourceManager.GetString("Spreadsheet_DoesNotEndWith", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DoesNotStartWith {
            get {
                return ResourceManager.GetString("Spreadsheet_DoesNotStartWith", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DOLLAR {
            get {
                return ResourceManager.GetString("Spreadsheet_DOLLAR", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DOLLARDE {
            get {
                return ResourceManager.GetString("Spreadsheet_DOLLARDE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DOLLARFR {
            get {
                return ResourceManager.GetString("Spreadsheet_DOLLARFR", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Dotted {
            get {
                return ResourceManager.GetString("Spreadsheet_Dotted", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Double {
            get {
                return ResourceManager.GetString("Spreadsheet_Double", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DownloadPDF {
            get {
                return ResourceManager.GetString("Spreadsheet_DownloadPDF", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Duplicate {
            get {
                return ResourceManager.GetString("Spreadsheet_Duplicate", resourceCulture);
            }
        }
        
        public static string Spreadsheet_DURATION {
            get {
                return ResourceManager.GetString("Spreadsheet_DURATION", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EDATE {
            get {
                return ResourceManager.GetString("Spreadsheet_EDATE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EditHyperlink {
            get {
                return ResourceManager.GetString("Spreadsheet_EditHyperlink", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EditLink {
            get {
                return ResourceManager.GetString("Spreadsheet_EditLink", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EFFECT {
            get {
                return ResourceManager.GetString("Spreadsheet_EFFECT", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EmptyFileName {
            get {
                return ResourceManager.GetString("Spreadsheet_EmptyFileName", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EndsWith {
            get {
                return ResourceManager.GetString("Spreadsheet_EndsWith", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EnterName {
            get {
                return ResourceManager.GetString("Spreadsheet_EnterName", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EnterPassword {
            get {
                return ResourceManager.GetString("Spreadsheet_EnterPassword", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EnterRangeName {
            get {
                return ResourceManager.GetString("Spreadsheet_EnterRangeName", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EnterValue {
            get {
                return ResourceManager.GetString("Spreadsheet_EnterValue", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EOMONTH {
            get {
                return ResourceManager.GetString("Spreadsheet_EOMONTH", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Equal {
            get {
                return ResourceManager.GetString("Spreadsheet_Equal", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ERF {
            get {
                return ResourceManager.GetString("Spreadsheet_ERF", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ERFC {
            get {
                return ResourceManager.GetString("Spreadsheet_ERFC", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ERRORTYPE {
            get {
                return ResourceManager.GetString("Spreadsheet_ERRORTYPE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EVEN {
            get {
                return ResourceManager.GetString("Spreadsheet_EVEN", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EXACT {
            get {
                return ResourceManager.GetString("Spreadsheet_EXACT", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ExcelExport {
            get {
                return ResourceManager.GetString("Spreadsheet_ExcelExport", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EXP {
            get {
                return ResourceManager.GetString("Spreadsheet_EXP", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ExpandFormulaBar {
            get {
                return ResourceManager.GetString("Spreadsheet_ExpandFormulaBar", resourceCulture);
            }
        }
        
        public static string Spreadsheet_ExpandRibbonTab {
            get {
                return ResourceManager.GetString("Spreadsheet_ExpandRibbonTab", resourceCulture);
            }
        }
        
        public static string Spreadsheet_EXPONDIST {
            get {
                return ResourceManager.GetString("Spreadsheet_EXPONDIST", resourceCulture);
            }
        }
        
        public static string Spreadsheet_FACT {
            get {
                return ResourceManager.GetString("Spreadsheet_FACT", resourceCulture);
            }
        }
        
        public static string Spreadsheet_FACTDOUBLE {
            get {
                return ResourceManager.GetString("Spreadsheet_FACTDOUBLE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_FALSE {
            get {
                return ResourceManager.GetString("Spreadsheet_FALSE", resourceCulture);
            }
        }
        
        public static string Spreadsheet_FDIST {
            get {
                return ResourceManager.GetString("Spreadsheet_FDIST", resourceCulture);
            }
        }
        
        public static string Spreadsheet_File {
            get {
                return ResourceManager.GetString("Spreadsheet_File", resourceCulture);
            }
        }
        
        public static string Spreadsheet_FileLimitExceed {
            get {
                return ResourceManager.GetString("Spreadsheet_FileLimitExceed", resourceCulture);
            }
        }
        
        public static string Spreadsheet_FileName {
            get {
                return ResourceManager.GetString("Spreadsheet_FileName", resourceCulture);
            }
        }
        
        public static string Spreadsheet_FillFormattingOnly {
            get {
                return ResourceManager.GetString("Spreadsheet_FillFormattingOnly", resourceCulture);
            }
        }
        
        public static string Spreadsheet_FillSeries {
            get {
                return ResourceManager.GetString("Spreadsheet_FillSeries", resourceCulture);
            }
        }
        
        public static string Spreadsheet_FillWithoutFormatting {
            get {
                return ResourceManager.GetString("Spreadsheet_FillWithoutFormatting", resourceCulture);
            }
        }
        
        public static string Spreadsheet_Filter {
            get {
                return ResourceManager.GetString("Spreadsheet_Filter", resourceCulture);
            }
        }
        
        public static string Spreadsheet_FilterByCellValue {
            get {
                return ResourceManager.GetString("Spreadsheet_FilterByCellValue", resourceCulture);
            }
        }
    }
}
