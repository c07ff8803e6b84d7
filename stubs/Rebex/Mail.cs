// Stand-in for Rebex (Rebex.Mail, Rebex.Mime.Headers, Rebex.Licensing), written over MailKit/MimeKit for this project.
using System.Text;
using MimeKit;
using MimeKit.Utils;
using Rebex.Mime.Headers;

namespace Rebex
{
	public static class Licensing
	{
		public static string? Key { get; set; } // kept only: MailKit/MimeKit need no licence
	}
}

namespace Rebex.Mime.Headers
{
	public enum TransferEncoding { QuotedPrintable }

	// Extra headers of a MailMessage, written after the standard ones.
	public sealed class MimeHeaderCollection
	{
		internal readonly List<(string Name, string Value)> Items = [];
		public void Add(string name, string value) => Items.Add((name, value));
		public void Remove(string name) => Items.RemoveAll(h => h.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
	}
}

namespace Rebex.Mail
{
	public sealed class MailAddress
	{
		internal MailAddress(string displayName, string address) { DisplayName = displayName; Address = address; }
		public string Address { get; }
		public string DisplayName { get; }
		public override string ToString() => DisplayName == "" ? Address : $"{DisplayName} <{Address}>";
	}

	public sealed class MailAddressCollection : List<MailAddress>
	{
		// "a@b.de", "Name <a@b.de>" or a list; text that does not parse is kept as one address, so only sending it fails.
		public static implicit operator MailAddressCollection(string? text)
		{
			if (string.IsNullOrWhiteSpace(text)) return [];
			try { return Of(InternetAddressList.Parse(text)) ?? []; }
			catch (ParseException) { return [new MailAddress("", text.Trim())]; }
		}

		internal static MailAddressCollection? Of(InternetAddressList? list)
		{
			var c = new MailAddressCollection();
			c.AddRange(list?.Mailboxes.Select(m => new MailAddress(m.Name ?? "", m.Address)) ?? []);
			return c.Count == 0 ? null : c;
		}

		internal IEnumerable<InternetAddress> ToMime() => this.Select(a => new MailboxAddress(a.DisplayName, a.Address));
		public override string ToString() => string.Join(", ", this);
	}

	public sealed class MailDateTime
	{
		internal MailDateTime(DateTimeOffset value) => LocalTime = value.LocalDateTime;
		public DateTime LocalTime { get; }
	}

	// Content is read when the part is created, so the stream may be disposed or reused afterwards.
	public sealed class Attachment(Stream content, string fileName, string mediaType)
	{
		readonly byte[] _data = MailMessage.Read(content);
		internal MimeEntity ToPart() => MailMessage.Binary(_data, mediaType, ContentDisposition.Attachment, p => p.FileName = fileName);
	}

	public sealed class LinkedResource(Stream content, string mediaType)
	{
		readonly byte[] _data = MailMessage.Read(content);
		public string? ContentId { get; set; }
		internal MimeEntity ToPart() => MailMessage.Binary(_data, mediaType, ContentDisposition.Inline, p => p.ContentId = ContentId);
	}

	public sealed class AlternateView
	{
		string _text = "", _mediaType = "text/plain";
		Encoding _charset = Encoding.UTF8;

		public void SetContent(string text, string mediaType, Encoding charset, TransferEncoding transferEncoding)
			=> (_text, _mediaType, _charset) = (text, mediaType, charset); // the only encoding used is quoted-printable

		internal MimeEntity ToPart() => MailMessage.Text(_mediaType, _text, _charset);
	}

	public sealed class MailMessage
	{
		DateTimeOffset? _date;

		public MailAddressCollection From { get; set; } = [];
		public MailAddressCollection To { get; set; } = [];
		public MailAddressCollection ReplyTo { get; set; } = [];
		public MailAddressCollection Bcc { get; set; } = [];
		public MailAddressCollection Recipients => [.. To, .. Bcc];
		public string? Subject { get; set; }
		public string? BodyText { get; set; }
		public string? BodyHtml { get; set; }
		public string? MessageId { get; set; } // without <>; generated on first save/send when empty
		public Encoding DefaultCharset { get; set; } = Encoding.UTF8;
		public MimeHeaderCollection Headers { get; } = new();
		public List<AlternateView> AlternateViews { get; } = [];
		public List<Attachment> Attachments { get; } = [];
		public List<LinkedResource> Resources { get; } = [];

		public void Save(Stream stream) => ToMimeMessage().WriteTo(stream);
		public void Save(string path) => ToMimeMessage().WriteTo(path);

		// mixed(alternative(text/plain, views..., related(text/html, resources...)), attachments...), each level only when needed.
		internal MimeMessage ToMimeMessage()
		{
			MessageId ??= MimeUtils.GenerateMessageId(); // the sent and the stored copy share id and date
			_date ??= DateTimeOffset.Now;
			var m = new MimeMessage { Subject = Subject ?? "", MessageId = MessageId, Date = _date.Value };
			m.From.AddRange(From.ToMime());
			m.To.AddRange(To.ToMime());
			m.ReplyTo.AddRange(ReplyTo.ToMime());
			m.Bcc.AddRange(Bcc.ToMime());
			foreach (var (name, value) in Headers.Items) m.Headers.Add(name, value);

			var views = new List<MimeEntity>();
			if (BodyText != null) views.Add(Text("text/plain", BodyText, DefaultCharset));
			views.AddRange(AlternateViews.Select(v => v.ToPart()));
			if (BodyHtml != null)
			{
				MimeEntity html = Text("text/html", BodyHtml, DefaultCharset);
				if (Resources.Count > 0) html = new MultipartRelated([html, .. Resources.Select(r => r.ToPart())]);
				views.Add(html);
			}
			MimeEntity body = views.Count switch { 0 => Text("text/plain", "", DefaultCharset), 1 => views[0], _ => new MultipartAlternative([.. views]) };
			m.Body = Attachments.Count == 0 ? body : new Multipart("mixed", [body, .. Attachments.Select(a => a.ToPart())]);
			return m;
		}

		internal static MimeEntity Text(string mediaType, string text, Encoding charset)
		{
			var part = new TextPart(ContentType.Parse(mediaType).MediaSubtype) { ContentTransferEncoding = ContentEncoding.QuotedPrintable };
			part.SetText(charset, text);
			return part;
		}

		internal static MimeEntity Binary(byte[] data, string mediaType, string disposition, Action<MimePart> set)
		{
			var part = new MimePart(ContentType.Parse(mediaType))
			{
				Content = new MimeContent(new MemoryStream(data)),
				ContentDisposition = new ContentDisposition(disposition),
				ContentTransferEncoding = ContentEncoding.Base64,
			};
			set(part);
			return part;
		}

		internal static byte[] Read(Stream s)
		{
			using var ms = new MemoryStream();
			s.CopyTo(ms);
			return ms.ToArray();
		}
	}
}
