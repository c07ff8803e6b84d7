/*
 * Runs a device-code sign-in to a Microsoft account whose flow lives in a backend reached through
 * Proxy. When the dialog becomes visible, it starts a session, shows the user code and
 * verification address, and polls the session status every three seconds until it leaves Pending.
 * On success it waits one second and calls Finish, which closes the dialog and hands an
 * OAuthDeviceCodeStatus to OnSucceeded. Cancel, Retry and disposal cancel the backend session when
 * one exists. The parameter hook, the background poll and the button handlers share _started,
 * _sessionId, _state and _pollCts. Rendering chooses the instructions, status line and buttons
 * from _state.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using ObbeVia.BO.Common;
using ObbeVia.Interfaces;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Buttons;


namespace ObbeVia.Shared.SettingsComponents.Common
{
    /// <summary>
    /// Disposable so that a still-pending backend session is cancelled when the component is
    /// removed.
    /// </summary>
    public class OAuthDeviceCodeDialog : ComponentBase, IDisposable
    {
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] private IOpenUrlService OpenUrlService { get; set; } = default!;
        [Inject] private IObbeViaProxy Proxy { get; set; } = default!;

        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        /// <summary>
        /// Passed to the start call, and shown in the third instruction step when it is not blank.
        /// </summary>
        [Parameter] public string ExpectedUserName { get; set; } = "";
        /// <summary>
        /// Rendered as an extra paragraph above the fixed intro when non-empty.
        /// </summary>
        [Parameter] public string Hint { get; set; } = "";

        /// <summary>Wird aufgerufen, sobald die Anmeldung erfolgreich abgeschlossen wurde.</summary>
        [Parameter] public EventCallback<OAuthDeviceCodeStatus> OnSucceeded { get; set; }
        /// <summary>Wird aufgerufen, wenn der Benutzer abbricht, ohne sich anzumelden.</summary>
        [Parameter] public EventCallback OnCancel { get; set; }

        /// <summary>
        /// True while a sign-in run belongs to the current open state; it keeps repeated parameter
        /// updates during one visible period from starting a second session.
        /// </summary>
        private bool _started;
        /// <summary>
        /// Guid.Empty means no session is known, and the backend cancel in Cancel, Retry and
        /// Dispose is skipped.
        /// </summary>
        private System.Guid _sessionId;
        private string _userCode = "";
        private string _verificationUrl = "";
        /// <summary>
        /// Expiry as returned by the backend, shown later converted to local time.
        /// </summary>
        private System.DateTime _expiresAt;
        private OAuthDeviceCodeState _state = OAuthDeviceCodeState.Pending;
        private string _accountName = "";
        private string _homeAccountId = "";
        private string _errorMessage = "";
        /// <summary>
        /// Null when no poll is running; StopPolling cancels, disposes and clears it.
        /// </summary>
        private System.Threading.CancellationTokenSource? _pollCts;

        private static readonly System.TimeSpan PollInterval = System.TimeSpan.FromSeconds(3);

        /// <summary>
        /// Runs on every parameter update, but acts only on transitions: hidden to visible starts a
        /// session, visible to hidden stops polling.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Wird der Dialog geöffnet, starten wir den Anmeldevorgang einmalig. Der
            // eigentliche Ablauf läuft im Backend, wir pollen lediglich dessen Status.
            if (Visible && !_started)
            {
                _started = true;
                await StartAsync();
            }
            else if (!Visible && _started)
            {
                // Der Dialog wurde von außen geschlossen (z. B. über X oder Escape).
                StopPolling();
                // Cleared so that reopening the dialog starts a fresh session.
                _started = false;
            }
        }

        private async Task StartAsync()
        {
            // Clearing the previous run's values keeps a retry from showing an old code; the empty
            // _userCode makes StatusText show the preparing message.
            _state = OAuthDeviceCodeState.Pending;
            _userCode = "";
            _verificationUrl = "";
            _errorMessage = "";
            _accountName = "";
            _homeAccountId = "";
            // Renders the reset state before the backend call, so the user sees the preparing
            // message while waiting.
            await InvokeAsync(StateHasChanged);

            // A null ExpectedUserName is sent as an empty string.
            var start = await Proxy.StartMailOAuthAsync(ExpectedUserName ?? "", "");
            // A failed start sets Failed without polling; the Retry button then appears because of
            // that state.
            if (!start.Success)
            {
                _state = OAuthDeviceCodeState.Failed;
                _errorMessage = start.ErrorMessage;
                await InvokeAsync(StateHasChanged);
                return;
            }

            _sessionId = start.SessionId;
            _userCode = start.UserCode;
            // Falls back to a fixed default verification address when the backend returns none.
            _verificationUrl = string.IsNullOrEmpty(start.VerificationUrl) ? "https://microsoft.com/devicelogin" : start.VerificationUrl;
            _expiresAt = start.ExpiresAtUtc;
            await InvokeAsync(StateHasChanged);

            _pollCts = new System.Threading.CancellationTokenSource();
            // Not awaited, so StartAsync and the parameter hook return while polling continues;
            // PollAsync catches its own exceptions and turns them into the Failed state.
            _ = PollAsync(_pollCts.Token);
        }

        private async Task PollAsync(System.Threading.CancellationToken ct)
        {
            try
            {
                // The first tick comes after one interval (3 s). Once the token is cancelled,
                // WaitForNextTickAsync throws OperationCanceledException, which ends the loop.
                using var timer = new System.Threading.PeriodicTimer(PollInterval);
                while (await timer.WaitForNextTickAsync(ct))
                {
                    // Reads the _sessionId field on every tick, so it always asks about the
                    // currently stored session.
                    var status = await Proxy.GetMailOAuthStatusAsync(_sessionId, "");
                    // Pending keeps the loop going; any other state is copied into the fields and
                    // ends polling.
                    if (status.State != OAuthDeviceCodeState.Pending)
                    {
                        _state = status.State;
                        _accountName = status.AccountName;
                        _homeAccountId = status.HomeAccountId;
                        _errorMessage = status.ErrorMessage;
                        await InvokeAsync(StateHasChanged);

                        // Only success closes the dialog automatically; Failed, Expired and
                        // Canceled leave it open with their status text and buttons.
                        if (_state == OAuthDeviceCodeState.Succeeded)
                        {
                            // Kurze Anzeige des Erfolgs, danach automatisch an den Aufrufer melden.
                            await Task.Delay(System.TimeSpan.FromSeconds(1), ct);
                            // The poll runs outside the renderer's context, so Finish is
                            // marshalled back through InvokeAsync.
                            await InvokeAsync(Finish);
                        }
                        break;
                    }
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                _state = OAuthDeviceCodeState.Failed;
                _errorMessage = ex.Message;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Reached automatically after success or through the Fertig button. Stopping the poll
        /// first cancels the pending one-second delay, so Finish runs only once per success.
        /// </summary>
        private async Task Finish()
        {
            StopPolling();
            _started = false;

            // The expiry comes from the start response; state and account fields come from the
            // last poll.
            var status = new OAuthDeviceCodeStatus
                                        {
                                                State = _state,
                                                AccountName = _accountName,
                                                HomeAccountId = _homeAccountId,
                                                ExpiresAtUtc = _expiresAt
                                        };
            // The close is reported before OnSucceeded, the same order as Cancel uses for
            // OnCancel.
            await VisibleChanged.InvokeAsync(false);
            await OnSucceeded.InvokeAsync(status);
        }

        /// <summary>
        /// Stops polling first so no late status update lands after cancelling, then ends the
        /// backend session only if one was created.
        /// </summary>
        private async Task Cancel()
        {
            StopPolling();
            _started = false;

            // For example, when the start call failed before any session existed, the id is still
            // Empty and no backend cancel is sent.
            if (_sessionId != System.Guid.Empty)
                await Proxy.CancelMailOAuthAsync(_sessionId, "");

            await VisibleChanged.InvokeAsync(false);
            await OnCancel.InvokeAsync();
        }

        /// <summary>
        /// Receives the dialog's own close. Because Finish and Cancel clear _started first, a close
        /// that follows them does not cancel a second time.
        /// </summary>
        private async Task OnDialogVisibleChanged(bool value)
        {
            Visible = value;
            // Closing from inside the dialog (e.g. Escape) ends the sign-in like the cancel button.
            if (!value && _started)
                await Cancel();
        }

        /// <summary>
        /// Cancels the old session, then resets the id so that a failed new start leaves no stale
        /// session to cancel later; _started stays true because the dialog remains open.
        /// </summary>
        private async Task Retry()
        {
            StopPolling();
            if (_sessionId != System.Guid.Empty)
                await Proxy.CancelMailOAuthAsync(_sessionId, "");
            _sessionId = System.Guid.Empty;
            await StartAsync();
        }

        private void OpenVerificationPage()
        {
            OpenUrlService.OpenUrl(_verificationUrl);
        }

        private async Task CopyCode()
        {
            try
            {
                // Writes the code through the browser clipboard API via JS interop.
                await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", _userCode);
            }
            catch
            {
                // Zwischenablage ist auf manchen Plattformen nicht verfügbar; der Code ist
                // im Dialog ohnehin gut lesbar, daher ist das Kopieren nur Komfort.
            }
        }

        /// <summary>
        /// Safe to call repeatedly or with no poll running. Exceptions from Cancel are swallowed,
        /// and the source is disposed and cleared so the next run creates a new one.
        /// </summary>
        private void StopPolling()
        {
            try { _pollCts?.Cancel(); } catch { }
            _pollCts?.Dispose();
            _pollCts = null;
        }

        /// <summary>
        /// Stops polling and, only while the state is still Pending with a known session, fires the
        /// backend cancel without awaiting it.
        /// </summary>
        public void Dispose()
        {
            StopPolling();

            // Falls der Vorgang noch aussteht, ihn im Hintergrund abbrechen,
            // damit keine hängende Anmeldesitzung zurückbleibt.
            if (_sessionId != System.Guid.Empty && _state == OAuthDeviceCodeState.Pending)
                _ = Proxy.CancelMailOAuthAsync(_sessionId, "");
        }

        /// <summary>
        /// Green for Succeeded, red for Failed and Expired, black for Pending and Canceled; used
        /// for both the text and the icon colours.
        /// </summary>
        private string StatusColor => _state switch
        {
            OAuthDeviceCodeState.Succeeded => "green",
            OAuthDeviceCodeState.Failed or OAuthDeviceCodeState.Expired => "red",
            _ => "black"
        };

        private string StatusIcon => _state switch
        {
            OAuthDeviceCodeState.Succeeded => "fa-sharp-duotone fa-light fa-circle-check me-2",
            OAuthDeviceCodeState.Failed or OAuthDeviceCodeState.Expired => "fa-sharp-duotone fa-light fa-circle-xmark me-2",
            _ => "fa-sharp-duotone fa-light fa-hourglass-half me-2"
        };

        /// <summary>
        /// Pending shows the preparing message until a user code exists, then the waiting message.
        /// </summary>
        private string StatusText => _state switch
        {
            OAuthDeviceCodeState.Succeeded => $"Anmeldung erfolgreich für {_accountName}.",
            OAuthDeviceCodeState.Expired => "Der Code ist abgelaufen. Bitte versuchen Sie es erneut.",
            OAuthDeviceCodeState.Failed => $"Die Anmeldung ist fehlgeschlagen: {_errorMessage}",
            OAuthDeviceCodeState.Canceled => "Die Anmeldung wurde abgebrochen.",
            _ => string.IsNullOrEmpty(_userCode) ? "Anmeldung wird vorbereitet..." : "Warte auf Ihre Anmeldung im Browser..."
        };

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<SfDialog>(0);
            __builder.AddComponentParameter(1, "Width", "640px");
            __builder.AddComponentParameter(2, "IsModal", true);
            __builder.AddComponentParameter(3, "ShowCloseIcon", false);
            __builder.AddComponentParameter(4, "Visible", Visible);
            // The dialog's own visibility changes go through OnDialogVisibleChanged, which treats
            // a close during a run as cancelling.
            __builder.AddComponentParameter(5, "VisibleChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, OnDialogVisibleChanged));
            __builder.AddAttribute(6, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<DialogTemplates>(7);
                __builder2.AddAttribute(8, "Header", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(9, "Anmeldung am Microsoft-Konto");
                }));
                __builder2.AddAttribute(10, "Content", (RenderFragment)(__builder3 =>
                {
                    if (!string.IsNullOrEmpty(Hint))
                    {
                        __builder3.OpenElement(11, "p");
                        __builder3.AddAttribute(12, "style", "margin-bottom: 0.75rem;");
                        __builder3.AddContent(13, Hint);
                        __builder3.CloseElement();
                    }
                    __builder3.AddMarkupContent(14, "<p style=\"margin-bottom: 0.75rem;\">\n                Bitte melden Sie sich einmalig direkt bei Microsoft an. ObbeVia erhält dabei\n                <strong>kein Passwort</strong>, sondern nur eine jederzeit widerrufbare Zugriffsberechtigung\n                für Ihr Postfach.\n            </p>");
                    // The steps appear only while Pending with a code; before the code arrives or
                    // after any final state, only the intro and the status line are shown.
                    if (_state == OAuthDeviceCodeState.Pending && !string.IsNullOrEmpty(_userCode))
                    {
                        __builder3.OpenElement(15, "ol");
                        __builder3.AddAttribute(16, "style", "margin-bottom: 0.75rem;");
                        __builder3.OpenElement(17, "li");
                        __builder3.AddAttribute(18, "style", "margin-bottom: 0.5rem;");
                        __builder3.AddMarkupContent(19, "\n                        Öffnen Sie im Browser ");
                        __builder3.OpenElement(20, "strong");
                        __builder3.AddContent(21, _verificationUrl);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(22, "\n                        ");
                        __builder3.OpenComponent<SfButton>(23);
                        __builder3.AddComponentParameter(24, "CssClass", "ms-2");
                        // Opens the verification address through the injected URL service.
                        __builder3.AddComponentParameter(25, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OpenVerificationPage));
                        __builder3.AddComponentParameter(26, "type", "button");
                        __builder3.AddAttribute(27, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.AddMarkupContent(28, "<span class=\"fa-sharp-duotone fa-light fa-arrow-up-right-from-square pe-2\"></span>Seite im Browser öffnen\n                        ");
                        }));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(29, "\n                    ");
                        __builder3.OpenElement(30, "li");
                        __builder3.AddAttribute(31, "style", "margin-bottom: 0.5rem;");
                        __builder3.AddMarkupContent(32, "\n                        Geben Sie dort diesen Code ein:\n                        ");
                        __builder3.OpenElement(33, "strong");
                        __builder3.AddAttribute(34, "style", "font-family: monospace; font-size: 1.2rem; letter-spacing: 0.1em;");
                        __builder3.AddContent(35, _userCode);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(36, "\n                        ");
                        __builder3.OpenComponent<SfButton>(37);
                        __builder3.AddComponentParameter(38, "CssClass", "ms-2");
                        __builder3.AddComponentParameter(39, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CopyCode));
                        __builder3.AddComponentParameter(40, "type", "button");
                        __builder3.AddAttribute(41, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.AddMarkupContent(42, "<span class=\"fa-sharp-duotone fa-light fa-copy pe-2\"></span>Code kopieren\n                        ");
                        }));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(43, "\n                    ");
                        __builder3.OpenElement(44, "li");
                        __builder3.AddMarkupContent(45, "\n                        Melden Sie sich\n");
                        // The account name is added only when it is not blank; otherwise the
                        // sentence goes without it.
                        if (!string.IsNullOrWhiteSpace(ExpectedUserName))
                        {
                            __builder3.AddContent(46, "mit dem Konto ");
                            __builder3.OpenElement(47, "strong");
                            __builder3.AddContent(48, ExpectedUserName);
                            __builder3.CloseElement();
                        }
                        __builder3.AddMarkupContent(49, "                        an und bestätigen Sie den Zugriff für \"ObbeVia\".\n                    ");
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(50, "\n                ");
                        __builder3.OpenElement(51, "p");
                        __builder3.AddAttribute(52, "style", "font-size: 0.8rem; color: #666;");
                        __builder3.AddMarkupContent(53, "\n                    Der Code ist gültig bis ");
                        // ToLocalTime treats the stored value as UTC unless it is marked local, so
                        // 14:05 UTC shows as "15:05" on a machine at UTC+1.
                        __builder3.AddContent(54, _expiresAt.ToLocalTime().ToString("HH:mm"));
                        __builder3.AddMarkupContent(55, " Uhr. Dieses Fenster\n                    schließt sich automatisch, sobald die Anmeldung abgeschlossen ist.\n                ");
                        __builder3.CloseElement();
                    }
                    __builder3.OpenElement(56, "div");
                    // The status colour is applied both to the line's text and to the icon's Font
                    // Awesome colour variables.
                    __builder3.AddAttribute(57, "style", "margin-top: 0.5rem; color: " + StatusColor + ";");
                    __builder3.OpenElement(58, "span");
                    __builder3.AddAttribute(59, "class", StatusIcon);
                    __builder3.AddAttribute(60, "style", "--fa-primary-color: " + StatusColor + "; --fa-secondary-color: " + StatusColor + ";");
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(61, "\n                ");
                    __builder3.AddContent(62, StatusText);
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(63, "\n    ");
                __builder2.OpenComponent<DialogButtons>(64);
                __builder2.AddAttribute(65, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<DialogButton>(66);
                    __builder3.AddComponentParameter(67, "Content", "Abbrechen");
                    __builder3.AddComponentParameter(68, "IsPrimary", false);
                    // Cancel is always shown, including after success, and cancels the backend
                    // session if an id is set.
                    __builder3.AddComponentParameter(69, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Cancel));
                    __builder3.CloseComponent();
                    // Retry appears only for Failed and Expired; Canceled offers only the Cancel
                    // button.
                    if (_state == OAuthDeviceCodeState.Failed || _state == OAuthDeviceCodeState.Expired)
                    {
                        __builder3.OpenComponent<DialogButton>(70);
                        __builder3.AddComponentParameter(71, "Content", "Erneut versuchen");
                        __builder3.AddComponentParameter(72, "IsPrimary", true);
                        __builder3.AddComponentParameter(73, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Retry));
                        __builder3.CloseComponent();
                    }
                    // Fertig is visible during the one-second success delay and lets the user
                    // finish without waiting.
                    if (_state == OAuthDeviceCodeState.Succeeded)
                    {
                        __builder3.OpenComponent<DialogButton>(74);
                        __builder3.AddComponentParameter(75, "Content", "Fertig");
                        __builder3.AddComponentParameter(76, "IsPrimary", true);
                        __builder3.AddComponentParameter(77, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Finish));
                        __builder3.CloseComponent();
                    }
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
