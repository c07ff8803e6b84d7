using System.Text;
using Rebex.Mail;
using Rebex.Mime;
using Rebex.Mime.Headers;
using ObbeVia.Interfaces;

namespace ObbeVia.BL.Doctors
{
	/// <summary>
	/// KIM-Metadaten für ausgehende Nachrichten.
	/// Jede ausgehende Nachricht erhält folgende Zusatzheader:
	/// X-KIM-Dienstkennung, X-KIM-Sendersystem und einen eindeutigen
	/// Message-ID-Header.
	/// </summary>
	internal static class KimMessageHeaders
	{
		public const string DienstkennungHeader = "X-KIM-Dienstkennung";
		public const string SendersystemHeader = "X-KIM-Sendersystem";

		/// <summary>
		/// KIM-Dienstkennung für den Fachdienst eNachricht.
		/// </summary>
		public const string Dienstkennung = "eNachricht;Lieferung;V2.1";

		/// <summary>
		/// This is computed once per process on first use of the class. A version change needs a
		/// restart.
		/// </summary>
		public static string Sendersystem { get; } = BuildSendersystem();

		/// <summary>
		/// Ist keine Betreffzeile vorhanden, wird stattdessen der Inhalt
		/// "eNachricht" angegeben.
		/// </summary>
		public const string FallbackSubject = "eNachricht";

		/// <summary>
		/// Höchstlänge des Betreffs in Zeichen.
		/// </summary>
		public const int MaxSubjectLength = 900;

		/// <summary>Ziel-Spaltenbreite fuer den Plaintext-Nachrichtenkoerper.</summary>
		private const int BodyWrapColumn = 76;

		/// <summary>
		/// Zeilenlaengengrenze fuer den Plaintext-Nachrichtenkoerper, gezaehlt
		/// als UTF-8-Bytes. Siehe <see cref="WrapPlainText"/>.
		/// </summary>
		private const int MaxBodyLineBytes = 900;

		/// <summary>
		/// <para>Setzt die für KIM erforderlichen Header auf der Mail
		/// und entfernt unzulässige Header. Idempotent bis auf die jeweils
		/// neu erzeugte Message-ID.</para>
		///
		/// <list type="bullet">
		///   <item><description><c>Message-ID</c>: wird künstlich aus
		///   <paramref name="fromAddress"/> gebildet (Domain-Teil des Absenders)</description></item>
		///   <item><description><c>Bcc</c>: darf nicht im ausgelieferten Header
		///   enthalten sein — wird geleert</description></item>
		///   <item><description><c>X-KIM-Dienstkennung</c>: Konstante
		///   "eNachricht;Lieferung;V2.1"</description></item>
		///   <item><description><c>X-KIM-Sendersystem</c>: "ObbeVia;V&lt;Version&gt;"</description></item>
		///   <item><description><c>Subject</c>: leerer Betreff wird durch
		///   "eNachricht" ersetzt, zu lange Betreffs werden auf
		///   900 Zeichen gekürzt.</description></item>
		/// </list>
		/// </summary>
		public static void Apply(MailMessage mail, string fromAddress, ILogService? logger = null)
		{
			ArgumentNullException.ThrowIfNull(mail);

			SetHeaderOnce(mail, DienstkennungHeader, Dienstkennung);
			SetHeaderOnce(mail, SendersystemHeader, Sendersystem);
			// Subject normalization runs on every call. An empty or whitespace subject gets the
			// fallback, and one over 900 chars is cut.
			mail.Subject = NormalizeSubject(mail.Subject, logger);

			// Message-ID: künstlich konstruiert, eindeutig, mit Domain-Teil des
			// Absenders als Suffix.
			mail.MessageId = BuildMessageId(fromAddress);

			// Kein Bcc im ausgelieferten Header (KIM-Vorgabe).
			if (mail.Bcc.Count > 0)
			{
				mail.Bcc.Clear();
			}
		}

		/// <summary>
		/// Fuegt der Nachricht eine text/plain-AlternateView mit dem
		/// uebergebenen Text hinzu, UTF-8-kodiert und quoted-printable
		/// uebertragen. Die Zeilen werden mit <see cref="WrapPlainText"/> auf
		/// eine Breite von 76 Zeichen umbrochen.
		/// </summary>
		public static void SetPlainTextBody(MailMessage mail, string? text)
		{
			ArgumentNullException.ThrowIfNull(mail);
			// Deutsche Umlaute etc. in UTF-8 statt der Library-Voreinstellung
			// US-ASCII kodieren, bevor der Nachrichtenkoerper gesetzt wird.
			mail.DefaultCharset = Encoding.UTF8;
			var view = new AlternateView();
			view.SetContent(WrapPlainText(text), "text/plain", Encoding.UTF8, TransferEncoding.QuotedPrintable);

			mail.AlternateViews.Add(view);
		}

