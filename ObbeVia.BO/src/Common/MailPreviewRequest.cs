/*
 * Input for building a mail preview. MailingSettings defaults to a new Healthy-module instance,
 * whatever Module is set to.
 */
namespace ObbeVia.BO.Common
{
    public class MailPreviewRequest
    {
        public ProgramModule Module { get; set; }
        public MailingSettings MailingSettings { get; set; } = new MailingSettings(ProgramModule.Healthy);
        public string FromAddress { get; set; } = "";
        public string BodyHtml { get; set; } = "";
        public bool MultipleMailsBody { get; set; }
        public byte[]? DocumentTemplate { get; set; }
        public byte[]? ListTemplate { get; set; }
    }
}
