/*
 * Shows a modal dialog describing a server certificate that could not be validated: host, problem,
 * subject, issuer, validity range and thumbprint. The user can either accept the certificate or
 * cancel. Visibility is two-way bound through Visible and VisibleChanged. Each button first
 * reports false through VisibleChanged and then raises OnAccept with the certificate or raises
 * OnCancel. Closing the dialog from inside the SfDialog while it was visible is routed through the
 * same Cancel path. The certificate details render only when Certificate is non-null, but both
 * buttons always render.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ObbeVia.BO;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Buttons;


namespace ObbeVia.Shared.SettingsComponents.Common
{
    /// <summary>
    /// The parent owns the visibility state; this component only reports changes through
    /// VisibleChanged and the two result callbacks.
    /// </summary>
    public class CertificateExceptionDialog : ComponentBase
    {
        /// <summary>
        /// Also overwritten locally when the dialog reports a change, so it can differ from the
        /// parent's value until the parent re-renders.
        /// </summary>
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        /// <summary>
        /// When null, the content area stays empty and accepting only closes the dialog without
        /// raising OnAccept.
        /// </summary>
        [Parameter] public CertificateInfo? Certificate { get; set; }
        [Parameter] public EventCallback<CertificateInfo> OnAccept { get; set; }
        [Parameter] public EventCallback OnCancel { get; set; }

        private async Task Accept()
        {
            // Captured before closing so that OnAccept receives the certificate shown at click
            // time, even if the parent replaces Certificate while handling VisibleChanged.
            var cert = Certificate;
            // The close is reported before the acceptance, so the parent sees the dialog hidden
            // before its accept handler runs.
            await VisibleChanged.InvokeAsync(false);
            // With no certificate, nothing is accepted; the dialog is merely closed.
            if (cert != null)
                await OnAccept.InvokeAsync(cert);
        }

        private async Task Cancel()
        {
            // As with accepting, the hidden state is reported first and OnCancel follows.
            await VisibleChanged.InvokeAsync(false);
            await OnCancel.InvokeAsync();
        }

        /// <summary>
        /// The integer passed with each builder call is a fixed sequence number per markup
        /// position, which Blazor uses to diff renders, so each number must stay unique and stable.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<SfDialog>(0);
            __builder.AddComponentParameter(1, "Width", "640px");
            // Modal with no close icon, so the dialog is left through the buttons or through the
            // dialog's own close, which arrives via VisibleChanged.
            __builder.AddComponentParameter(2, "IsModal", true);
            __builder.AddComponentParameter(3, "ShowCloseIcon", false);
            __builder.AddComponentParameter(4, "Visible", Visible);
            __builder.AddComponentParameter(5, "VisibleChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, async (bool __value) =>
            {
                // Only a real visible-to-hidden transition counts as cancelling; a false arriving
                // while Visible is already false does nothing, so OnCancel is not raised twice.
                var wasVisible = Visible;
                Visible = __value;
                if (!__value && wasVisible)
                    await Cancel();
            }));
            __builder.AddAttribute(6, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<DialogTemplates>(7);
                __builder2.AddAttribute(8, "Header", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddMarkupContent(9, "Server-Zertifikat überprüfen");
                }));
                __builder2.AddAttribute(10, "Content", (RenderFragment)(__builder3 =>
                {
                    // Without a certificate no details are rendered, but the buttons below still
                    // are.
                    if (Certificate != null)
                    {
                        __builder3.OpenElement(11, "p");
                        __builder3.AddAttribute(12, "style", "margin-bottom: 0.5rem;");
                        __builder3.AddMarkupContent(13, "\n                    Das vom Server ");
                        __builder3.OpenElement(14, "strong");
                        // AddContent writes the host as encoded text, so markup characters in
                        // certificate fields are displayed, not interpreted.
                        __builder3.AddContent(15, Certificate.Host);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(16, " präsentierte Zertifikat konnte nicht automatisch validiert werden:\n                ");
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(17, "\n                ");
                        __builder3.OpenElement(18, "p");
                        __builder3.AddAttribute(19, "style", "color: #b35900; margin-bottom: 0.75rem;");
                        __builder3.OpenElement(20, "strong");
                        __builder3.AddContent(21, Certificate.ProblemDescription);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(22, "\n                ");
                        __builder3.OpenElement(23, "table");
                        __builder3.AddAttribute(24, "class", "table table-sm");
                        __builder3.AddAttribute(25, "style", "font-size: 0.85rem;");
                        __builder3.OpenElement(26, "tbody");
                        __builder3.OpenElement(27, "tr");
                        __builder3.AddMarkupContent(28, "<td style=\"width: 8rem;\"><strong>Subject</strong></td>");
                        __builder3.OpenElement(29, "td");
                        __builder3.AddContent(30, Certificate.Subject);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(31, "\n                        ");
                        __builder3.OpenElement(32, "tr");
                        __builder3.AddMarkupContent(33, "<td><strong>Aussteller</strong></td>");
                        __builder3.OpenElement(34, "td");
                        __builder3.AddContent(35, Certificate.Issuer);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(36, "\n                        ");
                        __builder3.OpenElement(37, "tr");
                        __builder3.AddMarkupContent(38, "<td><strong>Gültig ab</strong></td>");
                        __builder3.OpenElement(39, "td");
                        // "g" is the short date and short time pattern of the current culture.
                        __builder3.AddContent(40, Certificate.NotBefore.ToString("g"));
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(41, "\n                        ");
                        __builder3.OpenElement(42, "tr");
                        __builder3.AddMarkupContent(43, "<td><strong>Gültig bis</strong></td>");
                        __builder3.OpenElement(44, "td");
                        __builder3.AddContent(45, Certificate.NotAfter.ToString("g"));
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(46, "\n                        ");
                        __builder3.OpenElement(47, "tr");
                        __builder3.AddMarkupContent(48, "<td><strong>Thumbprint</strong></td>");
                        __builder3.OpenElement(49, "td");
                        __builder3.AddAttribute(50, "style", "font-family: monospace;");
                        __builder3.AddContent(51, Certificate.Thumbprint);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(52, "\n                ");
                        __builder3.AddMarkupContent(53, "<p style=\"font-size: 0.8rem; color: #666;\">\n                    Nur fortfahren, wenn dieses Zertifikat wirklich vom erwarteten Server stammt. Die Ausnahme wird in den Verbindungseinstellungen gespeichert und bei künftigen Verbindungen automatisch akzeptiert.\n                </p>");
                    }
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(54, "\n    ");
                __builder2.OpenComponent<DialogButtons>(55);
                __builder2.AddAttribute(56, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<DialogButton>(57);
                    __builder3.AddComponentParameter(58, "Content", "Abbrechen");
                    __builder3.AddComponentParameter(59, "IsPrimary", false);
                    // Cancel closes and raises OnCancel, matching the path taken when the dialog
                    // itself closes.
                    __builder3.AddComponentParameter(60, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Cancel));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(61, "\n        ");
                    __builder3.OpenComponent<DialogButton>(62);
                    __builder3.AddComponentParameter(63, "Content", "Zertifikat akzeptieren und erneut prüfen");
                    __builder3.AddComponentParameter(64, "IsPrimary", true);
                    // Accept closes and, if a certificate is set, passes it to OnAccept.
                    __builder3.AddComponentParameter(65, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Accept));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