		/// <summary>
		/// Vereinheitlicht Zeilenumbrueche (CR/LF, CR, LF) zu CR/LF und
		/// bricht jede Zeile an Wortgrenzen bei <see cref="BodyWrapColumn"/> um.
		/// Woerter, deren UTF-8-Laenge <see cref="MaxBodyLineBytes"/>
		/// ueberschreitet, werden in Teile zerlegt.
		/// </summary>
		public static string WrapPlainText(string? text)
		{
			if (string.IsNullOrEmpty(text)) return string.Empty;

			// Normalizing CRLF first and then lone CR keeps a CRLF pair from turning into two
			// breaks. Each line is later rejoined with CRLF, so "a\r\nb\rc" becomes three lines.
			var lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			// The extra capacity of 4 chars per line only pre-sizes the buffer for inserted
			// breaks. It has no effect on the result.
			var sb = new StringBuilder(text.Length + lines.Length * 4);

			for (int i = 0; i < lines.Length; i++)
			{
				// The separator goes before every line after the first, so no trailing CRLF is
				// added. Empty lines, including a trailing one, are kept as empty lines.
				if (i > 0) sb.Append("\r\n");
				AppendWrapped(sb, lines[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Bricht eine einzelne Zeile an Wortgrenzen auf
		/// <see cref="BodyWrapColumn"/> um.
		/// </summary>
		private static void AppendWrapped(StringBuilder sb, string line)
		{
			// An empty line adds nothing, so consecutive line breaks in the input stay as blank
			// lines.
			if (line.Length == 0) return;

			var current = new StringBuilder(BodyWrapColumn + 16);

			foreach (var rawWord in line.Split(' '))
			{
				foreach (var word in SplitOverlongWord(rawWord))
				{
					// A word starts a new line only when the current line is non-empty. A single
					// word longer than 76 chars but within 900 UTF-8 bytes therefore stays whole
					// on its own line.
					if (current.Length > 0 && current.Length + 1 + word.Length > BodyWrapColumn)
					{
						// No trailing space is written before the break, because the space is only
						// appended in the else branch.
						sb.Append(current).Append("\r\n");
						current.Clear();
					}
					else if (current.Length > 0)
					{
						current.Append(' ');
					}

					current.Append(word);
				}
			}

			sb.Append(current);
		}

		/// <summary>
		/// Zerlegt ein Wort, dessen UTF-8-Laenge <see cref="MaxBodyLineBytes"/>
		/// ueberschreitet, in Teile von hoechstens <see cref="BodyWrapColumn"/>
		/// Zeichen, ohne Surrogatpaare zu zerteilen.
		/// </summary>
		private static IEnumerable<string> SplitOverlongWord(string word)
		{
			// Splitting is keyed on the UTF-8 byte count, not the char count. For example, a
			// 400-char word of umlauts is 800 bytes and stays whole, while a 901-byte word is cut.
			if (word.Length == 0 || Encoding.UTF8.GetByteCount(word) <= MaxBodyLineBytes)
			{
				yield return word;
				yield break;
			}

			int i = 0;
			while (i < word.Length)
			{
				int take = Math.Min(BodyWrapColumn, word.Length - i);
				// Surrogatenpaar nicht zerteilen
				if (i + take < word.Length && char.IsHighSurrogate(word[i + take - 1])) take++;
				yield return word.Substring(i, take);
				i += take;
			}
		}

		/// <summary>
		/// Entfernt alle Auftretungen eines Headers und setzt ihn
		/// einmal mit dem gewünschten Wert.
		/// </summary>
		private static void SetHeaderOnce(MailMessage mail, string name, string value)
		{
			// Removing before adding keeps repeated Apply calls from stacking duplicate headers.
			mail.Headers.Remove(name);
			mail.Headers.Add(name, value);
		}

		/// <summary>
		/// Liefert den auszuliefernden Betreff: Fehlt der Betreff, wird
		/// "eNachricht" eingesetzt. Laenger als
		/// <see cref="MaxSubjectLength"/> Zeichen darf er nicht werden.
		/// </summary>
		public static string NormalizeSubject(string? subject, ILogService? logger = null)
		{
			if (string.IsNullOrWhiteSpace(subject))
			{
				logger?.Log(MMLogLevel.Warning, $"KIM-Versand: Es ist kein Betreff hinterlegt. Es wird der vorgeschriebene Ersatzbetreff \"{FallbackSubject}\" verwendet.");
				return FallbackSubject;
			}

			if (subject.Length > MaxSubjectLength)
			{
				logger?.Log(MMLogLevel.Warning, $"KIM-Versand: Der Betreff ist mit {subject.Length} Zeichen zu lang und wurde auf {MaxSubjectLength} Zeichen gekürzt.");
				// The cut counts UTF-16 chars, so a surrogate pair at the boundary can be split.
				return subject[..MaxSubjectLength];
			}

			return subject;
		}

		/// <summary>
		/// Erzeugt eine eindeutige, künstlich konstruierte Message-ID mit
		/// Domain-Teil des Absenders (als Suffix). Fällt auf eine
		/// organisationsunabhängige Domain zurück, falls der Absender
		/// leer ist oder keine Domain enthält.
		/// </summary>
		public static string BuildMessageId(string fromAddress)
		{
			var domain = "obbevia.local";
			if (!string.IsNullOrWhiteSpace(fromAddress))
			{
				// Auch Angaben der Form "Name <name@domain>" werden unterstuetzt.
				var trimmed = fromAddress.Trim().TrimEnd('>');
				var at = trimmed.LastIndexOf('@');
				// An '@' as the last char leaves the default domain in place.
				if (at >= 0 && at < trimmed.Length - 1)
				{
					domain = trimmed[(at + 1)..].Trim();
				}
			}
			return $"{Guid.NewGuid():N}@{domain}";
		}

		/// <summary>
		/// Bildet den Wert fuer <see cref="SendersystemHeader"/> aus der Version
		/// des ausfuehrenden Programms.
		/// </summary>
		private static string BuildSendersystem()
		{
			// The entry assembly is null in some hosts, for example test runners, so the executing
			// assembly serves as the fallback.
			var version = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version
					   ?? System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			var versionText = version == null
				? "0.0"
				: $"{version.Major}.{version.Minor}.{version.Build}";

			return $"ObbeVia;V{versionText}";
		}
	}
}
