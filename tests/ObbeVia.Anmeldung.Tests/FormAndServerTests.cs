/*
 * Each test sets the static AppConfig values it relies on, drives a form or the application
 * context on the UI thread, and pumps messages until a condition holds. It then checks the stored
 * setting, the server's data, the log or the captions of the message boxes. Message boxes are
 * answered with a fixed DialogResult and their captions collected, so the asserts can compare the
 * dialogs a user would have seen. The two start-up tests write or create a configuration file and
 * delete it in finally, so later tests don't pick it up.
 */
using System.Diagnostics;
using System.Windows.Forms;
using ObbeVia.Anmeldung.QuadeNo.Recognition;
using static ObbeVia.Anmeldung.Tests.TestSupport;

namespace ObbeVia.Anmeldung.Tests;

/// <summary>Config form; input form against the real server; server check against a loopback stand-in.</summary>
public class FormAndServerTests
{
    [Fact]
    public void ConfigForm_Ok_KeepsTheStoredOcrSetting()
    {
        AppConfig.Host = "https://localhost:8109";
        AppConfig.ScreeningSystem = "QuadeNo";
        // Set to false beforehand, so the assert shows that pressing OK left the stored value
        // alone instead of switching OCR on.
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
        using var server = new ServerProcess();
        AppConfig.Host = server.Url;
        AppConfig.CopyEmailToClipboard = false;

        // Both submissions run inside the helper, so every dialog raised by either one is answered
        // Yes.
        List<string> captions = AnsweringMessageBoxes(DialogResult.Yes, () =>
        {
            foreach (string email in new[] { "anna@example.de", "anna.neu@example.de" })
            {
                var form = new InputForm("1234567", email, CrossCheckState.NotRun);
                form.Show();
                form.AcceptButton.PerformClick();
                // Waits until the form is disposed, so the second address is sent only after the
                // first submission has finished.
                PumpUntil(() => form.IsDisposed);
            }
        });

        // The second address met the server's 409; the user's "Ja" replaced the stored one.
        Assert.Equal(new[] { "Kontakt bereits vorhanden" }, captions);
        // Status and body come back as one pair; the body holds the second address, so the first
        // was replaced rather than kept.
        Assert.Equal((200, "{\"email\":\"anna.neu@example.de\"}"), server.Get("contact?screeningId=1234567"));
    }

    [Fact]
    public void FirstStart_ConfigWithClipboardMonitoring_AnswersOneCopyOnce()
    {
        (AppConfig.Host, AppConfig.ScreeningSystem, AppConfig.ClipboardMonitoring, AppConfig.EmailRecognition) = ("https://localhost:8109", "MammaSoft", false, false);
        string log = Path.Combine(LogService.LogDirectory, "ObbeVia.Anmeldung.log");
        // Counts matching log lines rather than testing for one, because the log can already hold
        // lines from earlier runs; the final assert compares against this starting count.
        Func<int> forwarded = () => File.Exists(log) ? File.ReadAllLines(log).Count(l => l.Contains("Formular in Vordergrund geholt")) : 0;
        int before = forwarded();
        try
        {
            AnsweringMessageBoxes(DialogResult.OK, () =>
            {
                // The first start finds no configuration file and opens the config form; the user turns on clipboard monitoring.
                using var timer = new System.Windows.Forms.Timer { Interval = 100 };
                // The config form shows up only after the application context starts, so the timer
                // polls for it. Stopping the timer first makes the box get ticked and OK pressed
                // just once.
                timer.Tick += (_, _) =>
                {
                    if (Application.OpenForms.OfType<ConfigForm>().FirstOrDefault(f => f.Visible) is not { } config) return;
                    timer.Stop();
                    ((CheckBox)config.Controls.Find("chkClipboard", true)[0]).Checked = true;
                    config.AcceptButton.PerformClick();
                };
                timer.Start();
                var context = new ObbeViaApplicationContext();
                // A single copy of a ten-digit number; the assert expects exactly one new
                // "Formular in Vordergrund geholt" log line for it.
                Clipboard.SetText("1234567890");
                PumpUntil(() => Application.OpenForms.OfType<InputForm>().Any());
                var settle = Stopwatch.StartNew();
                // Keeps pumping for 1.5 seconds after the input form appears, so a repeated
                // reaction to the same copy would still reach the log before the count is taken.
                PumpUntil(() => settle.ElapsedMilliseconds > 1500);
                Application.OpenForms.OfType<InputForm>().ToList().ForEach(f => f.Close());
                context.ExitThread();
            });
        }
        finally
        {
            // Stops monitoring and removes the configuration file the first start created, so
            // later tests again begin without one.
            ClipboardMonitor.Stop();
            File.Delete(AppConfig.ConfigFilePath);
        }

        Assert.Equal(before + 1, forwarded());
    }

    /// <summary>
    /// The real server can't give these answers: its healthCheck reports its own assembly version, which
    /// is the tool's (both 1.0.0.0), and its updates come from the vendor API, whose stand-in refuses all.
    /// </summary>
    [Fact]
    public void ServerCheck_AtStart_ReportsVersionMismatchAndOffersTheUpdate()
    {
        // Only these two paths give answers, both with version 2.4.11; every other path gets 404.
        using var server = new LoopbackServer(path => path switch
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
                // Waits until the update check has set the available version, which happens after
                // the mismatch dialog was answered OK.
                PumpUntil(() => ObbeViaApplicationContext.AvailableUpdateVersion != null);
                context.ExitThread();
            });
        }
        finally
        {
            File.Delete(configFile);
        }

        // Exactly one dialog, the version conflict; any other message box raised during start
        // would make this fail.
        Assert.Equal(new[] { "Versionskonflikt" }, captions);
        Assert.Equal("2.4.11", ObbeViaApplicationContext.AvailableUpdateVersion);
    }
}
