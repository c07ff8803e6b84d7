/*
 * Preview output: message bytes as EML, plus optional PDF password and warning.
 */
namespace ObbeVia.BO.Common
{
    public class MailPreviewResult
    {
        public byte[] Eml { get; set; } = Array.Empty<byte>();
        public string? PdfPassword { get; set; }
        public string? Warning { get; set; }
    }
}
