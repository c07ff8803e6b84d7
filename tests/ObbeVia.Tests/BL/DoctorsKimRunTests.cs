/*
 * Tests the doctors' KIM output: the print run that writes CSV and PDF files, the mail run that
 * sends through a LoopbackSmtp listener, and the PDF and EML previews built from sample data.
 * Tests that produce output first grant the doctorsNotifications licence, then point the settings
 * at a folder or server the test controls. Templates are built with Docx and stored with
 * StoreTemplate, and the resulting PDFs are checked as text through PdfText. WithTextBox and Bytes
 * are small OpenXML and MimeKit helpers for the separator preview and the attachment checks.
 */
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using MimeKit;
using ObbeVia.BL.Common;
using ObbeVia.BL.Doctors;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Healthy;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace ObbeVia.Tests.BL;

/// <summary>
/// The KIM print and mail runs, their previews and the participant table of the list template.
/// </summary>
public sealed class DoctorsKimRunTests : DoctorsTest
{
	/// <summary>
	/// Two participants shared by several tests and passed to the import helpers together with a
	/// doctor.
	/// </summary>
	private static readonly Frau Muster = new("1001", "Erika", "Muster"), Beispiel = new("1002", "Maria", "Beispiel");
	/// <summary>
	/// The second paragraph holds the «Alle_Teilnehmerinnen_des_Arztes» field that
	/// InsertParticipantTable replaces with a participant table.
	/// </summary>
	private static byte[] ListTemplate() => Docx("Liste für «ArztNachname»", "«Alle_Teilnehmerinnen_des_Arztes»");

	/// <summary>Adds a paragraph holding a text box with the given text (an E-Post letter separator).</summary>
	private static byte[] WithTextBox(byte[] docx, string text)
	{
		// The bytes are copied into an expandable MemoryStream because opening with true writes
		// the package back into its stream. That write happens when the document is disposed,
		// which is why ToArray comes after the using block.
		using var stream = new MemoryStream();
		stream.Write(docx);
		using (var document = WordprocessingDocument.Open(stream, true))
		{
			var body = document.MainDocumentPart!.Document.Body!;
			// Index 0 puts the text box paragraph at the top of the body, before the letter's own
			// text.
			body.InsertAt(new W.Paragraph(new W.Run(new W.Picture(new DocumentFormat.OpenXml.Vml.Shape(
				new DocumentFormat.OpenXml.Vml.TextBox(new W.TextBoxContent(new W.Paragraph(new W.Run(new W.Text(text))))))
				{ Style = "width:200pt;height:30pt" }))), 0);
		}
		return stream.ToArray();
	}

	private static byte[] Bytes(MimePart part)
	{
		using var stream = new MemoryStream();
		// DecodeTo removes the attachment's transfer encoding, such as base64, so the result is
		// the raw PDF file.
		part.Content.DecodeTo(stream);
		return stream.ToArray();
	}

	[Fact]
	public async Task PrintRun_WritesTheCsvAndOnePdfOfLettersAndParticipantLists_AndMarksTheDoctorsPrinted()
	{
		App.GrantLicense("doctorsNotifications");
		var document = Of(App.Settings.DocumentSettingsList);
		string folder = Path.Combine(Db.Folder, "out");
		(document.OutputType, document.OutputMode, document.OutputFolder) = (DocumentOutputType.Both, DocumentOutputMode.ListExams, folder);
		await Import(QuadeNoSimple((Berg, Muster), (Berg, Beispiel), (Kurz, new("1003", "Eva", "Probe"))));
		var kurz = await Doctor("Kurz");
		kurz.OutputMode = DocumentOutputMode.SingleExams;
		await Doctors.UpdateDoctorAsync(kurz);
		// "default" is the letter template; "listpdf" is the list template with the participant
		// table already inserted.
		StoreTemplate("default", Docx("Brief an «ArztNachname» zu «TeilnehmerinNachname»"));
		StoreTemplate("listpdf", new ListPdfDocumentManager(Log, App).InsertParticipantTable(ListTemplate()));

		Assert.True(await new KimDocumentManager(Log, App).CreatePrintDocuments());

		var csv = File.ReadAllLines(Directory.GetFiles(folder, "*.csv").Single());
		// Four lines: a header plus one row for each of the three exams.
		Assert.Equal(4, csv.Length);
		Assert.Contains(csv, line => line.StartsWith("1003;;Eva;Probe;") && line.Contains(";Kurz;Karl;"));
		string pdf = PdfText(File.ReadAllBytes(Directory.GetFiles(folder, "*.pdf").Single()));
		Assert.Contains("Brief an Kurz zu Probe", pdf);
		Assert.Contains("Liste für Berg", pdf);
		Assert.Contains("Erika Muster", pdf);
		Assert.Contains("Maria Beispiel", pdf);
		Assert.All(await Doctors.GetDoctorsAsync(), d => Assert.Equal((SendStates.Printed, 0), (d.SendState, d.SendCsvImportIds.Length)));
		var import = Assert.Single(await Doctors.GetCsvImportsWithDoctorsInfoAsync());
		// Both doctors count as printed, none has a KIM address, and both count as without one.
		Assert.Equal((2, 0, 2), (import.printed, import.DoctorsKimCount, import.DoctorsNoKimCount));
	}

