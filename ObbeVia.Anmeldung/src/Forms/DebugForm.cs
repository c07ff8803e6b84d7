/*
 * Shows what a recognition run saw and lets a template be cut from it. ShowRecognitionResult and
 * ShowEmailResult draw the found regions on a copy of the screenshot, pass that copy to
 * UpdateDisplay, and then store a second untouched copy through SetRawScreenshot. The order
 * matters: UpdateDisplay disposes and clears the raw screenshot, so it has to run first. A
 * left-button drag on the picture builds _frame, Paint draws it, and MouseUp hands it to
 * SaveFrameAsTemplate, which crops the raw screenshot. The form owns every bitmap passed to it and
 * disposes each one when it is replaced.
 */
using System.Drawing;
using System.Windows.Forms;
using ObbeVia.Anmeldung.MammaSoft;
using ObbeVia.Anmeldung.QuadeNo;
using ObbeVia.Anmeldung.QuadeNo.Recognition;

namespace ObbeVia.Anmeldung.Forms;

/// <summary>
/// Debug mode: shows what the recognition saw (the screenshot with the found regions, the OCR
/// input image, texts and times). In the unchanged screenshot a region can be framed with the
/// mouse and saved as a user template (UserTemplateStore).
/// </summary>
public class DebugForm : Form
{
    private readonly TextBox txtInfo = new() { Dock = DockStyle.Top, Height = 130, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
    private readonly PictureBox picOcr = new() { Dock = DockStyle.Right, Width = 240, SizeMode = PictureBoxSizeMode.Zoom };
    /// <summary>
    /// AutoSize shows the image at 1:1 inside the scrolling panel, so mouse coordinates on it are
    /// screenshot pixel coordinates, which SaveFrameAsTemplate relies on when cropping.
    /// </summary>
    private readonly PictureBox picShot = new() { SizeMode = PictureBoxSizeMode.AutoSize, Cursor = Cursors.Cross };
    private Bitmap? _rawScreenshot;
    /// <summary>
    /// Scaling in effect when the raw screenshot was taken; UserTemplateStore.ScalePercent turns it
    /// into the template's percent.
    /// </summary>
    private float _scaleFactor = 1f;
    private Point _dragStart;
    /// <summary>
    /// Normalised drag rectangle in picture coordinates; empty while no frame is drawn.
    /// </summary>
    private Rectangle _frame;

    public DebugForm()
    {
        Text = "ObbeVia.Anmeldung – Debug-Modus";
        Size = new Size(1000, 700);
        var scroller = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        scroller.Controls.Add(picShot);
        // The Fill panel is added first, so the Right and Top controls added after it are laid out
        // first and the panel takes the space that is left.
        Controls.Add(scroller);
        Controls.Add(picOcr);
        Controls.Add(txtInfo);

        picShot.MouseDown += (_, e) => { _dragStart = e.Location; _frame = Rectangle.Empty; };
        picShot.MouseMove += (_, e) =>
        {
            if (e.Button != MouseButtons.Left) return;
            // Min and max let a drag to the upper left give a positive size as well: start (50,40)
            // and mouse (20,10) give the rectangle (20,10)-(50,40), 30 by 30.
            _frame = Rectangle.FromLTRB(Math.Min(_dragStart.X, e.X), Math.Min(_dragStart.Y, e.Y), Math.Max(_dragStart.X, e.X), Math.Max(_dragStart.Y, e.Y));
            picShot.Invalidate();
        };
        picShot.Paint += (_, e) => { if (!_frame.IsEmpty) e.Graphics.DrawRectangle(Pens.Magenta, _frame); };
        // Fires on every release, even after a plain click; SaveFrameAsTemplate ignores frames
        // that are too small.
        picShot.MouseUp += (_, _) => SaveFrameAsTemplate();
    }

    public void UpdateDisplay(Bitmap? image, string info) => UpdateDisplay(image, null, info);

    public void UpdateDisplay(Bitmap? image, Bitmap? ocrImage, string info)
    {
        // Disposes the previous images, so callers must not use or dispose an image after handing
        // it over.
        picShot.Image?.Dispose();
        picShot.Image = image;
        picOcr.Image?.Dispose();
        picOcr.Image = ocrImage;
        // First folds "\r\n" into "\n" so that both kinds of line end become exactly one TextBox
        // line break.
        txtInfo.Text = info.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        // Each new display drops the old raw screenshot and frame, so framing works only after a
        // later SetRawScreenshot.
        _rawScreenshot?.Dispose();
        _rawScreenshot = null;
        _frame = Rectangle.Empty;
    }

    /// <summary>The unchanged screenshot for framing a template; its scaling picks the template's percent.</summary>
    public void SetRawScreenshot(Bitmap screenshot, float scaleFactor)
    {
        _rawScreenshot?.Dispose();
        _rawScreenshot = screenshot;
        _scaleFactor = scaleFactor;
    }

    public void ShowRecognitionResult(Bitmap screenshot, RecognitionResult result, OcrMethod method, float scaleFactor, double screenshotTime)
    {
        // Null regions are skipped; the caller's screenshot stays unchanged because Marked draws
        // on a copy.
        Bitmap image = Marked(screenshot, (result.RegionInShot, Color.Red), (result.EmailRegionInShot, Color.DodgerBlue));
        UpdateDisplay(image,
            $"Verfahren: {OcrMethodInfo.GetDisplayName(method)} – {result.EngineName}\r\n" +
            $"Skalierungsfaktor: {scaleFactor:F2}\r\n" +
            $"Erkannte ID: {(result.Success ? result.Id : "Keine")} – gelesen: „{result.RawText}“" +
            (result.CrossCheckInfo == null ? "" : $" – {result.CrossCheckInfo}") +
            (result.HighlightsInverted ? " (Markierungen invertiert)" : "") + "\r\n" +
            $"Erkannte E-Mail-Adresse: {(string.IsNullOrEmpty(result.Email) ? "– keine –" : result.Email)} – {result.EmailInfo}\r\n" +
            $"Zeitmessung: Screenshot {screenshotTime:F1} ms, Lokalisierung {result.LocateMs:F1} ms, Einlesen {result.ReadMs:F1} ms, " +
            $"Gegenprüfung {result.VerifyMs:F1} ms, E-Mail {result.EmailMs:F1} ms, gesamt {result.TotalMs:F1} ms");
        // Takes a separate copy because the marked image already belongs to picShot and the caller
        // keeps the original.
        SetRawScreenshot(new Bitmap(screenshot), scaleFactor);
    }

    public void ShowEmailResult(Bitmap screenshot, EmailFieldOutcome outcome, float screenScalingFactor, double screenshotMs)
    {
        Bitmap image = Marked(screenshot, (outcome.FieldRegionInShot, Color.Orange), (outcome.RegionInShot, Color.DodgerBlue));
        UpdateDisplay(image,
            $"Skalierungsfaktor: {screenScalingFactor:F2}\r\n" +
            $"Erkannte E-Mail-Adresse: {(string.IsNullOrEmpty(outcome.Email) ? "– keine –" : outcome.Email)} – {outcome.Info}\r\n" +
            $"Zeitmessung: Screenshot {screenshotMs:F1} ms, Lokalisierung {outcome.LocateMs:F1} ms, Einlesen {outcome.ReadMs:F1} ms, gesamt {outcome.TotalMs:F1} ms");
        SetRawScreenshot(new Bitmap(screenshot), screenScalingFactor);
    }

    private static Bitmap Marked(Bitmap screenshot, params (Rectangle? Region, Color Color)[] marks)
    {
        var image = new Bitmap(screenshot);
        using var graphics = Graphics.FromImage(image);
        foreach (var (region, color) in marks.Where(m => m.Region.HasValue))
        {
            using var pen = new Pen(color, 2);
            graphics.DrawRectangle(pen, region!.Value);
        }
        return image;
    }

    private void SaveFrameAsTemplate()
    {
        // Needs a raw screenshot and a frame of at least 8 by 8 pixels, which filters out clicks
        // and small slips.
        if (_rawScreenshot == null || _frame.Width < 8 || _frame.Height < 8)
            return;
        // Clone needs a rectangle inside the bitmap, and the mouse can be dragged past the
        // picture's edge.
        Rectangle frame = Rectangle.Intersect(_frame, new Rectangle(Point.Empty, _rawScreenshot.Size));
        if (MessageBox.Show("Den markierten Bereich als Vorlage für die Schaltfläche „SF Beginn“ speichern?",
                "Vorlage speichern", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            return;
        using Bitmap crop = _rawScreenshot.Clone(frame, _rawScreenshot.PixelFormat);
        string path = UserTemplateStore.SaveTemplate(crop, UserTemplateStore.ScalePercent(_scaleFactor));
        MessageBox.Show("Vorlage gespeichert:\n" + path, "Vorlage speichern", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }
}
