// Stand-in for Syncfusion DocIO enums, written over DocumentFormat.OpenXml for this project.
namespace Syncfusion.DocIO
{
    /// <summary>
    /// These enums hold only a few of the library's many members.
    /// </summary>
    public enum FormatType { Docx, Automatic, Word2013 }
    public enum FieldType { FieldUnknown, FieldIf, FieldMergeField, FieldNumPages, FieldSectionPages }
}

namespace Syncfusion.DocIO.DLS
{
    public enum FieldMarkType { FieldSeparator, FieldEnd }
    public enum BreakType { LineBreak }
    public enum ImportOptions { UseDestinationStyles }
    public enum SectionBreakCode { NoBreak, NewColumn, NewPage, EvenPage, Oddpage }
    public enum BorderStyle { Single }
    public enum HorizontalOrigin { Page }
    public enum VerticalOrigin { Page }
    public enum TextWrappingStyle { InFrontOfText }
}
