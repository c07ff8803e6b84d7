/*
 * Support for the Doctors tests. Each test gets a fresh database folder, an app state set to one
 * screening system and a log. The constructor migrates the doctors and config databases before any
 * test body runs. The static makers build the inputs those tests feed in: CSV text in the QuadeNo
 * simple, QuadeNo grouped and MammaSoft layouts, DOCX templates with merge fields and bookmarks,
 * and stored templates. Import runs the upload path and then waits for the KIM search that it
 * starts. PdfText turns a produced PDF back into one line of text so tests can assert on it.
 */
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.EntityFrameworkCore;
using ObbeVia.BL.Common;
using ObbeVia.BL.Doctors;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Healthy;
using ObbeVia.DA;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace ObbeVia.Tests.BL;

/// <summary>
/// A doctor as the CSV makers write him. An empty Standort is what Doctor() matches when no
/// location is given.
/// </summary>
public record Arzt(string Vorname, string Nachname, string Strasse, string Plz, string Ort, string Standort = "");
/// <summary>
/// A participant row. An empty Gewebedichte leaves that cell blank in the simple layout and drops
/// the whole suffix in the grouped layout.
/// </summary>
public record Frau(string Fall, string Vorname, string Nachname, string Gewebedichte = "");

/// <summary>
/// A Doctors test: fresh databases, app state with the given screening system and its log; makers of
/// the CSV files and DOCX templates the tests feed in.
/// </summary>
public abstract class DoctorsTest : IDisposable
{
	/// <summary>
	/// Two doctors whose names and addresses differ in every field, so a test can tell their rows
	/// and letters apart.
	/// </summary>
	protected static readonly Arzt Berg = new("Anna", "Berg", "Hauptstr. 1", "12345", "Musterstadt");
	protected static readonly Arzt Kurz = new("Karl", "Kurz", "Ringweg 7", "54321", "Beispielhausen");

	/// <summary>
	/// Each test instance creates its own database folder, and Dispose removes it again.
	/// </summary>
	protected readonly TestDatabase Db = new();
	protected readonly TestLog Log = new();
	protected readonly TestAppState App;

	/// <summary>
	/// Derived test classes pass "MammaSoft" to switch both the screening system and the encoding
	/// that Import uses.
	/// </summary>
	protected DoctorsTest(string screeningSystem = "QuadeNo")
	{
		// The app state is built over this test's database folder, so the contexts opened below
		// work on fresh databases.
		App = new TestAppState(Db.Folder);
		App.Settings.DatabaseSettings.ScreeningSystem = screeningSystem;
		// The import starts a KIM search of its own: it meets a closed loopback port, no real directory.
		App.Settings.KimSettings = new KimSettings { LdapServer = "127.0.0.1", LdapPort = FreePort.Next(), LdapUseSsl = false, LdapTimeout = 5000, KbvKollegenUse = false };
		// Both databases are migrated up front, so Import, StoreTemplate and the managers find
		// their tables.
		using var doctors = new DoctorsDataDbContext();
		doctors.Database.Migrate();
		using var config = new ConfigDbContext();
		config.Database.Migrate();
	}

	/// <summary>
	/// Virtual so a derived test can release its own resources and then call this.
	/// </summary>
	public virtual void Dispose() => Db.Dispose();

	/// <summary>
	/// Each access builds a new manager over the shared app state, so no manager state carries over
	/// between calls.
	/// </summary>
	protected DoctorsManager Doctors => new(App);
	/// <summary>
	/// Picks the Doctors entry from a per-module settings list. Single throws if there is none or
	/// more than one.
	/// </summary>
	protected T Of<T>(List<T> list) where T : ITypedSettings => list.Single(s => s.SettingsType == ProgramModule.Doctors);

	/// <summary>Imports a doctors file as the upload does and waits for the KIM search it starts.</summary>
	protected async Task<ImportInfo> Import(string csv, string fileName = "aerzte.csv")
	{
		// MammaSoft files are written as Latin-1 and all others as UTF-8, so that umlauts in the
		// test data arrive as the importer reads them.
		var encoding = App.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft" ? Encoding.Latin1 : Encoding.UTF8;
		var info = await new ImportManager(Log, App).ImportExamsFromCsvAsync(fileName, new MemoryStream(encoding.GetBytes(csv)), ProgramModule.Doctors);
		// With a single task, WhenAny completes when that task ends and does not rethrow its
		// failure, so a failed search against the closed port cannot fail the import.
		await Task.WhenAny(KimSearchQueue.EnqueueAsync(Log, App, []));
		return info;
	}

