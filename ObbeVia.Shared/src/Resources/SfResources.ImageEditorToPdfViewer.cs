namespace ObbeVia.Shared.Resources {
    public partial class SfResources {
        
        public static string ImageEditor_DragText {
            get {
                return ResourceManager.GetString("ImageEditor_DragText", resourceCulture);
            }
        }
        
        public static string ImageEditor_DropText {
            get {
                return ResourceManager.GetString("ImageEditor_DropText", resourceCulture);
            }
        }
        
        public static string ImageEditor_EditTextBtnTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_EditTextBtnTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_ExposureTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_ExposureTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FillColorTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FillColorTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FilterChromeTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FilterChromeTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FilterColdTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FilterColdTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FilterDefaultTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FilterDefaultTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FilterGrayscaleTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FilterGrayscaleTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FilterInvertTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FilterInvertTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FilterSepiaTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FilterSepiaTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FilterTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FilterTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FilterWarmTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FilterWarmTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FinetuneTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FinetuneTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FontColorTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FontColorTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FontFamilyTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FontFamilyTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FontSizeTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FontSizeTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FontStyleBoldText {
            get {
                return ResourceManager.GetString("ImageEditor_FontStyleBoldText", resourceCulture);
            }
        }
        
        public static string ImageEditor_FontStyleItalicText {
            get {
                return ResourceManager.GetString("ImageEditor_FontStyleItalicText", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameAmountTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FrameAmountTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameBevel {
            get {
                return ResourceManager.GetString("ImageEditor_FrameBevel", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameBorderDashed {
            get {
                return ResourceManager.GetString("ImageEditor_FrameBorderDashed", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameBorderDotted {
            get {
                return ResourceManager.GetString("ImageEditor_FrameBorderDotted", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameBorderSolid {
            get {
                return ResourceManager.GetString("ImageEditor_FrameBorderSolid", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameBorderTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FrameBorderTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameColorTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FrameColorTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameGradientTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FrameGradientTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameHook {
            get {
                return ResourceManager.GetString("ImageEditor_FrameHook", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameInset {
            get {
                return ResourceManager.GetString("ImageEditor_FrameInset", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameLine {
            get {
                return ResourceManager.GetString("ImageEditor_FrameLine", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameMat {
            get {
                return ResourceManager.GetString("ImageEditor_FrameMat", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameNone {
            get {
                return ResourceManager.GetString("ImageEditor_FrameNone", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameOffsetTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FrameOffsetTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameRadiusTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FrameRadiusTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameSizeTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_FrameSizeTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_FrameText {
            get {
                return ResourceManager.GetString("ImageEditor_FrameText", resourceCulture);
            }
        }
        
        public static string ImageEditor_HorizontalFlipBtnTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_HorizontalFlipBtnTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_HueTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_HueTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_NonAspect_Tooltip {
            get {
                return ResourceManager.GetString("ImageEditor_NonAspect_Tooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_OkBtnTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_OkBtnTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_OpacityTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_OpacityTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_OutlineColor {
            get {
                return ResourceManager.GetString("ImageEditor_OutlineColor", resourceCulture);
            }
        }
        
        public static string ImageEditor_PenStrokeContent {
            get {
                return ResourceManager.GetString("ImageEditor_PenStrokeContent", resourceCulture);
            }
        }
        
        public static string ImageEditor_Pixel_Size {
            get {
                return ResourceManager.GetString("ImageEditor_Pixel_Size", resourceCulture);
            }
        }
        
        public static string ImageEditor_Pixelate {
            get {
                return ResourceManager.GetString("ImageEditor_Pixelate", resourceCulture);
            }
        }
        
        public static string ImageEditor_RectRadius {
            get {
                return ResourceManager.GetString("ImageEditor_RectRadius", resourceCulture);
            }
        }
        
        public static string ImageEditor_Redact {
            get {
                return ResourceManager.GetString("ImageEditor_Redact", resourceCulture);
            }
        }
        
        public static string ImageEditor_RedoTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_RedoTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_ResetBtnTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_ResetBtnTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_ResizeHeight {
            get {
                return ResourceManager.GetString("ImageEditor_ResizeHeight", resourceCulture);
            }
        }
        
        public static string ImageEditor_ResizeHeightText {
            get {
                return ResourceManager.GetString("ImageEditor_ResizeHeightText", resourceCulture);
            }
        }
        
        public static string ImageEditor_ResizeText {
            get {
                return ResourceManager.GetString("ImageEditor_ResizeText", resourceCulture);
            }
        }
        
        public static string ImageEditor_ResizeWidth {
            get {
                return ResourceManager.GetString("ImageEditor_ResizeWidth", resourceCulture);
            }
        }
        
        public static string ImageEditor_ResizeWidthText {
            get {
                return ResourceManager.GetString("ImageEditor_ResizeWidthText", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaturationTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_SaturationTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveBtnTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_SaveBtnTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveCustomBtnTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_SaveCustomBtnTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveDialogClose {
            get {
                return ResourceManager.GetString("ImageEditor_SaveDialogClose", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveDialogDownload {
            get {
                return ResourceManager.GetString("ImageEditor_SaveDialogDownload", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveDialogHeader {
            get {
                return ResourceManager.GetString("ImageEditor_SaveDialogHeader", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveDialogImageFormat {
            get {
                return ResourceManager.GetString("ImageEditor_SaveDialogImageFormat", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveDialogImageName {
            get {
                return ResourceManager.GetString("ImageEditor_SaveDialogImageName", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveDialogImageQuality {
            get {
                return ResourceManager.GetString("ImageEditor_SaveDialogImageQuality", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveImageQualityGood {
            get {
                return ResourceManager.GetString("ImageEditor_SaveImageQualityGood", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveImageQualityGreat {
            get {
                return ResourceManager.GetString("ImageEditor_SaveImageQualityGreat", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveImageQualityHighest {
            get {
                return ResourceManager.GetString("ImageEditor_SaveImageQualityHighest", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveImageSize {
            get {
                return ResourceManager.GetString("ImageEditor_SaveImageSize", resourceCulture);
            }
        }
        
        public static string ImageEditor_SaveInfoTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_SaveInfoTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_SendBackward {
            get {
                return ResourceManager.GetString("ImageEditor_SendBackward", resourceCulture);
            }
        }
        
        public static string ImageEditor_SendToBack {
            get {
                return ResourceManager.GetString("ImageEditor_SendToBack", resourceCulture);
            }
        }
        
        public static string ImageEditor_ShapeStrokeContent {
            get {
                return ResourceManager.GetString("ImageEditor_ShapeStrokeContent", resourceCulture);
            }
        }
        
        public static string ImageEditor_ShapeStrokeLargeText {
            get {
                return ResourceManager.GetString("ImageEditor_ShapeStrokeLargeText", resourceCulture);
            }
        }
        
        public static string ImageEditor_ShapeStrokeMediumText {
            get {
                return ResourceManager.GetString("ImageEditor_ShapeStrokeMediumText", resourceCulture);
            }
        }
        
        public static string ImageEditor_ShapeStrokeSmallText {
            get {
                return ResourceManager.GetString("ImageEditor_ShapeStrokeSmallText", resourceCulture);
            }
        }
        
        public static string ImageEditor_ShapeStrokeXLargeText {
            get {
                return ResourceManager.GetString("ImageEditor_ShapeStrokeXLargeText", resourceCulture);
            }
        }
        
        public static string ImageEditor_ShapeStrokeXSmallText {
            get {
                return ResourceManager.GetString("ImageEditor_ShapeStrokeXSmallText", resourceCulture);
            }
        }
        
        public static string ImageEditor_SliderLabel {
            get {
                return ResourceManager.GetString("ImageEditor_SliderLabel", resourceCulture);
            }
        }
        
        public static string ImageEditor_StraightenTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_StraightenTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_StrokeColorTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_StrokeColorTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_StrokeWidthTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_StrokeWidthTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_Support_AND {
            get {
                return ResourceManager.GetString("ImageEditor_Support_AND", resourceCulture);
            }
        }
        
        public static string ImageEditor_SupportText {
            get {
                return ResourceManager.GetString("ImageEditor_SupportText", resourceCulture);
            }
        }
        
        public static string ImageEditor_TransformFlipHorizontalText {
            get {
                return ResourceManager.GetString("ImageEditor_TransformFlipHorizontalText", resourceCulture);
            }
        }
        
        public static string ImageEditor_TransformFlipVerticalText {
            get {
                return ResourceManager.GetString("ImageEditor_TransformFlipVerticalText", resourceCulture);
            }
        }
        
        public static string ImageEditor_TransformRotateLeftText {
            get {
                return ResourceManager.GetString("ImageEditor_TransformRotateLeftText", resourceCulture);
            }
        }
        
        public static string ImageEditor_TransformRotateRightText {
            get {
                return ResourceManager.GetString("ImageEditor_TransformRotateRightText", resourceCulture);
            }
        }
        
        public static string ImageEditor_TransformTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_TransformTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_TransparencyBtnTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_TransparencyBtnTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_UndoTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_UndoTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_UnSupportedDialogContent {
            get {
                return ResourceManager.GetString("ImageEditor_UnSupportedDialogContent", resourceCulture);
            }
        }
        
        public static string ImageEditor_UnSupportedDialogHeaderContent {
            get {
                return ResourceManager.GetString("ImageEditor_UnSupportedDialogHeaderContent", resourceCulture);
            }
        }
        
        public static string ImageEditor_UnSupportedDialogOkContent {
            get {
                return ResourceManager.GetString("ImageEditor_UnSupportedDialogOkContent", resourceCulture);
            }
        }
        
        public static string ImageEditor_UploaderTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_UploaderTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_VerticalFlipBtnTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_VerticalFlipBtnTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_ZoomInTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_ZoomInTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_ZoomOutTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_ZoomOutTooltip", resourceCulture);
            }
        }
        
        public static string ImageEditor_ZOrderTooltip {
            get {
                return ResourceManager.GetString("ImageEditor_ZOrderTooltip", resourceCulture);
            }
        }
        
        public static string InPlaceEditor_Cancel {
            get {
                return ResourceManager.GetString("InPlaceEditor_Cancel", resourceCulture);
            }
        }
        
        public static string InPlaceEditor_EditAreaClick {
            get {
                return ResourceManager.GetString("InPlaceEditor_EditAreaClick", resourceCulture);
            }
        }
        
        public static string InPlaceEditor_EditAreaDoubleClick {
            get {
                return ResourceManager.GetString("InPlaceEditor_EditAreaDoubleClick", resourceCulture);
            }
        }
        
        public static string InPlaceEditor_EditIcon {
            get {
                return ResourceManager.GetString("InPlaceEditor_EditIcon", resourceCulture);
            }
        }
        
        public static string InPlaceEditor_LoadingText {
            get {
                return ResourceManager.GetString("InPlaceEditor_LoadingText", resourceCulture);
            }
        }
        
        public static string InPlaceEditor_Save {
            get {
                return ResourceManager.GetString("InPlaceEditor_Save", resourceCulture);
            }
        }
        
        public static string Kanban_AddTitle {
            get {
                return ResourceManager.GetString("Kanban_AddTitle", resourceCulture);
            }
        }
        
        public static string Kanban_Cancel {
            get {
                return ResourceManager.GetString("Kanban_Cancel", resourceCulture);
            }
        }
        
        public static string Kanban_CardsSelected {
            get {
                return ResourceManager.GetString("Kanban_CardsSelected", resourceCulture);
            }
        }
        
        public static string Kanban_Delete {
            get {
                return ResourceManager.GetString("Kanban_Delete", resourceCulture);
            }
        }
        
        public static string Kanban_DeleteContent {
            get {
                return ResourceManager.GetString("Kanban_DeleteContent", resourceCulture);
            }
        }
        
        public static string Kanban_DeleteTitle {
            get {
                return ResourceManager.GetString("Kanban_DeleteTitle", resourceCulture);
            }
        }
        
        public static string Kanban_EditTitle {
            get {
                return ResourceManager.GetString("Kanban_EditTitle", resourceCulture);
            }
        }
        
        public static string Kanban_Item {
            get {
                return ResourceManager.GetString("Kanban_Item", resourceCulture);
            }
        }
        
        public static string Kanban_Items {
            get {
                return ResourceManager.GetString("Kanban_Items", resourceCulture);
            }
        }
        
        public static string Kanban_Max {
            get {
                return ResourceManager.GetString("Kanban_Max", resourceCulture);
            }
        }
        
        public static string Kanban_Min {
            get {
                return ResourceManager.GetString("Kanban_Min", resourceCulture);
            }
        }
        
        public static string Kanban_No {
            get {
                return ResourceManager.GetString("Kanban_No", resourceCulture);
            }
        }
        
        public static string Kanban_No_Cards {
            get {
                return ResourceManager.GetString("Kanban_No_Cards", resourceCulture);
            }
        }
        
        public static string Kanban_Save {
            get {
                return ResourceManager.GetString("Kanban_Save", resourceCulture);
            }
        }
        
        public static string Kanban_Yes {
            get {
                return ResourceManager.GetString("Kanban_Yes", resourceCulture);
            }
        }
        
        public static string ListBox_ActionFailureTemplate {
            get {
                return ResourceManager.GetString("ListBox_ActionFailureTemplate", resourceCulture);
            }
        }
        
        public static string ListBox_FilterLabel {
            get {
                return ResourceManager.GetString("ListBox_FilterLabel", resourceCulture);
            }
        }
        
        public static string ListBox_MoveAllFrom {
            get {
                return ResourceManager.GetString("ListBox_MoveAllFrom", resourceCulture);
            }
        }
        
        public static string ListBox_MoveAllTo {
            get {
                return ResourceManager.GetString("ListBox_MoveAllTo", resourceCulture);
            }
        }
        
        public static string ListBox_MoveDown {
            get {
                return ResourceManager.GetString("ListBox_MoveDown", resourceCulture);
            }
        }
        
        public static string ListBox_MoveFrom {
            get {
                return ResourceManager.GetString("ListBox_MoveFrom", resourceCulture);
            }
        }
        
        public static string ListBox_MoveTo {
            get {
                return ResourceManager.GetString("ListBox_MoveTo", resourceCulture);
            }
        }

        public static string ListBox_MoveUp {
            get {
                return ResourceManager.GetString("ListBox_MoveUp", resourceCulture);
            }
        }
        
        public static string ListBox_NoRecordsTemplate {
            get {
                return ResourceManager.GetString("ListBox_NoRecordsTemplate", resourceCulture);
            }
        }
        
        public static string ListBox_SelectAllText {
            get {
                return ResourceManager.GetString("ListBox_SelectAllText", resourceCulture);
            }
        }
        
        public static string ListBox_UnSelectAllText {
            get {
                return ResourceManager.GetString("ListBox_UnSelectAllText", resourceCulture);
            }
        }
        
        public static string Maps_ImageNotFound {
            get {
                return ResourceManager.GetString("Maps_ImageNotFound", resourceCulture);
            }
        }
        
        public static string Maps_Pan {
            get {
                return ResourceManager.GetString("Maps_Pan", resourceCulture);
            }
        }
        
        public static string Maps_Reset {
            get {
                return ResourceManager.GetString("Maps_Reset", resourceCulture);
            }
        }
        
        public static string Maps_Zoom {
            get {
                return ResourceManager.GetString("Maps_Zoom", resourceCulture);
            }
        }
        
        public static string Maps_ZoomIn {
            get {
                return ResourceManager.GetString("Maps_ZoomIn", resourceCulture);
            }
        }
        
        public static string Maps_ZoomOut {
            get {
                return ResourceManager.GetString("Maps_ZoomOut", resourceCulture);
            }
        }
        
        public static string Mention_NoRecordsTemplate {
            get {
                return ResourceManager.GetString("Mention_NoRecordsTemplate", resourceCulture);
            }
        }

        public static string Message_Close {
            get {
                return ResourceManager.GetString("Message_Close", resourceCulture);
            }
        }

        public static string MultiSelect_ActionFailureTemplate {
            get {
                return ResourceManager.GetString("MultiSelect_ActionFailureTemplate", resourceCulture);
            }
        }
        
        public static string MultiSelect_NoRecordsTemplate {
            get {
                return ResourceManager.GetString("MultiSelect_NoRecordsTemplate", resourceCulture);
            }
        }
        
        public static string MultiSelect_OverflowCountTemplate {
            get {
                return ResourceManager.GetString("MultiSelect_OverflowCountTemplate", resourceCulture);
            }
        }
        
        public static string MultiSelect_SelectAllText {
            get {
                return ResourceManager.GetString("MultiSelect_SelectAllText", resourceCulture);
            }
        }
        
        public static string MultiSelect_TotalCountTemplate {
            get {
                return ResourceManager.GetString("MultiSelect_TotalCountTemplate", resourceCulture);
            }
        }
        
        public static string MultiSelect_UnSelectAllText {
            get {
                return ResourceManager.GetString("MultiSelect_UnSelectAllText", resourceCulture);
            }
        }
        
        public static string NumericTextBox_DecrementTitle {
            get {
                return ResourceManager.GetString("NumericTextBox_DecrementTitle", resourceCulture);
            }
        }
        
        public static string NumericTextBox_IncrementTitle {
            get {
                return ResourceManager.GetString("NumericTextBox_IncrementTitle", resourceCulture);
            }
        }

        public static string Pager_All {
            get {
                return ResourceManager.GetString("Pager_All", resourceCulture);
            }
        }
        
        public static string Pager_CurrentPageInfo {
            get {
                return ResourceManager.GetString("Pager_CurrentPageInfo", resourceCulture);
            }
        }
        
        public static string Pager_ExternalMessage {
            get {
                return ResourceManager.GetString("Pager_ExternalMessage", resourceCulture);
            }
        }
        
        public static string Pager_FirstPageTooltip {
            get {
                return ResourceManager.GetString("Pager_FirstPageTooltip", resourceCulture);
            }
        }
        
        public static string Pager_GotoPageARIA {
            get {
                return ResourceManager.GetString("Pager_GotoPageARIA", resourceCulture);
            }
        }
        
        public static string Pager_Items {
            get {
                return ResourceManager.GetString("Pager_Items", resourceCulture);
            }
        }
        
        public static string Pager_LastPageTooltip {
            get {
                return ResourceManager.GetString("Pager_LastPageTooltip", resourceCulture);
            }
        }
        
        public static string Pager_NextPagerTooltip {
            get {
                return ResourceManager.GetString("Pager_NextPagerTooltip", resourceCulture);
            }
        }

        public static string Pager_NextPageTooltip {
            get {
                return ResourceManager.GetString("Pager_NextPageTooltip", resourceCulture);
            }
        }
        
        public static string Pager_Of {
            get {
                return ResourceManager.GetString("Pager_Of", resourceCulture);
            }
        }
        
        public static string Pager_Page {
            get {
                return ResourceManager.GetString("Pager_Page", resourceCulture);
            }
        }
        
        public static string Pager_PagerAllDropDown {
            get {
                return ResourceManager.GetString("Pager_PagerAllDropDown", resourceCulture);
            }
        }
        
        public static string Pager_PagerDropDown {
            get {
                return ResourceManager.GetString("Pager_PagerDropDown", resourceCulture);
            }
        }
        
        public static string Pager_PagerDropDownARIA {
            get {
                return ResourceManager.GetString("Pager_PagerDropDownARIA", resourceCulture);
            }
        }
        
        public static string Pager_Pages {
            get {
                return ResourceManager.GetString("Pager_Pages", resourceCulture);
            }
        }
        
        public static string Pager_PreviousPagerTooltip {
            get {
                return ResourceManager.GetString("Pager_PreviousPagerTooltip", resourceCulture);
            }
        }
        
        public static string Pager_PreviousPageTooltip {
            get {
                return ResourceManager.GetString("Pager_PreviousPageTooltip", resourceCulture);
            }
        }
        
        public static string Pager_ShowPages {
            get {
                return ResourceManager.GetString("Pager_ShowPages", resourceCulture);
            }
        }
        
        public static string Pager_TotalItemsInfo {
            get {
                return ResourceManager.GetString("Pager_TotalItemsInfo", resourceCulture);
            }
        }
        
        public static string PdfViewer {
            get {
                return ResourceManager.GetString("PdfViewer", resourceCulture);
            }
        }
        
        public static string PdfViewer_Accepted {
            get {
                return ResourceManager.GetString("PdfViewer_Accepted", resourceCulture);
            }
        }
        
        public static string PdfViewer_AcceptedStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_AcceptedStampMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_Add {
            get {
                return ResourceManager.GetString("PdfViewer_Add", resourceCulture);
            }
        }
        
        public static string PdfViewer_AddArrow {
            get {
                return ResourceManager.GetString("PdfViewer_AddArrow", resourceCulture);
            }
        }
        
        public static string PdfViewer_AddCircle {
            get {
                return ResourceManager.GetString("PdfViewer_AddCircle", resourceCulture);
            }
        }
        
        public static string PdfViewer_AddComment {
            get {
                return ResourceManager.GetString("PdfViewer_AddComment", resourceCulture);
            }
        }
        
        public static string PdfViewer_AddComments {
            get {
                return ResourceManager.GetString("PdfViewer_AddComments", resourceCulture);
            }
        }
        
        public static string PdfViewer_Addline {
            get {
                return ResourceManager.GetString("PdfViewer_Addline", resourceCulture);
            }
        }
        
        public static string PdfViewer_AddPolygon {
            get {
                return ResourceManager.GetString("PdfViewer_AddPolygon", resourceCulture);
            }
        }
        
        public static string PdfViewer_AddRectangle {
            get {
                return ResourceManager.GetString("PdfViewer_AddRectangle", resourceCulture);
            }
        }
        
        public static string PdfViewer_AddReply {
            get {
                return ResourceManager.GetString("PdfViewer_AddReply", resourceCulture);
            }
        }
        
        public static string PdfViewer_AddShapes {
            get {
                return ResourceManager.GetString("PdfViewer_AddShapes", resourceCulture);
            }
        }
        
        public static string PdfViewer_AddStamp {
            get {
                return ResourceManager.GetString("PdfViewer_AddStamp", resourceCulture);
            }
        }
        
        public static string PdfViewer_AIAssistBannerSubtitle {
            get {
                return ResourceManager.GetString("PdfViewer_AIAssistBannerSubtitle", resourceCulture);
            }
        }
        
        public static string PdfViewer_AIAssistBannerTitle {
            get {
                return ResourceManager.GetString("PdfViewer_AIAssistBannerTitle", resourceCulture);
            }
        }
        
        public static string PdfViewer_AIAssistHeader {
            get {
                return ResourceManager.GetString("PdfViewer_AIAssistHeader", resourceCulture);
            }
        }
        
        public static string PdfViewer_AlignCenterMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_AlignCenterMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_AlignLeft {
            get {
                return ResourceManager.GetString("PdfViewer_AlignLeft", resourceCulture);
            }
        }
        
        public static string PdfViewer_AlignLeftMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_AlignLeftMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_Alignment {
            get {
                return ResourceManager.GetString("PdfViewer_Alignment", resourceCulture);
            }
        }
        
        public static string PdfViewer_AlignRight {
            get {
                return ResourceManager.GetString("PdfViewer_AlignRight", resourceCulture);
            }
        }
        
        public static string PdfViewer_AlignRightMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_AlignRightMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_AllPagesDelete {
            get {
                return ResourceManager.GetString("PdfViewer_AllPagesDelete", resourceCulture);
            }
        }
        
        public static string PdfViewer_Annotation {
            get {
                return ResourceManager.GetString("PdfViewer_Annotation", resourceCulture);
            }
        }
        
        public static string PdfViewer_AnnotationEditText {
            get {
                return ResourceManager.GetString("PdfViewer_AnnotationEditText", resourceCulture);
            }
        }
        
        public static string PdfViewer_Appearance {
            get {
                return ResourceManager.GetString("PdfViewer_Appearance", resourceCulture);
            }
        }
        
        public static string PdfViewer_Apply {
            get {
                return ResourceManager.GetString("PdfViewer_Apply", resourceCulture);
            }
        }
        
        public static string PdfViewer_Approved {
            get {
                return ResourceManager.GetString("PdfViewer_Approved", resourceCulture);
            }
        }
        
        public static string PdfViewer_ApprovedBusinesStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ApprovedBusinesStampMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_ApprovedStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ApprovedStampMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_AreaMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_AreaMenuItem", resourceCulture);
            }
        }

        public static string PdfViewer_Automatic {
            get {
                return ResourceManager.GetString("PdfViewer_Automatic", resourceCulture);
            }
        }

        public static string PdfViewer_Bold {
            get {
                return ResourceManager.GetString("PdfViewer_Bold", resourceCulture);
            }
        }

        public static string PdfViewer_BoldIconMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_BoldIconMenuItem", resourceCulture);
            }
        }

        public static string PdfViewer_Bookmarks {
            get {
                return ResourceManager.GetString("PdfViewer_Bookmarks", resourceCulture);
            }
        }
    }
}
