/*
 * Per-module mailing configuration (reply address, subject and body texts, PDF options and
 * test-mode routing), tied to one ProgramModule through SettingsType and to its parent Settings
 * through SettingsId. The constructor presets a German subject only for Healthy and Doctors, so
 * any other module starts with an empty Subject that its Required attribute rejects until one is
 * entered.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ObbeVia.BO.Common;

namespace ObbeVia.BO;

/// <summary>
/// Mailing-Einstellungen pro ProgramModule.
/// </summary>
public class MailingSettings : ITypedSettings
{
	[Required(ErrorMessage = "Bitte geben Sie eine Antwortadresse an.")]
	public string ReplyToAddress { get; set; } = "";
	public string ToFieldFilter { get; set; } = "";
	public string FromName { get; set; } = "";

	[Required(ErrorMessage = "Bitte geben Sie einen Betreff für die E-Mail an.")]
	public string Subject { get; set; } = string.Empty;

	[Required(ErrorMessage = "Bitte prüfen Sie den Nachrichtentext")]
	public string Body { get; set; } = "";

	public string MultipleMailsSubject { get; set; } = "";
	public string MultipleMailsBody { get; set; } = "";
	public bool AttachPDF { get; set; } = true;
	public string PDFStationary { get; set; } = "";
	public bool ProtectPDF { get; set; } = true;
	public string PDFPassword { get; set; } = "";

	/// <summary>
	/// Not mapped by EF, so images are not stored with this row and start as an empty list.
	/// </summary>
	[NotMapped]
	public List<MailContent> Images { get; set; } = new();
	public bool TestMode { get; set; } = true;
	public string TestAddress { get; set; } = "";

	public MailingSettings(ProgramModule settingsType)
	{
		SettingsType = settingsType;

		if (settingsType == ProgramModule.Healthy)
			Subject = "Benachrichtigung zu Ihrer Mammographie-Screeninguntersuchung";
		else if (settingsType == ProgramModule.Doctors)
			Subject = "Ergebnis der Röntgenuntersuchungen Ihrer Patientinnen im Mammographie-Screening Programm";
	}

	[Key]
	public int MailingSettingsId { get; set; }

	public ProgramModule SettingsType { get; set; }

	/// <summary>
	/// Hidden from JSON so that serializing Settings does not loop through MailingSettingsList back
	/// into Settings.
	/// </summary>
	[JsonIgnore]
	public int SettingsId { get; set; }

	[JsonIgnore]
	public Settings? Settings { get; set; }

	/// <summary>
	/// True: Nachricht als reiner Text verschicken.
	/// </summary>
	public bool TextOnly { get; set; }

	/// <summary>
	/// Versandart der Nachrichten. Null: noch nicht gewaehlt.
	/// </summary>
	public MailSendingMode? MailSendingMode { get; set; }
}
