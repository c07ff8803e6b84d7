using FluentValidation;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Healthy;

namespace ObbeVia.BO.Validators.Csv;

/// <summary>
/// Required header names per csv map (values without leading '?').
/// </summary>
internal static class CsvRequiredColumns
{
	/// <summary>
	/// A leading '?' marks an optional column; those are left out, and every other header value
	/// must be present.
	/// </summary>
	public static List<string> FromMap(IReadOnlyDictionary<string, string> map) =>
		map.Values
			.Where(static h => !h.StartsWith("?", StringComparison.Ordinal))
			.ToList();

	/// <summary>
	/// The lookups throw KeyNotFoundException if a map name is missing, which happens when the
	/// validator is built.
	/// </summary>
	public static List<string> MammaSoft() => FromMap(ExamCsvMaps.CsvMaps["MammaSoftExam"]);
	public static List<string> QuadeNoHealthy() => FromMap(ExamCsvMaps.CsvMaps["QuadeNoExamHealthy"]);
	public static List<string> QuadeNoDoctorsSimple() => FromMap(QuadeNoDoctorCsvMaps.Maps["QuadeNoDoctorsSimple"]);
	public static List<string> QuadeNoDoctorsGrouped() => FromMap(QuadeNoDoctorCsvMaps.Maps["QuadeNoDoctorsGrouped"]);
}

/// <summary>
/// MammaSoft exam CSV (healthy/abnormal file variants).
/// </summary>
public sealed class MammaSoftRowValidator : CsvRowValidatorBase
{
	public MammaSoftRowValidator()
	{
		RequireColumns(CsvRequiredColumns.MammaSoft());
		ColumnCountMatchesHeader();
		Plz5Digits("PLZ");
		Plz5Digits("HA-PLZ");
		Plz5Digits("FA-PLZ");
		DateDdMmYyyy("Geburtsdatum");
		DateDdMmYyyy("Untersuchungsdatum");
		DateDdMmYyyyOptionalTime("Abklärungstermin");
		BiradsOrEmpty("Erstbefund");
		BiradsOrEmpty("Zweitbefund");
		BiradsOrEmpty("Supervision");
		BiradsOrEmpty("Konsensuskonferenz");
		// Only "0" or "1" are accepted when the field is not empty.
		OneOfOrEmpty("HA-Ergebnismitteilung", new[] { "0", "1" });
		OneOfOrEmpty("FA-Ergebnismitteilung", new[] { "0", "1" });
	}
}

/// <summary>
/// QuadeNo healthy/abnormal exam CSV (same header set).
/// </summary>
public sealed class QuadeNoHealthyRowValidator : CsvRowValidatorBase
{
	public QuadeNoHealthyRowValidator()
	{
		RequireColumns(CsvRequiredColumns.QuadeNoHealthy());
		ColumnCountMatchesHeader();
		NotEmpty("Screeningfallnummer");
		Plz5Digits("TeilnehmerinPLZ");
		DateDdMmYyyy("AufnahmeDatum");
	}
}

/// <summary>
/// QuadeNo doctors CSV flat variant (TeilnehmerinPLZ first column).
/// </summary>
public sealed class QuadeNoDoctorsSimpleRowValidator : CsvRowValidatorBase
{
	public QuadeNoDoctorsSimpleRowValidator()
	{
		RequireColumns(CsvRequiredColumns.QuadeNoDoctorsSimple());
		ColumnCountMatchesHeader();
		Plz5Digits("TeilnehmerinPLZ");
		Plz5Digits("ArztPLZ");
		DateDdMmYyyy("TeilnehmerinGeburtsdatum");
		DateDdMmYyyy("AufnahmeDatum");
	}
}

/// <summary>
/// QuadeNo doctors CSV grouped variant (ArztPLZ first column).
/// </summary>
public sealed class QuadeNoDoctorsGroupedRowValidator : CsvRowValidatorBase
{
	public QuadeNoDoctorsGroupedRowValidator()
	{
		RequireColumns(CsvRequiredColumns.QuadeNoDoctorsGrouped());
		ColumnCountMatchesHeader();
		Plz5Digits("ArztPLZ");
	}
}

/// <summary>
/// Fallback validator that only checks the column count.
/// </summary>
public sealed class GenericRowValidator : CsvRowValidatorBase
{
	public GenericRowValidator()
	{
		ColumnCountMatchesHeader();
	}
}

/// <summary>
/// Maps settings + module to the correct row validator.
/// </summary>
public static class CsvRowValidatorFactory
{
	/// <summary>
	/// Healthy and abnormal files of each system share one validator because their header sets are
	/// the same.
	/// </summary>
	public static IValidator<CsvRowValidationContext> Create(CsvFileVariant variant) =>
		variant switch
		{
			CsvFileVariant.MammaSoftHealthy => new MammaSoftRowValidator(),
			CsvFileVariant.MammaSoftAbnormal => new MammaSoftRowValidator(),
			CsvFileVariant.QuadeNoHealthy => new QuadeNoHealthyRowValidator(),
			CsvFileVariant.QuadeNoAbnormal => new QuadeNoHealthyRowValidator(),
			CsvFileVariant.QuadeNoDoctorsSimple => new QuadeNoDoctorsSimpleRowValidator(),
			CsvFileVariant.QuadeNoDoctorsGrouped => new QuadeNoDoctorsGroupedRowValidator(),
			_ => new GenericRowValidator(),
		};

	/// <summary>
	/// Any screening system other than "MammaSoft", including an empty one, is treated as QuadeNo;
	/// MammaSoft ignores the doctors flag and the Doctors module maps to the healthy variant.
	/// </summary>
	public static CsvFileVariant ResolveVariant(string screeningSystem, ProgramModule module, bool groupedQuadeNoDoctors) =>
		screeningSystem switch
		{
			"MammaSoft" => module == ProgramModule.Abnormal
				? CsvFileVariant.MammaSoftAbnormal
				: CsvFileVariant.MammaSoftHealthy,
			_ => module switch
			{
				ProgramModule.Abnormal => CsvFileVariant.QuadeNoAbnormal,
				ProgramModule.Doctors => groupedQuadeNoDoctors
					? CsvFileVariant.QuadeNoDoctorsGrouped
					: CsvFileVariant.QuadeNoDoctorsSimple,
				_ => CsvFileVariant.QuadeNoHealthy,
			},
		};
}

/// <summary>
/// FluentValidation context for one CSV data row.
/// </summary>
public sealed class CsvRowValidationContext
{
	/// <summary>
	/// No initialiser, so this is null unless set in the object initialiser.
	/// </summary>
	public ICsvRow Row { get; init; }
	public CsvFileVariant Variant { get; init; }
	public IReadOnlyList<string> Header { get; init; } = Array.Empty<string>();

	/// <summary>
	/// Property names of the failures: the whole file, the whole row, or one cell ("cell:" + column index).
	/// </summary>
	public const string FileErrorKey = "file";
	public const string RowErrorKey = "row";
	public static string CellErrorKey(int columnIndex) => "cell:" + columnIndex;
}
