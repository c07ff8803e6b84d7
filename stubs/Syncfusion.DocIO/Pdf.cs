// Stand-in for Syncfusion Pdf / DocIORenderer / Licensing / Drawing, written over PDFsharp and LibreOffice for this project.
using System.Collections.Concurrent;
using System.Diagnostics;
using Syncfusion.Pdf.Security;
using PdfSharp.Pdf.IO;
using Sharp = PdfSharp.Pdf;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey) { } // no licence needed
    }
}

namespace Syncfusion.Drawing
{
    public readonly struct Color
    {
        internal readonly string Hex;
        Color(string hex) => Hex = hex;
        public static Color White => new("FFFFFF");
        public static Color Black => new("000000");
    }
}

namespace Syncfusion.Pdf.Security
{
    public enum PdfEncryptionKeySize { Key256Bit }
    public enum PdfEncryptionAlgorithm { AES }
    [Flags]
    public enum PdfPermissionsFlags
    {
        Print = 4, CopyContent = 16, EditAnnotations = 32, FillFields = 256,
        AccessibilityCopyContent = 512, FullQualityPrint = 2048
    }

    public class PdfSecurity
    {
        public PdfEncryptionKeySize KeySize { get; set; }
        public PdfEncryptionAlgorithm Algorithm { get; set; }
        public string UserPassword { get; set; } = "";
        public string OwnerPassword { get; set; } = "";
        public PdfPermissionsFlags Permissions { get; set; }

        // AES-256 (PDF 2.0 V5 handler) when a password is set.
        internal void Apply(Sharp.PdfDocument doc)
        {
            if (UserPassword == "" && OwnerPassword == "") return;
            // KeySize and Algorithm are never read, AccessibilityCopyContent is not mapped, and
            // modify and assemble rights are always denied, so those settings do not follow the
            // caller's choices as they do in Syncfusion.
            var s = doc.SecuritySettings;
            s.UserPassword = UserPassword;
            s.OwnerPassword = OwnerPassword == "" ? UserPassword : OwnerPassword;
            s.PermitPrint = Permissions.HasFlag(PdfPermissionsFlags.Print);
            s.PermitFullQualityPrint = Permissions.HasFlag(PdfPermissionsFlags.FullQualityPrint);
            s.PermitExtractContent = Permissions.HasFlag(PdfPermissionsFlags.CopyContent);
            s.PermitAnnotations = Permissions.HasFlag(PdfPermissionsFlags.EditAnnotations);
            s.PermitFormsFill = Permissions.HasFlag(PdfPermissionsFlags.FillFields);
            s.PermitModifyDocument = s.PermitAssembleDocument = false;
            doc.SecurityHandler.SetEncryptionToV5();
        }
    }
}

namespace Syncfusion.Pdf
{
    public class PdfDocumentBase : IDisposable
    {
        internal Sharp.PdfDocument Doc;
        internal PdfDocumentBase(Sharp.PdfDocument doc) => Doc = doc;
        public PdfSecurity Security { get; } = new();

        public static PdfDocumentBase Merge(PdfDocumentBase dest, Stream[] sources)
        {
            foreach (var src in sources)
            {
                using var part = PdfReader.Open(src, PdfDocumentOpenMode.Import);
                foreach (var page in part.Pages) dest.Doc.AddPage(page);
            }
            return dest;
        }

        public void Save(Stream stream)
        {
            Security.Apply(Doc);
            Doc.Save(stream, false);
        }

        public void Dispose() => Doc.Dispose();
    }

    public class PdfDocument : PdfDocumentBase
    {
        public PdfDocument() : base(new Sharp.PdfDocument()) { }
        internal PdfDocument(Stream pdf) : base(PdfReader.Open(pdf, PdfDocumentOpenMode.Modify)) { }
        internal PdfDocument(Sharp.PdfDocument doc) : base(doc) { }
    }
}

