using System.Text.Json;
using System.Windows.Forms;
using ObbeVia.Anmeldung.QuadeNo.Recognition;
using static ObbeVia.Anmeldung.Tests.TestSupport;

namespace ObbeVia.Anmeldung.Tests;

/// <summary>Config form, input form and server check, against a loopback stand-in of the server.</summary>
public class FormAndServerTests
{
    [Fact]
    public void ConfigForm_Ok_KeepsTheStoredOcrSetting()
    {
        AppConfig.Host = "https://localhost:8109";
        AppConfig.ScreeningSystem = "QuadeNo";
        AppConfig.Ocr = false;

        OnUiThread(() =>
        {
            using var form = new ConfigForm();
            form.Show();
            form.AcceptButton.PerformClick();
        });

        Assert.False(AppConfig.Ocr);
    }

    [Fact]
    public void InputForm_SavesContact_AndReplacesAnotherAddressWhenTheUserConfirms()
    {
        // Answers as ObbeViaController.SaveContact / ContactManager.SaveContactAsync do.
        var contacts = new Dictionary<string, string>();
        using var server = new LoopbackServer((method, path, body) =>
        {
            using var contact = JsonDocument.Parse(body);
            string id = contact.RootElement.GetProperty("ScreeningID").GetString()!;
            string email = contact.RootElement.GetProperty("Email").GetString()!;
            if (contacts.TryGetValue(id, out string? existing) && existing != email && !contact.RootElement.GetProperty("UpdateSID").GetBoolean())
                return (409, JsonSerializer.Serialize(new { error = "Ein Kontakt mit dieser ScreeningID existiert bereits mit einer anderen E-Mail-Adresse", existingEmail = existing }));
            contacts[id] = email;
            return (200, "{\"success\":true,\"message\":\"Kontakt wurde erfolgreich angelegt\"}");
        });
        AppConfig.Host = server.Url;
        AppConfig.CopyEmailToClipboard = false;

        List<string> captions = AnsweringMessageBoxes(DialogResult.Yes, () =>
        {
            foreach (var form in new[] { new InputForm("1234567", "anna@example.de", CrossCheckState.NotRun), new InputForm("1234567", "anna.neu@example.de", CrossCheckState.NotRun) })
            {
                form.Show();
                form.AcceptButton.PerformClick();
                PumpUntil(() => form.IsDisposed);
            }
        });

        Assert.Equal(new[] { "Kontakt bereits vorhanden" }, captions);
        Assert.Equal("anna.neu@example.de", contacts["1234567"]);
    }

    [Fact]
    public void ServerCheck_AtStart_ReportsVersionMismatchAndOffersTheUpdate()
    {
        using var server = new LoopbackServer((method, path, body) => path switch
        {
            "/api/ObbeVia/healthCheck" => (200, "{\"status\":\"healthy\",\"error\":\"\",\"databaseAccessible\":true,\"version\":\"2.4.11\",\"uptime\":\"00:05:00\"}"),
            "/api/ObbeVia/updates" => (200, "{\"versions\":{\"Anmeldung\":\"2.4.11\"},\"ignoredVersions\":{}}"),
            _ => (404, "{}"),
        });
        // The highest-priority place of the configuration file is beside the program.
        string configFile = AppConfig.GetConfigLocationFilePath(ConfigLocation.Network);
        File.WriteAllLines(configFile, new[] { "Host=" + server.Url, "ScreeningSystem=MammaSoft" });
        List<string> captions;
        try
        {
            captions = AnsweringMessageBoxes(DialogResult.OK, () =>
            {
                var context = new ObbeViaApplicationContext();
                PumpUntil(() => ObbeViaApplicationContext.AvailableUpdateVersion != null);
                context.ExitThread();
            });
        }
        finally
        {
            File.Delete(configFile);
        }

        Assert.Equal(new[] { "Versionskonflikt" }, captions);
        Assert.Equal("2.4.11", ObbeViaApplicationContext.AvailableUpdateVersion);
    }
}
