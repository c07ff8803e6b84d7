using ObbeVia.BL.Doctors;
using ObbeVia.BL.Healthy;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Rebex.Mail;
using Rebex.Mime.Headers;

using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace ObbeVia.BL.Common;

/// <summary>
/// Bereitet eine Mail-Vorschau auf: löst Inline-Bilder auf und baut eine
/// statusfreie .eml-Datei, die im Standard-Mailprogramm geöffnet werden kann.
/// </summary>
public static class MailPreviewBuilder {
	
	private static readonly Regex Base64ImageRegex = new(
		"<img[^>]+src=[\"']data:(?<mime>[^;]+);base64,(?<data>[^\"']+)[\"'][^>]*>",
		RegexOptions.IgnoreCase);
	private static readonly Regex DataCidRegex = new(
		"data-cid=[\"'](?<cid>[^\"']+)[\"']", RegexOptions.IgnoreCase);
	private static readonly Regex CidImageRegex = new(
		"<img[^>]+src=[\"']cid:(?<cid>[^\"'>]+)[\"'][^>]*>",
		RegexOptions.IgnoreCase);
	private static readonly Regex SrcAttributeRegex = new(
		"src=[\"'][^\"']+[\"']", RegexOptions.IgnoreCase);

	public static async Task<MailPreviewResult> CreateAsync(
			ILogService logger,
			IAppState appState,
			MailPreviewRequest request) {

		ArgumentNullException.ThrowIfNull(request);

		// Markup-only bodies such as "<p>&nbsp;</p>" strip to empty and are rejected before any
		// manager is created.
		if (string.IsNullOrWhiteSpace(StripTags(request.BodyHtml)))
			throw new InvalidOperationException(
				"Der Nachrichtentext ist leer - es lässt sich keine Vorschau erzeugen.");

		// Only Doctors goes to KimMailManager; every other module falls through to MailManager.
		if (request.Module == ProgramModule.Doctors) {
			var manager = new KimMailManager(logger, appState);
			return await manager.CreatePreviewEmlAsync(request);
		}

		var healthyManager = new MailManager(logger, appState);
		return await healthyManager.CreatePreviewEmlAsync(request);
	}

	/// <summary>
	/// Löst eingebettete Base64-Bilder in CID-Bilder auf und hängt <see cref="LinkedResource"/>-Elemente für
	/// vorhandene cid:-Referenzen an.
	/// </summary>
	internal static (string Html, List<LinkedResource> Resources) PrepareInlineImages(string html, ProgramModule module) {
		var resources = new List<LinkedResource>();
		// Case-insensitive so a cid: reference differing only in case from an attached resource is
		// not reloaded from the database.
		var knownCids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		if (string.IsNullOrEmpty(html))
			return (html ?? string.Empty, resources);

		//Base64-Bilder in cid:-Bilder mit angehängter Ressource umwandeln
		var htmlWithCid = Base64ImageRegex.Replace(html, match => {
			var mimeType = match.Groups["mime"].Value;
			byte[] bytes;
			try {
				bytes = Convert.FromBase64String(match.Groups["data"].Value);
			}
			catch (FormatException) {
				// Invalid Base64 leaves the img tag unchanged, so the data: URI stays inline and
				// no resource or cid is created.
				return match.Value;
			}

			// An existing data-cid attribute is reused as the Content-ID so the cid matches stored
			// contents; otherwise a fresh GUID-based id is generated.
			var cidMatch = DataCidRegex.Match(match.Value);
			var contentId = cidMatch.Success
				? cidMatch.Groups["cid"].Value
				: $"{Guid.NewGuid()}@dorrotra.local";

			resources.Add(new LinkedResource(new MemoryStream(bytes), mimeType) { ContentId = contentId });
			knownCids.Add(contentId);

			//src-Attribut auf die cid: der angehängten Ressource umstellen
			return SrcAttributeRegex.Replace(match.Value, $"src=\"cid:{contentId}\"");
		});

		//cid:-Bilder, deren Ressource noch nicht angehängt wurde, werden aus den
		//gespeicherten Mail-Inhalten des Moduls nachgeladen.

		var missingCids = CidImageRegex.Matches(htmlWithCid)
			.Select(m => m.Groups["cid"].Value)
			.Distinct()
			.Where(cid => !knownCids.Contains(cid))
			.ToList();

		if (missingCids.Count > 0) {
			using var cdb = new ConfigDbContext();
			// Only stored contents of the requesting module are loaded; a cid with no stored row
			// stays unresolved and gets no resource, so the preview shows a broken image.
			var inlineContents = cdb.MailContentSet.Where(mc => missingCids.Contains(mc.ContentId) && mc.ContentType == module).ToList();
			foreach (var content in inlineContents)
				resources.Add(new LinkedResource(
					new MemoryStream(content.Content),
					content.ContentMimeType ?? "image/png") { ContentId = content.ContentId });
		}

		return (htmlWithCid, resources);
	}

	/// <summary>
	/// Serialisiert eine Mail als .eml-Datei (Bytes), die von Outlook, Thunderbird
	/// oder jedem anderen Mailprogramm geöffnet werden kann - ohne SMTP-Versand
	/// und ohne Sende-Status (reine Vorschau).
	/// </summary>
	internal static byte[] ToEml(MailMessage mail) {
		ArgumentNullException.ThrowIfNull(mail);

		// The stream is disposed here; ToArray copies the bytes out first.
		using var ms = new MemoryStream();
		mail.Save(ms);
		return ms.ToArray();
	}

	internal static string StripTags(string html) {
		if (string.IsNullOrEmpty(html))
			return string.Empty;

		// Tags become spaces so adjacent words stay separated; non-breaking spaces from decoded
		// entities are folded to spaces so Trim removes them.
		return WebUtility.HtmlDecode(Regex.Replace(html, "<.*?>", " ")).Replace('\u00A0', ' ').Trim();
	}

}
