/*
 * Checks the text rules shared by the modules: placeholder and conditional resolution in mail
 * texts, display texts for send states, and licence validity. The private Source class supplies a
 * string, a postal code, a date and an empty field for the resolver to read by name.
 */
using ObbeVia.BO;
using ObbeVia.BO.Common;

namespace ObbeVia.Tests.BO;

public class TextAndStateRulesTests
{
	private sealed class Source
	{
		public string Nachname { get; set; } = "Mustermann";
		public string PLZ { get; set; } = "12345";
		public DateOnly Datum { get; set; } = new(2026, 3, 1);
		public string Leer { get; set; } = "";
	}

	[Fact]
	public void MailText_ResolvesFieldsModifiersAndDates_AndLeavesUnknownTokens()
	{
		// erste4 keeps the first 4 characters (Must) and letzte2 the last 2 of 12345 (45); a date
		// prints as dd.MM.yyyy, or as yyyy-MM-dd with iso, and an unknown field stays as typed.
		var text = MailTextResolver.Resolve("{Nachname:erste4}-{PLZ:letzte2} {Datum} {Datum:iso} {Unbekannt}", new Source());
		Assert.Equal("Must-45 01.03.2026 2026-03-01 {Unbekannt}", text);
	}

	[Fact]
	public void ConditionalToken_BuildParsesBack_AndResolvesByTypeAwareComparison()
	{
		// Build escapes the quotes and the line break of the DANN text, and TryParse returns that
		// line break as \r\n.
		var token = ConditionalToken.Build("PLZ", ConditionalOperator.Groesser, "9999", "Zeile \"A\"\nB", "");
		Assert.True(ConditionalToken.TryParse(token, out var expr));
		Assert.Equal(("PLZ", ConditionalOperator.Groesser, "9999", "Zeile \"A\"\r\nB", ""), (expr.FieldToken, expr.Op, expr.CompareValue, expr.ThenText, expr.ElseText));

		// 12345 > 9999 as numbers (as text it would be smaller); Resolve turns \n into <br />.
		Assert.Equal("x Zeile \"A\"<br />B y", MailTextResolver.Resolve("x " + token + " y", new Source()));
		// Dates compare as dates, and the source date lies after the compare value, so the DANN
		// text is chosen.
		Assert.Equal("spät", MailTextResolver.Resolve(ConditionalToken.Build("Datum", ConditionalOperator.GroesserGleich, "15.02.2026", "spät", "früh"), new Source()));
		// LEER needs no compare value; the empty field takes the DANN branch.
		Assert.Equal("leer", MailTextResolver.Resolve(ConditionalToken.Build("Leer", ConditionalOperator.Leer, "", "leer", "voll"), new Source()));
		// An unknown field leaves the token as it is.
		var unknown = ConditionalToken.Build("Fehlt", ConditionalOperator.NichtLeer, "", "a", "b");
		Assert.Equal(unknown, MailTextResolver.Resolve(unknown, new Source()));
		// A plain placeholder is not a conditional token.
		Assert.False(ConditionalToken.TryParse("{Nachname}", out _));
		// The editor's HTML encodes a typed operator, and an unclosed "{{" before a token leaves the token resolvable.
		Assert.Equal("gross", MailTextResolver.Resolve("{{WENN {PLZ} &gt; &quot;9999&quot; DANN &quot;gross&quot; SONST &quot;klein&quot;}}", new Source()));
		Assert.Equal("{{ x gross", MailTextResolver.Resolve("{{ x " + ConditionalToken.Build("PLZ", ConditionalOperator.Groesser, "9999", "gross", "klein"), new Source()));
	}

	[Fact]
	public void SendStateTexts_NameTheRecipientOnlyWithALog()
	{
		// Passing a send log adds its recipient to the mailed text.
		Assert.Equal("per E-Mail verschickt an a@example.org", SendStates.Mailed.ToDisplayString(new SendLog { Recipient = "a@example.org" }));
		Assert.Equal("E-Mail Versand fehlgeschlagen (drucken)", SendStates.FailedMail.ToDisplayString());
		Assert.Equal("ausstehender Druckversand", SendStates.Printing.ToDisplayString());
	}

	[Fact]
	public void License_IsValidOnlyWhenUnlockedAndWithinItsDates()
	{
		// Both ValidFrom and ValidTo count as valid days, a missing ValidTo leaves the licence
		// open-ended, and Locked makes it invalid whatever the dates.
		var today = DateOnly.FromDateTime(DateTime.Now);
		Assert.True(new License { ValidFrom = today, ValidTo = today }.IsValid());
		Assert.True(new License { ValidFrom = today.AddDays(-1) }.IsValid());
		Assert.False(new License { ValidFrom = today.AddDays(-1), Locked = true }.IsValid());
		Assert.False(new License { ValidFrom = today.AddDays(1) }.IsValid());
		Assert.False(new License { ValidFrom = today.AddDays(-10), ValidTo = today.AddDays(-1) }.IsValid());
	}
}
