/*
 * Lets the user confirm or correct a case number and e-mail address and store them as a contact at
 * the server. The constructor fills the fields from recognition, sets the cross-check label and
 * restores the last window position if it is still on a screen. SaveAsync posts the pair as JSON
 * and then acts on the status code: 200 closes the form, 409 offers to replace the stored address
 * by calling itself again with UpdateSID set, and 422 with a suggestion can put that suggestion
 * into the field. Any other status shows the server's error text or the code.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using ObbeVia.Anmeldung.QuadeNo.Recognition;

namespace ObbeVia.Anmeldung;

/// <summary>
/// Case number and e-mail address of a participant; "Speichern" stores the pair as a contact at
/// the ObbeVia.Server (POST api/ObbeVia/contact).
/// </summary>
public class InputForm : Form
{
    /// <summary>The body the server's contact endpoint takes (ObbeVia.BO.Healthy.ContactData).</summary>
    private sealed class ContactData
    {
        /// <summary>
        /// Serialised with default JsonSerializer options, so the JSON keys are exactly these
        /// property names.
        /// </summary>
        public string ScreeningID { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        /// <summary>
        /// Set only on the retry that follows the user's yes to the 409 question.
        /// </summary>
        public bool UpdateSID { get; set; }
    }

    private readonly TextBox txtId = new() { Location = new Point(12, 32), Width = 300 };
    private readonly Label lblCrossCheck = new() { Location = new Point(12, 60), AutoSize = true };
    private readonly TextBox txtEmail = new() { Location = new Point(12, 104), Width = 300 };
    private readonly Button btnCancel = new() { Text = "Abbrechen", Location = new Point(12, 142), Size = new Size(100, 32) };
    private readonly Button btnSave = new() { Text = "Speichern", Location = new Point(212, 142), Size = new Size(100, 32) };

    /// <summary>
    /// Without a recognised address the mail field stays empty, and NotRun leaves the cross-check
    /// label empty.
    /// </summary>
    public InputForm(string screeningId) : this(screeningId, null, CrossCheckState.NotRun)
    {
    }

    public InputForm(string screeningId, string? recognizedEmail, CrossCheckState crossCheck)
    {
        Text = "ObbeVia Anmeldung";
        Font = new Font("Segoe UI", 10F);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        ClientSize = new Size(324, 186);
        StartPosition = FormStartPosition.CenterScreen;
        Controls.AddRange(new Control[]
        {
            new Label { Text = "Screeningfallnummer", Location = new Point(12, 10), AutoSize = true }, txtId, lblCrossCheck,
            new Label { Text = "E-Mail-Adresse", Location = new Point(12, 82), AutoSize = true }, txtEmail, btnCancel, btnSave,
        });
        // Enter saves and Esc closes the form.
        AcceptButton = btnSave;
        CancelButton = btnCancel;
        btnSave.Click += async (_, _) => await SaveAsync(updateSid: false);
        btnCancel.Click += (_, _) => Close();

        UpdateScreeningId(screeningId);
        ApplyRecognizedEmail(recognizedEmail);
        ApplyCrossCheckState(crossCheck);

        var position = WindowPositionService.Load();
        // The saved point is used only if a window of the current size placed there would be
        // visible; otherwise the form stays centred.
        if (position != null && WindowPositionService.IsVisibleOnAnyScreen(new Rectangle(position.X, position.Y, Width, Height)))
        {
            StartPosition = FormStartPosition.Manual;
            Location = new Point(position.X, position.Y);
        }
        FormClosing += (_, _) =>
        {
            // A window closed off every screen stores nothing, so the next start does not open out
            // of sight.
            if (WindowPositionService.IsVisibleOnAnyScreen(Bounds))
                WindowPositionService.Save(new WindowPositionService.WindowPositionData { X = Left, Y = Top });
        };
    }

    public void UpdateScreeningId(string screeningId) => txtId.Text = screeningId;

    public void ApplyRecognizedEmail(string? email) => txtEmail.Text = email ?? string.Empty;

    public void ApplyCrossCheckState(CrossCheckState state)
    {
        // NotRun, or any state not listed, clears the text.
        lblCrossCheck.Text = state switch
        {
            CrossCheckState.Confirmed => "Fallnummer von beiden Texterkennungen bestätigt",
            CrossCheckState.Unconfirmed => "Fallnummer nicht gegengeprüft – bitte kontrollieren",
            CrossCheckState.Mismatch => "Texterkennungen uneinig – bitte Fallnummer kontrollieren",
            _ => string.Empty,
        };
        // Only Confirmed is shown in green; every other state is red.
        lblCrossCheck.ForeColor = state == CrossCheckState.Confirmed ? Color.ForestGreen : Color.Firebrick;
    }

    public void FocusIdField()
    {
        txtId.Focus();
        txtId.SelectAll();
    }

    /// <summary>
    /// 409: the case number has another address at the server; the user may replace it (UpdateSID).
    /// 422: the address looks wrong; a suggested correction can be taken over.
    /// </summary>
    private async Task SaveAsync(bool updateSid)
    {
        string screeningId = txtId.Text.Trim();
        string email = txtEmail.Text.Trim();
        // Both values are trimmed first, so a field holding only whitespace counts as empty and
        // nothing is sent.
        if (screeningId.Length == 0 || email.Length == 0)
        {
            MessageBox.Show("Bitte geben Sie die Screeningfallnummer und die E-Mail-Adresse ein.",
                "ObbeVia.Anmeldung", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // Disabled for the whole request so that a second Enter or click cannot post twice;
        // finally turns it back on.
        btnSave.Enabled = false;
        try
        {
            // BaseApiUrl is null after a Host change or before the first use; with an empty Host
            // it stays null.
            if (string.IsNullOrEmpty(AppConfig.BaseApiUrl))
                await AppConfig.InitializeBaseApiUrlAsync();

            // 30 seconds instead of the helper's default of 100; a timeout ends in the catch
            // below.
            using var httpClient = HttpClientHelper.CreateHttpClient(timeoutSeconds: 30);
            string body = JsonSerializer.Serialize(new ContactData { ScreeningID = screeningId, Email = email, UpdateSID = updateSid });
            using var response = await httpClient.PostAsync(AppConfig.BaseApiUrl + "/ObbeVia/contact",
                new StringContent(body, Encoding.UTF8, "application/json"));
            string json = await response.Content.ReadAsStringAsync();
            // An empty body is read as "{}", so Field returns empty strings; a body that is not
            // JSON throws and is reported in the catch.
            using var answer = JsonDocument.Parse(string.IsNullOrWhiteSpace(json) ? "{}" : json);
            // Returns "" unless the root is an object and the property is a string:
            // {"existingEmail": null} gives "".
            string Field(string name) => answer.RootElement.ValueKind == JsonValueKind.Object &&
                answer.RootElement.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString()! : string.Empty;

            switch ((int)response.StatusCode)
            {
                case 200:
                    LogService.Log(MMLogLevel.Info, "Kontakt gespeichert: " + Field("message"), screeningId);
                    // The continuation runs on the UI thread of the click handler, where Clipboard
                    // calls are possible.
                    if (AppConfig.CopyEmailToClipboard)
                        Clipboard.SetText(email);
                    Close();
                    break;
                case 409:
                    if (MessageBox.Show($"Für die Screeningfallnummer {screeningId} ist bereits die E-Mail-Adresse {Field("existingEmail")} gespeichert.\n\nSoll sie durch {email} ersetzt werden?",
                            "Kontakt bereits vorhanden", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        await SaveAsync(updateSid: true);
                    break;
                // A 422 without a suggested address falls through to default and shows only the
                // error text.
                case 422 when Field("existingEmail").Length > 0:
                    if (MessageBox.Show($"{Field("error")}\n\nMeinten Sie {Field("existingEmail")}?",
                            "E-Mail-Adresse prüfen", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        txtEmail.Text = Field("existingEmail");
                    break;
                default:
                    // Prefers the server's "error" text; for example, a 500 with an empty body
                    // shows "Der Server antwortete mit 500."
                    MessageBox.Show(Field("error").Length > 0 ? Field("error") : $"Der Server antwortete mit {(int)response.StatusCode}.",
                        "E-Mail-Adresse nicht gespeichert", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Network failures, timeouts and unreadable JSON all end here; the log gets the
            // exception, and the user sees its message.
            LogService.Log(MMLogLevel.Error, "Fehler beim Speichern des Kontakts", ex);
            MessageBox.Show("Fehler bei der Verbindung zum ObbeVia.Server:\n" + ex.Message,
                "Verbindungsfehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            btnSave.Enabled = true;
        }
    }
}
