using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ObbeVia.BO.Common;

namespace ObbeVia.BO;

/// <summary>
/// Einstellungen für die Nachrichtendatei/Nachrichtenliste pro ProgramModule
/// (Healthy = Namensmuster "unauffällig {DatumISO}", Doctors = "Ärzte {DatumISO}").
/// </summary>
public class DocumentSettings : ITypedSettings
{
	/// <summary>
	/// Dokument-/Ablageformat: Nachrichtendatei oder Nachrichtenliste.
	/// Null: noch nicht gewaehlt.
	/// </summary>
	public DocumentOutputType? OutputType { get; set; }
	public DocumentOutputMode OutputMode { get; set; }

	/// <summary>
	/// Dokument/Ablage je Arzt (true) oder eine Datei mit allen Aerzten zusammen (false).
	/// </summary>
	public bool EPostCombinePerDoctor { get; set; }
	public string OutputFolder { get; set; }
	public string OutputFileName { get; set; }
	public DocumentSorting Sorting { get; set; }

	/// <summary>
	/// Vorlage des Dokuments. Nicht mit EF gemappt.
	/// </summary>
	[NotMapped]
	public byte[]? Template { get; set; }

	/// <summary>
	/// Listen-Vorlage fuer den Dokument-Typ "Nachrichtenliste". Nicht mit EF gemappt.
	/// </summary>
	[NotMapped]
	public byte[]? ListTemplate { get; set; }
	[NotMapped]
	public string? GeneralError { get; set; }

	public DocumentSettings(ProgramModule settingsType)
	{
		SettingsType = settingsType;
		OutputFolder = "";
		// "{DatumISO}" stays a literal placeholder here; any module without a case, including
		// unknown values, gets the bare placeholder as file name.
		OutputFileName = settingsType switch
		{
			ProgramModule.Healthy => "unauffällig {DatumISO}",
			ProgramModule.Abnormal => "auffällig {DatumISO}",
			ProgramModule.Doctors => "Ärzte {DatumISO}",
			_ => "{DatumISO}"
		};
		// Not mapped, so any error text set here is lost once the entity is saved and loaded
		// again.
		GeneralError = string.Empty;
	}

	[Key]
	public int DocumentSettingsId { get; set; }

	public ProgramModule SettingsType { get; set; }

	[JsonIgnore]
	public int SettingsId { get; set; }

	[JsonIgnore]
	public Settings? Settings { get; set; }
}
