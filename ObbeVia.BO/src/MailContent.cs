using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO;

/// <summary>
/// Represents mail content (e.g., an embedded image) with a unique key.
/// </summary>
public class MailContent
{
	/// <summary>
	/// Unique identifier for the mail content.
	/// </summary>
	[Key]
	public string ContentId { get; set; } = string.Empty;

	/// <summary>
	/// Content type (module identifier: Healthy, Abnormal, or Doctors).
	/// </summary>
	public ProgramModule ContentType { get; set; }

	/// <summary>
	/// MIME type of the content (e.g., "application/xml", "image/jpeg").
	/// </summary>
	public string ContentMimeType { get; set; } = "";

	/// <summary>
	/// Binary content. Use ContentMimeType to determine content type.
	/// </summary>
	public byte[] Content { get; set; } = [];
}
