using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ObbeVia.BO.Doctors;

public class Doctor
{
	/// <summary>
	/// "Arzt" hash (normalized).
	/// </summary>
	[Key]
	public string NormalizedHash { get; set; } = string.Empty;
	/// <summary>
	/// Exam headers, for comparison: ME-Name, HA- and FA- prefixed columns.
	/// </summary>
	public DoctorType Type { get; set; }
	/// <summary>
	/// Zulässige Adresse.
	/// </summary>
	public DoctorAddress Address { get; set; } = new();
	/// <summary>
	/// Zulässige Adresse, die für den Vergleich vorbereitet wird (im Gegensatz zu <see cref="Address"/> durch die Analyse-Funktion verändert wird).
	/// </summary>
	public DoctorAddress AddressNormalized { get; set; } = new();
	/// <summary>
	/// KIM Adresse.
	/// </summary>
	public string KimAddress { get; set; } = string.Empty;
	/// <summary>
	/// Lebenslange Arztnummer (LANR).
	/// </summary>
	public string Lanr { get; set; } = string.Empty;
	/// <summary>
	/// Betriebsstättennummer (BSNR).
	/// </summary>
	public string Bsnr { get; set; } = string.Empty;
	/// <summary>
	/// Kann kein versendbares KIM-Postfach aufgelöst werden (<see langword="true" />),
	/// wird der Arzt nicht per E-Mail versendet, sondern an die Druckstraße übergeben –
	/// unabhängig von der konfigurierten Versandoption.
	/// </summary>
	public bool ExcludeFromKim { get; set; }
	/// <summary>
	/// Begründung, warum die KIM-Adresse dieses Arztes nicht verwendet werden kann.
	/// </summary>
	public string? KimAddressFailureReason { get; set; }
	/// <summary>
	/// Anzahl der (Roh-)Datensätze, in denen der Arzt vorkommt.
	/// Wird durch Laden der Daten ermittelt.
	/// Muss nicht identisch mit den Anzahl der Zeilen im Export sein.
	/// Zur Auswertung der Bereinigung.
	/// </summary>
	[NotMapped]
	public int ExamsCount { get; set; }
	/// <summary>
	/// Anzahl der zugehörigen Nicht-Kanonischen-Ärzte.
	/// Wird durch Laden der Daten ermittelt.
	/// Zur Auswertung der Bereinigung.
	/// </summary>
	[NotMapped]
	public int AliasCount { get; set; }
	/// <summary>
	/// Anzahl der Imports, die diesen Arzt enthalten.
	/// Wird durch Laden der Daten ermittelt.
	/// </summary>
	[NotMapped]
	public int ImportsCount { get; set; }
	/// <summary>
	/// Die für den Arzt konfigurierte Versendeoption.
	/// </summary>
	public MailSendingMode? MailSendingMode { get; set; }
	/// <summary>
	/// Die Versendeoption für die Ausgabe der PDFs.
	/// </summary>
	public DocumentOutputMode? OutputMode { get; set; }
	/// <summary>
	/// Der aktuelle Versendestatus.
	/// </summary>
	public SendStates SendState { get; set; }
	/// <summary>
	/// Versendung, die sich aus den Exams ergibt. Also Mailing, wenn die KimAddress eine gültige
	/// Adresse ist, sonst Printing.
	/// </summary>
	[NotMapped]
	[JsonIgnore]
	public SendStates PendingSendState =>
		!ExcludeFromKim && !string.IsNullOrWhiteSpace(KimAddress)
			? SendStates.Mailing
			: SendStates.Printing;
	/// <summary>
	/// Die offene (noch nicht beendete) Versendung nach Kanal – also der Weg, auf dem der
	/// Arzt gerade versendet wird beziehungsweise versendet werden sollte.
	/// </summary>
	[NotMapped]
	[JsonIgnore]
	public SendStates? OpenSendChannel =>
		SendCsvImportIds.Length == 0 ? null : SendState switch
		{
			SendStates.Mailing => SendStates.Mailing,
			SendStates.FailedMail or SendStates.ReturnedMail or SendStates.Printing
				=> SendStates.Printing,
			_ => null
		};
	/// <summary>
	/// Versendung vormerken: Ohne Status oder bei <see cref="SendStates.ReturnedPrint"/> bleibt
	/// der Status unverändert. Sonst wird <see cref="SendStates.Mailing"/> gesetzt, wenn die
	/// KIM-Adresse gültig ist und der Arzt bereits per Mail versendet wird bzw. wurde
	/// (<see cref="SendStates.Mailing"/> / <see cref="SendStates.Mailed"/>), andernfalls
	/// <see cref="SendStates.Printing"/>.
	/// </summary>
	public void MarkPendingForSend()
	{
		// Default state (no status) and ReturnedPrint are never overwritten by marking.
		if (SendState == default || SendState == SendStates.ReturnedPrint)
		{
			return;
		}
		// Only a doctor that is already Mailing or Mailed stays on mail; every other state, even
		// with a valid KIM address, is switched to Printing.
		SendState = !ExcludeFromKim && !string.IsNullOrWhiteSpace(KimAddress) && SendState is (SendStates.Mailed or SendStates.Mailing)
			? SendStates.Mailing
			: SendStates.Printing;
	}
	/// <summary>
	/// Offene Versendung beenden: Fehlt für einen der <see cref="SendCsvImportIds">CSV-Imports</see>
	/// ein Versendprotokoll, wird der Status auf <see cref="SendStates.NotSending"/> gesetzt.
	/// Andernfalls wird der Status der jüngsten dokumentierten Versendung übernommen und die
	/// offenen Imports werden geleert.
	/// </summary>
	/// <returns>
	/// <see langword="true"/>, wenn eine offene Versendung vorlag; ansonsten <see langword="false"/>.
	/// </returns>
	public bool TryMarkNotSending(Func<int, DateTime?>? importDate = null)
	{
		if (SendCsvImportIds.Length == 0)
		{
			return false;
		}
		// Logs without an import ID cannot document any import and are ignored.
		var documentedImportIds = SendLogs.Where(l => l.CsvImportID.HasValue).Select(l => l.CsvImportID!.Value).ToHashSet();
		if (SendCsvImportIds.Any(id => !documentedImportIds.Contains(id)))
		{
			// SendCsvImportIds is left in place here, unlike the fully documented path below,
			// which clears it.
			SendState = SendStates.NotSending;
			return true;
		}
		var newestLog = SendLogs
			.Where(l => l.CsvImportID.HasValue)
			.OrderByDescending(l => importDate?.Invoke(l.CsvImportID!.Value) ?? DateTime.MinValue)
			.ThenByDescending(l => l.CsvImportID!.Value)
			.ThenByDescending(l => l.SendDateTime ?? DateTime.MinValue)
			.ThenByDescending(l => l.SendLogID)
			.FirstOrDefault();
		SendState = newestLog?.SendState ?? SendStates.NotSending;
		SendCsvImportIds = [];
		return true;
	}