	[Fact]
	public async Task PreviewPdf_ForPrint_KeepsThePrintOnlyBlock_AndMergesTheSampleDoctor()
	{
		// The paragraph marked for mail only must be dropped from a Postdruck preview, while the
		// print-only paragraph must stay.
		var template = Docx("[NurFuerMail]Nur im Mailversand", "[NurFuerDruck]Nur im Postdruck", "Brief an «ArztNachname»");

		string text = PdfText(await new KimDocumentManager(Log, App).CreatePreviewPdf(template, false, PreviewOutputMode.Postdruck));

		Assert.Contains("Nur im Postdruck", text);
		Assert.DoesNotContain("Nur im Mailversand", text);
		// The sample doctor fills «ArztNachname», and its surname renders as Hausarzt.
		Assert.Contains("Brief an Hausarzt", text);
	}

	[Fact]
	public async Task PrintRunCsv_MammaSoft_WritesEachExamOnce_WithTheColumnsOfThePrintedDoctorsOnly()
	{
		App.GrantLicense("doctorsNotifications");
		App.Settings.DatabaseSettings.ScreeningSystem = "MammaSoft";
		var document = Of(App.Settings.DocumentSettingsList);
		(document.OutputType, document.OutputFolder) = (DocumentOutputType.CSV, Path.Combine(Db.Folder, "out"));
		await Import(MammaSoft((new("5001", "Erika", "Muster"), Berg, Kurz), (new("5002", "Maria", "Beispiel"), Berg, null)));
		var kurz = await Doctor("Kurz");
		// With a KIM address Kurz leaves the print run, so the test expects his FA columns to stay
		// empty even for exam 5001.
		kurz.KimAddress = "karl.kurz@praxis.kim.telematik";
		await Doctors.UpdateDoctorAsync(kurz);

		await new KimDocumentManager(Log, App).CreatePrintDocuments();

		// The file is read as Latin1 and split on semicolons. Row 0 must equal the values of the
		// MammaSoftExam column map in their order.
		var rows = File.ReadAllLines(Directory.GetFiles(document.OutputFolder, "*.csv").Single(), System.Text.Encoding.Latin1).Select(l => l.Split(';')).ToList();
		Assert.Equal(ExamCsvMaps.CsvMaps["MammaSoftExam"]!.Values, rows[0]);
		int ha = Array.IndexOf(rows[0], "HA-Nachname"), fa = Array.IndexOf(rows[0], "FA-Nachname");
		// Each exam appears once, with the HA columns taken from Berg and the FA columns empty.
		Assert.Equal([("5001", "Berg", ""), ("5002", "Berg", "")], rows.Skip(1).Select(r => (r[0], r[ha], r[fa])));
	}

	[Fact]
	public async Task PreviewPdf_CombinedPerDoctor_KeepsOneLetterSeparatorPerDoctor()
	{
		var template = Docx("Brief an «ArztNachname» für «TeilnehmerinNachname»");
		// The separator marker is placed in a text box at the top of the template.
		template = WithTextBox(template, EPostSeparator.Marker);

		string text = PdfText(await new KimDocumentManager(Log, App).CreatePreviewPdf(template, false, PreviewOutputMode.Postdruck, combinePerDoctor: true));

		// The sample data yields three letters but only two separators: when letters are combined
		// per doctor, each doctor's group keeps a single separator.
		Assert.Equal(3, Regex.Matches(text, "Brief an").Count);
		Assert.Equal(2, Regex.Matches(text, Regex.Escape(EPostSeparator.Marker)).Count);
	}

	[Fact]
	public void InsertParticipantTable_ReplacesThePlaceholderWithTheParticipantRegion()
	{
		byte[] docx = new ListPdfDocumentManager(Log, App).InsertParticipantTable(ListTemplate());

		using var document = WordprocessingDocument.Open(new MemoryStream(docx), false);
		var body = document.MainDocumentPart!.Document.Body!;
		var table = Assert.Single(body.Descendants<W.Table>());
		// The first row of the inserted table is its header.
		Assert.Equal(["Name", "Geburtsdatum", "Untersuchungsdatum"], table.Elements<W.TableRow>().First().Elements<W.TableCell>().Select(c => c.InnerText));
		// Merge fields can be complex fields (FieldCode) or simple fields (SimpleField), so both
		// kinds are joined into one string to search.
		string fields = string.Join("|", body.Descendants<W.FieldCode>().Select(c => c.Text).Concat(body.Descendants<W.SimpleField>().Select(f => f.Instruction!.Value!)));
		// TableStart:Teilnehmerinnen opens a region that repeats for each participant, and the
		// original field must be gone.
		Assert.Contains("TableStart:Teilnehmerinnen", fields);
		Assert.Contains("TeilnehmerinNachname", fields);
		Assert.DoesNotContain("Alle_Teilnehmerinnen_des_Arztes", fields);
	}

