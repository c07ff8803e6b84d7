namespace ObbeVia.Shared.Resources {
    /// <summary>
    ///  Provides globalised message for ObbeVia support.
    /// </summary>
    public partial class SfResources {
        
        /// <summary>
        ///    Message to support Border property.
        /// </summary>
        public static string PdfViewer_Border {
            get {
                return ResourceManager.GetString("PdfViewer_Border", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support BorderColor property.
        /// </summary>
        public static string PdfViewer_BorderColor {
            get {
                return ResourceManager.GetString("PdfViewer_BorderColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support BorderThickness property.
        /// </summary>
        public static string PdfViewer_BorderThickness {
            get {
                return ResourceManager.GetString("PdfViewer_BorderThickness", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support BrowseSignatureImage property.
        /// </summary>
        public static string PdfViewer_Browse_Signature_Image {
            get {
                return ResourceManager.GetString("PdfViewer_Browse_Signature_Image", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Button property.
        /// </summary>
        public static string PdfViewer_Button {
            get {
                return ResourceManager.GetString("PdfViewer_Button", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CalibrateButton property.
        /// </summary>
        public static string PdfViewer_Calibrate {
            get {
                return ResourceManager.GetString("PdfViewer_Calibrate", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CalibrateArea property.
        /// </summary>
        public static string PdfViewer_CalibrateArea {
            get {
                return ResourceManager.GetString("PdfViewer_CalibrateArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CalibrateDistance property.
        /// </summary>
        public static string PdfViewer_CalibrateDistance {
            get {
                return ResourceManager.GetString("PdfViewer_CalibrateDistance", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CalibratePerimeterTooltipMessage property.
        /// </summary>
        public static string PdfViewer_CalibratePerimeter {
            get {
                return ResourceManager.GetString("PdfViewer_CalibratePerimeter", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CalibrateRadiusTooltipMessage property.
        /// </summary>
        public static string PdfViewer_CalibrateRadius {
            get {
                return ResourceManager.GetString("PdfViewer_CalibrateRadius", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CalibrateShapesDropdownButtonTooltipMessage property.
        /// </summary>
        public static string PdfViewer_CalibrateShapesDropdownButton {
            get {
                return ResourceManager.GetString("PdfViewer_CalibrateShapesDropdownButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CalibrateShapesPopupHeader property.
        /// </summary>
        public static string PdfViewer_CalibrateShapesDropDownPopupOpened {
            get {
                return ResourceManager.GetString("PdfViewer_CalibrateShapesDropDownPopupOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CalibrateVolumeTooltipMessage property.
        /// </summary>
        public static string PdfViewer_CalibrateVolume {
            get {
                return ResourceManager.GetString("PdfViewer_CalibrateVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Cancel property.
        /// </summary>
        public static string PdfViewer_Cancel {
            get {
                return ResourceManager.GetString("PdfViewer_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Cancelled property.
        /// </summary>
        public static string PdfViewer_Cancelled {
            get {
                return ResourceManager.GetString("PdfViewer_Cancelled", resourceCulture);
            }
        }

        /// <summary>
        ///    Message to support Center property.
        /// </summary>
        public static string PdfViewer_Center {
            get {
                return ResourceManager.GetString("PdfViewer_Center", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ChangeThickness property.
        /// </summary>
        public static string PdfViewer_ChangeThickness {
            get {
                return ResourceManager.GetString("PdfViewer_ChangeThickness", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Checkbox property.
        /// </summary>
        public static string PdfViewer_Checkbox {
            get {
                return ResourceManager.GetString("PdfViewer_Checkbox", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Checked property.
        /// </summary>
        public static string PdfViewer_Checked {
            get {
                return ResourceManager.GetString("PdfViewer_Checked", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Clear property.
        /// </summary>
        public static string PdfViewer_Clear {
            get {
                return ResourceManager.GetString("PdfViewer_Clear", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support NetworkErrorContent property.
        /// </summary>
        public static string PdfViewer_Clienterror {
            get {
                return ResourceManager.GetString("PdfViewer_Clienterror", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Close property.
        /// </summary>
        public static string PdfViewer_Close {
            get {
                return ResourceManager.GetString("PdfViewer_Close", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Close annotation toolbar.
        /// </summary>
        public static string PdfViewer_CloseAnnotationToolbarButton {
            get {
                return ResourceManager.GetString("PdfViewer_CloseAnnotationToolbarButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Closed property.
        /// </summary>
        public static string PdfViewer_Closed {
            get {
                return ResourceManager.GetString("PdfViewer_Closed", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ClosedArrow property.
        /// </summary>
        public static string PdfViewer_ClosedArrow {
            get {
                return ResourceManager.GetString("PdfViewer_ClosedArrow", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ColorEdit property.
        /// </summary>
        public static string PdfViewer_ColorEdit {
            get {
                return ResourceManager.GetString("PdfViewer_ColorEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Comment property.
        /// </summary>
        public static string PdfViewer_Comment {
            get {
                return ResourceManager.GetString("PdfViewer_Comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CommentPanel property.
        /// </summary>
        public static string PdfViewer_CommentPanel {
            get {
                return ResourceManager.GetString("PdfViewer_CommentPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Comments property.
        /// </summary>
        public static string PdfViewer_Comments {
            get {
                return ResourceManager.GetString("PdfViewer_Comments", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Completed property.
        /// </summary>
        public static string PdfViewer_Completed {
            get {
                return ResourceManager.GetString("PdfViewer_Completed", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CompletedBusinessStampMenuItem property.
        /// </summary>
        public static string PdfViewer_CompletedBusinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_CompletedBusinessStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Confidential property.
        /// </summary>
        public static string PdfViewer_Confidential {
            get {
                return ResourceManager.GetString("PdfViewer_Confidential", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ConfidentialBusinessStampMenuItem property.
        /// </summary>
        public static string PdfViewer_ConfidentialBusinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ConfidentialBusinessStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ConfidentialStampMenuItem property.
        /// </summary>
        public static string PdfViewer_ConfidentialStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ConfidentialStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ConnectionLostErrorContent property.
        /// </summary>
        public static string PdfViewer_ConnectionLostErrorContent {
            get {
                return ResourceManager.GetString("PdfViewer_ConnectionLostErrorContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Copy property.
        /// </summary>
        public static string PdfViewer_Copy {
            get {
                return ResourceManager.GetString("PdfViewer_Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CorsPolicyErrorContent property.
        /// </summary>
        public static string PdfViewer_Corspolicyerror {
            get {
                return ResourceManager.GetString("PdfViewer_Corspolicyerror", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Courier property.
        /// </summary>
        public static string PdfViewer_Courier {
            get {
                return ResourceManager.GetString("PdfViewer_Courier", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Create property.
        /// </summary>
        public static string PdfViewer_Create {
            get {
                return ResourceManager.GetString("PdfViewer_Create", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CredentialErrorContent property.
        /// </summary>
        public static string PdfViewer_CredentialErrorContent {
            get {
                return ResourceManager.GetString("PdfViewer_CredentialErrorContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CurrentPage property.
        /// </summary>
        public static string PdfViewer_CurrentPage {
            get {
                return ResourceManager.GetString("PdfViewer_CurrentPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CustomStamp property.
        /// </summary>
        public static string PdfViewer_CustomStamp {
            get {
                return ResourceManager.GetString("PdfViewer_CustomStamp", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support CustomStampMenuItem property.
        /// </summary>
        public static string PdfViewer_CustomStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_CustomStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Cut property.
        /// </summary>
        public static string PdfViewer_Cut {
            get {
                return ResourceManager.GetString("PdfViewer_Cut", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DashedStyle property.
        /// </summary>
        public static string PdfViewer_DashedStyle {
            get {
                return ResourceManager.GetString("PdfViewer_DashedStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Delete property.
        /// </summary>
        public static string PdfViewer_Delete {
            get {
                return ResourceManager.GetString("PdfViewer_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DeleteContext property.
        /// </summary>
        public static string PdfViewer_DeleteContext {
            get {
                return ResourceManager.GetString("PdfViewer_DeleteContext", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DeleteFormField property.
        /// </summary>
        public static string PdfViewer_DeleteFormField {
            get {
                return ResourceManager.GetString("PdfViewer_DeleteFormField", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DeletePage property.
        /// </summary>
        public static string PdfViewer_DeletePage {
            get {
                return ResourceManager.GetString("PdfViewer_DeletePage", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DeletePages property.
        /// </summary>
        public static string PdfViewer_DeletePages {
            get {
                return ResourceManager.GetString("PdfViewer_DeletePages", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Depth.
        /// </summary>
        public static string PdfViewer_Depth {
            get {
                return ResourceManager.GetString("PdfViewer_Depth", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Diamond property.
        /// </summary>
        public static string PdfViewer_Diamond {
            get {
                return ResourceManager.GetString("PdfViewer_Diamond", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DiamondArrow property.
        /// </summary>
        public static string PdfViewer_DiamondArrow {
            get {
                return ResourceManager.GetString("PdfViewer_DiamondArrow", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DistanceMenuItem property.
        /// </summary>
        public static string PdfViewer_DistanceMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_DistanceMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DottedStyle property.
        /// </summary>
        public static string PdfViewer_DottedStyle {
            get {
                return ResourceManager.GetString("PdfViewer_DottedStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Down property.
        /// </summary>
        public static string PdfViewer_Down {
            get {
                return ResourceManager.GetString("PdfViewer_Down", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Download property.
        /// </summary>
        public static string PdfViewer_Download {
            get {
                return ResourceManager.GetString("PdfViewer_Download", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DownloadFile property.
        /// </summary>
        public static string PdfViewer_DownloadFile {
            get {
                return ResourceManager.GetString("PdfViewer_DownloadFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Draft property.
        /// </summary>
        public static string PdfViewer_Draft {
            get {
                return ResourceManager.GetString("PdfViewer_Draft", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DraftBusinessStampMenuItem property.
        /// </summary>
        public static string PdfViewer_DraftBusinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_DraftBusinessStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DrawHandWrittenSignature property.
        /// </summary>
        public static string PdfViewer_Draw_hand_Signature {
            get {
                return ResourceManager.GetString("PdfViewer_Draw_hand_Signature", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DrawFreeHand property.
        /// </summary>
        public static string PdfViewer_DrawFreehand {
            get {
                return ResourceManager.GetString("PdfViewer_DrawFreehand", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DrawInk property.
        /// </summary>
        public static string PdfViewer_DrawInk {
            get {
                return ResourceManager.GetString("PdfViewer_DrawInk", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DrawingSignature property.
        /// </summary>
        public static string PdfViewer_DrawSignature {
            get {
                return ResourceManager.GetString("PdfViewer_DrawSignature", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DropDown property.
        /// </summary>
        public static string PdfViewer_DropDown {
            get {
                return ResourceManager.GetString("PdfViewer_DropDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DuplicatePage property.
        /// </summary>
        public static string PdfViewer_DuplicatePage {
            get {
                return ResourceManager.GetString("PdfViewer_DuplicatePage", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DuplicatePages property.
        /// </summary>
        public static string PdfViewer_DuplicatePages {
            get {
                return ResourceManager.GetString("PdfViewer_DuplicatePages", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Dynamic property.
        /// </summary>
        public static string PdfViewer_Dynamic {
            get {
                return ResourceManager.GetString("PdfViewer_Dynamic", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support DynamicStampMenuItem property.
        /// </summary>
        public static string PdfViewer_DynamicStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_DynamicStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Edit.
        /// </summary>
        public static string PdfViewer_Edit {
            get {
                return ResourceManager.GetString("PdfViewer_Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support EndArrow property.
        /// </summary>
        public static string PdfViewer_EndArrow {
            get {
                return ResourceManager.GetString("PdfViewer_EndArrow", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Enter Signature as Name.
        /// </summary>
        public static string PdfViewer_Enter_Signature_as_Name {
            get {
                return ResourceManager.GetString("PdfViewer_Enter_Signature_as_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support EnterPassword property.
        /// </summary>
        public static string PdfViewer_EnterPassword {
            get {
                return ResourceManager.GetString("PdfViewer_EnterPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ErrorDialogHeader property.
        /// </summary>
        public static string PdfViewer_ErrorDialogHeader {
            get {
                return ResourceManager.GetString("PdfViewer_ErrorDialogHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support EvenPagesOnly property.
        /// </summary>
        public static string PdfViewer_EvenPagesOnly {
            get {
                return ResourceManager.GetString("PdfViewer_EvenPagesOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ExportAnnotations property.
        /// </summary>
        public static string PdfViewer_ExportAnnotations {
            get {
                return ResourceManager.GetString("PdfViewer_ExportAnnotations", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to display  export failed error.
        /// </summary>
        public static string PdfViewer_ExportFailed {
            get {
                return ResourceManager.GetString("PdfViewer_ExportFailed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Export as XFDF.
        /// </summary>
        public static string PdfViewer_ExportXFDF {
            get {
                return ResourceManager.GetString("PdfViewer_ExportXFDF", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Extract Document.
        /// </summary>
        public static string PdfViewer_ExtractDocument {
            get {
                return ResourceManager.GetString("PdfViewer_ExtractDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FileCorrupted property.
        /// </summary>
        public static string PdfViewer_FileCorrupted {
            get {
                return ResourceManager.GetString("PdfViewer_FileCorrupted", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FileCorruptedContent property.
        /// </summary>
        public static string PdfViewer_FileCorruptedContent {
            get {
                return ResourceManager.GetString("PdfViewer_FileCorruptedContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FileNotFound property.
        /// </summary>
        public static string PdfViewer_FileNotFound {
            get {
                return ResourceManager.GetString("PdfViewer_FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Fill property.
        /// </summary>
        public static string PdfViewer_Fill {
            get {
                return ResourceManager.GetString("PdfViewer_Fill", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FillColor property.
        /// </summary>
        public static string PdfViewer_FillColor {
            get {
                return ResourceManager.GetString("PdfViewer_FillColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FillColorComboEdit property.
        /// </summary>
        public static string PdfViewer_FillColorComboEdit {
            get {
                return ResourceManager.GetString("PdfViewer_FillColorComboEdit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Fill Opacity.
        /// </summary>
        public static string PdfViewer_FillOpacity {
            get {
                return ResourceManager.GetString("PdfViewer_FillOpacity", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Final property.
        /// </summary>
        public static string PdfViewer_Final {
            get {
                return ResourceManager.GetString("PdfViewer_Final", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FinalBuinessStampMenuItem property.
        /// </summary>
        public static string PdfViewer_FinalBuinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_FinalBuinessStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Findindocument property.
        /// </summary>
        public static string PdfViewer_Findindocument {
            get {
                return ResourceManager.GetString("PdfViewer_Findindocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FirstText property.
        /// </summary>
        public static string PdfViewer_FirstText {
            get {
                return ResourceManager.GetString("PdfViewer_FirstText", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FitHeight property.
        /// </summary>
        public static string PdfViewer_FitHeight {
            get {
                return ResourceManager.GetString("PdfViewer_FitHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FitPage property.
        /// </summary>
        public static string PdfViewer_FitPage {
            get {
                return ResourceManager.GetString("PdfViewer_FitPage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Fit Width.
        /// </summary>
        public static string PdfViewer_FitWidth {
            get {
                return ResourceManager.GetString("PdfViewer_FitWidth", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Font Color.
        /// </summary>
        public static string PdfViewer_FontColor {
            get {
                return ResourceManager.GetString("PdfViewer_FontColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FontColorComboEdit property.
        /// </summary>
        public static string PdfViewer_FontColorComboEdit {
            get {
                return ResourceManager.GetString("PdfViewer_FontColorComboEdit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Font Family.
        /// </summary>
        public static string PdfViewer_FontFamily {
            get {
                return ResourceManager.GetString("PdfViewer_FontFamily", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FontFamilyComboEdit property.
        /// </summary>
        public static string PdfViewer_FontFamilyComboEdit {
            get {
                return ResourceManager.GetString("PdfViewer_FontFamilyComboEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FontSize property.
        /// </summary>
        public static string PdfViewer_FontSize {
            get {
                return ResourceManager.GetString("PdfViewer_FontSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FontSizeComboEdit property.
        /// </summary>
        public static string PdfViewer_FontSizeComboEdit {
            get {
                return ResourceManager.GetString("PdfViewer_FontSizeComboEdit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Font Style.
        /// </summary>
        public static string PdfViewer_FontStyle {
            get {
                return ResourceManager.GetString("PdfViewer_FontStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ForComment property.
        /// </summary>
        public static string PdfViewer_ForComment {
            get {
                return ResourceManager.GetString("PdfViewer_ForComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ForCommentBusinessStampMenuItem property.
        /// </summary>
        public static string PdfViewer_ForCommentBusinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ForCommentBusinessStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Format property.
        /// </summary>
        public static string PdfViewer_Format {
            get {
                return ResourceManager.GetString("PdfViewer_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FormDesigner property.
        /// </summary>
        public static string PdfViewer_FormDesigner {
            get {
                return ResourceManager.GetString("PdfViewer_FormDesigner", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FormDesignerText property.
        /// </summary>
        public static string PdfViewer_FormDesignerText {
            get {
                return ResourceManager.GetString("PdfViewer_FormDesignerText", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ForPublicRelease property.
        /// </summary>
        public static string PdfViewer_ForPublicRelease {
            get {
                return ResourceManager.GetString("PdfViewer_ForPublicRelease", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ForPublicReleaseBusinessStampMenuItem property.
        /// </summary>
        public static string PdfViewer_ForPublicReleaseBusinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ForPublicReleaseBusinessStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support FreeText property.
        /// </summary>
        public static string PdfViewer_FreeText {
            get {
                return ResourceManager.GetString("PdfViewer_FreeText", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support General property.
        /// </summary>
        public static string PdfViewer_General {
            get {
                return ResourceManager.GetString("PdfViewer_General", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support GoToFirstPage property.
        /// </summary>
        public static string PdfViewer_GoToFirstPage {
            get {
                return ResourceManager.GetString("PdfViewer_GoToFirstPage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Go To Last Page.
        /// </summary>
        public static string PdfViewer_GoToLastPage {
            get {
                return ResourceManager.GetString("PdfViewer_GoToLastPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support GoToPage property.
        /// </summary>
        public static string PdfViewer_GoToPage {
            get {
                return ResourceManager.GetString("PdfViewer_GoToPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support GoToPageNumberTextBox property.
        /// </summary>
        public static string PdfViewer_GoToPageNumberTextBox {
            get {
                return ResourceManager.GetString("PdfViewer_GoToPageNumberTextBox", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Add Initial.
        /// </summary>
        public static string PdfViewer_HandwrittenInitialDialogHeaderText {
            get {
                return ResourceManager.GetString("PdfViewer_HandwrittenInitialDialogHeaderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support HandwrittenSignatureDialogHeaderText property.
        /// </summary>
        public static string PdfViewer_HandwrittenSignatureDialogHeaderText {
            get {
                return ResourceManager.GetString("PdfViewer_HandwrittenSignatureDialogHeaderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Helvetica property.
        /// </summary>
        public static string PdfViewer_Helvetica {
            get {
                return ResourceManager.GetString("PdfViewer_Helvetica", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Hidden property.
        /// </summary>
        public static string PdfViewer_Hidden {
            get {
                return ResourceManager.GetString("PdfViewer_Hidden", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support HiddenPrintable property.
        /// </summary>
        public static string PdfViewer_HiddenPrintable {
            get {
                return ResourceManager.GetString("PdfViewer_HiddenPrintable", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Highlight property.
        /// </summary>
        public static string PdfViewer_Highlight {
            get {
                return ResourceManager.GetString("PdfViewer_Highlight", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support HighlightContext property.
        /// </summary>
        public static string PdfViewer_HighlightContext {
            get {
                return ResourceManager.GetString("PdfViewer_HighlightContext", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ImportAnnotations property.
        /// </summary>
        public static string PdfViewer_ImportAnnotations {
            get {
                return ResourceManager.GetString("PdfViewer_ImportAnnotations", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Import Document.
        /// </summary>
        public static string PdfViewer_ImportDocument {
            get {
                return ResourceManager.GetString("PdfViewer_ImportDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to display  import failed error.
        /// </summary>
        public static string PdfViewer_ImportFailed {
            get {
                return ResourceManager.GetString("PdfViewer_ImportFailed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Import From XFDF File.
        /// </summary>
        public static string PdfViewer_ImportXFDF {
            get {
                return ResourceManager.GetString("PdfViewer_ImportXFDF", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support InformationOnly property.
        /// </summary>
        public static string PdfViewer_InformationOnly {
            get {
                return ResourceManager.GetString("PdfViewer_InformationOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support InformationOnlyBusinessStampMenuItem property.
        /// </summary>
        public static string PdfViewer_InformationOnlyBusinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_InformationOnlyBusinessStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Initial property.
        /// </summary>
        public static string PdfViewer_Initial {
            get {
                return ResourceManager.GetString("PdfViewer_Initial", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Initial Here.
        /// </summary>
        public static string PdfViewer_InitialHere {
            get {
                return ResourceManager.GetString("PdfViewer_InitialHere", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support InitialHereStampMenuItem property.
        /// </summary>
        public static string PdfViewer_InitialHereStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_InitialHereStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support InsertLeft property.
        /// </summary>
        public static string PdfViewer_InsertLeft {
            get {
                return ResourceManager.GetString("PdfViewer_InsertLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support InsertRight property.
        /// </summary>
        public static string PdfViewer_InsertRight {
            get {
                return ResourceManager.GetString("PdfViewer_InsertRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support InsertSignature property.
        /// </summary>
        public static string PdfViewer_InsertSignature {
            get {
                return ResourceManager.GetString("PdfViewer_InsertSignature", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support InvalidPassword property.
        /// </summary>
        public static string PdfViewer_InvalidPassword {
            get {
                return ResourceManager.GetString("PdfViewer_InvalidPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Italic property.
        /// </summary>
        public static string PdfViewer_Italic {
            get {
                return ResourceManager.GetString("PdfViewer_Italic", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ItalicIconMenuItem property.
        /// </summary>
        public static string PdfViewer_ItalicIconMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ItalicIconMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ItemList property.
        /// </summary>
        public static string PdfViewer_ItemList {
            get {
                return ResourceManager.GetString("PdfViewer_ItemList", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ItemName property.
        /// </summary>
        public static string PdfViewer_ItemName {
            get {
                return ResourceManager.GetString("PdfViewer_ItemName", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ItemValue property.
        /// </summary>
        public static string PdfViewer_ItemValue {
            get {
                return ResourceManager.GetString("PdfViewer_ItemValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Justify property.
        /// </summary>
        public static string PdfViewer_Justify {
            get {
                return ResourceManager.GetString("PdfViewer_Justify", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support JustifyMenuItem property.
        /// </summary>
        public static string PdfViewer_JustifyMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_JustifyMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support LastText property.
        /// </summary>
        public static string PdfViewer_LastText {
            get {
                return ResourceManager.GetString("PdfViewer_LastText", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support LeaderLength property.
        /// </summary>
        public static string PdfViewer_LeaderLength {
            get {
                return ResourceManager.GetString("PdfViewer_LeaderLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support LineColor property.
        /// </summary>
        public static string PdfViewer_LineColor {
            get {
                return ResourceManager.GetString("PdfViewer_LineColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support LineProperties property.
        /// </summary>
        public static string PdfViewer_LineProperties {
            get {
                return ResourceManager.GetString("PdfViewer_LineProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support LineStyle property.
        /// </summary>
        public static string PdfViewer_LineStyle {
            get {
                return ResourceManager.GetString("PdfViewer_LineStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support LineThickness property.
        /// </summary>
        public static string PdfViewer_LineThickness {
            get {
                return ResourceManager.GetString("PdfViewer_LineThickness", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support ListBox property.
        /// </summary>
        public static string PdfViewer_ListBox {
            get {
                return ResourceManager.GetString("PdfViewer_ListBox", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Mark For Redaction.
        /// </summary>
        public static string PdfViewer_MarkForRedaction {
            get {
                return ResourceManager.GetString("PdfViewer_MarkForRedaction", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support MarkPageRange property.
        /// </summary>
        public static string PdfViewer_MarkPageRange {
            get {
                return ResourceManager.GetString("PdfViewer_MarkPageRange", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Match Case.
        /// </summary>
        public static string PdfViewer_Matchcase {
            get {
                return ResourceManager.GetString("PdfViewer_Matchcase", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support MaxLength property.
        /// </summary>
        public static string PdfViewer_MaxLength {
            get {
                return ResourceManager.GetString("PdfViewer_MaxLength", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Multiline.
        /// </summary>
        public static string PdfViewer_Multiline {
            get {
                return ResourceManager.GetString("PdfViewer_Multiline", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Name property.
        /// </summary>
        public static string PdfViewer_Name {
            get {
                return ResourceManager.GetString("PdfViewer_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Navigate to First Page.
        /// </summary>
        public static string PdfViewer_NavigateToFirstPage {
            get {
                return ResourceManager.GetString("PdfViewer_NavigateToFirstPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support NavigateToLastPage property.
        /// </summary>
        public static string PdfViewer_NavigateToLastPage {
            get {
                return ResourceManager.GetString("PdfViewer_NavigateToLastPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support NavigateToNextPage property.
        /// </summary>
        public static string PdfViewer_NavigateToNextPage {
            get {
                return ResourceManager.GetString("PdfViewer_NavigateToNextPage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Navigate to Previous Page.
        /// </summary>
        public static string PdfViewer_NavigateToPreviousPage {
            get {
                return ResourceManager.GetString("PdfViewer_NavigateToPreviousPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support NextPage property.
        /// </summary>
        public static string PdfViewer_NextPage {
            get {
                return ResourceManager.GetString("PdfViewer_NextPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support NextText property.
        /// </summary>
        public static string PdfViewer_NextText {
            get {
                return ResourceManager.GetString("PdfViewer_NextText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to No comments yet.
        /// </summary>
        public static string PdfViewer_NoCommentsYet {
            get {
                return ResourceManager.GetString("PdfViewer_NoCommentsYet", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support NoMatches property.
        /// </summary>
        public static string PdfViewer_NoMatches {
            get {
                return ResourceManager.GetString("PdfViewer_NoMatches", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to No more matches.
        /// </summary>
        public static string PdfViewer_NoMoreMatches {
            get {
                return ResourceManager.GetString("PdfViewer_NoMoreMatches", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to No more search matches.
        /// </summary>
        public static string PdfViewer_NoMoreSearchMatches {
            get {
                return ResourceManager.GetString("PdfViewer_NoMoreSearchMatches", resourceCulture);
            }
        }

        /// <summary>
        ///    Message to support None property.
        /// </summary>
        public static string PdfViewer_None {
            get {
                return ResourceManager.GetString("PdfViewer_None", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to No search matches.
        /// </summary>
        public static string PdfViewer_NoSearchMatches {
            get {
                return ResourceManager.GetString("PdfViewer_NoSearchMatches", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support NotApproved property.
        /// </summary>
        public static string PdfViewer_NotApproved {
            get {
                return ResourceManager.GetString("PdfViewer_NotApproved", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support NotApprovedBusinessStampMenuItem property.
        /// </summary>
        public static string PdfViewer_NotApprovedBusinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_NotApprovedBusinessStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support NotApprovedStampMenuItem property.
        /// </summary>
        public static string PdfViewer_NotApprovedStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_NotApprovedStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support NotForPublicRelease property.
        /// </summary>
        public static string PdfViewer_NotForPublicRelease {
            get {
                return ResourceManager.GetString("PdfViewer_NotForPublicRelease", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support NotForPublicReleaseBusinessStampMenuItem property.
        /// </summary>
        public static string PdfViewer_NotForPublicReleaseBusinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_NotForPublicReleaseBusinessStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Odd Pages Only.
        /// </summary>
        public static string PdfViewer_OddPagesOnly {
            get {
                return ResourceManager.GetString("PdfViewer_OddPagesOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Of property.
        /// </summary>
        public static string PdfViewer_Of {
            get {
                return ResourceManager.GetString("PdfViewer_Of", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support OK property.
        /// </summary>
        public static string PdfViewer_OK {
            get {
                return ResourceManager.GetString("PdfViewer_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Opacity property.
        /// </summary>
        public static string PdfViewer_Opacity {
            get {
                return ResourceManager.GetString("PdfViewer_Opacity", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support OpacityEdit property.
        /// </summary>
        public static string PdfViewer_OpacityEdit {
            get {
                return ResourceManager.GetString("PdfViewer_OpacityEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support OpacitySlider property.
        /// </summary>
        public static string PdfViewer_OpacitySlider {
            get {
                return ResourceManager.GetString("PdfViewer_OpacitySlider", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Open property.
        /// </summary>
        public static string PdfViewer_Open {
            get {
                return ResourceManager.GetString("PdfViewer_Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support OpenArrow property.
        /// </summary>
        public static string PdfViewer_OpenArrow {
            get {
                return ResourceManager.GetString("PdfViewer_OpenArrow", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Open in Browser.
        /// </summary>
        public static string PdfViewer_OpenText {
            get {
                return ResourceManager.GetString("PdfViewer_OpenText", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Options property.
        /// </summary>
        public static string PdfViewer_Options {
            get {
                return ResourceManager.GetString("PdfViewer_Options", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Organize Pages.
        /// </summary>
        public static string PdfViewer_OrganizePages {
            get {
                return ResourceManager.GetString("PdfViewer_OrganizePages", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support OutlineColor property.
        /// </summary>
        public static string PdfViewer_OutlineColor {
            get {
                return ResourceManager.GetString("PdfViewer_OutlineColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support OverlayText property.
        /// </summary>
        public static string PdfViewer_OverlayText {
            get {
                return ResourceManager.GetString("PdfViewer_OverlayText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Page.
        /// </summary>
        public static string PdfViewer_Page {
            get {
                return ResourceManager.GetString("PdfViewer_Page", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Page Number.
        /// </summary>
        public static string PdfViewer_PageNumber {
            get {
                return ResourceManager.GetString("PdfViewer_PageNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support PageRange property.
        /// </summary>
        public static string PdfViewer_PageRange {
            get {
                return ResourceManager.GetString("PdfViewer_PageRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Pages property.
        /// </summary>
        public static string PdfViewer_Pages {
            get {
                return ResourceManager.GetString("PdfViewer_Pages", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support PageThumbnails property.
        /// </summary>
        public static string PdfViewer_PageThumbnails {
            get {
                return ResourceManager.GetString("PdfViewer_PageThumbnails", resourceCulture);
            }
        }

        /// <summary>
        ///    Message to support PageZoom property.
        /// </summary>
        public static string PdfViewer_PageZoom {
            get {
                return ResourceManager.GetString("PdfViewer_PageZoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support PageZoomIn property.
        /// </summary>
        public static string PdfViewer_PageZoomIn {
            get {
                return ResourceManager.GetString("PdfViewer_PageZoomIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support PageZoomOut property.
        /// </summary>
        public static string PdfViewer_PageZoomOut {
            get {
                return ResourceManager.GetString("PdfViewer_PageZoomOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Panning property.
        /// </summary>
        public static string PdfViewer_Panning {
            get {
                return ResourceManager.GetString("PdfViewer_Panning", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support PanText property.
        /// </summary>
        public static string PdfViewer_PanText {
            get {
                return ResourceManager.GetString("PdfViewer_PanText", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Password property.
        /// </summary>
        public static string PdfViewer_Password {
            get {
                return ResourceManager.GetString("PdfViewer_Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support PasswordProtected property.
        /// </summary>
        public static string PdfViewer_PasswordProtected {
            get {
                return ResourceManager.GetString("PdfViewer_PasswordProtected", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Paste property.
        /// </summary>
        public static string PdfViewer_Paste {
            get {
                return ResourceManager.GetString("PdfViewer_Paste", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support PerimeterMenuItem property.
        /// </summary>
        public static string PdfViewer_PerimeterMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_PerimeterMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support Post property.
        /// </summary>
        public static string PdfViewer_Post {
            get {
                return ResourceManager.GetString("PdfViewer_Post", resourceCulture);
            }
        }

        /// <summary>
        ///    Message to support PreliminaryResults property.
        /// </summary>
        public static string PdfViewer_PreliminaryResults {
            get {
                return ResourceManager.GetString("PdfViewer_PreliminaryResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support PreliminaryResultsBusinessStampMenuItem property.
        /// </summary>
        public static string PdfViewer_PreliminaryResultsBusinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_PreliminaryResultsBusinessStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Message to support PreviousPage property.
        /// </summary>
        public static string PdfViewer_PreviousPage {
            get {
                return ResourceManager.GetString("PdfViewer_PreviousPage", resourceCulture);
            }
        }
    }
}
