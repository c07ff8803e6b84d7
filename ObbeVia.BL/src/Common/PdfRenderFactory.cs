using Syncfusion.DocIORenderer;

namespace ObbeVia.BL.Common;

/// <summary>
/// Fabrik für Syncfusion-PDF-Renderer mit der anwendungsweit festen Einstellung:
/// Schriften(ausschnitte) werden dauerhaft in Ausgabe-Dokumente eingebettet
/// (<c>RendererSettings.EmbedFonts</c>), damit die Ausgabe unabhängig von installierten
/// Schriften auf jedem Empfängerrechner identisch aussieht.
/// </summary>
public static class PdfRenderFactory
{
    /// <summary>
    /// Every call returns a new renderer with EmbedFonts set; no instance is shared between calls.
    /// </summary>
    public static DocIORenderer Create()
    {
        return new DocIORenderer
        {
            Settings =
            {
                EmbedFonts = true,
            },
        };
    }
}