	/// <summary>
	/// Throws unless exactly one doctor has this surname and location. The default "" matches only
	/// doctors stored without a location.
	/// </summary>
	protected async Task<Doctor> Doctor(string nachname, string standort = "") =>
		(await Doctors.GetDoctorsAsync()).Single(d => d.Address.Nachname == nachname && d.Address.StandortName == standort);

	/// <summary>
	/// The header comes first, then one line per row. A column missing from a row's dictionary
	/// gives an empty cell, and lineEnd is added to every line, the header included. For example,
	/// header [A,B], row {A:"1"} and lineEnd "#" give "A;B#\r\n1;#".
	/// </summary>
	protected static string Csv(IEnumerable<string> header, IEnumerable<Dictionary<string, string>> rows, string lineEnd = "") =>
		string.Join("\r\n", rows.Select(r => string.Join(';', header.Select(h => r.GetValueOrDefault(h, ""))) + lineEnd)
			.Prepend(string.Join(';', header) + lineEnd));

	/// <summary>
	/// The doctor columns shared by both QuadeNo layouts. Callers copy this dictionary into a new
	/// one before adding the participant's columns.
	/// </summary>
	private static Dictionary<string, string> ArztColumns(Arzt a) => new()
	{
		["ArztTitel"] = "Dr. med.", ["ArztVornamen"] = a.Vorname, ["ArztNachname"] = a.Nachname,
		["ArztStrasseHausnummer"] = a.Strasse, ["ArztPLZ"] = a.Plz, ["ArztOrt"] = a.Ort, ["Anschriftenzeile1"] = "Praxis"
	};

	/// <summary>
	/// Leading '?' characters are stripped from the mapped column names, so the header carries the
	/// bare names. Every participant gets the same address, birth date, exam date and unit.
	/// </summary>
	protected static string QuadeNoSimple(params (Arzt Arzt, Frau Frau)[] rows) =>
		Csv(QuadeNoDoctorCsvMaps.Maps["QuadeNoDoctorsSimple"].Values.Select(h => h.TrimStart('?')), rows.Select(r => new Dictionary<string, string>(ArztColumns(r.Arzt))
		{
			["Screeningfallnummer"] = r.Frau.Fall, ["TeilnehmerinVornamen"] = r.Frau.Vorname, ["TeilnehmerinNachname"] = r.Frau.Nachname,
			["TeilnehmerinStrasseHausnummer"] = "Weg 1", ["TeilnehmerinPLZ"] = "12345", ["TeilnehmerinOrt"] = "Musterstadt",
			["TeilnehmerinGeburtsdatum"] = "01.02.1960", ["Mammographieeinheit"] = "ME Nord", ["AufnahmeDatum"] = "03.03.2025", ["Gewebedichte"] = r.Frau.Gewebedichte
		}));

	/// <summary>
	/// One line per doctor, with all of his participants in one quoted cell. The entries are
	/// separated by CRLF inside the quotes, so that cell spans several physical lines, and every
	/// line ends with "#".
	/// </summary>
	protected static string QuadeNoGrouped(params (Arzt Arzt, Frau[] Frauen)[] rows) =>
		Csv(QuadeNoDoctorCsvMaps.Maps["QuadeNoDoctorsGrouped"].Values, rows.Select(r => new Dictionary<string, string>(ArztColumns(r.Arzt))
		{
			["Alle Teilnehmerinnen des Arztes"] = "\"" + string.Join("\r\n", r.Frauen.Select(f =>
				$"{f.Vorname} {f.Nachname} (geb.: 01.02.1960), wohnhaft Weg 1, 12345 Musterstadt, aufgenommen am: 03.03.2025 in: ME Nord, Fall-Nr.: {f.Fall}"
				+ (f.Gewebedichte == "" ? "" : ", Gewebedichte: " + f.Gewebedichte))) + "\""
		}), "#");