	[Fact]
	public async Task KimMailRun_SendsTheDoctorAKimMailWithThePdf_AndMarksItMailed()
	{
		App.GrantLicense("doctorsNotifications");
		using var smtp = new LoopbackSmtp();
		var (mailing, server) = (Of(App.Settings.MailingSettingsList), Of(App.Settings.SmtpSettingsList));
		(mailing.TestMode, mailing.Subject, mailing.Body) = (false, "Befunde für {ArztNachname}", "<p>Sehr geehrte Frau {ArztNachname},</p><p>anbei die Befunde.</p>");
		(server.Host, server.Port, server.TlsMode, server.Username, server.Password, server.FromAddress) = ("127.0.0.1", smtp.Port, MailTlsMode.None, "test", "secret", "screening@me-nord.kim.telematik");
		await Import(QuadeNoSimple((Berg, Muster), (Berg, Beispiel)));
		var berg = await Doctor("Berg");
		// Giving Berg a KIM address makes him the run's only mail recipient.
		berg.KimAddress = "anna.berg@praxis.kim.telematik";
		await Doctors.UpdateDoctorAsync(berg);
		StoreTemplate("default", Docx("Befund für «TeilnehmerinVornamen» «TeilnehmerinNachname»"));

		Assert.True(await new KimMailManager(Log, App).SendKimMails());

		// Exactly one message arrives: both of Berg's exams go into one mail.
		var (_, recipients, message) = Assert.Single(smtp.Received);
		Assert.Equal(["anna.berg@praxis.kim.telematik"], recipients);
		Assert.Equal(("Befunde für Berg", "eNachricht;Lieferung;V2.1"), (message.Subject, message.Headers["X-KIM-Dienstkennung"]));
		Assert.Contains("Sehr geehrte Frau Berg", message.TextBody);
		// That mail has one attachment, a PDF that holds both letters.
		string pdf = PdfText(Bytes(Assert.Single(message.Attachments.OfType<MimePart>())));
		Assert.Contains("Befund für Erika Muster", pdf);
		Assert.Contains("Befund für Maria Beispiel", pdf);
		berg = await Doctor("Berg");
		// After sending, Berg is Mailed, his import list is empty and a single send log entry
		// records the mail.
		Assert.Equal((SendStates.Mailed, 0, SendStates.Mailed), (berg.SendState, berg.SendCsvImportIds.Length, Assert.Single(berg.SendLogs).SendState));
	}

	[Fact]
	public async Task EmlPreview_IsAKimMailToTheSampleDoctorWithItsPdf()
	{
		var request = new MailPreviewRequest
		{
			Module = ProgramModule.Doctors,
			MailingSettings = new MailingSettings(ProgramModule.Doctors) { Subject = "Befunde für {ArztNachname}" },
			FromAddress = "screening@me-nord.kim.telematik",
			BodyHtml = "<p>Guten Tag {ArztNachname}</p>",
			DocumentTemplate = Docx("Befund für «TeilnehmerinVornamen» «TeilnehmerinNachname»")
		};

		// The preview returns the message as EML bytes, which MimeKit loads back for inspection;
		// no SMTP server is involved.
		var message = MimeMessage.Load(new MemoryStream((await MailPreviewBuilder.CreateAsync(Log, App, request)).Eml));

		Assert.Equal(("Befunde für Hausarzt", "eNachricht;Lieferung;V2.1"), (message.Subject, message.Headers["X-KIM-Dienstkennung"]));
		Assert.Contains("Guten Tag Hausarzt", message.TextBody);
		// The sample data fills the placeholders, so this test needs no import.
		Assert.Contains("Befund für Erika Mustermann", PdfText(Bytes(Assert.Single(message.Attachments.OfType<MimePart>()))));
	}

	[Fact]
	public async Task KimRuns_WithoutLicence_AreRefused()
	{
		// No licence is granted here, so both runs must throw InvalidOperationException.
		await Assert.ThrowsAsync<InvalidOperationException>(() => new KimDocumentManager(Log, App).CreatePrintDocuments());
		await Assert.ThrowsAsync<InvalidOperationException>(() => new KimMailManager(Log, App).SendKimMails());
	}
}
