/*
 * Renders a fixed German help page for the /Help/License route by emitting two hard-coded markup
 * blocks. The text explains which practice e-mail address a license is issued to, what the
 * per-module license list and its expiry date mean, and how the reload button relates to the daily
 * server refresh.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ObbeVia.Shared.Help.Common;

[Route("/Help/License")]
public class LicenseHelp : ComponentBase
{
    [Inject] private NavigationManager Navigation { get; set; } = null!;

    /// <summary>
    /// Output never varies: each render adds the same two markup frames, because no parameter or
    /// state feeds into the tree.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers 0 and 1 stay constant literals so Blazor's diffing matches each frame
        // to the previous render.
        builder.AddMarkupContent(0, "<h1>Hilfe zu den Lizenzen</h1>\r\n\r\n");
        // The whole help body is a single frame: one help-section div wrapping three help-item
        // blocks.
        builder.AddMarkupContent(1,
            "<div class=\"help-section\"><p>In diesem Bereich können Sie ObbeVia-Lizenzen einsehen</p>\r\n\r\n" +
            "    <div class=\"help-item\"><h3>Ihre Lizenzadresse</h3>\r\n" +
            "        <p>\r\n" +
            "            Die ObbeVia-Lizenz wird immer auf die in den Einstellungen hinterlegte Praxis E-Mail-Adresse ausgestellt.<br>\r\n" +
            "            Zur besseren Übersicht wird Ihnen diese hier noch einmal angezeigt.\r\n" +
            "        </p></div>\r\n\r\n" +
            "    <div class=\"help-item\"><h3>Ihre Lizenzen</h3>\r\n" +
            "        <p>In der Liste sehen Sie Ihre Lizenzen für die unterschiedlichen Programm-Module.</p>\r\n" +
            "        <p>Falls eine Lizenz zeitlich beschränkt ist (Demoversion oder gekündigte Lizenz) wird zusätzlich das Gültigkeitsdatum angezeigt.</p></div>\r\n" +
            "    \r\n" +
            "    <div class=\"help-item\"><h3>Lizenzen neu laden</h3>\r\n" +
            "        <p>Die Lizenzen werden einmal täglich vom Server neu geladen. Über diese Schaltfläche können Sie die auf Ihre Lizenzadresse ausgestellten Lizenzen jederzeit sofort neu laden.</p></div></div>");
    }
}