	/// <summary>A MammaSoft file: per row the participant, her Hausarzt and (optionally) her Facharzt, both asking for the result.</summary>
	protected static string MammaSoft(params (Frau Frau, Arzt Ha, Arzt? Fa)[] rows) =>
		Csv(ExamCsvMaps.CsvMaps["MammaSoftExam"]!.Values, rows.Select(r =>
		{
			// Participant columns with fixed address and dates. Columns the map has but this
			// dictionary lacks are written empty by Csv.
			var row = new Dictionary<string, string>
			{
				["Screening-ID"] = r.Frau.Fall, ["Vorname"] = r.Frau.Vorname, ["Nachname"] = r.Frau.Nachname, ["PLZ"] = "12345", ["Wohnort"] = "Musterstadt",
				["Geburtsdatum"] = "01.02.1960", ["Untersuchungsdatum"] = "03.03.2025", ["ME-Name"] = "ME Nord", ["Erstbefund"] = "1"
			};
			// Hausarzt and Facharzt fill the same columns under the prefixes "HA-" and "FA-". A
			// null Facharzt leaves every "FA-" column empty.
			foreach (var (prefix, a) in new[] { ("HA", r.Ha), ("FA", r.Fa) })
				if (a != null)
					foreach (var (column, value) in new[] { ("Ergebnismitteilung", "1"), ("Titel", "Dr. med."), ("Vorname", a.Vorname), ("Nachname", a.Nachname),
						("Strasse-Hausnummer", a.Strasse), ("PLZ", a.Plz), ("Ort", a.Ort), ("StandortName", a.Standort), ("Anrede-Foermlich", "Sehr geehrte Frau Dr. " + a.Nachname) })
						row[$"{prefix}-{column}"] = value;
			return row;
		}));

	/// <summary>A DOCX template: one paragraph per text; «Name» is a merge field, a leading [Bookmark] wraps the paragraph in that bookmark.</summary>
	protected static byte[] Docx(params string[] paragraphs)
	{
		using var stream = new MemoryStream();
		// The inner using disposes the document, which writes the package into the stream, before
		// ToArray reads it below.
		using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
		{
			var body = new W.Body();
			int id = 0;
			foreach (var text in paragraphs)
			{
				// A leading "[Name]" marks a bookmark. Its match length is cut off the text below,
				// so the brackets never appear in the paragraph.
				var bookmark = Regex.Match(text, @"^\[(\w+)\]");
				var paragraph = new W.Paragraph();
				// Ids count up from 1 across the whole document, so each start/end pair has its
				// own id and the end reuses the same one.
				if (bookmark.Success) paragraph.Append(new W.BookmarkStart { Id = (++id).ToString(), Name = bookmark.Groups[1].Value });
				// The capture group keeps each «Name» in the split output, and empty pieces are
				// dropped. For example, "Hallo «Vorname»!" becomes the run "Hallo ", a field with
				// instruction " MERGEFIELD Vorname " showing «Vorname», and the run "!". Preserve
				// keeps the spaces at the edges of the runs.
				foreach (var part in Regex.Split(text[bookmark.Length..], "(«[^»]+»)").Where(p => p != ""))
					paragraph.Append(part.StartsWith('«')
						? new W.SimpleField(new W.Run(new W.Text(part))) { Instruction = $" MERGEFIELD {part[1..^1]} " }
						: new W.Run(new W.Text(part) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }));
				if (bookmark.Success) paragraph.Append(new W.BookmarkEnd { Id = id.ToString() });
				body.Append(paragraph);
			}
			body.Append(new W.SectionProperties(new W.PageSize { Width = 11906, Height = 16838 },
				new W.PageMargin { Top = 1134, Bottom = 1134, Left = 1134, Right = 1134 }));
			// The main part is added only after the body is complete, with the section properties
			// as the body's last child.
			document.AddMainDocumentPart().Document = new W.Document(body);
		}
		return stream.ToArray();
	}

	/// <summary>Stores a Doctors template as saving the settings does ("default" letter, "listpdf" list).</summary>
	protected static void StoreTemplate(string name, byte[] template)
	{
		using var config = new ConfigDbContext();
		// Stored under the Doctors module with the given name. Tests pass "default" for the letter
		// and "listpdf" for the list.
		config.DocumentTemplateSet.Add(new DocumentTemplate { DocumentType = ProgramModule.Doctors, DocumentName = name, Template = template, UpdatedAt = DateTime.Now });
		config.SaveChanges();
	}

	/// <summary>The text of a PDF (poppler's pdftotext), line breaks folded to spaces.</summary>
	protected static string PdfText(byte[] pdf)
	{
		var file = Path.GetTempFileName();
		File.WriteAllBytes(file, pdf);
		// Needs pdftotext on the PATH. The "-" argument sends the text to standard output instead
		// of a file.
		using var process = Process.Start(new ProcessStartInfo("pdftotext", $"{file} -") { RedirectStandardOutput = true })!;
		// Standard output is read to the end before WaitForExit, so the child cannot stall on a
		// full pipe.
		var text = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		File.Delete(file);
		// Every whitespace run, line breaks included, becomes one space, so assertions can match
		// phrases that wrap across lines.
		return Regex.Replace(text, @"\s+", " ");
	}
}
