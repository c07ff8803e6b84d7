namespace ObbeVia.Shared.Resources {
   public partial class SfResources {
      
      public static string DocumentEditor_Level7 {
         get {
            return ResourceManager.GetString("DocumentEditor_Level7", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Level8 {
         get {
            return ResourceManager.GetString("DocumentEditor_Level8", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Level9 {
         get {
            return ResourceManager.GetString("DocumentEditor_Level9", resourceCulture);
         }
      }
      
      public static string DocumentEditor_LineAndBreakPage {
         get {
            return ResourceManager.GetString("DocumentEditor_LineAndBreakPage", resourceCulture);
         }
      }
      
      public static string DocumentEditor_LineBetweenColumn {
         get {
            return ResourceManager.GetString("DocumentEditor_LineBetweenColumn", resourceCulture);
         }
      }
      
      public static string DocumentEditor_LineSpacing {
         get {
            return ResourceManager.GetString("DocumentEditor_LineSpacing", resourceCulture);
         }
      }
      
      public static string DocumentEditor_LinkedStyle {
         get {
            return ResourceManager.GetString("DocumentEditor_LinkedStyle", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ListLevel {
         get {
            return ResourceManager.GetString("DocumentEditor_ListLevel", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ListParagraph {
         get {
            return ResourceManager.GetString("DocumentEditor_ListParagraph", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Lowercase {
         get {
            return ResourceManager.GetString("DocumentEditor_Lowercase", resourceCulture);
         }
      }
      
      public static string DocumentEditor_LowerCaseLetter {
         get {
            return ResourceManager.GetString("DocumentEditor_LowerCaseLetter", resourceCulture);
         }
      }
      
      public static string DocumentEditor_LowerCaseRoman {
         get {
            return ResourceManager.GetString("DocumentEditor_LowerCaseRoman", resourceCulture);
         }
      }
      
      public static string DocumentEditor_LowLetter {
         get {
            return ResourceManager.GetString("DocumentEditor_LowLetter", resourceCulture);
         }
      }
      
      public static string DocumentEditor_LowRoman {
         get {
            return ResourceManager.GetString("DocumentEditor_LowRoman", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Margin {
         get {
            return ResourceManager.GetString("DocumentEditor_Margin", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MatchCase {
         get {
            return ResourceManager.GetString("DocumentEditor_MatchCase", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MatchDestinationFormatting {
         get {
            return ResourceManager.GetString("DocumentEditor_MatchDestinationFormatting", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MaximumLength {
         get {
            return ResourceManager.GetString("DocumentEditor_MaximumLength", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MeasureIn {
         get {
            return ResourceManager.GetString("DocumentEditor_MeasureIn", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MergeCells {
         get {
            return ResourceManager.GetString("DocumentEditor_MergeCells", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MergeTrack {
         get {
            return ResourceManager.GetString("DocumentEditor_MergeTrack", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Modify {
         get {
            return ResourceManager.GetString("DocumentEditor_Modify", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ModifyStyle {
         get {
            return ResourceManager.GetString("DocumentEditor_ModifyStyle", resourceCulture);
         }
      }
      
      public static string DocumentEditor_More {
         get {
            return ResourceManager.GetString("DocumentEditor_More", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MoreOptions {
         get {
            return ResourceManager.GetString("DocumentEditor_MoreOptions", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MoreSuggestions {
         get {
            return ResourceManager.GetString("DocumentEditor_MoreSuggestions", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MoreUsers {
         get {
            return ResourceManager.GetString("DocumentEditor_MoreUsers", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MoveFrom {
         get {
            return ResourceManager.GetString("DocumentEditor_MoveFrom", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MoveTableColumn {
         get {
            return ResourceManager.GetString("DocumentEditor_MoveTableColumn", resourceCulture);
         }
      }
      
      public static string DocumentEditor_MoveTo {
         get {
            return ResourceManager.GetString("DocumentEditor_MoveTo", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Multiple {
         get {
            return ResourceManager.GetString("DocumentEditor_Multiple", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Name {
         get {
            return ResourceManager.GetString("DocumentEditor_Name", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Navigation {
         get {
            return ResourceManager.GetString("DocumentEditor_Navigation", resourceCulture);
         }
      }
      
      public static string DocumentEditor_New {
         get {
            return ResourceManager.GetString("DocumentEditor_New", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NewComment {
         get {
            return ResourceManager.GetString("DocumentEditor_NewComment", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NextChanges {
         get {
            return ResourceManager.GetString("DocumentEditor_NextChanges", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NextComment {
         get {
            return ResourceManager.GetString("DocumentEditor_NextComment", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NoBookmarksFound {
         get {
            return ResourceManager.GetString("DocumentEditor_NoBookmarksFound", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NoChanges {
         get {
            return ResourceManager.GetString("DocumentEditor_NoChanges", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NoCommentsInThisDocument {
         get {
            return ResourceManager.GetString("DocumentEditor_NoCommentsInThisDocument", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NoHeadings {
         get {
            return ResourceManager.GetString("DocumentEditor_NoHeadings", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NoMatches {
         get {
            return ResourceManager.GetString("DocumentEditor_NoMatches", resourceCulture);
         }
      }
      
      public static string DocumentEditor_None {
         get {
            return ResourceManager.GetString("DocumentEditor_None", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NoRestart {
         get {
            return ResourceManager.GetString("DocumentEditor_NoRestart", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Normal {
         get {
            return ResourceManager.GetString("DocumentEditor_Normal", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NoSuggestions {
         get {
            return ResourceManager.GetString("DocumentEditor_NoSuggestions", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NotChecked {
         get {
            return ResourceManager.GetString("DocumentEditor_NotChecked", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Nothing {
         get {
            return ResourceManager.GetString("DocumentEditor_Nothing", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Number {
         get {
            return ResourceManager.GetString("DocumentEditor_Number", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NumberFormat {
         get {
            return ResourceManager.GetString("DocumentEditor_NumberFormat", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NumberFormat_Alert {
         get {
            return ResourceManager.GetString("DocumentEditor_NumberFormat_Alert", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Numbering {
         get {
            return ResourceManager.GetString("DocumentEditor_Numbering", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NumberingAndBullets {
         get {
            return ResourceManager.GetString("DocumentEditor_NumberingAndBullets", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NumberOfColumns {
         get {
            return ResourceManager.GetString("DocumentEditor_NumberOfColumns", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NumberOfRows {
         get {
            return ResourceManager.GetString("DocumentEditor_NumberOfRows", resourceCulture);
         }
      }
      
      public static string DocumentEditor_NumberStyleForThisLevel {
         get {
            return ResourceManager.GetString("DocumentEditor_NumberStyleForThisLevel", resourceCulture);
         }
      }
      
      public static string DocumentEditor_OddPageFooter {
         get {
            return ResourceManager.GetString("DocumentEditor_OddPageFooter", resourceCulture);
         }
      }
      
      public static string DocumentEditor_OddPageHeader {
         get {
            return ResourceManager.GetString("DocumentEditor_OddPageHeader", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Of {
         get {
            return ResourceManager.GetString("DocumentEditor_Of", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Ok {
         get {
            return ResourceManager.GetString("DocumentEditor_Ok", resourceCulture);
         }
      }
      
      public static string DocumentEditor_One {
         get {
            return ResourceManager.GetString("DocumentEditor_One", resourceCulture);
         }
      }
      
      public static string DocumentEditor_OpenHyperlink {
         get {
            return ResourceManager.GetString("DocumentEditor_OpenHyperlink", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Options {
         get {
            return ResourceManager.GetString("DocumentEditor_Options", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Ordinal {
         get {
            return ResourceManager.GetString("DocumentEditor_Ordinal", resourceCulture);
         }
      }
      
      public static string DocumentEditor_OrdinalText {
         get {
            return ResourceManager.GetString("DocumentEditor_OrdinalText", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Orientation {
         get {
            return ResourceManager.GetString("DocumentEditor_Orientation", resourceCulture);
         }
      }
      
      public static string DocumentEditor_OutlineLevel {
         get {
            return ResourceManager.GetString("DocumentEditor_OutlineLevel", resourceCulture);
         }
      }
      
      public static string DocumentEditor_OutlineLevels {
         get {
            return ResourceManager.GetString("DocumentEditor_OutlineLevels", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Outset {
         get {
            return ResourceManager.GetString("DocumentEditor_Outset", resourceCulture);
         }
      }
      
      public static string DocumentEditor_PageBreak {
         get {
            return ResourceManager.GetString("DocumentEditor_PageBreak", resourceCulture);
         }
      }
      
      public static string DocumentEditor_PageSetup {
         get {
            return ResourceManager.GetString("DocumentEditor_PageSetup", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Pagination {
         get {
            return ResourceManager.GetString("DocumentEditor_Pagination", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Paper {
         get {
            return ResourceManager.GetString("DocumentEditor_Paper", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Paragraph {
         get {
            return ResourceManager.GetString("DocumentEditor_Paragraph", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Password {
         get {
            return ResourceManager.GetString("DocumentEditor_Password", resourceCulture);
         }
      }
      
      public static string DocumentEditor_PasswordMismatch {
         get {
            return ResourceManager.GetString("DocumentEditor_PasswordMismatch", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Paste {
         get {
            return ResourceManager.GetString("DocumentEditor_Paste", resourceCulture);
         }
      }
      
      public static string DocumentEditor_PasteCheckBoxContentDialog {
         get {
            return ResourceManager.GetString("DocumentEditor_PasteCheckBoxContentDialog", resourceCulture);
         }
      }
      
      public static string DocumentEditor_PasteContentDialog {
         get {
            return ResourceManager.GetString("DocumentEditor_PasteContentDialog", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Percent {
         get {
            return ResourceManager.GetString("DocumentEditor_Percent", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Points {
         get {
            return ResourceManager.GetString("DocumentEditor_Points", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Portrait {
         get {
            return ResourceManager.GetString("DocumentEditor_Portrait", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Position {
         get {
            return ResourceManager.GetString("DocumentEditor_Position", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Post {
         get {
            return ResourceManager.GetString("DocumentEditor_Post", resourceCulture);
         }
      }
      
      public static string DocumentEditor_PreferredWidth {
         get {
            return ResourceManager.GetString("DocumentEditor_PreferredWidth", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Presets {
         get {
            return ResourceManager.GetString("DocumentEditor_Presets", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Preview {
         get {
            return ResourceManager.GetString("DocumentEditor_Preview", resourceCulture);
         }
      }
      
      public static string DocumentEditor_PreviousChanges {
         get {
            return ResourceManager.GetString("DocumentEditor_PreviousChanges", resourceCulture);
         }
      }
      
      public static string DocumentEditor_PreviousComment {
         get {
            return ResourceManager.GetString("DocumentEditor_PreviousComment", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Properties {
         get {
            return ResourceManager.GetString("DocumentEditor_Properties", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ProtectedDocument {
         get {
            return ResourceManager.GetString("DocumentEditor_ProtectedDocument", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Px {
         get {
            return ResourceManager.GetString("DocumentEditor_Px", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ReadOnly {
         get {
            return ResourceManager.GetString("DocumentEditor_ReadOnly", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ReadOnlyProtection {
         get {
            return ResourceManager.GetString("DocumentEditor_ReadOnlyProtection", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ReenterNewPasswordToConfirm {
         get {
            return ResourceManager.GetString("DocumentEditor_ReenterNewPasswordToConfirm", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Regular {
         get {
            return ResourceManager.GetString("DocumentEditor_Regular", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RegularText {
         get {
            return ResourceManager.GetString("DocumentEditor_RegularText", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Reject {
         get {
            return ResourceManager.GetString("DocumentEditor_Reject", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RejectAll {
         get {
            return ResourceManager.GetString("DocumentEditor_RejectAll", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RejectChanges {
         get {
            return ResourceManager.GetString("DocumentEditor_RejectChanges", resourceCulture);
         }
      }
      
      public static string DocumentEditor_REMOVE {
         get {
            return ResourceManager.GetString("DocumentEditor_REMOVE", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RemoveHyperlink {
         get {
            return ResourceManager.GetString("DocumentEditor_RemoveHyperlink", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Reopen {
         get {
            return ResourceManager.GetString("DocumentEditor_Reopen", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RepeatAsHeaderRowAtTheTopOfEachPage {
         get {
            return ResourceManager.GetString("DocumentEditor_RepeatAsHeaderRowAtTheTopOfEachPage", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Replace {
         get {
            return ResourceManager.GetString("DocumentEditor_Replace", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ReplaceAll {
         get {
            return ResourceManager.GetString("DocumentEditor_ReplaceAll", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ReplaceWith {
         get {
            return ResourceManager.GetString("DocumentEditor_ReplaceWith", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Reply {
         get {
            return ResourceManager.GetString("DocumentEditor_Reply", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Reset {
         get {
            return ResourceManager.GetString("DocumentEditor_Reset", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Resolve {
         get {
            return ResourceManager.GetString("DocumentEditor_Resolve", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Resolved {
         get {
            return ResourceManager.GetString("DocumentEditor_Resolved", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RestartAt {
         get {
            return ResourceManager.GetString("DocumentEditor_RestartAt", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RestartListAfter {
         get {
            return ResourceManager.GetString("DocumentEditor_RestartListAfter", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RestrictEditing {
         get {
            return ResourceManager.GetString("DocumentEditor_RestrictEditing", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Result {
         get {
            return ResourceManager.GetString("DocumentEditor_Result", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Results {
         get {
            return ResourceManager.GetString("DocumentEditor_Results", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RevisionsOnly {
         get {
            return ResourceManager.GetString("DocumentEditor_RevisionsOnly", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Right {
         get {
            return ResourceManager.GetString("DocumentEditor_Right", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RightAlignPageNumbers {
         get {
            return ResourceManager.GetString("DocumentEditor_RightAlignPageNumbers", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RightIndent {
         get {
            return ResourceManager.GetString("DocumentEditor_RightIndent", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RightMargin {
         get {
            return ResourceManager.GetString("DocumentEditor_RightMargin", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RightTab {
         get {
            return ResourceManager.GetString("DocumentEditor_RightTab", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RightToLeft {
         get {
            return ResourceManager.GetString("DocumentEditor_RightToLeft", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Row {
         get {
            return ResourceManager.GetString("DocumentEditor_Row", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RowHeightIs {
         get {
            return ResourceManager.GetString("DocumentEditor_RowHeightIs", resourceCulture);
         }
      }
      
      public static string DocumentEditor_RowRange {
         get {
            return ResourceManager.GetString("DocumentEditor_RowRange", resourceCulture);
         }
      }
      
      public static string DocumentEditor_SameAsPrevious {
         get {
            return ResourceManager.GetString("DocumentEditor_SameAsPrevious", resourceCulture);
         }
      }
      
      public static string DocumentEditor_SameAsTheWholeTable {
         get {
            return ResourceManager.GetString("DocumentEditor_SameAsTheWholeTable", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Save {
         get {
            return ResourceManager.GetString("DocumentEditor_Save", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ScreenTip {
         get {
            return ResourceManager.GetString("DocumentEditor_ScreenTip", resourceCulture);
         }
      }
      
      public static string DocumentEditor_SearchFor {
         get {
            return ResourceManager.GetString("DocumentEditor_SearchFor", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Section {
         get {
            return ResourceManager.GetString("DocumentEditor_Section", resourceCulture);
         }
      }
      
      public static string DocumentEditor_SectionBreakContinuous {
         get {
            return ResourceManager.GetString("DocumentEditor_SectionBreakContinuous", resourceCulture);
         }
      }
      
      public static string DocumentEditor_SectionBreakNextPage {
         get {
            return ResourceManager.GetString("DocumentEditor_SectionBreakNextPage", resourceCulture);
         }
      }
      
      public static string DocumentEditor_SelectPartOfDocumentAndUser {
         get {
            return ResourceManager.GetString("DocumentEditor_SelectPartOfDocumentAndUser", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Set {
         get {
            return ResourceManager.GetString("DocumentEditor_Set", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Setting {
         get {
            return ResourceManager.GetString("DocumentEditor_Setting", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Shading {
         get {
            return ResourceManager.GetString("DocumentEditor_Shading", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ShowAllRegionsICanEdit {
         get {
            return ResourceManager.GetString("DocumentEditor_ShowAllRegionsICanEdit", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ShowLevels {
         get {
            return ResourceManager.GetString("DocumentEditor_ShowLevels", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ShowPageNumbers {
         get {
            return ResourceManager.GetString("DocumentEditor_ShowPageNumbers", resourceCulture);
         }
      }
      
      public static string DocumentEditor_SingleWavy {
         get {
            return ResourceManager.GetString("DocumentEditor_SingleWavy", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Size {
         get {
            return ResourceManager.GetString("DocumentEditor_Size", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Space {
         get {
            return ResourceManager.GetString("DocumentEditor_Space", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Spacing {
         get {
            return ResourceManager.GetString("DocumentEditor_Spacing", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Special {
         get {
            return ResourceManager.GetString("DocumentEditor_Special", resourceCulture);
         }
      }
      
      public static string DocumentEditor_SpecifyHeight {
         get {
            return ResourceManager.GetString("DocumentEditor_SpecifyHeight", resourceCulture);
         }
      }
      
      public static string DocumentEditor_SpellCheck {
         get {
            return ResourceManager.GetString("DocumentEditor_SpellCheck", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Spelling {
         get {
            return ResourceManager.GetString("DocumentEditor_Spelling", resourceCulture);
         }
      }
      
      public static string DocumentEditor_SpellingEditor {
         get {
            return ResourceManager.GetString("DocumentEditor_SpellingEditor", resourceCulture);
         }
      }
      
      public static string DocumentEditor_SplitToColumns {
         get {
            return ResourceManager.GetString("DocumentEditor_SplitToColumns", resourceCulture);
         }
      }
      
      public static string DocumentEditor_StartAt {
         get {
            return ResourceManager.GetString("DocumentEditor_StartAt", resourceCulture);
         }
      }
      
      public static string DocumentEditor_StartEnforcingProtection {
         get {
            return ResourceManager.GetString("DocumentEditor_StartEnforcingProtection", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Statement {
         get {
            return ResourceManager.GetString("DocumentEditor_Statement", resourceCulture);
         }
      }
      
      public static string DocumentEditor_StopProtection {
         get {
            return ResourceManager.GetString("DocumentEditor_StopProtection", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Strikethrough {
         get {
            return ResourceManager.GetString("DocumentEditor_Strikethrough", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Style {
         get {
            return ResourceManager.GetString("DocumentEditor_Style", resourceCulture);
         }
      }
      
      public static string DocumentEditor_StyleBasedOn {
         get {
            return ResourceManager.GetString("DocumentEditor_StyleBasedOn", resourceCulture);
         }
      }
      
      public static string DocumentEditor_StyleForFollowingParagraph {
         get {
            return ResourceManager.GetString("DocumentEditor_StyleForFollowingParagraph", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Styles {
         get {
            return ResourceManager.GetString("DocumentEditor_Styles", resourceCulture);
         }
      }
      
      public static string DocumentEditor_StyleType {
         get {
            return ResourceManager.GetString("DocumentEditor_StyleType", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Subscript {
         get {
            return ResourceManager.GetString("DocumentEditor_Subscript", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Suggestions {
         get {
            return ResourceManager.GetString("DocumentEditor_Suggestions", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Superscript {
         get {
            return ResourceManager.GetString("DocumentEditor_Superscript", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TabCharacter {
         get {
            return ResourceManager.GetString("DocumentEditor_TabCharacter", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Table {
         get {
            return ResourceManager.GetString("DocumentEditor_Table", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TabLeader {
         get {
            return ResourceManager.GetString("DocumentEditor_TabLeader", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TableDirection {
         get {
            return ResourceManager.GetString("DocumentEditor_TableDirection", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TableEntryFields {
         get {
            return ResourceManager.GetString("DocumentEditor_TableEntryFields", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TableOfContents {
         get {
            return ResourceManager.GetString("DocumentEditor_TableOfContents", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TableOptions {
         get {
            return ResourceManager.GetString("DocumentEditor_TableOptions", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TableProperties {
         get {
            return ResourceManager.GetString("DocumentEditor_TableProperties", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Tabloid {
         get {
            return ResourceManager.GetString("DocumentEditor_Tabloid", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TextFormat {
         get {
            return ResourceManager.GetString("DocumentEditor_TextFormat", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TextFormField {
         get {
            return ResourceManager.GetString("DocumentEditor_TextFormField", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TextIndentAt {
         get {
            return ResourceManager.GetString("DocumentEditor_TextIndentAt", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TextOnly {
         get {
            return ResourceManager.GetString("DocumentEditor_TextOnly", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TextToDisplay {
         get {
            return ResourceManager.GetString("DocumentEditor_TextToDisplay", resourceCulture);
         }
      }
      
      public static string DocumentEditor_The_Number_Must_Be_Between {
         get {
            return ResourceManager.GetString("DocumentEditor_The_Number_Must_Be_Between", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ThePasswordIsIncorrect {
         get {
            return ResourceManager.GetString("DocumentEditor_ThePasswordIsIncorrect", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Thick {
         get {
            return ResourceManager.GetString("DocumentEditor_Thick", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ThickThinLargeGap {
         get {
            return ResourceManager.GetString("DocumentEditor_ThickThinLargeGap", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ThickThinMediumGap {
         get {
            return ResourceManager.GetString("DocumentEditor_ThickThinMediumGap", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ThickThinSmallGap {
         get {
            return ResourceManager.GetString("DocumentEditor_ThickThinSmallGap", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ThinThickLargeGap {
         get {
            return ResourceManager.GetString("DocumentEditor_ThinThickLargeGap", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ThinThickMediumGap {
         get {
            return ResourceManager.GetString("DocumentEditor_ThinThickMediumGap", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ThinThickSmallGap {
         get {
            return ResourceManager.GetString("DocumentEditor_ThinThickSmallGap", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ThinThickThinLargeGap {
         get {
            return ResourceManager.GetString("DocumentEditor_ThinThickThinLargeGap", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ThinThickThinMediumGap {
         get {
            return ResourceManager.GetString("DocumentEditor_ThinThickThinMediumGap", resourceCulture);
         }
      }
      
      public static string DocumentEditor_ThinThickThinSmallGap {
         get {
            return ResourceManager.GetString("DocumentEditor_ThinThickThinSmallGap", resourceCulture);
         }
      }
      
      public static string DocumentEditor_This_is_not_valid {
         get {
            return ResourceManager.GetString("DocumentEditor_This_is_not_valid", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Three {
         get {
            return ResourceManager.GetString("DocumentEditor_Three", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Title {
         get {
            return ResourceManager.GetString("DocumentEditor_Title", resourceCulture);
         }
      }
      
      public static string DocumentEditor_Titlecase {
         get {
            return ResourceManager.GetString("DocumentEditor_Titlecase", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TOC1 {
         get {
            return ResourceManager.GetString("DocumentEditor_TOC1", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TOC2 {
         get {
            return ResourceManager.GetString("DocumentEditor_TOC2", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TOC3 {
         get {
            return ResourceManager.GetString("DocumentEditor_TOC3", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TOC4 {
         get {
            return ResourceManager.GetString("DocumentEditor_TOC4", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TOC5 {
         get {
            return ResourceManager.GetString("DocumentEditor_TOC5", resourceCulture);
         }
      }
      
      public static string DocumentEditor_TOC6 {
         get {
            return ResourceManager.GetString("DocumentEditor_TOC6", resourceCulture);
         }
      }
   }
}
