namespace ObbeVia.Shared.Resources {
    public partial class SfResources {
        
        public static string DocumentEditorContainer_RightAlignPageNumbers {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_RightAlignPageNumbers", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_RightAlignPageNumbersInTableOfContents {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_RightAlignPageNumbersInTableOfContents", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_RightBorder {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_RightBorder", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_SectionBreak {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_SectionBreak", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_SectionBreakContinuous {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_SectionBreakContinuous", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_SectionBreaks {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_SectionBreaks", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_SentenceCase {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_SentenceCase", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_ShowComments {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ShowComments", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_ShowHiddenMarks {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ShowHiddenMarks", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_ShowPageNumbers {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ShowPageNumbers", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_ShowPageNumbersInTableOfContents {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ShowPageNumbersInTableOfContents", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_ShowPropertiesPane {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ShowPropertiesPane", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Single {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Single", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_SpellCheck {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_SpellCheck", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Strikethrough {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Strikethrough", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Styles {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Styles", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_SubscriptTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_SubscriptTooltip", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_SuperscriptTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_SuperscriptTooltip", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Table {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Table", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_TableOfContents {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_TableOfContents", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Tabs {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Tabs", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_TabStopPosition {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_TabStopPosition", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_TabStopsCleared {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_TabStopsCleared", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Text {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Text", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_TextForm {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_TextForm", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_TextHighlightColor {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_TextHighlightColor", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_ToggleBetweenTheInternalClipboardAndSystemClipboard {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ToggleBetweenTheInternalClipboardAndSystemClipboard", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_ToggleCase {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ToggleCase", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Top {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Top", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_TopBorder {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_TopBorder", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Track_changes {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Track_changes", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_TrackChanges {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_TrackChanges", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Trackedchanges {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Trackedchanges", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_UnderlineErrors {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_UnderlineErrors", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_UnderlineTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_UnderlineTooltip", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Undo {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Undo", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_UndoTooltip {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_UndoTooltip", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_UnsupportedHyperLink {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_UnsupportedHyperLink", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Update {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Update", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_UpdateCrossReferenceFields {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_UpdateCrossReferenceFields", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_UpdateFields {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_UpdateFields", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_UploadFromComputer {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_UploadFromComputer", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Uppercase {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Uppercase", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_UseHyperlinks {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_UseHyperlinks", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_UseHyperlinksInsteadOfPageNumbers {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_UseHyperlinksInsteadOfPageNumbers", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_W {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_W", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_WebLayout {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_WebLayout", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Width {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Width", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_Yes {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_Yes", resourceCulture);
            }
        }
        
        public static string DocumentEditorContainer_ZoomLevel {
            get {
                return ResourceManager.GetString("DocumentEditorContainer_ZoomLevel", resourceCulture);
            }
        }

        public static string DropDownList_ActionFailureTemplate {
            get {
                return ResourceManager.GetString("DropDownList_ActionFailureTemplate", resourceCulture);
            }
        }
        
        public static string DropDownList_NoRecordsTemplate {
            get {
                return ResourceManager.GetString("DropDownList_NoRecordsTemplate", resourceCulture);
            }
        }
        
        public static string DropDownTree_NoRecords {
            get {
                return ResourceManager.GetString("DropDownTree_NoRecords", resourceCulture);
            }
        }
        
        public static string DropDownTree_RequestFailed {
            get {
                return ResourceManager.GetString("DropDownTree_RequestFailed", resourceCulture);
            }
        }
        
        public static string DropDownTree_SelectAll {
            get {
                return ResourceManager.GetString("DropDownTree_SelectAll", resourceCulture);
            }
        }
        
        public static string DropDownTree_UnSelectAll {
            get {
                return ResourceManager.GetString("DropDownTree_UnSelectAll", resourceCulture);
            }
        }
        
        public static string FileManager_AccessDenied {
            get {
                return ResourceManager.GetString("FileManager_AccessDenied", resourceCulture);
            }
        }
        
        public static string FileManager_AccessDetails {
            get {
                return ResourceManager.GetString("FileManager_AccessDetails", resourceCulture);
            }
        }
        
        public static string FileManager_AccessMessage {
            get {
                return ResourceManager.GetString("FileManager_AccessMessage", resourceCulture);
            }
        }
        
        public static string FileManager_ApplyAllLabel {
            get {
                return ResourceManager.GetString("FileManager_ApplyAllLabel", resourceCulture);
            }
        }

        public static string FileManager_Ascending {
            get {
                return ResourceManager.GetString("FileManager_Ascending", resourceCulture);
            }
        }
        
        public static string FileManager_ButtonCancel {
            get {
                return ResourceManager.GetString("FileManager_ButtonCancel", resourceCulture);
            }
        }
        
        public static string FileManager_ButtonCreate {
            get {
                return ResourceManager.GetString("FileManager_ButtonCreate", resourceCulture);
            }
        }
        
        public static string FileManager_ButtonKeepBoth {
            get {
                return ResourceManager.GetString("FileManager_ButtonKeepBoth", resourceCulture);
            }
        }
        
        public static string FileManager_ButtonNo {
            get {
                return ResourceManager.GetString("FileManager_ButtonNo", resourceCulture);
            }
        }
        
        public static string FileManager_ButtonOk {
            get {
                return ResourceManager.GetString("FileManager_ButtonOk", resourceCulture);
            }
        }
        
        public static string FileManager_ButtonReplace {
            get {
                return ResourceManager.GetString("FileManager_ButtonReplace", resourceCulture);
            }
        }
        
        public static string FileManager_ButtonSave {
            get {
                return ResourceManager.GetString("FileManager_ButtonSave", resourceCulture);
            }
        }
        
        public static string FileManager_ButtonSkip {
            get {
                return ResourceManager.GetString("FileManager_ButtonSkip", resourceCulture);
            }
        }
        
        public static string FileManager_ButtonYes {
            get {
                return ResourceManager.GetString("FileManager_ButtonYes", resourceCulture);
            }
        }
        
        public static string FileManager_ContentDelete {
            get {
                return ResourceManager.GetString("FileManager_ContentDelete", resourceCulture);
            }
        }
        
        public static string FileManager_ContentDuplicate {
            get {
                return ResourceManager.GetString("FileManager_ContentDuplicate", resourceCulture);
            }
        }
        
        public static string FileManager_ContentFolderDelete {
            get {
                return ResourceManager.GetString("FileManager_ContentFolderDelete", resourceCulture);
            }
        }
        
        public static string FileManager_ContentMultipleDelete {
            get {
                return ResourceManager.GetString("FileManager_ContentMultipleDelete", resourceCulture);
            }
        }
        
        public static string FileManager_ContentNewFolder {
            get {
                return ResourceManager.GetString("FileManager_ContentNewFolder", resourceCulture);
            }
        }
        
        public static string FileManager_ContentRename {
            get {
                return ResourceManager.GetString("FileManager_ContentRename", resourceCulture);
            }
        }
        
        public static string FileManager_ContentRenameConfirmation {
            get {
                return ResourceManager.GetString("FileManager_ContentRenameConfirmation", resourceCulture);
            }
        }
        
        public static string FileManager_ContentRetry {
            get {
                return ResourceManager.GetString("FileManager_ContentRetry", resourceCulture);
            }
        }
        
        public static string FileManager_Copy {
            get {
                return ResourceManager.GetString("FileManager_Copy", resourceCulture);
            }
        }
        
        public static string FileManager_Created {
            get {
                return ResourceManager.GetString("FileManager_Created", resourceCulture);
            }
        }
        
        public static string FileManager_Cut {
            get {
                return ResourceManager.GetString("FileManager_Cut", resourceCulture);
            }
        }
        
        public static string FileManager_DateCreated {
            get {
                return ResourceManager.GetString("FileManager_DateCreated", resourceCulture);
            }
        }
        
        public static string FileManager_DateModified {
            get {
                return ResourceManager.GetString("FileManager_DateModified", resourceCulture);
            }
        }
        
        public static string FileManager_Delete {
            get {
                return ResourceManager.GetString("FileManager_Delete", resourceCulture);
            }
        }
        
        public static string FileManager_Descending {
            get {
                return ResourceManager.GetString("FileManager_Descending", resourceCulture);
            }
        }
        
        public static string FileManager_Details {
            get {
                return ResourceManager.GetString("FileManager_Details", resourceCulture);
            }
        }
        
        public static string FileManager_Download {
            get {
                return ResourceManager.GetString("FileManager_Download", resourceCulture);
            }
        }
        
        public static string FileManager_Error {
            get {
                return ResourceManager.GetString("FileManager_Error", resourceCulture);
            }
        }
        
        public static string FileManager_File {
            get {
                return ResourceManager.GetString("FileManager_File", resourceCulture);
            }
        }
        
        public static string FileManager_FileUpload {
            get {
                return ResourceManager.GetString("FileManager_FileUpload", resourceCulture);
            }
        }
        
        public static string FileManager_FileUploadAccessMessage {
            get {
                return ResourceManager.GetString("FileManager_FileUploadAccessMessage", resourceCulture);
            }
        }
        
        public static string FileManager_FilterEmpty {
            get {
                return ResourceManager.GetString("FileManager_FilterEmpty", resourceCulture);
            }
        }
        
        public static string FileManager_FilterKey {
            get {
                return ResourceManager.GetString("FileManager_FilterKey", resourceCulture);
            }
        }
        
        public static string FileManager_Folder {
            get {
                return ResourceManager.GetString("FileManager_Folder", resourceCulture);
            }
        }
        
        public static string FileManager_FolderEmpty {
            get {
                return ResourceManager.GetString("FileManager_FolderEmpty", resourceCulture);
            }
        }
        
        public static string FileManager_FolderUploadAccessMessage {
            get {
                return ResourceManager.GetString("FileManager_FolderUploadAccessMessage", resourceCulture);
            }
        }
        
        public static string FileManager_HeaderDelete {
            get {
                return ResourceManager.GetString("FileManager_HeaderDelete", resourceCulture);
            }
        }
        
        public static string FileManager_HeaderDuplicate {
            get {
                return ResourceManager.GetString("FileManager_HeaderDuplicate", resourceCulture);
            }
        }
        
        public static string FileManager_HeaderFolderDelete {
            get {
                return ResourceManager.GetString("FileManager_HeaderFolderDelete", resourceCulture);
            }
        }
        
        public static string FileManager_HeaderMultipleDelete {
            get {
                return ResourceManager.GetString("FileManager_HeaderMultipleDelete", resourceCulture);
            }
        }
        
        public static string FileManager_HeaderNewFolder {
            get {
                return ResourceManager.GetString("FileManager_HeaderNewFolder", resourceCulture);
            }
        }
        
        public static string FileManager_HeaderRename {
            get {
                return ResourceManager.GetString("FileManager_HeaderRename", resourceCulture);
            }
        }
        
        public static string FileManager_HeaderRenameConfirmation {
            get {
                return ResourceManager.GetString("FileManager_HeaderRenameConfirmation", resourceCulture);
            }
        }
        
        public static string FileManager_HeaderRetry {
            get {
                return ResourceManager.GetString("FileManager_HeaderRetry", resourceCulture);
            }
        }
        
        public static string FileManager_HeaderUpload {
            get {
                return ResourceManager.GetString("FileManager_HeaderUpload", resourceCulture);
            }
        }
        
        public static string FileManager_ItemSelection {
            get {
                return ResourceManager.GetString("FileManager_ItemSelection", resourceCulture);
            }
        }
        
        public static string FileManager_ItemsSelection {
            get {
                return ResourceManager.GetString("FileManager_ItemsSelection", resourceCulture);
            }
        }
        
        public static string FileManager_KB {
            get {
                return ResourceManager.GetString("FileManager_KB", resourceCulture);
            }
        }
        
        public static string FileManager_Location {
            get {
                return ResourceManager.GetString("FileManager_Location", resourceCulture);
            }
        }
        
        public static string FileManager_Modified {
            get {
                return ResourceManager.GetString("FileManager_Modified", resourceCulture);
            }
        }
        
        public static string FileManager_Name {
            get {
                return ResourceManager.GetString("FileManager_Name", resourceCulture);
            }
        }
        
        public static string FileManager_NetworkError {
            get {
                return ResourceManager.GetString("FileManager_NetworkError", resourceCulture);
            }
        }
        
        public static string FileManager_NewFolder {
            get {
                return ResourceManager.GetString("FileManager_NewFolder", resourceCulture);
            }
        }
        
        public static string FileManager_None {
            get {
                return ResourceManager.GetString("FileManager_None", resourceCulture);
            }
        }
        
        public static string FileManager_Open {
            get {
                return ResourceManager.GetString("FileManager_Open", resourceCulture);
            }
        }
        
        public static string FileManager_Paste {
            get {
                return ResourceManager.GetString("FileManager_Paste", resourceCulture);
            }
        }
        
        public static string FileManager_Path {
            get {
                return ResourceManager.GetString("FileManager_Path", resourceCulture);
            }
        }
        
        public static string FileManager_Permission {
            get {
                return ResourceManager.GetString("FileManager_Permission", resourceCulture);
            }
        }
        
        public static string FileManager_Refresh {
            get {
                return ResourceManager.GetString("FileManager_Refresh", resourceCulture);
            }
        }
        
        public static string FileManager_Rename {
            get {
                return ResourceManager.GetString("FileManager_Rename", resourceCulture);
            }
        }
        
        public static string FileManager_Search {
            get {
                return ResourceManager.GetString("FileManager_Search", resourceCulture);
            }
        }
        
        public static string FileManager_SearchEmpty {
            get {
                return ResourceManager.GetString("FileManager_SearchEmpty", resourceCulture);
            }
        }
        
        public static string FileManager_SearchKey {
            get {
                return ResourceManager.GetString("FileManager_SearchKey", resourceCulture);
            }
        }
        
        public static string FileManager_SelectAll {
            get {
                return ResourceManager.GetString("FileManager_SelectAll", resourceCulture);
            }
        }
        
        public static string FileManager_ServerError {
            get {
                return ResourceManager.GetString("FileManager_ServerError", resourceCulture);
            }
        }
        
        public static string FileManager_Size {
            get {
                return ResourceManager.GetString("FileManager_Size", resourceCulture);
            }
        }
        
        public static string FileManager_SortBy {
            get {
                return ResourceManager.GetString("FileManager_SortBy", resourceCulture);
            }
        }
        
        public static string FileManager_SubFolderError {
            get {
                return ResourceManager.GetString("FileManager_SubFolderError", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipCopy {
            get {
                return ResourceManager.GetString("FileManager_TooltipCopy", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipCut {
            get {
                return ResourceManager.GetString("FileManager_TooltipCut", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipDelete {
            get {
                return ResourceManager.GetString("FileManager_TooltipDelete", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipDetails {
            get {
                return ResourceManager.GetString("FileManager_TooltipDetails", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipDownload {
            get {
                return ResourceManager.GetString("FileManager_TooltipDownload", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipNewFolder {
            get {
                return ResourceManager.GetString("FileManager_TooltipNewFolder", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipPaste {
            get {
                return ResourceManager.GetString("FileManager_TooltipPaste", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipRefresh {
            get {
                return ResourceManager.GetString("FileManager_TooltipRefresh", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipRename {
            get {
                return ResourceManager.GetString("FileManager_TooltipRename", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipSelectAll {
            get {
                return ResourceManager.GetString("FileManager_TooltipSelectAll", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipSelection {
            get {
                return ResourceManager.GetString("FileManager_TooltipSelection", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipSortBy {
            get {
                return ResourceManager.GetString("FileManager_TooltipSortBy", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipUpload {
            get {
                return ResourceManager.GetString("FileManager_TooltipUpload", resourceCulture);
            }
        }
        
        public static string FileManager_TooltipView {
            get {
                return ResourceManager.GetString("FileManager_TooltipView", resourceCulture);
            }
        }
        
        public static string FileManager_Type {
            get {
                return ResourceManager.GetString("FileManager_Type", resourceCulture);
            }
        }
        
        public static string FileManager_Upload {
            get {
                return ResourceManager.GetString("FileManager_Upload", resourceCulture);
            }
        }
        
        public static string FileManager_ValidationEmpty {
            get {
                return ResourceManager.GetString("FileManager_ValidationEmpty", resourceCulture);
            }
        }
        
        public static string FileManager_ValidationInvalid {
            get {
                return ResourceManager.GetString("FileManager_ValidationInvalid", resourceCulture);
            }
        }
        
        public static string FileManager_ValidationNewFolderExists {
            get {
                return ResourceManager.GetString("FileManager_ValidationNewFolderExists", resourceCulture);
            }
        }
        
        public static string FileManager_ValidationRenameExists {
            get {
                return ResourceManager.GetString("FileManager_ValidationRenameExists", resourceCulture);
            }
        }
        
        public static string FileManager_View {
            get {
                return ResourceManager.GetString("FileManager_View", resourceCulture);
            }
        }
        
        public static string FileManager_ViewDetails {
            get {
                return ResourceManager.GetString("FileManager_ViewDetails", resourceCulture);
            }
        }
        
        public static string FileManager_ViewLargeIcons {
            get {
                return ResourceManager.GetString("FileManager_ViewLargeIcons", resourceCulture);
            }
        }
        
        public static string Gantt_Above {
            get {
                return ResourceManager.GetString("Gantt_Above", resourceCulture);
            }
        }
        
        public static string Gantt_Add {
            get {
                return ResourceManager.GetString("Gantt_Add", resourceCulture);
            }
        }
        
        public static string Gantt_AddDialogTitle {
            get {
                return ResourceManager.GetString("Gantt_AddDialogTitle", resourceCulture);
            }
        }
        
        public static string Gantt_AutoDuration {
            get {
                return ResourceManager.GetString("Gantt_AutoDuration", resourceCulture);
            }
        }
        
        public static string Gantt_AutoFit {
            get {
                return ResourceManager.GetString("Gantt_AutoFit", resourceCulture);
            }
        }
        
        public static string Gantt_AutoFitAll {
            get {
                return ResourceManager.GetString("Gantt_AutoFitAll", resourceCulture);
            }
        }
        
        public static string Gantt_BaselineEndDate {
            get {
                return ResourceManager.GetString("Gantt_BaselineEndDate", resourceCulture);
            }
        }
        
        public static string Gantt_BaselineStartDate {
            get {
                return ResourceManager.GetString("Gantt_BaselineStartDate", resourceCulture);
            }
        }
        
        public static string Gantt_Below {
            get {
                return ResourceManager.GetString("Gantt_Below", resourceCulture);
            }
        }
        
        public static string Gantt_Cancel {
            get {
                return ResourceManager.GetString("Gantt_Cancel", resourceCulture);
            }
        }
        
        public static string Gantt_Child {
            get {
                return ResourceManager.GetString("Gantt_Child", resourceCulture);
            }
        }
        
        public static string Gantt_CollapseAll {
            get {
                return ResourceManager.GetString("Gantt_CollapseAll", resourceCulture);
            }
        }
        
        public static string Gantt_ConfirmDelete {
            get {
                return ResourceManager.GetString("Gantt_ConfirmDelete", resourceCulture);
            }
        }
        
        public static string Gantt_ConfirmPredecessorDelete {
            get {
                return ResourceManager.GetString("Gantt_ConfirmPredecessorDelete", resourceCulture);
            }
        }
        
        public static string Gantt_Convert {
            get {
                return ResourceManager.GetString("Gantt_Convert", resourceCulture);
            }
        }
        
        public static string Gantt_CriticalPath {
            get {
                return ResourceManager.GetString("Gantt_CriticalPath", resourceCulture);
            }
        }
        
        public static string Gantt_CsvExport {
            get {
                return ResourceManager.GetString("Gantt_CsvExport", resourceCulture);
            }
        }
        
        public static string Gantt_CustomColumn {
            get {
                return ResourceManager.GetString("Gantt_CustomColumn", resourceCulture);
            }
        }
        
        public static string Gantt_CustomTab {
            get {
                return ResourceManager.GetString("Gantt_CustomTab", resourceCulture);
            }
        }
        
        public static string Gantt_D {
            get {
                return ResourceManager.GetString("Gantt_D", resourceCulture);
            }
        }
        
        public static string Gantt_Day {
            get {
                return ResourceManager.GetString("Gantt_Day", resourceCulture);
            }
        }
        
        public static string Gantt_Days {
            get {
                return ResourceManager.GetString("Gantt_Days", resourceCulture);
            }
        }
        
        public static string Gantt_Delete {
            get {
                return ResourceManager.GetString("Gantt_Delete", resourceCulture);
            }
        }
        
        public static string Gantt_DeleteDependency {
            get {
                return ResourceManager.GetString("Gantt_DeleteDependency", resourceCulture);
            }
        }
        
        public static string Gantt_DeleteTask {
            get {
                return ResourceManager.GetString("Gantt_DeleteTask", resourceCulture);
            }
        }
        
        public static string Gantt_Dependency {
            get {
                return ResourceManager.GetString("Gantt_Dependency", resourceCulture);
            }
        }
        
        public static string Gantt_Duration {
            get {
                return ResourceManager.GetString("Gantt_Duration", resourceCulture);
            }
        }
        
        public static string Gantt_Edit {
            get {
                return ResourceManager.GetString("Gantt_Edit", resourceCulture);
            }
        }
        
        public static string Gantt_EditDialogTitle {
            get {
                return ResourceManager.GetString("Gantt_EditDialogTitle", resourceCulture);
            }
        }
        
        public static string Gantt_EmptyRecord {
            get {
                return ResourceManager.GetString("Gantt_EmptyRecord", resourceCulture);
            }
        }
        
        public static string Gantt_EndDate {
            get {
                return ResourceManager.GetString("Gantt_EndDate", resourceCulture);
            }
        }
        
        public static string Gantt_EnterValue {
            get {
                return ResourceManager.GetString("Gantt_EnterValue", resourceCulture);
            }
        }
        
        public static string Gantt_EventMarkers {
            get {
                return ResourceManager.GetString("Gantt_EventMarkers", resourceCulture);
            }
        }
        
        public static string Gantt_ExcelExport {
            get {
                return ResourceManager.GetString("Gantt_ExcelExport", resourceCulture);
            }
        }
        
        public static string Gantt_ExpandAll {
            get {
                return ResourceManager.GetString("Gantt_ExpandAll", resourceCulture);
            }
        }
        
        public static string Gantt_FF {
            get {
                return ResourceManager.GetString("Gantt_FF", resourceCulture);
            }
        }
        
        public static string Gantt_Finish {
            get {
                return ResourceManager.GetString("Gantt_Finish", resourceCulture);
            }
        }
        
        public static string Gantt_From {
            get {
                return ResourceManager.GetString("Gantt_From", resourceCulture);
            }
        }
        
        public static string Gantt_FS {
            get {
                return ResourceManager.GetString("Gantt_FS", resourceCulture);
            }
        }
        
        public static string Gantt_GeneralTab {
            get {
                return ResourceManager.GetString("Gantt_GeneralTab", resourceCulture);
            }
        }
        
        public static string Gantt_H {
            get {
                return ResourceManager.GetString("Gantt_H", resourceCulture);
            }
        }
        
        public static string Gantt_Hour {
            get {
                return ResourceManager.GetString("Gantt_Hour", resourceCulture);
            }
        }
        
        public static string Gantt_Hours {
            get {
                return ResourceManager.GetString("Gantt_Hours", resourceCulture);
            }
        }
        
        public static string Gantt_Id {
            get {
                return ResourceManager.GetString("Gantt_Id", resourceCulture);
            }
        }
        
        public static string Gantt_Indent {
            get {
                return ResourceManager.GetString("Gantt_Indent", resourceCulture);
            }
        }
        
        public static string Gantt_Lag {
            get {
                return ResourceManager.GetString("Gantt_Lag", resourceCulture);
            }
        }
        
        public static string Gantt_LeftTaskLabel {
            get {
                return ResourceManager.GetString("Gantt_LeftTaskLabel", resourceCulture);
            }
        }
        
        public static string Gantt_M {
            get {
                return ResourceManager.GetString("Gantt_M", resourceCulture);
            }
        }
        
        public static string Gantt_MergeTask {
            get {
                return ResourceManager.GetString("Gantt_MergeTask", resourceCulture);
            }
        }
        
        public static string Gantt_Milestone {
            get {
                return ResourceManager.GetString("Gantt_Milestone", resourceCulture);
            }
        }
        
        public static string Gantt_Min {
            get {
                return ResourceManager.GetString("Gantt_Min", resourceCulture);
            }
        }
        
        public static string Gantt_Minute {
            get {
                return ResourceManager.GetString("Gantt_Minute", resourceCulture);
            }
        }
        
        public static string Gantt_Minutes {
            get {
                return ResourceManager.GetString("Gantt_Minutes", resourceCulture);
            }
        }
        
        public static string Gantt_Name {
            get {
                return ResourceManager.GetString("Gantt_Name", resourceCulture);
            }
        }
        
        public static string Gantt_NextTimeSpan {
            get {
                return ResourceManager.GetString("Gantt_NextTimeSpan", resourceCulture);
            }
        }
        
        public static string Gantt_Notes {
            get {
                return ResourceManager.GetString("Gantt_Notes", resourceCulture);
            }
        }
        
        public static string Gantt_Offset {
            get {
                return ResourceManager.GetString("Gantt_Offset", resourceCulture);
            }
        }
        
        public static string Gantt_OkText {
            get {
                return ResourceManager.GetString("Gantt_OkText", resourceCulture);
            }
        }
        
        public static string Gantt_Outdent {
            get {
                return ResourceManager.GetString("Gantt_Outdent", resourceCulture);
            }
        }
    }
}
