using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO;

/// <summary>
/// Entity class representing a document template in the database.
/// </summary>
public class DocumentTemplate
{
	/// <summary>
	/// Default template name used when no specific template is requested.
	/// </summary>
	public const string DefaultName = "default";

	/// <summary>
	/// Template key fuer die PDF-Liste im Nachrichtenlisten-Modus.
	/// </summary>
	public const string ListPdfName = "listpdf";

	/// <summary>
	/// Name des Lesezeichens an der Tabellenposition der Nachrichtenliste.
	/// </summary>
	public const string TablePositionBookmark = "MMTabellenPosition";

	/// <summary>
	/// Document type (module identifier: Healthy, Abnormal, or Doctors).
	/// </summary>
	[Key]
	public ProgramModule DocumentType { get; set; }

	/// <summary>
	/// Document template name (e.g., "default", "grouped", "rsv").
	/// </summary>
	[Key]
	public string DocumentName { get; set; } = DefaultName;

	/// <summary>
	/// Binary template document.
	/// </summary>
	public byte[]? Template { get; set; }

	/// <summary>
	/// Timestamp when the template was created.
	/// </summary>
	public DateTime CreatedAt { get; set; } = DateTime.Now;

	/// <summary>
	/// Timestamp when the template was last updated.
	/// </summary>
	public DateTime UpdatedAt { get; set; } = DateTime.Now;
}