namespace Syncfusion.DocIORenderer
{
    public class DocIORendererSettings
    {
        public bool EmbedFonts { get; set; } // LibreOffice always embeds font subsets
    }

    // DOCX -> PDF through Debian's LibreOffice (soffice --headless), one private profile per concurrent run.
    public class DocIORenderer : IDisposable
    {
        static readonly ConcurrentBag<string> Profiles = new();
        static DocIORenderer() => AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            foreach (var d in Profiles) try { Directory.Delete(d, true); } catch (IOException) { }
        };
        public DocIORendererSettings Settings { get; } = new();

        /// <summary>
        /// Needs an soffice executable on the process path and runs it as a child process, whereas
        /// Syncfusion's renderer converts in process; a missing soffice, a timeout or a missing
        /// output PDF surface here as exceptions.
        /// </summary>
        public Syncfusion.Pdf.PdfDocument ConvertToPDF(Syncfusion.DocIO.DLS.WordDocument document)
        {
            string dir = Directory.CreateTempSubdirectory("sfdocio-").FullName;
            if (!Profiles.TryTake(out var profile))
                profile = Directory.CreateTempSubdirectory("sfdocio-profile-").FullName;
            bool reuse = false;
            try
            {
                var files = document.SaveForRendering(dir);
                var psi = new ProcessStartInfo("soffice")
                {
                    RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
                };
                foreach (var a in new[] { "-env:UserInstallation=" + new Uri(profile).AbsoluteUri, "--headless", "--norestore",
                                          "--convert-to", "pdf", "--outdir", dir }.Concat(files.Select(f => f.File)))
                    psi.ArgumentList.Add(a);
                using var p = Start(psi);
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(120_000 + 5_000 * files.Count))
                {
                    p.Kill(true);
                    throw new TimeoutException("LibreOffice-Konvertierung hat zu lange gedauert.");
                }
                reuse = true; // a profile of a killed run may hold a stale lock
                var pdfs = files.Select(f => (Pdf: Path.ChangeExtension(f.File, ".pdf"), f.StartOn)).ToList();
                if (pdfs.FirstOrDefault(f => !File.Exists(f.Pdf)).Pdf is { } missing)
                    throw new InvalidOperationException($"LibreOffice konnte das Dokument nicht in PDF umwandeln (Exit {p.ExitCode}, {Path.GetFileName(missing)}): {output} {err.Result}");
                if (pdfs.Count == 1) return new Syncfusion.Pdf.PdfDocument(new MemoryStream(File.ReadAllBytes(pdfs[0].Pdf)));
                // per-section parts: an odd/even section break may need a blank page before the part
                var result = new Sharp.PdfDocument();
                foreach (var (pdf, startOn) in pdfs)
                {
                    using var part = PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
                    int n = result.PageCount;
                    if (n > 0 && (startOn == "oddPage" && n % 2 == 1 || startOn == "evenPage" && n % 2 == 0))
                    {
                        var blank = result.AddPage();
                        blank.Width = result.Pages[n - 1].Width;
                        blank.Height = result.Pages[n - 1].Height;
                    }
                    foreach (var page in part.Pages) result.AddPage(page);
                }
                return new Syncfusion.Pdf.PdfDocument(result);
            }
            finally
            {
                if (reuse) Profiles.Add(profile);
                foreach (var d in reuse ? new[] { dir } : new[] { dir, profile })
                    try { Directory.Delete(d, true); } catch (IOException) { }
            }
        }

        static Process Start(ProcessStartInfo psi)
        {
            try { return Process.Start(psi)!; }
            catch (System.ComponentModel.Win32Exception e)
            {
                throw new InvalidOperationException("LibreOffice (soffice) fehlt: apt-get install libreoffice-writer-nogui", e);
            }
        }

        /// <summary>
        /// Empty here, since each conversion deletes its own temporary folders in its finally
        /// block; Syncfusion's renderer frees its resources on Dispose.
        /// </summary>
        public void Dispose() { }
    }
}
