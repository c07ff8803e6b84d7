namespace ObbeVia.Shared.Resources {
    public partial class SfResources {
        
        public static string Gantt_PrevTimeSpan {
            get {
                return ResourceManager.GetString("Gantt_PrevTimeSpan", resourceCulture);
            }
        }
        
        public static string Gantt_Progress {
            get {
                return ResourceManager.GetString("Gantt_Progress", resourceCulture);
            }
        }
        
        public static string Gantt_Redo {
            get {
                return ResourceManager.GetString("Gantt_Redo", resourceCulture);
            }
        }
        
        public static string Gantt_ResourceID {
            get {
                return ResourceManager.GetString("Gantt_ResourceID", resourceCulture);
            }
        }
        
        public static string Gantt_ResourceName {
            get {
                return ResourceManager.GetString("Gantt_ResourceName", resourceCulture);
            }
        }
        
        public static string Gantt_RightTaskLabel {
            get {
                return ResourceManager.GetString("Gantt_RightTaskLabel", resourceCulture);
            }
        }
        
        public static string Gantt_Save {
            get {
                return ResourceManager.GetString("Gantt_Save", resourceCulture);
            }
        }
        
        public static string Gantt_SaveButton {
            get {
                return ResourceManager.GetString("Gantt_SaveButton", resourceCulture);
            }
        }
        
        public static string Gantt_Search {
            get {
                return ResourceManager.GetString("Gantt_Search", resourceCulture);
            }
        }
        
        public static string Gantt_Segment {
            get {
                return ResourceManager.GetString("Gantt_Segment", resourceCulture);
            }
        }
        
        public static string Gantt_SF {
            get {
                return ResourceManager.GetString("Gantt_SF", resourceCulture);
            }
        }
        
        public static string Gantt_SortAscending {
            get {
                return ResourceManager.GetString("Gantt_SortAscending", resourceCulture);
            }
        }
        
        public static string Gantt_SortDescending {
            get {
                return ResourceManager.GetString("Gantt_SortDescending", resourceCulture);
            }
        }
        
        public static string Gantt_SplitTask {
            get {
                return ResourceManager.GetString("Gantt_SplitTask", resourceCulture);
            }
        }
        
        public static string Gantt_SS {
            get {
                return ResourceManager.GetString("Gantt_SS", resourceCulture);
            }
        }
        
        public static string Gantt_Start {
            get {
                return ResourceManager.GetString("Gantt_Start", resourceCulture);
            }
        }
        
        public static string Gantt_StartDate {
            get {
                return ResourceManager.GetString("Gantt_StartDate", resourceCulture);
            }
        }
        
        public static string Gantt_SubTaskEndDate {
            get {
                return ResourceManager.GetString("Gantt_SubTaskEndDate", resourceCulture);
            }
        }
        
        public static string Gantt_SubTaskStartDate {
            get {
                return ResourceManager.GetString("Gantt_SubTaskStartDate", resourceCulture);
            }
        }
        
        public static string Gantt_Task {
            get {
                return ResourceManager.GetString("Gantt_Task", resourceCulture);
            }
        }
        
        public static string Gantt_TaskAfterPredecessor_FF {
            get {
                return ResourceManager.GetString("Gantt_TaskAfterPredecessor_FF", resourceCulture);
            }
        }
        
        public static string Gantt_TaskAfterPredecessor_FS {
            get {
                return ResourceManager.GetString("Gantt_TaskAfterPredecessor_FS", resourceCulture);
            }
        }
        
        public static string Gantt_TaskAfterPredecessor_SF {
            get {
                return ResourceManager.GetString("Gantt_TaskAfterPredecessor_SF", resourceCulture);
            }
        }
        
        public static string Gantt_TaskAfterPredecessor_SS {
            get {
                return ResourceManager.GetString("Gantt_TaskAfterPredecessor_SS", resourceCulture);
            }
        }
        
        public static string Gantt_TaskBeforePredecessor_FF {
            get {
                return ResourceManager.GetString("Gantt_TaskBeforePredecessor_FF", resourceCulture);
            }
        }
        
        public static string Gantt_TaskBeforePredecessor_FS {
            get {
                return ResourceManager.GetString("Gantt_TaskBeforePredecessor_FS", resourceCulture);
            }
        }
        
        public static string Gantt_TaskBeforePredecessor_SF {
            get {
                return ResourceManager.GetString("Gantt_TaskBeforePredecessor_SF", resourceCulture);
            }
        }
        
        public static string Gantt_TaskBeforePredecessor_SS {
            get {
                return ResourceManager.GetString("Gantt_TaskBeforePredecessor_SS", resourceCulture);
            }
        }
        
        public static string Gantt_TaskInformation {
            get {
                return ResourceManager.GetString("Gantt_TaskInformation", resourceCulture);
            }
        }
        
        public static string Gantt_TaskLink {
            get {
                return ResourceManager.GetString("Gantt_TaskLink", resourceCulture);
            }
        }
        
        public static string Gantt_TaskMode {
            get {
                return ResourceManager.GetString("Gantt_TaskMode", resourceCulture);
            }
        }
        
        public static string Gantt_TaskMode_Auto {
            get {
                return ResourceManager.GetString("Gantt_TaskMode_Auto", resourceCulture);
            }
        }
        
        public static string Gantt_TaskMode_Manual {
            get {
                return ResourceManager.GetString("Gantt_TaskMode_Manual", resourceCulture);
            }
        }
        
        public static string Gantt_Tasks {
            get {
                return ResourceManager.GetString("Gantt_Tasks", resourceCulture);
            }
        }
        
        public static string Gantt_TaskType {
            get {
                return ResourceManager.GetString("Gantt_TaskType", resourceCulture);
            }
        }
        
        public static string Gantt_TimelineCell {
            get {
                return ResourceManager.GetString("Gantt_TimelineCell", resourceCulture);
            }
        }
        
        public static string Gantt_To {
            get {
                return ResourceManager.GetString("Gantt_To", resourceCulture);
            }
        }
        
        public static string Gantt_ToMilestone {
            get {
                return ResourceManager.GetString("Gantt_ToMilestone", resourceCulture);
            }
        }
        
        public static string Gantt_ToTask {
            get {
                return ResourceManager.GetString("Gantt_ToTask", resourceCulture);
            }
        }
        
        public static string Gantt_Touch_DialogTextOnClickingConnectorPoint {
            get {
                return ResourceManager.GetString("Gantt_Touch_DialogTextOnClickingConnectorPoint", resourceCulture);
            }
        }
        
        public static string Gantt_Touch_DialogTextOnSelectingTaskbar {
            get {
                return ResourceManager.GetString("Gantt_Touch_DialogTextOnSelectingTaskbar", resourceCulture);
            }
        }
        
        public static string Gantt_Touch_LeftButton {
            get {
                return ResourceManager.GetString("Gantt_Touch_LeftButton", resourceCulture);
            }
        }
        
        public static string Gantt_Touch_RightButton {
            get {
                return ResourceManager.GetString("Gantt_Touch_RightButton", resourceCulture);
            }
        }
        
        public static string Gantt_Type {
            get {
                return ResourceManager.GetString("Gantt_Type", resourceCulture);
            }
        }
        
        public static string Gantt_UnassignedTasks {
            get {
                return ResourceManager.GetString("Gantt_UnassignedTasks", resourceCulture);
            }
        }
        
        public static string Gantt_Undo {
            get {
                return ResourceManager.GetString("Gantt_Undo", resourceCulture);
            }
        }
        
        public static string Gantt_Update {
            get {
                return ResourceManager.GetString("Gantt_Update", resourceCulture);
            }
        }
        
        public static string Gantt_WbsCode {
            get {
                return ResourceManager.GetString("Gantt_WbsCode", resourceCulture);
            }
        }
        
        public static string Gantt_WbsPredecessor {
            get {
                return ResourceManager.GetString("Gantt_WbsPredecessor", resourceCulture);
            }
        }
        
        public static string Gantt_Work {
            get {
                return ResourceManager.GetString("Gantt_Work", resourceCulture);
            }
        }
        
        public static string Gantt_WriteNotes {
            get {
                return ResourceManager.GetString("Gantt_WriteNotes", resourceCulture);
            }
        }
        
        public static string Gantt_ZoomIn {
            get {
                return ResourceManager.GetString("Gantt_ZoomIn", resourceCulture);
            }
        }
        
        public static string Gantt_ZoomOut {
            get {
                return ResourceManager.GetString("Gantt_ZoomOut", resourceCulture);
            }
        }
        
        public static string Gantt_ZoomToFit {
            get {
                return ResourceManager.GetString("Gantt_ZoomToFit", resourceCulture);
            }
        }
        
        public static string Grid_Add {
            get {
                return ResourceManager.GetString("Grid_Add", resourceCulture);
            }
        }
        
        public static string Grid_AddCurrentSelection {
            get {
                return ResourceManager.GetString("Grid_AddCurrentSelection", resourceCulture);
            }
        }
        
        public static string Grid_AddFormTitle {
            get {
                return ResourceManager.GetString("Grid_AddFormTitle", resourceCulture);
            }
        }
        
        public static string Grid_AND {
            get {
                return ResourceManager.GetString("Grid_AND", resourceCulture);
            }
        }
        
        public static string Grid_Ascending {
            get {
                return ResourceManager.GetString("Grid_Ascending", resourceCulture);
            }
        }
        
        public static string Grid_AutoFit {
            get {
                return ResourceManager.GetString("Grid_AutoFit", resourceCulture);
            }
        }
        
        public static string Grid_AutoFitAll {
            get {
                return ResourceManager.GetString("Grid_AutoFitAll", resourceCulture);
            }
        }
        
        public static string Grid_Back {
            get {
                return ResourceManager.GetString("Grid_Back", resourceCulture);
            }
        }
        
        public static string Grid_BatchSaveConfirm {
            get {
                return ResourceManager.GetString("Grid_BatchSaveConfirm", resourceCulture);
            }
        }
        
        public static string Grid_BatchSaveLostChanges {
            get {
                return ResourceManager.GetString("Grid_BatchSaveLostChanges", resourceCulture);
            }
        }
        
        public static string Grid_Between {
            get {
                return ResourceManager.GetString("Grid_Between", resourceCulture);
            }
        }
        
        public static string Grid_Blanks {
            get {
                return ResourceManager.GetString("Grid_Blanks", resourceCulture);
            }
        }
        
        public static string Grid_Cancel {
            get {
                return ResourceManager.GetString("Grid_Cancel", resourceCulture);
            }
        }
        
        public static string Grid_CancelButton {
            get {
                return ResourceManager.GetString("Grid_CancelButton", resourceCulture);
            }
        }
        
        public static string Grid_CancelEdit {
            get {
                return ResourceManager.GetString("Grid_CancelEdit", resourceCulture);
            }
        }
        
        public static string Grid_ChooseColumns {
            get {
                return ResourceManager.GetString("Grid_ChooseColumns", resourceCulture);
            }
        }
        
        public static string Grid_ChooseDate {
            get {
                return ResourceManager.GetString("Grid_ChooseDate", resourceCulture);
            }
        }
        
        public static string Grid_ChooseTime {
            get {
                return ResourceManager.GetString("Grid_ChooseTime", resourceCulture);
            }
        }
        
        public static string Grid_ClearButton {
            get {
                return ResourceManager.GetString("Grid_ClearButton", resourceCulture);
            }
        }
        
        public static string Grid_ClearFilter {
            get {
                return ResourceManager.GetString("Grid_ClearFilter", resourceCulture);
            }
        }
        
        public static string Grid_Close {
            get {
                return ResourceManager.GetString("Grid_Close", resourceCulture);
            }
        }
        
        public static string Grid_Columnchooser {
            get {
                return ResourceManager.GetString("Grid_Columnchooser", resourceCulture);
            }
        }
        
        public static string Grid_ColumnHeaderARIA {
            get {
                return ResourceManager.GetString("Grid_ColumnHeaderARIA", resourceCulture);
            }
        }
        
        public static string Grid_ColumnHeaderUndefinedARIA {
            get {
                return ResourceManager.GetString("Grid_ColumnHeaderUndefinedARIA", resourceCulture);
            }
        }
        
        public static string Grid_ColumnMenu {
            get {
                return ResourceManager.GetString("Grid_ColumnMenu", resourceCulture);
            }
        }
        
        public static string Grid_ColumnMenuDescription {
            get {
                return ResourceManager.GetString("Grid_ColumnMenuDescription", resourceCulture);
            }
        }
        
        public static string Grid_ColumnMenuIconARIA {
            get {
                return ResourceManager.GetString("Grid_ColumnMenuIconARIA", resourceCulture);
            }
        }
        
        public static string Grid_ConfirmDelete {
            get {
                return ResourceManager.GetString("Grid_ConfirmDelete", resourceCulture);
            }
        }
        
        public static string Grid_Contains {
            get {
                return ResourceManager.GetString("Grid_Contains", resourceCulture);
            }
        }
        
        public static string Grid_Copy {
            get {
                return ResourceManager.GetString("Grid_Copy", resourceCulture);
            }
        }
        
        public static string Grid_Csvexport {
            get {
                return ResourceManager.GetString("Grid_Csvexport", resourceCulture);
            }
        }
        
        public static string Grid_CustomFilter {
            get {
                return ResourceManager.GetString("Grid_CustomFilter", resourceCulture);
            }
        }
        
        public static string Grid_CustomFilterDatePlaceHolder {
            get {
                return ResourceManager.GetString("Grid_CustomFilterDatePlaceHolder", resourceCulture);
            }
        }
        
        public static string Grid_CustomFilterPlaceHolder {
            get {
                return ResourceManager.GetString("Grid_CustomFilterPlaceHolder", resourceCulture);
            }
        }
        
        public static string Grid_DateFilter {
            get {
                return ResourceManager.GetString("Grid_DateFilter", resourceCulture);
            }
        }
        
        public static string Grid_DateTimeFilter {
            get {
                return ResourceManager.GetString("Grid_DateTimeFilter", resourceCulture);
            }
        }
        
        public static string Grid_Delete {
            get {
                return ResourceManager.GetString("Grid_Delete", resourceCulture);
            }
        }
        
        public static string Grid_DeleteOperationAlert {
            get {
                return ResourceManager.GetString("Grid_DeleteOperationAlert", resourceCulture);
            }
        }
        
        public static string Grid_DeleteRecord {
            get {
                return ResourceManager.GetString("Grid_DeleteRecord", resourceCulture);
            }
        }
        
        public static string Grid_Descending {
            get {
                return ResourceManager.GetString("Grid_Descending", resourceCulture);
            }
        }
        
        public static string Grid_DoesNotContain {
            get {
                return ResourceManager.GetString("Grid_DoesNotContain", resourceCulture);
            }
        }
        
        public static string Grid_DoesNotEndWith {
            get {
                return ResourceManager.GetString("Grid_DoesNotEndWith", resourceCulture);
            }
        }
        
        public static string Grid_DoesNotStartWith {
            get {
                return ResourceManager.GetString("Grid_DoesNotStartWith", resourceCulture);
            }
        }
        
        public static string Grid_Edit {
            get {
                return ResourceManager.GetString("Grid_Edit", resourceCulture);
            }
        }
        
        public static string Grid_EditFormTitle {
            get {
                return ResourceManager.GetString("Grid_EditFormTitle", resourceCulture);
            }
        }
        
        public static string Grid_EditOperationAlert {
            get {
                return ResourceManager.GetString("Grid_EditOperationAlert", resourceCulture);
            }
        }
        
        public static string Grid_EditRecord {
            get {
                return ResourceManager.GetString("Grid_EditRecord", resourceCulture);
            }
        }
        
        public static string Grid_EmptyDataSourceError {
            get {
                return ResourceManager.GetString("Grid_EmptyDataSourceError", resourceCulture);
            }
        }
        
        public static string Grid_EmptyRecord {
            get {
                return ResourceManager.GetString("Grid_EmptyRecord", resourceCulture);
            }
        }
        
        public static string Grid_EndsWith {
            get {
                return ResourceManager.GetString("Grid_EndsWith", resourceCulture);
            }
        }
        
        public static string Grid_EnterValue {
            get {
                return ResourceManager.GetString("Grid_EnterValue", resourceCulture);
            }
        }
        
        public static string Grid_Equal {
            get {
                return ResourceManager.GetString("Grid_Equal", resourceCulture);
            }
        }
        
        public static string Grid_Excelexport {
            get {
                return ResourceManager.GetString("Grid_Excelexport", resourceCulture);
            }
        }
        
        public static string Grid_Export {
            get {
                return ResourceManager.GetString("Grid_Export", resourceCulture);
            }
        }
        
        public static string Grid_False {
            get {
                return ResourceManager.GetString("Grid_False", resourceCulture);
            }
        }
        
        public static string Grid_FilterBar {
            get {
                return ResourceManager.GetString("Grid_FilterBar", resourceCulture);
            }
        }
        
        public static string Grid_FilterbarTitle {
            get {
                return ResourceManager.GetString("Grid_FilterbarTitle", resourceCulture);
            }
        }
        
        public static string Grid_FilterButton {
            get {
                return ResourceManager.GetString("Grid_FilterButton", resourceCulture);
            }
        }
        
        public static string Grid_FilterCheckboxARIA {
            get {
                return ResourceManager.GetString("Grid_FilterCheckboxARIA", resourceCulture);
            }
        }
        
        public static string Grid_FilterDescription {
            get {
                return ResourceManager.GetString("Grid_FilterDescription", resourceCulture);
            }
        }
        
        public static string Grid_FilterFalse {
            get {
                return ResourceManager.GetString("Grid_FilterFalse", resourceCulture);
            }
        }
        
        public static string Grid_FilterMenu {
            get {
                return ResourceManager.GetString("Grid_FilterMenu", resourceCulture);
            }
        }
        
        public static string Grid_FilterMenuIconARIA {
            get {
                return ResourceManager.GetString("Grid_FilterMenuIconARIA", resourceCulture);
            }
        }
        
        public static string Grid_FilterOperator {
            get {
                return ResourceManager.GetString("Grid_FilterOperator", resourceCulture);
            }
        }
        
        public static string Grid_FilterTrue {
            get {
                return ResourceManager.GetString("Grid_FilterTrue", resourceCulture);
            }
        }
        
        public static string Grid_FilterValue {
            get {
                return ResourceManager.GetString("Grid_FilterValue", resourceCulture);
            }
        }
        
        public static string Grid_FirstPage {
            get {
                return ResourceManager.GetString("Grid_FirstPage", resourceCulture);
            }
        }
        
        public static string Grid_GreaterThan {
            get {
                return ResourceManager.GetString("Grid_GreaterThan", resourceCulture);
            }
        }
        
        public static string Grid_GreaterThanOrEqual {
            get {
                return ResourceManager.GetString("Grid_GreaterThanOrEqual", resourceCulture);
            }
        }
        
        public static string Grid_Group {
            get {
                return ResourceManager.GetString("Grid_Group", resourceCulture);
            }
        }
        
        public static string Grid_GroupButtonARIA {
            get {
                return ResourceManager.GetString("Grid_GroupButtonARIA", resourceCulture);
            }
        }
        
        public static string Grid_GroupCaption {
            get {
                return ResourceManager.GetString("Grid_GroupCaption", resourceCulture);
            }
        }
        
        public static string Grid_GroupDescription {
            get {
                return ResourceManager.GetString("Grid_GroupDescription", resourceCulture);
            }
        }
        
        public static string Grid_GroupDisable {
            get {
                return ResourceManager.GetString("Grid_GroupDisable", resourceCulture);
            }
        }
        
        public static string Grid_GroupDropArea {
            get {
                return ResourceManager.GetString("Grid_GroupDropArea", resourceCulture);
            }
        }
        
        public static string Grid_GroupedSortIcon {
            get {
                return ResourceManager.GetString("Grid_GroupedSortIcon", resourceCulture);
            }
        }
        
        public static string Grid_HeaderSelectionCheckBoxARIA {
            get {
                return ResourceManager.GetString("Grid_HeaderSelectionCheckBoxARIA", resourceCulture);
            }
        }
        
        public static string Grid_InvalidFilterMessage {
            get {
                return ResourceManager.GetString("Grid_InvalidFilterMessage", resourceCulture);
            }
        }
        
        public static string Grid_IsEmpty {
            get {
                return ResourceManager.GetString("Grid_IsEmpty", resourceCulture);
            }
        }
        
        public static string Grid_IsNotEmpty {
            get {
                return ResourceManager.GetString("Grid_IsNotEmpty", resourceCulture);
            }
        }
        
        public static string Grid_IsNotNull {
            get {
                return ResourceManager.GetString("Grid_IsNotNull", resourceCulture);
            }
        }
        
        public static string Grid_IsNull {
            get {
                return ResourceManager.GetString("Grid_IsNull", resourceCulture);
            }
        }
        
        public static string Grid_Item {
            get {
                return ResourceManager.GetString("Grid_Item", resourceCulture);
            }
        }
        
        public static string Grid_Items {
            get {
                return ResourceManager.GetString("Grid_Items", resourceCulture);
            }
        }
        
        public static string Grid_LastPage {
            get {
                return ResourceManager.GetString("Grid_LastPage", resourceCulture);
            }
        }
        
        public static string Grid_LessThan {
            get {
                return ResourceManager.GetString("Grid_LessThan", resourceCulture);
            }
        }
        
        public static string Grid_LessThanOrEqual {
            get {
                return ResourceManager.GetString("Grid_LessThanOrEqual", resourceCulture);
            }
        }
        
        public static string Grid_Like {
            get {
                return ResourceManager.GetString("Grid_Like", resourceCulture);
            }
        }
        
        public static string Grid_MatchCase {
            get {
                return ResourceManager.GetString("Grid_MatchCase", resourceCulture);
            }
        }
        
        public static string Grid_Matchs {
            get {
                return ResourceManager.GetString("Grid_Matchs", resourceCulture);
            }
        }
        
        public static string Grid_NextPage {
            get {
                return ResourceManager.GetString("Grid_NextPage", resourceCulture);
            }
        }
        
        public static string Grid_None {
            get {
                return ResourceManager.GetString("Grid_None", resourceCulture);
            }
        }
        
        public static string Grid_NoResult {
            get {
                return ResourceManager.GetString("Grid_NoResult", resourceCulture);
            }
        }
        
        public static string Grid_NotEqual {
            get {
                return ResourceManager.GetString("Grid_NotEqual", resourceCulture);
            }
        }
        
        public static string Grid_NumberFilter {
            get {
                return ResourceManager.GetString("Grid_NumberFilter", resourceCulture);
            }
        }
        
        public static string Grid_OKButton {
            get {
                return ResourceManager.GetString("Grid_OKButton", resourceCulture);
            }
        }
        
        public static string Grid_OR {
            get {
                return ResourceManager.GetString("Grid_OR", resourceCulture);
            }
        }
        
        public static string Grid_Pdfexport {
            get {
                return ResourceManager.GetString("Grid_Pdfexport", resourceCulture);
            }
        }
        
        public static string Grid_PreviousPage {
            get {
                return ResourceManager.GetString("Grid_PreviousPage", resourceCulture);
            }
        }
        
        public static string Grid_Print {
            get {
                return ResourceManager.GetString("Grid_Print", resourceCulture);
            }
        }
        
        public static string Grid_RowSelectionCheckBoxARIA {
            get {
                return ResourceManager.GetString("Grid_RowSelectionCheckBoxARIA", resourceCulture);
            }
        }
        
        public static string Grid_Save {
            get {
                return ResourceManager.GetString("Grid_Save", resourceCulture);
            }
        }
        
        public static string Grid_SaveButton {
            get {
                return ResourceManager.GetString("Grid_SaveButton", resourceCulture);
            }
        }
        
        public static string Grid_Search {
            get {
                return ResourceManager.GetString("Grid_Search", resourceCulture);
            }
        }
        
        public static string Grid_SearchColumns {
            get {
                return ResourceManager.GetString("Grid_SearchColumns", resourceCulture);
            }
        }
        
        public static string Grid_SelectAll {
            get {
                return ResourceManager.GetString("Grid_SelectAll", resourceCulture);
            }
        }
        
        public static string Grid_SelectRowARIA {
            get {
                return ResourceManager.GetString("Grid_SelectRowARIA", resourceCulture);
            }
        }
        
        public static string Grid_ShowRowsWhere {
            get {
                return ResourceManager.GetString("Grid_ShowRowsWhere", resourceCulture);
            }
        }
        
        public static string Grid_Sort {
            get {
                return ResourceManager.GetString("Grid_Sort", resourceCulture);
            }
        }
        
        public static string Grid_SortAscending {
            get {
                return ResourceManager.GetString("Grid_SortAscending", resourceCulture);
            }
        }
        
        public static string Grid_SortDescending {
            get {
                return ResourceManager.GetString("Grid_SortDescending", resourceCulture);
            }
        }
        
        public static string Grid_SortDescription {
            get {
                return ResourceManager.GetString("Grid_SortDescription", resourceCulture);
            }
        }
        
        public static string Grid_SortedAscending {
            get {
                return ResourceManager.GetString("Grid_SortedAscending", resourceCulture);
            }
        }
        
        public static string Grid_SortedDescending {
            get {
                return ResourceManager.GetString("Grid_SortedDescending", resourceCulture);
            }
        }
        
        public static string Grid_StartsWith {
            get {
                return ResourceManager.GetString("Grid_StartsWith", resourceCulture);
            }
        }
        
        public static string Grid_TemplateColumnARIA {
            get {
                return ResourceManager.GetString("Grid_TemplateColumnARIA", resourceCulture);
            }
        }
        
        public static string Grid_TextFilter {
            get {
                return ResourceManager.GetString("Grid_TextFilter", resourceCulture);
            }
        }
        
        public static string Grid_TimeFilter {
            get {
                return ResourceManager.GetString("Grid_TimeFilter", resourceCulture);
            }
        }
        
        public static string Grid_True {
            get {
                return ResourceManager.GetString("Grid_True", resourceCulture);
            }
        }
        
        public static string Grid_Ungroup {
            get {
                return ResourceManager.GetString("Grid_Ungroup", resourceCulture);
            }
        }
        
        public static string Grid_UnGroupButton {
            get {
                return ResourceManager.GetString("Grid_UnGroupButton", resourceCulture);
            }
        }
        
        public static string Grid_UnGroupButtonARIA {
            get {
                return ResourceManager.GetString("Grid_UnGroupButtonARIA", resourceCulture);
            }
        }
        
        public static string Grid_Update {
            get {
                return ResourceManager.GetString("Grid_Update", resourceCulture);
            }
        }
        
        public static string Grid_Wordexport {
            get {
                return ResourceManager.GetString("Grid_Wordexport", resourceCulture);
            }
        }
        
        public static string ImageEditor_Annotation {
            get {
                return ResourceManager.GetString("ImageEditor_Annotation", resourceCulture);
            }
        }
        
        public static string ImageEditor_AnnotationEllipseText {
            get {
                return ResourceManager.GetString("ImageEditor_AnnotationEllipseText", resourceCulture);
            }
        }
        
        public static string ImageEditor_AnnotationLineText {
            get {
                return ResourceManager.GetString("ImageEditor_AnnotationLineText", resourceCulture);
            }
        }
        
        public static string ImageEditor_AnnotationPathText {
            get {
                return ResourceManager.GetString("ImageEditor_AnnotationPathText", resourceCulture);
            }
        }
        
        public static string ImageEditor_AnnotationPenText {
            get {
                return ResourceManager.GetString("ImageEditor_AnnotationPenText", resourceCulture);
            }
        }
        
        public static string ImageEditor_AnnotationRectangleText {
            get {
                return ResourceManager.GetString("ImageEditor_AnnotationRectangleText", resourceCulture);
            }
        }
        
        public static string ImageEditor_AnnotationText {
            get {
                return ResourceManager.GetString("ImageEditor_AnnotationText", resourceCulture);
            }
        }
        
        public static string ImageEditor_AnnotationTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_AnnotationTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_Arrow {
            get {
                return ResourceManager.GetString("ImageEditor_Arrow", resourceCulture);
            }
        }
        
        public static string ImageEditor_ArrowBar {
            get {
                return ResourceManager.GetString("ImageEditor_ArrowBar", resourceCulture);
            }
        }
        
        public static string ImageEditor_ArrowCircle {
            get {
                return ResourceManager.GetString("ImageEditor_ArrowCircle", resourceCulture);
            }
        }
        
        public static string ImageEditor_ArrowCircleSolid {
            get {
                return ResourceManager.GetString("ImageEditor_ArrowCircleSolid", resourceCulture);
            }
        }
        
        public static string ImageEditor_ArrowEnd {
            get {
                return ResourceManager.GetString("ImageEditor_ArrowEnd", resourceCulture);
            }
        }
        
        public static string ImageEditor_ArrowEndContent {
            get {
                return ResourceManager.GetString("ImageEditor_ArrowEndContent", resourceCulture);
            }
        }
        
        public static string ImageEditor_ArrowNone {
            get {
                return ResourceManager.GetString("ImageEditor_ArrowNone", resourceCulture);
            }
        }
        
        public static string ImageEditor_ArrowSolid {
            get {
                return ResourceManager.GetString("ImageEditor_ArrowSolid", resourceCulture);
            }
        }
        
        public static string ImageEditor_ArrowSquare {
            get {
                return ResourceManager.GetString("ImageEditor_ArrowSquare", resourceCulture);
            }
        }
        
        public static string ImageEditor_ArrowSquareSolid {
            get {
                return ResourceManager.GetString("ImageEditor_ArrowSquareSolid", resourceCulture);
            }
        }
        
        public static string ImageEditor_ArrowStart {
            get {
                return ResourceManager.GetString("ImageEditor_ArrowStart", resourceCulture);
            }
        }
        
        public static string ImageEditor_ArrowStartContent {
            get {
                return ResourceManager.GetString("ImageEditor_ArrowStartContent", resourceCulture);
            }
        }
        
        public static string ImageEditor_Aspect_Tooltip {
            get {
                return ResourceManager.GetString("ImageEditor_Aspect_Tooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_BlurTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_BlurTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_BrightnessTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_BrightnessTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_BringForward {
            get {
                return ResourceManager.GetString("ImageEditor_BringForward", resourceCulture);
            }
        }
        
        public static string ImageEditor_BringToFront {
            get {
                return ResourceManager.GetString("ImageEditor_BringToFront", resourceCulture);
            }
        }
        
        public static string ImageEditor_BrowseText {
            get {
                return ResourceManager.GetString("ImageEditor_BrowseText", resourceCulture);
            }
        }
        
        public static string ImageEditor_CancelBtnTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_CancelBtnTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_CloneBtnTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_CloneBtnTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_ContrastTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_ContrastTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_CropCircleText {
            get {
                return ResourceManager.GetString("ImageEditor_CropCircleText", resourceCulture);
            }
        }
        
        public static string ImageEditor_CropCustomText {
            get {
                return ResourceManager.GetString("ImageEditor_CropCustomText", resourceCulture);
            }
        }
        
        public static string ImageEditor_CropSelectionTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_CropSelectionTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_CropSquareText {
            get {
                return ResourceManager.GetString("ImageEditor_CropSquareText", resourceCulture);
            }
        }
        
        public static string ImageEditor_CropTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_CropTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_DeleteBtnTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_DeleteBtnTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_DialogContent {
            get {
                return ResourceManager.GetString("ImageEditor_DialogContent", resourceCulture);
            }
        }
        
        public static string ImageEditor_DialogHeaderContent {
            get {
                return ResourceManager.GetString("ImageEditor_DialogHeaderContent", resourceCulture);
            }
        }
        
        public static string ImageEditor_DialogNoContent {
            get {
                return ResourceManager.GetString("ImageEditor_DialogNoContent", resourceCulture);
            }
        }
        
        public static string ImageEditor_DialogYesContent {
            get {
                return ResourceManager.GetString("ImageEditor_DialogYesContent", resourceCulture);
            }
        }
    }
}
