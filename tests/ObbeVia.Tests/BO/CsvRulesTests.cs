/*
 * Checks the CSV row validators, the variant selection, the doctor import maps, the raw CSV parser
 * and doctor address hashing. Validate builds one validation context from a semicolon header and
 * row and returns only the error property names. Those names are keys for the whole file, the row
 * or a single cell. The MammaSoft header comes from the import map, without the columns marked
 * optional by a leading question mark.
 */
using System.Text;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Validators.Csv;

namespace ObbeVia.Tests.BO;

public class CsvRulesTests
{
	private static List<string> Validate(CsvFileVariant variant, string header, string row)
	{
		// Splitting on ';' cuts an entity such as &#252; at its semicolon; MergeSplitEntities
		// joins the pieces back before validation.
		var result = CsvRowValidatorFactory.Create(variant).Validate(new CsvRowValidationContext
		{
			Header = header.Split(';'),
			Row = new StringArrayCsvRow(CsvNumericEntity.MergeSplitEntities(row.Split(';'))),
			Variant = variant
		});
		return result.Errors.Select(e => e.PropertyName).ToList();
	}

	private static string MammaSoftHeader => string.Join(';', ExamCsvMapsHeaders("MammaSoftExam"));

	private static IEnumerable<string> ExamCsvMapsHeaders(string map) =>
		ObbeVia.BO.Healthy.ExamCsvMaps.CsvMaps[map]!.Values.Where(h => !h.StartsWith('?'));

	[Fact]
	public void MammaSoftRow_WithValidValues_Passes_AndBadPlzIsReportedOnItsCell()
	{
		var header = MammaSoftHeader.Split(';');
		// Every cell starts empty and only two fields are set, yet the row passes, so the other
		// columns accept empty values.
		var cells = header.Select(_ => "").ToArray();
		cells[Array.IndexOf(header, "PLZ")] = "12345";
		cells[Array.IndexOf(header, "Erstbefund")] = "4A";
		Assert.Empty(Validate(CsvFileVariant.MammaSoftHealthy, MammaSoftHeader, string.Join(';', cells)));

		// A four-digit PLZ fails, and the error key carries the PLZ column's index.
		cells[Array.IndexOf(header, "PLZ")] = "1234";
		Assert.Equal([CsvRowValidationContext.CellErrorKey(Array.IndexOf(header, "PLZ"))], Validate(CsvFileVariant.MammaSoftHealthy, MammaSoftHeader, string.Join(';', cells)));
	}

	[Fact]
	public void QuadeNoRow_ReportsMissingColumnOnFile_ShortRowOnRow_AndEmptyCaseNumberOnCell()
	{
		const string header = "Screeningfallnummer;TeilnehmerinTitel;TeilnehmerinVornamen;TeilnehmerinNachname;TeilnehmerinStrasseHausnummer;TeilnehmerinAnschriftenzusatz;TeilnehmerinPLZ;TeilnehmerinOrt;AufnahmeDatum";
		// The header misses a column the variant requires (file error). The row has 8 cells for 9
		// header names (row error). Its first cell, the case number, is empty (cell:0).
		var errors = Validate(CsvFileVariant.QuadeNoHealthy, header, ";;Eva;Muster;Weg 1;;12345;Stadt");
		Assert.Contains(CsvRowValidationContext.FileErrorKey, errors);
		Assert.Contains(CsvRowValidationContext.RowErrorKey, errors);
		Assert.Contains("cell:0", errors);
	}

	[Fact]
	public void NumericEntity_IsReportedInAnyCell()
	{
		// Even the Unknown variant flags a numeric entity: the merged cell at index 1 is reported.
		var errors = Validate(CsvFileVariant.Unknown, "A;B", "x;M&#252;ller");
		Assert.Equal(["cell:1"], errors);
	}

	[Fact]
	public void VariantResolution_FollowsScreeningSystemModuleAndGrouping()
	{
		// With MammaSoft the Healthy variant is chosen even for the Doctors module; QuadeNo with
		// grouping gives the grouped doctors variant, and an empty system with the Abnormal module
		// gives the QuadeNo abnormal variant.
		Assert.Equal(CsvFileVariant.MammaSoftHealthy, CsvRowValidatorFactory.ResolveVariant("MammaSoft", ProgramModule.Doctors, true));
		Assert.Equal(CsvFileVariant.QuadeNoDoctorsGrouped, CsvRowValidatorFactory.ResolveVariant("QuadeNo", ProgramModule.Doctors, true));
		Assert.Equal(CsvFileVariant.QuadeNoAbnormal, CsvRowValidatorFactory.ResolveVariant("", ProgramModule.Abnormal, false));
	}

