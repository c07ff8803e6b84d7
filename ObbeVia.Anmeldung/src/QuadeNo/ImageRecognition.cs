/*
 * Finds a reference image in a screenshot with OpenCV template matching and reads a seven-digit
 * number from a rectangle placed relative to the match using Tesseract OCR. FindSFBeginnImage
 * tries the user templates first and then the embedded gray and colour resources, each through
 * FindTemplateWithOpenCV, which converts both bitmaps with BitmapToMat and searches from
 * SearchStartX/SearchStartY to the bottom-right corner. The caller passes the returned point to
 * RecognizeText, which crops, runs OCR and pads or trims the digits to seven. All state is static
 * and shared: the tuning fields, the lazily created ResourceManager, and _lastOcrImage, which
 * RecognizeText fills and GetAndClearLastOcrImage hands out once. Preload can be called early to
 * initialise OpenCV and load resources before the first real search, and CreateDebugImage draws
 * the search area, the match and the text box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ObbeVia.Anmeldung.QuadeNo.Recognition;
using OpenCvSharp;
using Tesseract;
using Point = System.Drawing.Point;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace ObbeVia.Anmeldung.QuadeNo
{
    public class ImageRecognition
    {
        /// <summary>
        /// Compared against the maximum of the CCoeffNormed result, which lies between -1 and 1, so
        /// a match is only accepted at a correlation of at least 0.9.
        /// </summary>
        public static double ImageMatchThreshold = 0.9;
        /// <summary>
        /// The text box is measured from the match's top-left corner, so -141 puts its left edge
        /// 141 pixels to the left of the match; CreateDebugImage draws it with these fields, while
        /// RecognizeText takes its offsets as parameters.
        /// </summary>
        public static int TextRecognitionOffsetX = -141;
        public static int TextRecognitionOffsetY = 0;
        public static int TextRecognitionWidth = 50;
        public static int TextRecognitionHeight = 20;
        /// <summary>
        /// Top-left corner of the search region; FindTemplateWithOpenCV clamps it to the screenshot
        /// size.
        /// </summary>
        public static int SearchStartX = 680;
        public static int SearchStartY = 220;


        // Speichert das Eingabebild der letzten OCR-Operation
        private static Bitmap? _lastOcrImage = null;

        // Gibt das letzte OCR-Eingabebild zurück und setzt es zurück
        public static Bitmap? GetAndClearLastOcrImage()
        {
            // Hands ownership to the caller, who must dispose the bitmap; a second call returns
            // null until RecognizeText runs again.
            var img = _lastOcrImage;
            _lastOcrImage = null; // Bitte beachte: Nur einmal entnehmen
            return img;
        }

        // ResourceManager für eingebettete Ressourcen
        private static System.Resources.ResourceManager? _resourceManager = null;

        private static System.Resources.ResourceManager GetResourceManager()
        {
            if (_resourceManager == null)
            {
                // System.Reflection.Assembly.GetExecutingAssembly() liefert die laufende Anwendung.
                _resourceManager = new System.Resources.ResourceManager("ObbeVia.Anmeldung.ObbeVia", System.Reflection.Assembly.GetExecutingAssembly());
            }
            return _resourceManager;
        }

        public static void Preload()
        {
            // Vorladen: einmal ein kleines MatchTemplate über OpenCV, um die native Laufzeit schon
            // beim Programmstart zu initialisieren, und die grauen Vorlagen aus den Ressourcen laden.
            // Fehler werden hier bewusst ignoriert.
            try
            {
                // Matching a 4x4 template in an 8x8 image gives a 5x5 result; the pixel contents
                // do not matter because only the call itself is wanted.
                using var src = new OpenCvSharp.Mat(8, 8, OpenCvSharp.MatType.CV_8UC1);
                using var tpl = new OpenCvSharp.Mat(4, 4, OpenCvSharp.MatType.CV_8UC1);
                using var result = new OpenCvSharp.Mat();
                OpenCvSharp.Cv2.MatchTemplate(src, tpl, result, OpenCvSharp.TemplateMatchModes.CCoeffNormed);
                OpenCvSharp.Cv2.MinMaxLoc(result, out double _, out double _);

                // The returned objects are discarded; only loading them is wanted.
                var rm = GetResourceManager();
                rm.GetObject("SFBeginn_100_grau");
                rm.GetObject("SFBeginn_125_grau");
            }
            catch (System.Exception)
            {
            }
        }

        public static Point? FindSFBeginnImage(Bitmap screenshot, float scaleFactor)
        {
            // eigene Vorlagen aus dem zentralen Vorlagenordner zuerst versucht
            Point? eigeneErgebnis = null;
            // Files for the scale step derived from scaleFactor are tried in the order returned,
            // and the first one that matches wins.
            foreach (string datei in UserTemplateStore.GetTemplateFiles(UserTemplateStore.ScalePercent(scaleFactor)))
            {
                Bitmap? vorlage = null;
                try
                {
                    // Each template is loaded as its own bitmap and disposed in finally whether it
                    // matched or threw; a load or match exception skips only that file.
                    vorlage = UserTemplateStore.LoadTemplateCopy(datei);
                    eigeneErgebnis = FindTemplateWithOpenCV(screenshot, vorlage);
                    if (eigeneErgebnis.HasValue)
                    {
                        return eigeneErgebnis;
                    }
                }
                catch (Exception)
                {
                    // beschädigte/nicht lesbare Vorlage ignorieren und mit der nächsten fortfahren
                }
                finally
                {
                    vorlage?.Dispose();
                }
            }

            // fehlt die Skalierungsstufe im Vorlagenordner, Rückfall auf die mitgelieferten Vorlagen
            string probename;
            // Tolerance of 0.1 picks the nearest step, e.g. 1.05 gives the 100 sample and 1.2 the
            // 125 sample; 1.5 matches neither and falls back to 100.
            if (Math.Abs(scaleFactor - 1.0f) < 0.1f) // 100%
            {
                probename = "SFBeginn_100";
            }
            else if (Math.Abs(scaleFactor - 1.25f) < 0.1f) // 125%
            {
                probename = "SFBeginn_125";
            }
            else // Standard auf 100% setzen
            {
                probename = "SFBeginn_100";
            }

            // Graue Probe: schnell  
            System.Resources.ResourceManager resources = GetResourceManager();
            // The gray sample is tried first; a missing resource throws instead of returning null.
            var templateBitmap = (Bitmap?)resources.GetObject($"{probename}_grau") ?? throw new InvalidOperationException($"Konnte das Bild '{probename}' nicht aus den Ressourcen laden.");
            var found = FindTemplateWithOpenCV(screenshot, templateBitmap);
            if (!found.HasValue)
            {
                // The gray bitmap is released before the variable is reused for the colour sample.
                templateBitmap.Dispose(); // Gray image freigeben
                // Farbige Probe nur falls graue fehlschlägt: präzise
                templateBitmap = (Bitmap?)resources.GetObject($"{probename}") ?? throw new InvalidOperationException($"Konnte das Bild '{probename}' nicht aus den Ressourcen laden.");
                found = FindTemplateWithOpenCV(screenshot, templateBitmap);
            }
            return found;
        }

        /// <summary>
        /// Returns the top-left corner of the best match in full-screenshot coordinates, or null
        /// when the score stays below ImageMatchThreshold.
        /// </summary>
        private static Point? FindTemplateWithOpenCV(System.Drawing.Bitmap source, System.Drawing.Bitmap template)
        {
            // Konvertiere System.Drawing.Bitmap zu OpenCvSharp.Mat
            using var sourceMat = BitmapToMat(source);
            using var templateMat = BitmapToMat(template);

            // Suchbereich begrenzen für bessere Performance (optional)
            int searchX = Math.Min(SearchStartX, sourceMat.Width - 1);
            int searchY = Math.Min(SearchStartY, sourceMat.Height - 1);
            int searchWidth = sourceMat.Width - searchX;
            int searchHeight = sourceMat.Height - searchY;

            Mat searchArea;
            // The region is only used when both start coordinates are positive and it is strictly
            // larger than the template; e.g. a screenshot 600 wide clamps searchX to 599 with
            // width 1, so the whole image is searched.
            bool useSearchArea = searchX > 0 && searchY > 0 && searchWidth > templateMat.Width && searchHeight > templateMat.Height;

            // Both branches give a separate Mat object (a view onto sourceMat or a clone), so
            // disposing searchArea leaves sourceMat intact.
            if (useSearchArea)
            {
                // Suche in begrenztem Bereich
                searchArea = new Mat(sourceMat, new OpenCvSharp.Rect(searchX, searchY, searchWidth, searchHeight));
            }
            else
            {
                // Suche im gesamten Bild
                searchArea = sourceMat.Clone();
            }

            // Template Matching mit OpenCV
            using var result = new Mat();
            // Both Mats come from BitmapToMat as 8-bit 3-channel images, so gray and colour
            // templates match the screenshot's type; the result is (W-w+1)x(H-h+1) and its maximum
            // is the best position.
            Cv2.MatchTemplate(searchArea, templateMat, result, TemplateMatchModes.CCoeffNormed);

            // Finde das beste Match
            Cv2.MinMaxLoc(result, out _, out double maxVal, out _, out OpenCvSharp.Point maxLoc);

            searchArea.Dispose();

            // Prüfe ob Matching-Qualität ausreicht
            if (maxVal >= ImageMatchThreshold)
            {
                // Adjustiere Koordinaten falls im begrenzten Suchbereich gesucht wurde
                if (useSearchArea)
                {
                    // maxLoc is relative to the region, e.g. (100,50) inside it becomes (780,270)
                    // with the default start.
                    maxLoc.X += searchX;
                    maxLoc.Y += searchY;
                }

                return new Point(maxLoc.X, maxLoc.Y);
            }

            return null;
        }

        /// <summary>
        /// Each path yields an 8-bit 3-channel BGR Mat that owns its own memory, so it stays valid
        /// after the bitmap is unlocked or disposed.
        /// </summary>
        private static Mat BitmapToMat(Bitmap bitmap)
        {
            // Sichere Konvertierung mit Locks
            var bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                           ImageLockMode.ReadOnly, bitmap.PixelFormat);
            // The fallback branch unlocks early, so this flag keeps finally from unlocking a
            // second time.
            bool bitmapLocked = true;
            try
            {
                Mat mat;

                // FromPixelData wraps the locked buffer without copying, which is why the result
                // is cloned before finally unlocks.
                if (bitmap.PixelFormat == PixelFormat.Format24bppRgb)
                {
                    // Direkte Konvertierung von BGR
                    mat = Mat.FromPixelData(bitmap.Height, bitmap.Width, MatType.CV_8UC3, bitmapData.Scan0, bitmapData.Stride);
                }
                else if (bitmap.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    // Konvertierung von BGRA zu BGR
                    using var bgraMat = Mat.FromPixelData(bitmap.Height, bitmap.Width, MatType.CV_8UC4, bitmapData.Scan0, bitmapData.Stride);
                    mat = new Mat();
                    // The alpha channel is dropped so the result has three channels like the other
                    // paths.
                    Cv2.CvtColor(bgraMat, mat, ColorConversionCodes.BGRA2BGR);
                }
                else
                {
                    // Fallback: Konvertiere zu 24bppRgb Format
                    bitmap.UnlockBits(bitmapData);
                    // The source is unlocked before DrawImage reads it, since GDI+ cannot draw a
                    // bitmap whose bits are locked.
                    bitmapLocked = false;

                    var convertedBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
                    using (var graphics = Graphics.FromImage(convertedBitmap))
                    {
                        graphics.DrawImage(bitmap, 0, 0);
                    }

                    var convertedData = convertedBitmap.LockBits(new Rectangle(0, 0, convertedBitmap.Width, convertedBitmap.Height),
                                                        ImageLockMode.ReadOnly, convertedBitmap.PixelFormat);

                    // This Mat still points into convertedBitmap's buffer, so it is cloned before
                    // that bitmap is unlocked and disposed.
                    mat = Mat.FromPixelData(convertedBitmap.Height, convertedBitmap.Width, MatType.CV_8UC3, convertedData.Scan0, convertedData.Stride);

                    // Clone, da convertedBitmap disposed wird
                    var convertedMat = mat.Clone();
                    mat.Dispose();

                    convertedBitmap.UnlockBits(convertedData);
                    convertedBitmap.Dispose();

                    return convertedMat;
                }

                // Copies the pixels out of the locked bitmap buffer before finally releases it.
                return mat.Clone(); // Clone um sicherzustellen, dass der Mat unabhängig ist
            }
            finally
            {
                if (bitmapLocked)
                {
                    bitmap.UnlockBits(bitmapData);
                }
            }
        }

        /// <summary>
        /// Crops the text area, runs OCR and returns seven digits, or an empty string when nothing
        /// usable was read or the OCR engine cannot be created.
        /// </summary>
        public static string RecognizeText(Bitmap screenshot, Point position, int offsetX, int offsetY, int width, int height)
        {
            // E.g. a match at (900,400) with offset (-141,0) and size 50x20 gives the rectangle
            // (759,400,50,20).
            Rectangle area = new(position.X + offsetX, position.Y + offsetY, width: width, height: height);

            // The left and top edges are moved to 0 without shrinking the width or height, while
            // the right and bottom edges are cut back to the screenshot border.
            if (area.X < 0) area.X = 0;
            if (area.Y < 0) area.Y = 0;

            if (area.X + area.Width > screenshot.Width) area.Width = screenshot.Width - area.X;
            if (area.Y + area.Height > screenshot.Height) area.Height = screenshot.Height - area.Y;

            Bitmap croppedBitmap = screenshot.Clone(area, screenshot.PixelFormat);

            // Erfasse für die Debug-Ansicht die letzte OCR-Eingabe
            if (_lastOcrImage != null)
                _lastOcrImage.Dispose();
            // A separate copy is kept for the debug view because croppedBitmap is disposed below;
            // the previous copy is released first.
            _lastOcrImage = (Bitmap)croppedBitmap.Clone(); // WICHTIG: Clone! Das Eingabebild freigeben wir danach

            try
            {
                TesseractEngine? engine = null;
                try
                {
                    // A new engine is created for each call and disposed by the using block.
                    engine = TesseractHelper.CreateEngine();
                }
                catch (Exception) // Windows Exception, wenn C++-Runtime fehlt
                {
                    // If the engine cannot be created, a download address is copied to the
                    // clipboard and a message box is shown, so this code must run on an STA thread
                    // such as the UI thread.
                    Clipboard.SetText("https://aka.ms/vs/17/release/vc_redist.x64.exe");
                    MessageBox.Show("Die C++-Runtime ist nicht installiert. Diese wird für die Texterkennung benötigt.\n\nBitte installieren Sie die C++Runtime von Microsoft und starten Sie ObbeVia neu.\n\nDownload: https://aka.ms/vs/17/release/vc_redist.x64.exe\n\nDie Downloadadresse wurde in die Zwischenablage kopiert."
                             , "Fehlende Komponente", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    croppedBitmap.Dispose();
                    return string.Empty;
                }
                using (engine)
                {

                    using Pix? pix = BitmapToPix(croppedBitmap);
                    // A failed PNG conversion ends with an empty string instead of an exception.
                    if (pix == null)
                    {
                        croppedBitmap.Dispose();
                        return string.Empty;
                    }
                    using Page page = engine.Process(pix);

                    string extractedText = page.GetText().Trim();

                    // Entferne alle nicht-numerischen Zeichen
                    string digitsOnly = Regex.Replace(extractedText, @"[^\d]", "");

                    // The finally block disposes the bitmap again inside its own try/catch, which
                    // also covers the early returns.
                    croppedBitmap.Dispose(); // Freigeben

                    // Rückgabe der 7-stelligen Zahl (falls vorhanden)
                    if (digitsOnly.Length == 7)
                    {
                        return digitsOnly;
                    }
                    else if (digitsOnly.Length > 7)
                    {
                        // Longer digit runs keep the first seven, e.g. "123456789" gives
                        // "1234567".
                        return digitsOnly.Substring(0, 7);
                    }
                    else if (digitsOnly.Length > 0 && digitsOnly.Length < 7)
                    {
                        // Shorter runs are padded with leading zeros, e.g. "12345" gives
                        // "0012345"; no digits at all give an empty string.
                        return digitsOnly.PadLeft(7, '0');
                    }

                    return string.Empty;
                }
            }
            finally
            {
                // Bild wird vor Verlassen der Methode immer freigegeben, falls noch nicht passiert
                try { croppedBitmap?.Dispose(); } catch { }
            }
        }

        /// <summary>
        /// Round trip through PNG bytes in memory so that Tesseract's Pix loader can read the
        /// image; any exception returns null.
        /// </summary>
        private static Pix? BitmapToPix(Bitmap bitmap)
        {
            // Konvertiere Bitmap zu Pix für Tesseract
            try
            {
                using var stream = new System.IO.MemoryStream();
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                return Pix.LoadFromMemory(stream.ToArray());
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Draws the search region, the match and the text box onto a copy of the screenshot and
        /// returns it as a new 24bpp bitmap that the caller owns.
        /// </summary>
        public static Bitmap CreateDebugImage(Bitmap screenshot, Point? imagePosition, float? scaleFactor = 1.0f)
        {
            Mat mat = BitmapToMat(screenshot);

            // Suchbereich einzeichnen
            if (SearchStartX > 0 && SearchStartY > 0)
            {
                // Scalar(255,0,0) is blue in OpenCV's BGR order; the box runs from the search
                // start to the bottom-right corner.
                int width = mat.Width - SearchStartX;
                int height = mat.Height - SearchStartY;
                if (width > 0 && height > 0)
                {
                    Cv2.Rectangle(mat,
                        new OpenCvSharp.Rect(SearchStartX, SearchStartY, width, height),
                        new Scalar(255, 0, 0), 1); // Blaue Linie für Suchbereich
                }
            }

            // The red match box is only drawn when both a position and a scale factor are given.
            if (imagePosition.HasValue && scaleFactor.HasValue)
            {

                // The match box always takes the 100% resource's size times scaleFactor, with the
                // int cast cutting off fractions, e.g. 40x30 at 1.25 gives 50x37; if the resource
                // is missing it uses 50x20.
                Bitmap? img = (Bitmap?)GetResourceManager().GetObject("SFBeginn_100");
                var width = img?.Width ?? 50;
                var height = img?.Height ?? 20;


                // Rechteck um das gefundene Bild zeichnen
                Cv2.Rectangle(mat,
                    new OpenCvSharp.Rect(imagePosition.Value.X, imagePosition.Value.Y,
                                (int) (width * scaleFactor)  , (int) (height * scaleFactor)),
                    new Scalar(0, 0, 255), 2); // Rote Linie für gefundenes Bild

                // Rechteck für Textbereich zeichnen
                Cv2.Rectangle(mat,
                    new OpenCvSharp.Rect(imagePosition.Value.X + TextRecognitionOffsetX, imagePosition.Value.Y + TextRecognitionOffsetY,
                                TextRecognitionWidth, TextRecognitionHeight),
                    new Scalar(0, 255, 0), 2); // Grüne Linie für Textbereich
            }

            // Mat zurück zu Bitmap konvertieren
            var debugBitmap = new Bitmap(mat.Width, mat.Height, PixelFormat.Format24bppRgb);
            // The locked buffer is wrapped as a Mat of the same size and type as mat, so CopyTo
            // writes straight into the bitmap's pixels without reallocating.
            var bitmapData = debugBitmap.LockBits(new Rectangle(0, 0, debugBitmap.Width, debugBitmap.Height),
                                                 ImageLockMode.WriteOnly, debugBitmap.PixelFormat);

            var debugMat = Mat.FromPixelData(debugBitmap.Height, debugBitmap.Width, MatType.CV_8UC3, bitmapData.Scan0, bitmapData.Stride);
            mat.CopyTo(debugMat);
            debugMat.Dispose();

            // Unlocked only after the copy, because debugMat points into this buffer.
            debugBitmap.UnlockBits(bitmapData);
            mat.Dispose();

            return debugBitmap;
        }
    }
}
