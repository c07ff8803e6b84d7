/*
 * Tests for the Healthy output path on a fresh database per test. A print run writes a CSV and a
 * merged PDF and marks exams printed. The licence check refuses print runs until the licence is
 * granted. The preview picks a sample participant and bookmark blocks by mode. The e-post
 * recipient zone is placed into a letter. Setup reuses Start, QRow, Csv and QuadeNoHeader from
 * HealthyImportTests. Template builds the DOCX inputs, and PdfText reads the results back.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using ObbeVia.BL.Common;
using ObbeVia.BL.Healthy;
using ObbeVia.BO;
using ObbeVia.DA;
using static ObbeVia.Tests.BL.HealthyImportTests;

namespace ObbeVia.Tests.BL;

/// <summary>Healthy print run, preview PDF and the licence gate, as the controller calls them.</summary>
public class HealthyDocumentTests : IDisposable
{
	private readonly TestDatabase _db = new();
	private readonly TestLog _log = new();
	private readonly TestAppState _state;
	/// <summary>
	/// The print run writes here, and the refusal test checks that this folder is never created.
	/// </summary>
	private string OutFolder => Path.Combine(_db.Folder, "druck");

	public HealthyDocumentTests()
	{
		_state = new TestAppState(_db.Folder);
		_state.Settings.DatabaseSettings.SendTelemetry = false;
	}

	public void Dispose() => _db.Dispose();

	/// <summary>A DOCX: one paragraph per entry, «Name» becomes a MERGEFIELD; a named entry is wrapped in that bookmark.</summary>
	internal static byte[] Template(params (string? Bookmark, string Text)[] paragraphs)
	{
		// Bookmark ids are the paragraph index, so each bookmarked paragraph has a unique id
		// without a counter.
		using var ms = new MemoryStream();
		using (var doc = WordprocessingDocument.Create(ms, WordprocessingDocumentType.Document))
		{
			var body = new Body();
			foreach (var (mark, text, id) in paragraphs.Select((p, i) => (p.Bookmark, p.Text, i.ToString())))
			{
				var p = body.AppendChild(new Paragraph());
				if (mark != null) p.Append(new BookmarkStart { Id = id, Name = mark });
				// Splitting on a capture group yields text and field names in turn: even indexes
				// are text and odd indexes are names. For example, "Sehr geehrte
				// «TeilnehmerinTitel» «TeilnehmerinNachname»," gives ["Sehr geehrte ",
				// "TeilnehmerinTitel", " ", "TeilnehmerinNachname", ","]. Only \w names match, and
				// the fields carry no result text.
				foreach (var (part, i) in Regex.Split(text, "«(\\w+)»").Select((s, i) => (s, i)))
					p.Append(i % 2 == 0 ? new Run(new Text(part) { Space = SpaceProcessingModeValues.Preserve }) : new SimpleField { Instruction = $" MERGEFIELD {part} " });
				if (mark != null) p.Append(new BookmarkEnd { Id = id });
			}
			body.Append(new SectionProperties());
			doc.AddMainDocumentPart().Document = new Document(body);
		}
		// Read only after the using block has disposed the document, which writes its package into
		// the stream.
		return ms.ToArray();
	}

	internal static string PdfText(byte[] pdf)
	{
		var file = Path.GetTempFileName();
		File.WriteAllBytes(file, pdf);
		// -layout keeps the page's column positions. Unlike the Doctors helper, whitespace is not
		// folded, so expected phrases must lie on one line.
		using var p = Process.Start(new ProcessStartInfo("pdftotext", ["-layout", file, "-"]) { RedirectStandardOutput = true })!;
		var text = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		File.Delete(file);
		return text;
	}

	/// <summary>QuadeNo settings, the Healthy "default" template where SaveSettings keeps it, and two letters imported.</summary>
	private async Task Prepare(DocumentOutputType output)
	{
		// Start sets QuadeNo and loads the settings, which migrates the databases and fills the
		// per-module settings list used on the next line.
		var import = await Start(_state, _log, "QuadeNo");
		var doc = _state.Settings.DocumentSettingsList.Single(d => d.SettingsType == ProgramModule.Healthy);
		doc.OutputType = output;
		doc.OutputFolder = OutFolder;
		using (var cfg = new ConfigDbContext())
		{
			// Stored under the name "default" for Healthy, where the print run looks for its
			// letter. The first line merges title and surname, the second the address.
			cfg.DocumentTemplateSet.Add(new DocumentTemplate { DocumentType = ProgramModule.Healthy, DocumentName = "default",
				Template = Template((null, "Sehr geehrte «TeilnehmerinTitel» «TeilnehmerinNachname»,"), (null, "«TeilnehmerinStrasseHausnummer», «TeilnehmerinPLZ» «TeilnehmerinOrt»")) });
			cfg.SaveChanges();
		}
		// No mail column is present, so both exams are imported for printing.
		await import.ImportExamsFromCsvAsync("juni.csv", Csv(QuadeNoHeader,
			QRow("1001", "Erika", "Mustermann", "12345", "02.06.2025"), QRow("1002", "Anna", "Beispiel", "54321", "02.06.2025")), ProgramModule.Healthy);
	}

	[Fact]
	public async Task PrintRun_WritesCsvAndMergedPdf_AndMarksPrinted()
	{
		await Prepare(DocumentOutputType.Both);
		// Both CSV and PDF output are requested, so the licence must be granted before the run.
		_state.GrantLicense("healthyNotifications");
		var manager = new DocumentManager(_log, _state);

		Assert.True(await manager.CreatePrintDocuments());

		var csv = File.ReadAllText(Assert.Single(Directory.GetFiles(OutFolder, "*.csv")));
		Assert.StartsWith(QuadeNoHeader, csv);
		// The CSV row repeats the imported columns in header order, starting with case 1002.
		Assert.Contains("1002;Frau;Anna;Beispiel;Weg 1;;54321;Musterstadt;", csv);
		var pdf = PdfText(File.ReadAllBytes(Assert.Single(Directory.GetFiles(OutFolder, "*.pdf"))));
		Assert.Contains("Sehr geehrte Frau Mustermann,", pdf);
		Assert.Contains("Sehr geehrte Frau Beispiel,", pdf);
		Assert.Contains("Weg 1, 54321 Musterstadt", pdf);
		// After the run, each exam and its single send log are in the Printed state.
		Assert.All(await new ExamsManager(_state).GetExamsAsync(), e => Assert.Equal((SendStates.Printed, SendStates.Printed), (e.SendState, Assert.Single(e.SendLogs).SendState)));
		// Nothing is left to print.
		await Assert.ThrowsAsync<InvalidOperationException>(manager.CreatePrintDocuments);
	}

	[Fact]
	public async Task PrintRun_RefusedWithoutLicence_CsvOnlyRunSucceeds()
	{
		await Prepare(DocumentOutputType.CSV);

		// The refusal is raised even for CSV-only output and before anything is written.
		var refused = await Assert.ThrowsAsync<InvalidOperationException>(new DocumentManager(_log, _state).CreatePrintDocuments);
		Assert.Equal("Keine Lizenz zum Versand unauffälliger Benachrichtigungen vorhanden!", refused.Message);
		Assert.False(Directory.Exists(OutFolder));
		// The refused run leaves both exams counted as waiting for print in the last import's
		// stats.
		Assert.Equal(2, (await new ImportManager(_log, _state).GetLastImportInfoAsync(ProgramModule.Healthy)).ExamsStats.printed);

		// Granting the licence afterwards is enough. CSV-only output then writes one CSV and no
		// PDF.
		_state.GrantLicense("healthyNotifications");
		Assert.True(await new DocumentManager(_log, _state).CreatePrintDocuments());
		Assert.Single(Directory.GetFiles(OutFolder, "*.csv"));
		Assert.Empty(Directory.GetFiles(OutFolder, "*.pdf"));
	}

	[Theory]
	[InlineData(PreviewOutputMode.Mailversand, "Erika Mustermann", "per E-Mail", "Anna Beispiel", "per Post")]
	[InlineData(PreviewOutputMode.Postdruck, "Anna Beispiel", "per Post", "Erika Mustermann", "per E-Mail")]
	public async Task PreviewPdf_ShowsItsSampleParticipant_AndItsModeBlock(PreviewOutputMode mode, string name, string block, string otherName, string otherBlock)
	{
		// No exam is imported here, so the names in the preview come from the preview path itself.
		_state.Settings.DatabaseSettings.ScreeningSystem = "QuadeNo";
		var template = Template((null, "«TeilnehmerinVornamen» «TeilnehmerinNachname»"), ("NurFuerMail", "Befund per E-Mail"), ("NurFuerDruck", "Befund per Post"));

		// Mailversand must show Erika Mustermann with the "NurFuerMail" block, and Postdruck Anna
		// Beispiel with the "NurFuerDruck" block. The other participant and the other block must
		// be absent.
		var text = PdfText(await new DocumentManager(_log, _state).CreatePreviewPdf(template, mode));

		Assert.Contains(name, text);
		Assert.Contains(block, text);
		Assert.DoesNotContain(otherName, text);
		Assert.DoesNotContain(otherBlock, text);
	}

	[Fact]
	public void EPostRecipientZone_OfALetterInTwoSections_IsAnchoredOnTheFirstPage()
	{
		// The template is copied into a writable stream so it can be edited in place below.
		using var ms = new MemoryStream();
		ms.Write(Template((null, "Seite 1"), (null, "Seite 2")));
		// ParagraphProperties must come first in a paragraph, so it is prepended. Its
		// SectionProperties end a section after "Seite 1", making a letter in two sections.
		using (var doc = WordprocessingDocument.Open(ms, true))
			doc.MainDocumentPart!.Document.Body!.Elements<Paragraph>().First().PrependChild(new ParagraphProperties(new SectionProperties()));

		// The stored bytes are read only after the editing document has been disposed and written
		// back into the stream.
		var letter = new EPostDocumentManager(_log, _state).InsertField(ms.ToArray(), EPostFieldType.Empfaenger, ProgramModule.Healthy);

		using var result = WordprocessingDocument.Open(new MemoryStream(letter), false);
		var pages = result.MainDocumentPart!.Document.Body!.Elements<Paragraph>().ToList();
		Assert.Equal(["Seite 1", "Seite 2"], pages.Select(p => string.Concat(p.Elements<Run>().SelectMany(r => r.Elements<Text>()).Select(t => t.Text))));
		// The textbox of the recipient zone sits only in the first paragraph, and both paragraph
		// texts stay unchanged.
		Assert.Single(pages[0].Descendants(), e => e.LocalName == "txbxContent");
		Assert.DoesNotContain(pages[1].Descendants(), e => e.LocalName == "txbxContent");
	}
}
