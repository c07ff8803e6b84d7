/*
 * Drives the tool's screen recognition end to end. Each test draws a white screen with text
 * through Screenshot and shows it in a borderless window through WithScreenShown, which then
 * awaits a recognition job on the shared UI thread. The constructor points the static AppConfig at
 * a fresh temporary folder and turns e-mail recognition on. Dispose deletes that folder, so saved
 * templates never carry over to a later test. Two tests use QuadeNo with different OCR methods;
 * the third uses MammaSoft and scans for an e-mail address only.
 */
using ObbeVia.Anmeldung.MammaSoft;
using ObbeVia.Anmeldung.QuadeNo;
using ObbeVia.Anmeldung.QuadeNo.Recognition;
using static ObbeVia.Anmeldung.Tests.TestSupport;

namespace ObbeVia.Anmeldung.Tests;

/// <summary>
/// The hotkey's and the clipboard's jobs: reading case number and e-mail address off the screen
/// (drawn here, shown under Xvfb, captured and read through Debian's tesseract).
/// </summary>
public class RecognitionTests : IDisposable
{
    /// <summary>
    /// The GUID gives every test its own folder, because xUnit creates a new instance of the class
    /// for each test.
    /// </summary>
    private readonly string _configDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obbevia-test-" + Guid.NewGuid())).FullName;

    public RecognitionTests()
    {
        // AppConfig is static, so these values persist from test to test; each test therefore sets
        // ScreeningSystem itself.
        AppConfig.ConfigDirectory = _configDirectory;
        AppConfig.EmailRecognition = true;
    }

    public void Dispose() => Directory.Delete(_configDirectory, true);

    [Fact]
    public void StandardMethod_ReadsTheCaseNumberLeftOfTheSfBeginnButton()
    {
        AppConfig.ScreeningSystem = "QuadeNo";
        AppConfig.OcrMethod = OcrMethod.StandardTemplateTesseract;
        using Bitmap screen = Screenshot(1280, 800, ("1234567", 900 - 141, 402, 11f));
        using (var graphics = Graphics.FromImage(screen))
        using (var font = new Font("DejaVu Sans", 12f, GraphicsUnit.Pixel))
        {
            graphics.FillRectangle(Brushes.SteelBlue, 900, 400, 80, 24);
            graphics.DrawString("SF Beginn", font, Brushes.White, 908, 404);
        }
        // The user's own template of the button (the built-in images are blank placeholders here).
        using (Bitmap button = screen.Clone(new Rectangle(900, 400, 80, 24), screen.PixelFormat))
            UserTemplateStore.SaveTemplate(button, 100);

        // The template is saved from the very pixels of the drawn button before the job runs, so
        // matching it against the shown screen can find the button.
        ScreenRecognitionOutcome outcome = WithScreenShown(screen, ScreenRecognitionManager.ProcessScreenRecognition);

        Assert.Equal("1234567", outcome.Id);
    }

    [Fact]
    public void AnchorMethod_ReadsCaseNumberAndEmailAddress()
    {
        AppConfig.ScreeningSystem = "QuadeNo";
        AppConfig.OcrMethod = OcrMethod.AnchorTesseract;
        using Bitmap screen = Screenshot(1000, 400,
            ("E-Mail: anna.muster@example.de", 40, 120, 16f),
            ("Screeningfallnummer 1234567 (01.02.2024)", 40, 180, 16f));

        // Both texts share one screen, so one run must pick the number from the
        // Screeningfallnummer line and the address from the E-Mail line.
        ScreenRecognitionOutcome outcome = WithScreenShown(screen, ScreenRecognitionManager.ProcessScreenRecognition);

        Assert.Equal(("1234567", "anna.muster@example.de"), (outcome.Id, outcome.Email));
    }

    [Fact]
    public void MammaSoft_ReadsTheAddressInTheContactField_NotOneElsewhere()
    {
        AppConfig.ScreeningSystem = "MammaSoft";
        using Bitmap screen = Screenshot(1000, 500,
            ("Praxis: info@praxis-beispiel.de", 40, 40, 14f),
            ("Telefon / Weitere Kontaktangaben", 40, 120, 14f),
            ("0171 2345678", 40, 150, 14f),
            ("max.mustermann@example.de", 40, 175, 14f));

        // Two addresses are on screen. The test passes only if the address under the contact
        // heading wins over the practice address drawn above it, so taking the first address read
        // would fail.
        string? email = WithScreenShown(screen, EmailRecognitionManager.ScanActiveWindowAsync);

        Assert.Equal("max.mustermann@example.de", email);
    }
}
