using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ObbeVia.BO.Doctors;

/// <summary>
/// Anschrift eines Arztes, wie sie im Import steht (<see cref="Doctor.Address"/>) oder für den
/// Vergleich aufbereitet (<see cref="Doctor.AddressNormalized"/>).
/// </summary>
public class DoctorAddress
{
	public string Titel { get; set; } = string.Empty;
	public string ZwischenTitel { get; set; } = string.Empty;
	public string Vorname { get; set; } = string.Empty;
	public string Nachname { get; set; } = string.Empty;
	public string Namenszusatz { get; set; } = string.Empty;
	public string StandortName { get; set; } = string.Empty;
	public string AnredeKollegial { get; set; } = string.Empty;
	public string AnredeFoermlich { get; set; } = string.Empty;
	public string Telefon { get; set; } = string.Empty;
	public string Fax { get; set; } = string.Empty;
	public string Mail { get; set; } = string.Empty;
	public string StrasseHnr { get; set; } = string.Empty;
	public string PLZ { get; set; } = string.Empty;
	public string Ort { get; set; } = string.Empty;
	public string Geschlecht { get; set; } = string.Empty;
	public string Anschriftenzeile1 { get; set; } = string.Empty;
	public string Anschriftenzeile2 { get; set; } = string.Empty;

	/// <summary>
	/// Leert den Standortnamen, wenn er nur aus Wörtern besteht, die schon in Name oder Anschrift stehen.
	/// </summary>
	public void ClearStandortNameIfRedundant()
	{
		var words = Words(StandortName);
		if (words.Length == 0) return;
		var known = Words(string.Join(' ', Titel, ZwischenTitel, Vorname, Nachname, Namenszusatz, StrasseHnr, PLZ, Ort)).ToHashSet();
		if (words.All(known.Contains)) StandortName = string.Empty;
	}

	/// <summary>
	/// Kopie mit getrimmten, klein geschriebenen Feldern und einfachen Leerzeichen.
	/// </summary>
	public DoctorAddress ToNormalized() => new()
	{
		Titel = Normalize(Titel),
		ZwischenTitel = Normalize(ZwischenTitel),
		Vorname = Normalize(Vorname),
		Nachname = Normalize(Nachname),
		Namenszusatz = Normalize(Namenszusatz),
		StandortName = Normalize(StandortName),
		AnredeKollegial = Normalize(AnredeKollegial),
		AnredeFoermlich = Normalize(AnredeFoermlich),
		Telefon = Normalize(Telefon),
		Fax = Normalize(Fax),
		Mail = Normalize(Mail),
		StrasseHnr = Normalize(StrasseHnr),
		PLZ = Normalize(PLZ),
		Ort = Normalize(Ort),
		Geschlecht = Normalize(Geschlecht),
		Anschriftenzeile1 = Normalize(Anschriftenzeile1),
		Anschriftenzeile2 = Normalize(Anschriftenzeile2)
	};

	/// <summary>
	/// Schlüssel des Arztes aus Name, Standort und Anschrift; leer, wenn diese Felder alle leer sind.
	/// </summary>
	public string BuildHash() => Hash(Titel, ZwischenTitel, Vorname, Nachname, Namenszusatz, StandortName, StrasseHnr, PLZ, Ort);

	/// <summary>
	/// Wie <see cref="BuildHash"/>, aber ohne Standortname.
	/// </summary>
	public string BuildCoreHash() => Hash(Titel, ZwischenTitel, Vorname, Nachname, Namenszusatz, StrasseHnr, PLZ, Ort);

	private static string Hash(params string?[] parts)
	{
		if (parts.All(string.IsNullOrWhiteSpace)) return string.Empty;
		var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(string.Join('|', parts.Select(p => p ?? string.Empty))));
		return Convert.ToHexString(bytes);
	}

	private static string Normalize(string? value) =>
		Regex.Replace(value ?? string.Empty, @"\s+", " ").Trim().ToLowerInvariant();

	private static string[] Words(string? value) =>
		Normalize(value).Split([' ', ',', '.', '-'], StringSplitOptions.RemoveEmptyEntries);
}