	[Fact]
	public void QuadeNoDoctorMaps_MarkOnlyGewebedichteOptional_AndGroupedDetectionReadsHeader()
	{
		Assert.Equal("?Gewebedichte", QuadeNoDoctorCsvMaps.Maps["QuadeNoDoctorsSimple"]["Gewebedichte"]);
		Assert.DoesNotContain(QuadeNoDoctorCsvMaps.Maps["QuadeNoDoctorsGrouped"].Values, h => h.StartsWith('?'));
		// Every map key must name a property of the import row, so renaming a property without its
		// map key fails here.
		Assert.All(QuadeNoDoctorCsvMaps.Maps.Values.SelectMany(m => m.Keys), k => Assert.NotNull(typeof(QuadeNoDoctorImportRow).GetProperty(k)));

		// The header line ends in '#', and the file counts as grouped even though a quoted cell
		// below spans a line break.
		using var grouped = new MemoryStream(Encoding.UTF8.GetBytes("ArztPLZ;Alle Teilnehmerinnen des Arztes#\r\n12345;\"a\r\nb\"#\r\n"));
		Assert.True(RawCsvParser.IsGroupedQuadeNoDoctors(grouped, Encoding.UTF8));
	}

	[Fact]
	public void RawParser_SplitsRows_KeepsQuotedBreaksOfGroupedFiles_AndMergesSplitEntities()
	{
		// The blank line is dropped, leaving two data rows, and the longest row with 4 cells sets
		// MaxColumnCount.
		using var plain = new MemoryStream(Encoding.UTF8.GetBytes("A;B;C\r\n1;M&#252;ller;3\n\n4;5;6;7\n"));
		var doc = RawCsvParser.Parse(plain, Encoding.UTF8);
		Assert.Equal(["A", "B", "C"], doc.Header);
		Assert.Equal(2, doc.Rows.Count);
		Assert.Equal(4, doc.MaxColumnCount);

		using var grouped = new MemoryStream(Encoding.UTF8.GetBytes("ArztPLZ;Alle#\r\n12345;\"a\r\nb\"#\r\n"));
		// stripGroupedTerminator removes the trailing '#' of each line, and the quoted line break
		// stays inside the cell together with its quotes.
		var g = RawCsvParser.Parse(grouped, Encoding.UTF8, stripGroupedTerminator: true);
		Assert.Equal(["ArztPLZ", "Alle"], g.Header);
		Assert.Equal("\"a\r\nb\"", Assert.Single(g.Rows)[1]);
	}

	[Fact]
	public void DoctorAddress_HashIgnoresCaseAndSpacing_CoreHashIgnoresStandort_AndRedundantStandortIsCleared()
	{
		// Hashes of normalized addresses ignore case, leading spaces and doubled spaces, so a and
		// b match.
		var a = new DoctorAddress { Vorname = "Eva", Nachname = "Muster", StrasseHnr = "Weg  1", PLZ = "12345", Ort = "Stadt", StandortName = "Praxis Nord" };
		var b = new DoctorAddress { Vorname = " eva", Nachname = "MUSTER", StrasseHnr = "Weg 1", PLZ = "12345", Ort = "Stadt", StandortName = "praxis nord" };
		Assert.Equal(a.ToNormalized().BuildHash(), b.ToNormalized().BuildHash());
		b.StandortName = "";
		// The full hash includes the location name, so clearing it changes the hash, while the
		// core hash leaves it out.
		Assert.NotEqual(a.ToNormalized().BuildHash(), b.ToNormalized().BuildHash());
		Assert.Equal(a.ToNormalized().BuildCoreHash(), b.ToNormalized().BuildCoreHash());
		Assert.Equal("", new DoctorAddress().BuildHash());

		// This location name only repeats title, surname and town, so it is cleared; a's location
		// name adds information and stays.
		var redundant = new DoctorAddress { Titel = "Dr.", Nachname = "Muster", Ort = "Stadt", StandortName = "Dr. Muster, Stadt" };
		redundant.ClearStandortNameIfRedundant();
		Assert.Equal("", redundant.StandortName);
		a.ClearStandortNameIfRedundant();
		Assert.Equal("Praxis Nord", a.StandortName);
	}
}
