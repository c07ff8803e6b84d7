namespace ObbeVia.BO.Doctors;

/// <summary>
/// Spaltenzuordnung (Property -> CSV-Kopf) der QuadeNo-Ärztedateien; ein '?' markiert eine optionale Spalte.
/// </summary>
public static class QuadeNoDoctorCsvMaps
{
	/// <summary>
	/// Shared by both maps. Each entry is both the property name and the CSV header, because Map
	/// pairs every column with itself.
	/// </summary>
	private static readonly string[] DoctorColumns =
	[
		"Anschriftenzeile1", "Anschriftenzeile2", "ArztTitel", "ArztZwischenTitel", "ArztGeschlecht",
		"ArztNachname", "ArztVornamen", "ArztStrasseHausnummer", "ArztPLZ", "ArztOrt"
	];

	private static readonly string[] ParticipantColumns =
	[
		"Screeningfallnummer", "TeilnehmerinTitel", "TeilnehmerinVornamen", "TeilnehmerinNachname",
		"TeilnehmerinStrasseHausnummer", "TeilnehmerinAnschriftenzusatz", "TeilnehmerinPLZ", "TeilnehmerinOrt",
		"TeilnehmerinGeburtsdatum", "Mammographieeinheit", "AufnahmeDatum"
	];

	/// <summary>
	/// The simple map ends with Gewebedichte as an optional column. The grouped map's
	/// AlleTeilnehmerinnen header is the same marker that IsGroupedQuadeNoDoctors looks for.
	/// </summary>
	public static Dictionary<string, Dictionary<string, string>> Maps { get; } = new()
	{
		["QuadeNoDoctorsSimple"] = Map(ParticipantColumns.Concat(DoctorColumns), "Gewebedichte", "?Gewebedichte"),
		["QuadeNoDoctorsGrouped"] = Map(DoctorColumns, "AlleTeilnehmerinnen", "Alle Teilnehmerinnen des Arztes")
	};

	private static Dictionary<string, string> Map(IEnumerable<string> columns, string lastProperty, string lastHeader)
	{
		// ToDictionary throws ArgumentException if a column name occurs twice.
		var map = columns.ToDictionary(c => c);
		// The indexer adds the entry, or overwrites it if lastProperty is already among the
		// columns.
		map[lastProperty] = lastHeader;
		return map;
	}
}

/// <summary>
/// Eine Zeile der QuadeNo-Ärztedatei (einfach: eine Teilnehmerin je Zeile; gruppiert: alle Teilnehmerinnen in <see cref="AlleTeilnehmerinnen"/>).
/// </summary>
public class QuadeNoDoctorImportRow
{
	public string? Screeningfallnummer { get; set; }
	public string? TeilnehmerinTitel { get; set; }
	public string? TeilnehmerinVornamen { get; set; }
	public string? TeilnehmerinNachname { get; set; }
	public string? TeilnehmerinStrasseHausnummer { get; set; }
	public string? TeilnehmerinAnschriftenzusatz { get; set; }
	public string? TeilnehmerinPLZ { get; set; }
	public string? TeilnehmerinOrt { get; set; }
	public DateOnly? TeilnehmerinGeburtsdatum { get; set; }
	public string? Mammographieeinheit { get; set; }
	public DateOnly? AufnahmeDatum { get; set; }
	public string? Gewebedichte { get; set; }
	public string Anschriftenzeile1 { get; set; } = string.Empty;
	public string Anschriftenzeile2 { get; set; } = string.Empty;
	public string ArztTitel { get; set; } = string.Empty;
	public string ArztZwischenTitel { get; set; } = string.Empty;
	public string ArztGeschlecht { get; set; } = string.Empty;
	public string ArztNachname { get; set; } = string.Empty;
	public string ArztVornamen { get; set; } = string.Empty;
	public string ArztStrasseHausnummer { get; set; } = string.Empty;
	public string ArztPLZ { get; set; } = string.Empty;
	public string ArztOrt { get; set; } = string.Empty;
	public string? AlleTeilnehmerinnen { get; set; }
}