	/// <summary>
	/// Versendung aus einem bestimmten Import zurücknehmen: der Import wird aus
	/// <see cref="SendCsvImportIds"/> entfernt. Ist danach noch eine Versendung
	/// aus einem anderen Import offen, wird der Arzt erneut vorgemerkt
	/// (<see cref="MarkPendingForSend"/>). Andernfalls ergibt sich der Status aus der
	/// jüngsten Versendung des neuesten Imports.
	/// </summary>
	public bool TryCancelImportSend(int csvImportId, Func<int, DateTime?>? importDate = null)
	{
		if (!SendCsvImportIds.Contains(csvImportId))
		{
			return false;
		}
		// Every copy of the ID is removed, so duplicate entries cannot leave the import open.
		SendCsvImportIds = SendCsvImportIds.Where(id => id != csvImportId).ToArray();
		if (SendCsvImportIds.Length > 0)
		{
			// Der Arzt wird noch von anderen Imports versendet.
			MarkPendingForSend();
			return true;
		}
		// Keine offene Versendung mehr: Status aus der jüngsten Versendung ermitteln.
		SendState = GetNewestImportSendState(importDate);
		return true;
	}

	private SendStates GetNewestImportSendState(Func<int, DateTime?>? importDate)
	{
		// Imports seen only in exams still count, so a newest import that has no log returns
		// NotSending.
		var newestImportId = Exams.Select(e => e.CsvImportID)
			.Concat(SendLogs.Where(l => l.CsvImportID.HasValue).Select(l => l.CsvImportID!.Value))
			.Distinct()
			.OrderByDescending(id => importDate?.Invoke(id) ?? DateTime.MinValue)
			.ThenByDescending(id => id)
			.Cast<int?>()
			.FirstOrDefault();
		if (!newestImportId.HasValue)
		{
			return SendStates.NotSending;
		}
		var newestLog = SendLogs
			.Where(l => l.CsvImportID == newestImportId)
			.OrderByDescending(l => l.SendDateTime ?? DateTime.MinValue)
			.ThenByDescending(l => l.SendLogID)
			.FirstOrDefault();
		return newestLog?.SendState ?? SendStates.NotSending;
	}
	/// <summary>
	/// Canonical "Arzt" (normalized).
	/// </summary>
	/// <remarks>
	/// Wird verwendet um den Teilnehmern ggf. falsch zugeordnete "Ärzte" zu finden.
	/// Er referenziert, wenn er nicht sich selbst entspricht, auf einen "Arzt" <see cref="CanonicalDoctor"></see>, in <see cref="CanonicalDoctorNormalizedHash"></see> wird gespeichert, auf welchen.
	/// </remarks>
	public string? CanonicalDoctorNormalizedHash { get; set; }
	/// <summary>
	/// Canonical "Arzt".
	/// </summary>
	/// <remarks>
	/// Wird verwendet um den Teilnehmern ggf. falsch zugeordnete "Ärzte" zu finden.
	/// Er referenziert, wenn er nicht sich selbst entspricht, auf einen "Arzt" <see cref="CanonicalDoctor"></see>, in <see cref="CanonicalDoctorNormalizedHash"></see> wird gespeichert, auf welchen.
	/// </remarks>
	public Doctor? CanonicalDoctor { get; set; }
	/// <summary>
	/// Benutzte Roh-Daten
	/// </summary>
	[JsonIgnore]
	public List<BaseExam> Exams { get; set; } = [];
	/// <summary>
	/// CSV-Imports, die diesen Arzt enthalten.
	/// </summary>
	[NotMapped]
	public int[] ImportIds { get; set; } = [];
	/// <summary>
	/// CSV-Imports, aus denen die aktuell offene (noch nicht beendete) Versendung des
	/// Arztes hervorgeht. Erst mit einem Versendprotokoll gilt die Versendung als
	/// begonnen: vorher ist der Arzt nur vorgemerkt.
	/// </summary>
	public int[] SendCsvImportIds { get; set; } = [];
	/// <summary>
	/// Versendprotokoll
	/// </summary>
	public List<SendLog> SendLogs { get; set; } = [];
	/// <summary>
	/// Alle Nicht-Kanonischen "Ärzte" zu diesem Kanonischen "Arzt".
	/// </summary>
	public List<Doctor> AliasAddresses { get; set; } = [];
	/// <summary>
	/// Das Ergebnis des LDAP-Abgleichs
	/// </summary>
	public List<LdapResult> LdapResults { get; set; } = [];
	/// <summary>
	/// Die als ungültig markierten KIM-Adressen.
	/// </summary>
	public List<KimAddressInvalidEntry> InvalidKimAddresses { get; set; } = [];
	/// <summary>
	/// Local time, set when the instance is created; nothing shown here updates it.
	/// </summary>
	public DateTime LastUpdateDateTime { get; set; } = DateTime.Now;

}
