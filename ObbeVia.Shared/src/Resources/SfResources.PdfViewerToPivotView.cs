/*
 * Exposes localized display strings for a PDF viewer and a pivot view as static read-only
 * properties, one per resource key, from PdfViewer_PreviousText through PivotView_Drag. Each
 * getter passes its own key literal and resourceCulture to ResourceManager.GetString and returns
 * the result directly, so every read does a fresh lookup and nothing is stored in this part of the
 * class. All getters share ResourceManager and resourceCulture. Changing resourceCulture therefore
 * changes the culture that every property reads on its next access. The properties do not depend
 * on one another and can be read in any order.
 */
namespace ObbeVia.Shared.Resources {
    public partial class SfResources {
        
        /// <summary>
        /// Each access calls GetString again rather than keeping a copy. If resourceCulture or the
        /// thread's UI culture changes between two reads, the second read can return different text
        /// from the first.
        /// </summary>
        public static string PdfViewer_PreviousText {
            get {
                // Only the string literal is used for the lookup; the property name plays no part
                // in it. Renaming the property leaves the lookup unchanged, but editing the
                // literal makes it look up a different resource entry. If no entry matches the new
                // literal, the getter returns null.
                return ResourceManager.GetString("PdfViewer_PreviousText", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_Print and PdfViewer_PrintText are separate keys, each resolved on its own.
        /// Their texts may be the same or different, and editing the resource value for one leaves
        /// the other unchanged.
        /// </summary>
        public static string PdfViewer_Print {
            get {
                return ResourceManager.GetString("PdfViewer_Print", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter has no setter, so callers cannot assign text through this class. Changing
        /// what it returns means changing the resource value stored under PdfViewer_PrintText for
        /// the relevant culture.
        /// </summary>
        public static string PdfViewer_PrintText {
            get {
                return ResourceManager.GetString("PdfViewer_PrintText", resourceCulture);
            }
        }
        
        /// <summary>
        /// When no resource set in the culture fallback chain contains this key,
        /// ResourceManager.GetString returns null rather than throwing. Code that shows this
        /// placeholder text must cope with a null value.
        /// </summary>
        public static string PdfViewer_PromptPlaceholder {
            get {
                // When resourceCulture is null, GetString uses CultureInfo.CurrentUICulture. That
                // culture is set per thread, so two threads with different UI cultures can read
                // different texts from this same property.
                return ResourceManager.GetString("PdfViewer_PromptPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup walks the culture chain from specific to neutral. For example, with a UI
        /// culture of de-DE it tries the de-DE resources, then de, then the neutral resources, and
        /// returns the first value it finds for PdfViewer_Properties.
        /// </summary>
        public static string PdfViewer_Properties {
            get {
                return ResourceManager.GetString("PdfViewer_Properties", resourceCulture);
            }
        }
        
        /// <summary>
        /// If a culture's resources lack this key while the neutral resources have it, the fallback
        /// returns the neutral text. A partially translated culture therefore shows neutral text
        /// only for the keys it is missing.
        /// </summary>
        public static string PdfViewer_RadioButton {
            get {
                return ResourceManager.GetString("PdfViewer_RadioButton", resourceCulture);
            }
        }
        
        public static string PdfViewer_RadiusMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_RadiusMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        /// By default, ResourceManager matches key names case-sensitively unless its IgnoreCase
        /// property is set. With that default, a resource entry named "PdfViewer_Readonly" would
        /// not satisfy this lookup for "PdfViewer_ReadOnly".
        /// </summary>
        public static string PdfViewer_ReadOnly {
            get {
                return ResourceManager.GetString("PdfViewer_ReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_Received and PdfViewer_ReceivedStampMenuItem, below, are independent keys.
        /// Nothing in these getters links their values, so keeping them consistent is left to the
        /// resource data.
        /// </summary>
        public static string PdfViewer_Received {
            get {
                return ResourceManager.GetString("PdfViewer_Received", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the second key in the Received pair. It gets its own GetString call and its own
        /// fallback walk, separate from PdfViewer_Received above.
        /// </summary>
        public static string PdfViewer_ReceivedStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ReceivedStampMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_Redact {
            get {
                return ResourceManager.GetString("PdfViewer_Redact", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_Redact, PdfViewer_RedactHeader and PdfViewer_Redaction share a prefix but are
        /// three distinct literals. A lookup never matches on a prefix, so each one needs its own
        /// resource entry.
        /// </summary>
        public static string PdfViewer_RedactHeader {
            get {
                return ResourceManager.GetString("PdfViewer_RedactHeader", resourceCulture);
            }
        }
        
        public static string PdfViewer_Redaction {
            get {
                return ResourceManager.GetString("PdfViewer_Redaction", resourceCulture);
            }
        }
        
        public static string PdfViewer_RedactionConfirmation {
            get {
                return ResourceManager.GetString("PdfViewer_RedactionConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        /// If the resource stored under a key is not a string, GetString throws
        /// InvalidOperationException instead of returning it. That exception propagates straight
        /// out of this getter, because the getter does not catch it.
        /// </summary>
        public static string PdfViewer_RedactionPanel {
            get {
                return ResourceManager.GetString("PdfViewer_RedactionPanel", resourceCulture);
            }
        }
        
        /// <summary>
        /// The members appear in alphabetical order of key with letter case ignored. For example,
        /// PdfViewer_RedactPages follows PdfViewer_RedactionPanel because 'p' sorts after 'i'. New
        /// properties placed by the same rule stay easy to find.
        /// </summary>
        public static string PdfViewer_RedactPages {
            get {
                return ResourceManager.GetString("PdfViewer_RedactPages", resourceCulture);
            }
        }
        
        public static string PdfViewer_Redo {
            get {
                return ResourceManager.GetString("PdfViewer_Redo", resourceCulture);
            }
        }
        
        public static string PdfViewer_Rejected {
            get {
                return ResourceManager.GetString("PdfViewer_Rejected", resourceCulture);
            }
        }
        
        public static string PdfViewer_RejectedStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_RejectedStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        /// Because the property is static, no SfResources instance is needed to read it. Being
        /// public, it can be read from any code that references this assembly.
        /// </summary>
        public static string PdfViewer_RepeatText {
            get {
                return ResourceManager.GetString("PdfViewer_RepeatText", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_Required and the following PdfViewer_Required_ServiceUrl_Error_Message share a
        /// leading segment but are unrelated lookups. A missing entry for one has no effect on the
        /// other.
        /// </summary>
        public static string PdfViewer_Required {
            get {
                return ResourceManager.GetString("PdfViewer_Required", resourceCulture);
            }
        }
        
        /// <summary>
        /// The underscores inside this key are ordinary characters of the literal. They carry no
        /// meaning for the lookup, which compares the whole string.
        /// </summary>
        public static string PdfViewer_Required_ServiceUrl_Error_Message {
            get {
                // If ResourceManager cannot find any usable resources for the neutral culture,
                // this call throws MissingManifestResourceException rather than returning null. In
                // that case every getter in the class fails the same way.
                return ResourceManager.GetString("PdfViewer_Required_ServiceUrl_Error_Message", resourceCulture);
            }
        }
        
        public static string PdfViewer_Reviewed {
            get {
                return ResourceManager.GetString("PdfViewer_Reviewed", resourceCulture);
            }
        }
        
        public static string PdfViewer_ReviewedStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ReviewedStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_Revised and PdfViewer_RevisedStampMenuItem follow the same base-name and
        /// StampMenuItem pattern as Received, Rejected and Reviewed above. Each key in these pairs
        /// is still read by its own call.
        /// </summary>
        public static string PdfViewer_Revised {
            get {
                return ResourceManager.GetString("PdfViewer_Revised", resourceCulture);
            }
        }
        
        public static string PdfViewer_RevisedStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_RevisedStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_RotateLeft and PdfViewer_RotateRight are read independently. If either key is
        /// missing, only that getter returns null; the other still returns its text.
        /// </summary>
        public static string PdfViewer_RotateLeft {
            get {
                return ResourceManager.GetString("PdfViewer_RotateLeft", resourceCulture);
            }
        }
        
        public static string PdfViewer_RotateRight {
            get {
                return ResourceManager.GetString("PdfViewer_RotateRight", resourceCulture);
            }
        }
        
        public static string PdfViewer_Round {
            get {
                return ResourceManager.GetString("PdfViewer_Round", resourceCulture);
            }
        }
        
        public static string PdfViewer_RoundArrow {
            get {
                return ResourceManager.GetString("PdfViewer_RoundArrow", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_Save, PdfViewer_Save_Initial, PdfViewer_Save_Signature and PdfViewer_SaveAs
        /// are four separate literals. Each GetString call resolves exactly one of them.
        /// </summary>
        public static string PdfViewer_Save {
            get {
                return ResourceManager.GetString("PdfViewer_Save", resourceCulture);
            }
        }
        
        /// <summary>
        /// Neither the underscore nor the word after it is parsed. "PdfViewer_Save_Initial" is
        /// matched as one whole key, and it does not resolve to PdfViewer_Save when its own entry
        /// is missing.
        /// </summary>
        public static string PdfViewer_Save_Initial {
            get {
                return ResourceManager.GetString("PdfViewer_Save_Initial", resourceCulture);
            }
        }
        
        public static string PdfViewer_Save_Signature {
            get {
                return ResourceManager.GetString("PdfViewer_Save_Signature", resourceCulture);
            }
        }
        
        /// <summary>
        /// A call that passes resourceCulture does not change CultureInfo.CurrentUICulture. The
        /// culture value is used only to pick the resource set for this one lookup.
        /// </summary>
        public static string PdfViewer_SaveAs {
            get {
                return ResourceManager.GetString("PdfViewer_SaveAs", resourceCulture);
            }
        }
        
        public static string PdfViewer_ScaleRatio {
            get {
                return ResourceManager.GetString("PdfViewer_ScaleRatio", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_SearchPageText and PdfViewer_SearchText differ only by the word Page. They are
        /// two separate keys with their own entries.
        /// </summary>
        public static string PdfViewer_SearchPageText {
            get {
                return ResourceManager.GetString("PdfViewer_SearchPageText", resourceCulture);
            }
        }
        
        public static string PdfViewer_SearchText {
            get {
                return ResourceManager.GetString("PdfViewer_SearchText", resourceCulture);
            }
        }
        
        public static string PdfViewer_SelectAll {
            get {
                return ResourceManager.GetString("PdfViewer_SelectAll", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reading this property does not modify ResourceManager or resourceCulture. Each getter
        /// only reads shared state, so reading one string never changes another.
        /// </summary>
        public static string PdfViewer_Selected {
            get {
                return ResourceManager.GetString("PdfViewer_Selected", resourceCulture);
            }
        }
        
        public static string PdfViewer_SelectionText {
            get {
                return ResourceManager.GetString("PdfViewer_SelectionText", resourceCulture);
            }
        }
        
        /// <summary>
        /// The whole literal "PdfViewer_Servererror" is the key, including its lowercase "error"
        /// segment. With the default case-sensitive matching, an entry spelled with a capital E
        /// would not be found.
        /// </summary>
        public static string PdfViewer_Servererror {
            get {
                return ResourceManager.GetString("PdfViewer_Servererror", resourceCulture);
            }
        }
        
        public static string PdfViewer_SetStatus {
            get {
                return ResourceManager.GetString("PdfViewer_SetStatus", resourceCulture);
            }
        }
        
        public static string PdfViewer_ShapesArrowMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ShapesArrowMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_ShapesCircleMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ShapesCircleMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_ShapesDropDownButton {
            get {
                return ResourceManager.GetString("PdfViewer_ShapesDropDownButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Several keys end in PopupOpened or DropDownButton. To these getters they are plain
        /// strings, and each resolves on its own like any other key.
        /// </summary>
        public static string PdfViewer_ShapesDropDownPopupOpened {
            get {
                return ResourceManager.GetString("PdfViewer_ShapesDropDownPopupOpened", resourceCulture);
            }
        }
        
        public static string PdfViewer_ShapesLineMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ShapesLineMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_ShapesPolygonMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ShapesPolygonMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_ShapesRectangleMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_ShapesRectangleMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_Signature, PdfViewer_SignHere and the two SignHere stamp keys below are four
        /// separate lookups. None of them falls back to another when its entry is missing; only the
        /// culture fallback applies.
        /// </summary>
        public static string PdfViewer_Signature {
            get {
                return ResourceManager.GetString("PdfViewer_Signature", resourceCulture);
            }
        }
        
        public static string PdfViewer_SignHere {
            get {
                return ResourceManager.GetString("PdfViewer_SignHere", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_SignHereDynamicStampMenuItem and PdfViewer_SignHereStampMenuItem differ by the
        /// word Dynamic. Each needs its own entry to return non-null text.
        /// </summary>
        public static string PdfViewer_SignHereDynamicStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_SignHereDynamicStampMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_SignHereStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_SignHereStampMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_SolidStyle {
            get {
                return ResourceManager.GetString("PdfViewer_SolidStyle", resourceCulture);
            }
        }
        
        public static string PdfViewer_SpecificPages {
            get {
                return ResourceManager.GetString("PdfViewer_SpecificPages", resourceCulture);
            }
        }
        
        public static string PdfViewer_Square {
            get {
                return ResourceManager.GetString("PdfViewer_Square", resourceCulture);
            }
        }
        
        public static string PdfViewer_SquareArrow {
            get {
                return ResourceManager.GetString("PdfViewer_SquareArrow", resourceCulture);
            }
        }
        
        public static string PdfViewer_Squiggly {
            get {
                return ResourceManager.GetString("PdfViewer_Squiggly", resourceCulture);
            }
        }
        
        public static string PdfViewer_SquigglyContext {
            get {
                return ResourceManager.GetString("PdfViewer_SquigglyContext", resourceCulture);
            }
        }
        
        /// <summary>
        /// For a key absent from the current culture but present in the neutral resources, this
        /// getter returns the neutral text. Only when every culture in the chain lacks the key does
        /// it return null.
        /// </summary>
        public static string PdfViewer_StampDropdownButtonCollapsed {
            get {
                return ResourceManager.GetString("PdfViewer_StampDropdownButtonCollapsed", resourceCulture);
            }
        }
        
        public static string PdfViewer_StandardBusiness {
            get {
                return ResourceManager.GetString("PdfViewer_StandardBusiness", resourceCulture);
            }
        }
        
        public static string PdfViewer_StandardBusinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_StandardBusinessStampMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_StartArrow {
            get {
                return ResourceManager.GetString("PdfViewer_StartArrow", resourceCulture);
            }
        }
        
        /// <summary>
        /// Several keys here end in IconMenuItem. Like every key in the class, they are exact
        /// literals with no shared lookup logic.
        /// </summary>
        public static string PdfViewer_StrikeOutIconMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_StrikeOutIconMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_Strikethrough {
            get {
                return ResourceManager.GetString("PdfViewer_Strikethrough", resourceCulture);
            }
        }
        
        public static string PdfViewer_StrikethroughContext {
            get {
                return ResourceManager.GetString("PdfViewer_StrikethroughContext", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_Strikethrough, PdfViewer_StrikethroughContext and PdfViewer_Strikethroughs are
        /// three keys, and the plural form is not derived from the singular one. Each must exist in
        /// the resources to return text.
        /// </summary>
        public static string PdfViewer_Strikethroughs {
            get {
                return ResourceManager.GetString("PdfViewer_Strikethroughs", resourceCulture);
            }
        }
        
        public static string PdfViewer_StrokeColorComboEdit {
            get {
                return ResourceManager.GetString("PdfViewer_StrokeColorComboEdit", resourceCulture);
            }
        }
        
        public static string PdfViewer_StrokeEdit {
            get {
                return ResourceManager.GetString("PdfViewer_StrokeEdit", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_SubmitForm and PdfViewer_SubmitFormField are independent. A lookup for the
        /// shorter key does not match the longer one, or the reverse.
        /// </summary>
        public static string PdfViewer_SubmitForm {
            get {
                return ResourceManager.GetString("PdfViewer_SubmitForm", resourceCulture);
            }
        }
        
        public static string PdfViewer_SubmitFormField {
            get {
                return ResourceManager.GetString("PdfViewer_SubmitFormField", resourceCulture);
            }
        }
        
        public static string PdfViewer_Subscript {
            get {
                return ResourceManager.GetString("PdfViewer_Subscript", resourceCulture);
            }
        }
        
        public static string PdfViewer_Superscript {
            get {
                return ResourceManager.GetString("PdfViewer_Superscript", resourceCulture);
            }
        }
        
        public static string PdfViewer_Symbol {
            get {
                return ResourceManager.GetString("PdfViewer_Symbol", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_TextAlign and PdfViewer_TextAlignComboEdit share a prefix. GetString treats
        /// them as unrelated keys with separate values.
        /// </summary>
        public static string PdfViewer_TextAlign {
            get {
                return ResourceManager.GetString("PdfViewer_TextAlign", resourceCulture);
            }
        }
        
        public static string PdfViewer_TextAlignComboEdit {
            get {
                return ResourceManager.GetString("PdfViewer_TextAlignComboEdit", resourceCulture);
            }
        }
        
        /// <summary>
        /// The same fallback walk runs here as for every other key. For example, with a UI culture
        /// of fr-CA the lookup tries fr-CA, then fr, then the neutral resources.
        /// </summary>
        public static string PdfViewer_TextAlignToolbarPopupOpened {
            get {
                return ResourceManager.GetString("PdfViewer_TextAlignToolbarPopupOpened", resourceCulture);
            }
        }
        
        public static string PdfViewer_Textbox {
            get {
                return ResourceManager.GetString("PdfViewer_Textbox", resourceCulture);
            }
        }
        
        public static string PdfViewer_TextProperties {
            get {
                return ResourceManager.GetString("PdfViewer_TextProperties", resourceCulture);
            }
        }
        
        public static string PdfViewer_TextPropertiesComboEdit {
            get {
                return ResourceManager.GetString("PdfViewer_TextPropertiesComboEdit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each access performs the lookup again. ResourceManager keeps loaded resource sets
        /// between calls, so repeated reads reuse a set that is already loaded instead of reloading
        /// it.
        /// </summary>
        public static string PdfViewer_TextPropertyToolbarPopupOpened {
            get {
                return ResourceManager.GetString("PdfViewer_TextPropertyToolbarPopupOpened", resourceCulture);
            }
        }
        
        public static string PdfViewer_TextSearch {
            get {
                return ResourceManager.GetString("PdfViewer_TextSearch", resourceCulture);
            }
        }
        
        public static string PdfViewer_TextSelection {
            get {
                return ResourceManager.GetString("PdfViewer_TextSelection", resourceCulture);
            }
        }
        
        public static string PdfViewer_Thickness {
            get {
                return ResourceManager.GetString("PdfViewer_Thickness", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_Thickness and PdfViewer_ThicknessSlider are separate keys. Changing the value
        /// of one in the resources leaves the other unchanged.
        /// </summary>
        public static string PdfViewer_ThicknessSlider {
            get {
                return ResourceManager.GetString("PdfViewer_ThicknessSlider", resourceCulture);
            }
        }
        
        public static string PdfViewer_TimesNewRoman {
            get {
                return ResourceManager.GetString("PdfViewer_TimesNewRoman", resourceCulture);
            }
        }
        
        /// <summary>
        /// A null return is possible for any key that no culture in the chain defines. This getter
        /// passes such a null to the caller unchanged.
        /// </summary>
        public static string PdfViewer_Tooltip {
            get {
                return ResourceManager.GetString("PdfViewer_Tooltip", resourceCulture);
            }
        }
        
        public static string PdfViewer_Total {
            get {
                return ResourceManager.GetString("PdfViewer_Total", resourceCulture);
            }
        }
        
        /// <summary>
        /// "PdfViewer_Type_Signature" is matched as one whole key, underscores included. It is not
        /// split into parts or related to PdfViewer_Signature.
        /// </summary>
        public static string PdfViewer_Type_Signature {
            get {
                return ResourceManager.GetString("PdfViewer_Type_Signature", resourceCulture);
            }
        }
        
        public static string PdfViewer_Underline {
            get {
                return ResourceManager.GetString("PdfViewer_Underline", resourceCulture);
            }
        }
        
        public static string PdfViewer_UnderlineContext {
            get {
                return ResourceManager.GetString("PdfViewer_UnderlineContext", resourceCulture);
            }
        }
        
        public static string PdfViewer_UnderlineIconMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_UnderlineIconMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_Underlines {
            get {
                return ResourceManager.GetString("PdfViewer_Underlines", resourceCulture);
            }
        }
        
        public static string PdfViewer_Undo {
            get {
                return ResourceManager.GetString("PdfViewer_Undo", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key's literal uses a capital S inside "UnSupported". With default case-sensitive
        /// matching, the resource entry must use the same casing for the lookup to succeed.
        /// </summary>
        public static string PdfViewer_UnSupportedDialogContent {
            get {
                return ResourceManager.GetString("PdfViewer_UnSupportedDialogContent", resourceCulture);
            }
        }
        
        public static string PdfViewer_Up {
            get {
                return ResourceManager.GetString("PdfViewer_Up", resourceCulture);
            }
        }
        
        public static string PdfViewer_Upload_Signature {
            get {
                return ResourceManager.GetString("PdfViewer_Upload_Signature", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every getter here, this one has no setter and no stored copy. The value always
        /// comes from the resource data at the moment of the read.
        /// </summary>
        public static string PdfViewer_UseOverlayText {
            get {
                return ResourceManager.GetString("PdfViewer_UseOverlayText", resourceCulture);
            }
        }
        
        public static string PdfViewer_Value {
            get {
                return ResourceManager.GetString("PdfViewer_Value", resourceCulture);
            }
        }
        
        public static string PdfViewer_Visibility {
            get {
                return ResourceManager.GetString("PdfViewer_Visibility", resourceCulture);
            }
        }
        
        public static string PdfViewer_Visible {
            get {
                return ResourceManager.GetString("PdfViewer_Visible", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_Visible and PdfViewer_VisibleNotPrintable are distinct keys. A missing entry
        /// for the longer key yields null; it does not fall back to the shorter one.
        /// </summary>
        public static string PdfViewer_VisibleNotPrintable {
            get {
                return ResourceManager.GetString("PdfViewer_VisibleNotPrintable", resourceCulture);
            }
        }
        
        public static string PdfViewer_Void {
            get {
                return ResourceManager.GetString("PdfViewer_Void", resourceCulture);
            }
        }
        
        public static string PdfViewer_VoidBusinessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_VoidBusinessStampMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        /// The result depends on resourceCulture if it is set, otherwise on the calling thread's UI
        /// culture. The same property can therefore return different text in different contexts.
        /// </summary>
        public static string PdfViewer_VolumeMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_VolumeMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_Witness {
            get {
                return ResourceManager.GetString("PdfViewer_Witness", resourceCulture);
            }
        }
        
        public static string PdfViewer_WitnessStampMenuItem {
            get {
                return ResourceManager.GetString("PdfViewer_WitnessStampMenuItem", resourceCulture);
            }
        }
        
        public static string PdfViewer_Zoom {
            get {
                return ResourceManager.GetString("PdfViewer_Zoom", resourceCulture);
            }
        }
        
        public static string PdfViewer_ZoomIn {
            get {
                return ResourceManager.GetString("PdfViewer_ZoomIn", resourceCulture);
            }
        }
        
        /// <summary>
        /// PdfViewer_ZoomIn and PdfViewer_ZoomInText, and likewise ZoomOut and ZoomOutText below,
        /// are separate keys. Each pair member is looked up independently.
        /// </summary>
        public static string PdfViewer_ZoomInText {
            get {
                return ResourceManager.GetString("PdfViewer_ZoomInText", resourceCulture);
            }
        }
        
        public static string PdfViewer_ZoomOut {
            get {
                return ResourceManager.GetString("PdfViewer_ZoomOut", resourceCulture);
            }
        }
        
        public static string PdfViewer_ZoomOutText {
            get {
                return ResourceManager.GetString("PdfViewer_ZoomOutText", resourceCulture);
            }
        }
        
        public static string PdfViewer_ZoomRatioCombo {
            get {
                return ResourceManager.GetString("PdfViewer_ZoomRatioCombo", resourceCulture);
            }
        }
        
        /// <summary>
        /// The PivotView_ keys begin here. The prefix is only part of each literal, and these
        /// getters use the same ResourceManager and resourceCulture as the PdfViewer_ ones.
        /// </summary>
        public static string PivotView_Add {
            get {
                return ResourceManager.GetString("PivotView_Add", resourceCulture);
            }
        }
        
        public static string PivotView_AddCondition {
            get {
                return ResourceManager.GetString("PivotView_AddCondition", resourceCulture);
            }
        }
        
        /// <summary>
        /// Whatever text is stored under this key is returned unchanged. The getter does not format
        /// it or substitute anything into it.
        /// </summary>
        public static string PivotView_AddFieldMessage {
            get {
                return ResourceManager.GetString("PivotView_AddFieldMessage", resourceCulture);
            }
        }
        
        public static string PivotView_AddToColumn {
            get {
                return ResourceManager.GetString("PivotView_AddToColumn", resourceCulture);
            }
        }
        
        public static string PivotView_AddToFilter {
            get {
                return ResourceManager.GetString("PivotView_AddToFilter", resourceCulture);
            }
        }
        
        public static string PivotView_AddToRow {
            get {
                return ResourceManager.GetString("PivotView_AddToRow", resourceCulture);
            }
        }
        
        public static string PivotView_AddToValue {
            get {
                return ResourceManager.GetString("PivotView_AddToValue", resourceCulture);
            }
        }

        /// <summary>
        /// PivotView_After and PivotView_AfterOrEqualTo are two separate keys. Like
        /// PivotView_Before and PivotView_BeforeOrEqualTo below, neither one is derived from the
        /// other.
        /// </summary>
        public static string PivotView_After {
            get {
                return ResourceManager.GetString("PivotView_After", resourceCulture);
            }
        }
        
        public static string PivotView_AfterOrEqualTo {
            get {
                return ResourceManager.GetString("PivotView_AfterOrEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        /// If the entry stored under this key is not a string resource, the read throws
        /// InvalidOperationException from GetString. The exception reaches the caller directly.
        /// </summary>
        public static string PivotView_Aggregate {
            get {
                return ResourceManager.GetString("PivotView_Aggregate", resourceCulture);
            }
        }
        
        public static string PivotView_Alert {
            get {
                return ResourceManager.GetString("PivotView_Alert", resourceCulture);
            }
        }
        
        public static string PivotView_All {
            get {
                return ResourceManager.GetString("PivotView_All", resourceCulture);
            }
        }
        
        public static string PivotView_AllFields {
            get {
                return ResourceManager.GetString("PivotView_AllFields", resourceCulture);
            }
        }
        
        public static string PivotView_AllValues {
            get {
                return ResourceManager.GetString("PivotView_AllValues", resourceCulture);
            }
        }
        
        public static string PivotView_And {
            get {
                return ResourceManager.GetString("PivotView_And", resourceCulture);
            }
        }
        
        public static string PivotView_Apply {
            get {
                return ResourceManager.GetString("PivotView_Apply", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key is looked up exactly as written. A culture that lacks
        /// PivotView_ApplyToGrandTotal falls back to its parent culture, then to the neutral
        /// resources.
        /// </summary>
        public static string PivotView_ApplyToGrandTotal {
            get {
                return ResourceManager.GetString("PivotView_ApplyToGrandTotal", resourceCulture);
            }
        }
        
        public static string PivotView_Area {
            get {
                return ResourceManager.GetString("PivotView_Area", resourceCulture);
            }
        }
        
        public static string PivotView_Ascending {
            get {
                return ResourceManager.GetString("PivotView_Ascending", resourceCulture);
            }
        }
        
        public static string PivotView_Auto {
            get {
                return ResourceManager.GetString("PivotView_Auto", resourceCulture);
            }
        }
        
        public static string PivotView_Avg {
            get {
                return ResourceManager.GetString("PivotView_Avg", resourceCulture);
            }
        }
        
        public static string PivotView_Bar {
            get {
                return ResourceManager.GetString("PivotView_Bar", resourceCulture);
            }
        }
        
        /// <summary>
        /// PivotView_BaseField and PivotView_BaseItem are independent lookups. Their values come
        /// from separate resource entries.
        /// </summary>
        public static string PivotView_BaseField {
            get {
                return ResourceManager.GetString("PivotView_BaseField", resourceCulture);
            }
        }
        
        public static string PivotView_BaseItem {
            get {
                return ResourceManager.GetString("PivotView_BaseItem", resourceCulture);
            }
        }
        
        public static string PivotView_Before {
            get {
                return ResourceManager.GetString("PivotView_Before", resourceCulture);
            }
        }
        
        public static string PivotView_BeforeOrEqualTo {
            get {
                return ResourceManager.GetString("PivotView_BeforeOrEqualTo", resourceCulture);
            }
        }
        
        public static string PivotView_BeginWith {
            get {
                return ResourceManager.GetString("PivotView_BeginWith", resourceCulture);
            }
        }
        
        public static string PivotView_Between {
            get {
                return ResourceManager.GetString("PivotView_Between", resourceCulture);
            }
        }
        
        public static string PivotView_Blank {
            get {
                return ResourceManager.GetString("PivotView_Blank", resourceCulture);
            }
        }
        
        public static string PivotView_Bottom {
            get {
                return ResourceManager.GetString("PivotView_Bottom", resourceCulture);
            }
        }
        
        public static string PivotView_Bubble {
            get {
                return ResourceManager.GetString("PivotView_Bubble", resourceCulture);
            }
        }
        
        public static string PivotView_By {
            get {
                return ResourceManager.GetString("PivotView_By", resourceCulture);
            }
        }
        
        /// <summary>
        /// PivotView_CalculatedField and the PivotView_CalculatedField_ keys after it share a
        /// leading segment only. Each one is a distinct literal resolved by its own GetString call.
        /// </summary>
        public static string PivotView_CalculatedField {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The underscore-separated suffix is part of the key string. This getter asks for
        /// "PivotView_CalculatedField_ClearTooltipMessage" as a whole and never for
        /// PivotView_CalculatedField.
        /// </summary>
        public static string PivotView_CalculatedField_ClearTooltipMessage {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_ClearTooltipMessage", resourceCulture);
            }
        }
        
        public static string PivotView_CalculatedField_ConfirmMessage {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_ConfirmMessage", resourceCulture);
            }
        }
        
        public static string PivotView_CalculatedField_DragDropMessage {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_DragDropMessage", resourceCulture);
            }
        }
        
        public static string PivotView_CalculatedField_DragMessage {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_DragMessage", resourceCulture);
            }
        }
        
        public static string PivotView_CalculatedField_DropMessage {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_DropMessage", resourceCulture);
            }
        }
        
        public static string PivotView_CalculatedField_EditTooltipMessage {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_EditTooltipMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Any placeholder or sample text stored under this key is returned unchanged. Nothing in
        /// the getter interprets it.
        /// </summary>
        public static string PivotView_CalculatedField_ExampleWatermark {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_ExampleWatermark", resourceCulture);
            }
        }
        
        public static string PivotView_CalculatedField_ExistMessage {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_ExistMessage", resourceCulture);
            }
        }
        
        public static string PivotView_CalculatedField_MobileWatermark {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_MobileWatermark", resourceCulture);
            }
        }
        
        public static string PivotView_CalculatedField_NameWatermark {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_NameWatermark", resourceCulture);
            }
        }
        
        /// <summary>
        /// PivotView_CalculatedField_OLAPExampleWatermark is a separate key from
        /// PivotView_CalculatedField_ExampleWatermark above. A culture may define one and lack the
        /// other, and each falls back on its own.
        /// </summary>
        public static string PivotView_CalculatedField_OLAPExampleWatermark {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_OLAPExampleWatermark", resourceCulture);
            }
        }
        
        public static string PivotView_CalculatedField_RemoveMessage {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_RemoveMessage", resourceCulture);
            }
        }
        
        public static string PivotView_CalculatedField_Tooltip {
            get {
                return ResourceManager.GetString("PivotView_CalculatedField_Tooltip", resourceCulture);
            }
        }
        
        public static string PivotView_Cancel {
            get {
                return ResourceManager.GetString("PivotView_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        /// PivotView_Chart, PivotView_ChartType and PivotView_ChartTypeSettings are three separate
        /// keys. None of them is read through another.
        /// </summary>
        public static string PivotView_Chart {
            get {
                return ResourceManager.GetString("PivotView_Chart", resourceCulture);
            }
        }

        public static string PivotView_ChartType {
            get {
                return ResourceManager.GetString("PivotView_ChartType", resourceCulture);
            }
        }
        
        public static string PivotView_ChartTypeSettings {
            get {
                return ResourceManager.GetString("PivotView_ChartTypeSettings", resourceCulture);
            }
        }
        
        /// <summary>
        /// A missing key results in null, not an exception. Callers that concatenate or measure
        /// this text have to allow for that null.
        /// </summary>
        public static string PivotView_ChooseFieldMessage {
            get {
                return ResourceManager.GetString("PivotView_ChooseFieldMessage", resourceCulture);
            }
        }
        
        public static string PivotView_Clear {
            get {
                return ResourceManager.GetString("PivotView_Clear", resourceCulture);
            }
        }
        
        public static string PivotView_ClearFilter {
            get {
                return ResourceManager.GetString("PivotView_ClearFilter", resourceCulture);
            }
        }
        
        public static string PivotView_Close {
            get {
                return ResourceManager.GetString("PivotView_Close", resourceCulture);
            }
        }
        
        public static string PivotView_Collapse {
            get {
                return ResourceManager.GetString("PivotView_Collapse", resourceCulture);
            }
        }
        
        public static string PivotView_Column {
            get {
                return ResourceManager.GetString("PivotView_Column", resourceCulture);
            }
        }
        
        public static string PivotView_ColumnAxisWatermark {
            get {
                return ResourceManager.GetString("PivotView_ColumnAxisWatermark", resourceCulture);
            }
        }
        
        public static string PivotView_ColumnPager {
            get {
                return ResourceManager.GetString("PivotView_ColumnPager", resourceCulture);
            }
        }
        
        public static string PivotView_Columns {
            get {
                return ResourceManager.GetString("PivotView_Columns", resourceCulture);
            }
        }
        
        public static string PivotView_ColumnsPerPage {
            get {
                return ResourceManager.GetString("PivotView_ColumnsPerPage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is read exactly as "PivotView_Combined". With default settings, a resource entry
        /// in different letter case would not match it.
        /// </summary>
        public static string PivotView_Combined {
            get {
                return ResourceManager.GetString("PivotView_Combined", resourceCulture);
            }
        }
        
        /// <summary>
        /// PivotView_ConditionalFormating, PivotView_ConditionalFormatingMenu and
        /// PivotView_ConditionalFormatting differ in spelling and suffix. Each is a distinct
        /// literal that needs its own resource entry.
        /// </summary>
        public static string PivotView_ConditionalFormating {
            get {
                return ResourceManager.GetString("PivotView_ConditionalFormating", resourceCulture);
            }
        }
        
        public static string PivotView_ConditionalFormatingMenu {
            get {
                return ResourceManager.GetString("PivotView_ConditionalFormatingMenu", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key differs from PivotView_ConditionalFormating above by one letter. A lookup for
        /// one never returns the value stored under the other.
        /// </summary>
        public static string PivotView_ConditionalFormatting {
            get {
                return ResourceManager.GetString("PivotView_ConditionalFormatting", resourceCulture);
            }
        }
        
        public static string PivotView_Contains {
            get {
                return ResourceManager.GetString("PivotView_Contains", resourceCulture);
            }
        }
        
        public static string PivotView_Copy {
            get {
                return ResourceManager.GetString("PivotView_Copy", resourceCulture);
            }
        }
        
        public static string PivotView_Count {
            get {
                return ResourceManager.GetString("PivotView_Count", resourceCulture);
            }
        }
        
        public static string PivotView_CreateCalculatedField {
            get {
                return ResourceManager.GetString("PivotView_CreateCalculatedField", resourceCulture);
            }
        }
        
        /// <summary>
        /// PivotView_CSV keeps its capital letters in the literal. With default case-sensitive
        /// matching, an entry named "PivotView_Csv" would not be found.
        /// </summary>
        public static string PivotView_CSV {
            get {
                return ResourceManager.GetString("PivotView_CSV", resourceCulture);
            }
        }
        
        public static string PivotView_Currency {
            get {
                return ResourceManager.GetString("PivotView_Currency", resourceCulture);
            }
        }
        
        /// <summary>
        /// PivotView_Currency and PivotView_CurrencySymbol are independent keys. The text returned
        /// here is whatever the resources hold and is not taken from culture formatting data.
        /// </summary>
        public static string PivotView_CurrencySymbol {
            get {
                return ResourceManager.GetString("PivotView_CurrencySymbol", resourceCulture);
            }
        }
        
        public static string PivotView_Custom {
            get {
                return ResourceManager.GetString("PivotView_Custom", resourceCulture);
            }
        }
        
        public static string PivotView_CustomFormat {
            get {
                return ResourceManager.GetString("PivotView_CustomFormat", resourceCulture);
            }
        }
        
        public static string PivotView_CustomFormatMessage {
            get {
                return ResourceManager.GetString("PivotView_CustomFormatMessage", resourceCulture);
            }
        }
        
        public static string PivotView_Date {
            get {
                return ResourceManager.GetString("PivotView_Date", resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned text is not parsed or checked. Any date wording stored under this key
        /// reaches the caller as stored.
        /// </summary>
        public static string PivotView_DateTextMessage {
            get {
                return ResourceManager.GetString("PivotView_DateTextMessage", resourceCulture);
            }
        }
        
        public static string PivotView_Days {
            get {
                return ResourceManager.GetString("PivotView_Days", resourceCulture);
            }
        }
        
        public static string PivotView_DecimalPlaces {
            get {
                return ResourceManager.GetString("PivotView_DecimalPlaces", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like all these getters, this one reads shared state without changing it. Reading it
        /// alongside other properties does not affect their results.
        /// </summary>
        public static string PivotView_DeferLayoutUpdate {
            get {
                return ResourceManager.GetString("PivotView_DeferLayoutUpdate", resourceCulture);
            }
        }
        
        public static string PivotView_Delete {
            get {
                return ResourceManager.GetString("PivotView_Delete", resourceCulture);
            }
        }
        
        public static string PivotView_DeleteReport {
            get {
                return ResourceManager.GetString("PivotView_DeleteReport", resourceCulture);
            }
        }
        
        public static string PivotView_Descending {
            get {
                return ResourceManager.GetString("PivotView_Descending", resourceCulture);
            }
        }
        
        public static string PivotView_Details {
            get {
                return ResourceManager.GetString("PivotView_Details", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each key string is looked up independently of its position in the class. Reordering
        /// members would not change what any getter returns.
        /// </summary>
        public static string PivotView_DifferenceFrom {
            get {
                return ResourceManager.GetString("PivotView_DifferenceFrom", resourceCulture);
            }
        }
        
        public static string PivotView_Dimension {
            get {
                return ResourceManager.GetString("PivotView_Dimension", resourceCulture);
            }
        }
        
        public static string PivotView_DistinctCount {
            get {
                return ResourceManager.GetString("PivotView_DistinctCount", resourceCulture);
            }
        }
        
        public static string PivotView_DoesNotBeginWith {
            get {
                return ResourceManager.GetString("PivotView_DoesNotBeginWith", resourceCulture);
            }
        }
        
        /// <summary>
        /// The literals PivotView_DoesNotContains, PivotView_DoesNotEndsWith and
        /// PivotView_DoesNotEquals are used exactly as written. Their resource entries must carry
        /// the same spelling to be found.
        /// </summary>
        public static string PivotView_DoesNotContains {
            get {
                return ResourceManager.GetString("PivotView_DoesNotContains", resourceCulture);
            }
        }
        
        public static string PivotView_DoesNotEndsWith {
            get {
                return ResourceManager.GetString("PivotView_DoesNotEndsWith", resourceCulture);
            }
        }
        
        public static string PivotView_DoesNotEquals {
            get {
                return ResourceManager.GetString("PivotView_DoesNotEquals", resourceCulture);
            }
        }
        
        /// <summary>
        /// PivotView_DoNotShowGrandTotals and PivotView_DoNotShowSubtotals are separate keys. Each
        /// returns null on its own if no culture in the chain defines it.
        /// </summary>
        public static string PivotView_DoNotShowGrandTotals {
            get {
                return ResourceManager.GetString("PivotView_DoNotShowGrandTotals", resourceCulture);
            }
        }
        
        public static string PivotView_DoNotShowSubtotals {
            get {
                return ResourceManager.GetString("PivotView_DoNotShowSubtotals", resourceCulture);
            }
        }
        
        public static string PivotView_Doughnut {
            get {
                return ResourceManager.GetString("PivotView_Doughnut", resourceCulture);
            }
        }
        
        /// <summary>
        /// PivotView_Drag is the last key in this part of the class. It is resolved the same way as
        /// every getter above, through GetString with resourceCulture.
        /// </summary>
        public static string PivotView_Drag {
            get {
                return ResourceManager.GetString("PivotView_Drag", resourceCulture);
            }
        }
    }
}
