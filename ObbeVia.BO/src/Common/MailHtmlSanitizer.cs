/*
 * Turns rich-text mail HTML into a minimal form of <p> paragraphs and <br/> line breaks while
 * keeping mention chips. Chips are first cut out and replaced by numbered marker characters from
 * the Unicode private use area, so the tag stripping that follows cannot touch them; they are
 * rebuilt with fixed markup and put back at the very end. Between those steps, a fixed chain of
 * regex replacements maps block ends to paragraph breaks, removes all other tags, decodes entities
 * and splits the text into paragraphs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace ObbeVia.BO.Common
{
    public static class MailHtmlSanitizer
    {
        public const string MentionChipCssClass = "e-mention-chip";

        private static readonly char SentinelOpen = '\uE000';
        private static readonly char SentinelClose = '\uE001';
        /// <summary>
        /// Marks an empty paragraph on purpose, so it survives the filter that drops
        /// whitespace-only paragraphs and is written as &lt;p&gt;&lt;br/&gt;&lt;/p&gt;.
        /// </summary>
        private static readonly char BlankParagraph = '\uE002';
        private static readonly char NonBreakingSpace = '\u00A0';

        private static readonly Regex ChipRegex = new Regex(
            "<span[^>]*class=[\"'][^\"']*" + MentionChipCssClass + "[^\"']*[\"'][^>]*>\\s*<span[^>]*>(?<text>.*?)</span>\\s*</span>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);

        private static readonly Regex PlainChipRegex = new Regex(
            "<span[^>]*class=[\"'][^\"']*" + MentionChipCssClass + "[^\"']*[\"'][^>]*>(?<text>[^<]*)</span>",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly Regex SentinelRegex = new Regex(SentinelOpen + "(?<index>\\d+)" + SentinelClose, RegexOptions.Compiled);

        private static readonly Regex CommentRegex = new Regex(@"<!--.*?-->", RegexOptions.Singleline | RegexOptions.Compiled);
        private static readonly Regex StyleScriptRegex = new Regex(@"<(style|script)[^>]*>.*?</\1\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex ImageRegex = new Regex(@"<img[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex EmptyBlockRegex = new Regex(@"<(p|div|li|h[1-6])\b[^>]*>\s*(?:<br\s*/?>\s*)*</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex TrailingBreakRegex = new Regex(@"<br\s*/?>\s*(?=</(p|div|li|h[1-6])\s*>)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex BreakRegex = new Regex(@"<br\s*/?>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex BlockEndRegex = new Regex(@"</(p|div|li|tr|h[1-6]|blockquote|pre)\s*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex CellEndRegex = new Regex(@"</(td|th)\s*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex TagRegex = new Regex(@"<[^>]*>", RegexOptions.Singleline | RegexOptions.Compiled);

        private const string ParagraphBreak = "\n\n";

        /// <summary>
        /// Reduces a mail-body HTML fragment to simple paragraphs. Mention chips are kept,
        /// other markup is stripped, and leading and trailing blank paragraphs are removed.
        /// </summary>
        public static string ToPlainTextHtml(string html)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                return html ?? string.Empty;
            }

            var chips = new List<string>();
            // Nested chips are taken first. The first chip found becomes SentinelOpen + "0" +
            // SentinelClose, an index into chips.
            var text = ChipRegex.Replace(html, match =>
            {
                // The condition class is looked for in the whole match, so it counts on either the
                // outer or the inner span.
                var isConditionChip = match.Value.IndexOf(ConditionalToken.ChipCssClass, StringComparison.OrdinalIgnoreCase) >= 0;
                chips.Add(BuildChip(WebUtility.HtmlDecode(match.Groups["text"].Value), isConditionChip));
                return SentinelOpen + (chips.Count - 1).ToString() + SentinelClose;
            });

            // Chips whose text is not wrapped in an inner span.
            text = PlainChipRegex.Replace(text, match =>
            {
                var isConditionChip = match.Value.IndexOf(ConditionalToken.ChipCssClass, StringComparison.OrdinalIgnoreCase) >= 0;
                chips.Add(BuildChip(WebUtility.HtmlDecode(match.Groups["text"].Value), isConditionChip));
                return SentinelOpen + (chips.Count - 1).ToString() + SentinelClose;
            });

            // Order matters here. Comments, style and script blocks are removed before TagRegex so
            // their content is not left behind as text. Empty blocks are marked before <br>
            // handling so that <p><br></p> is seen as blank.
            text = CommentRegex.Replace(text, string.Empty);
            text = StyleScriptRegex.Replace(text, string.Empty);
            text = ImageRegex.Replace(text, string.Empty);
            text = EmptyBlockRegex.Replace(text, ParagraphBreak + BlankParagraph + ParagraphBreak);
            // A <br> just before a block end would add an empty last line to the paragraph, so it
            // is dropped before the remaining ones become \n.
            text = TrailingBreakRegex.Replace(text, string.Empty);
            text = BreakRegex.Replace(text, "\n");
            text = BlockEndRegex.Replace(text, ParagraphBreak);
            text = CellEndRegex.Replace(text, " ");
            text = TagRegex.Replace(text, string.Empty);
            // Decoding after tag removal means a decoded &lt; is not taken for the start of a tag.
            text = WebUtility.HtmlDecode(text);

            // Worked example: <p>Hallo</p><p><br></p><p>Welt</p> arrives here as Hallo, four line
            // feeds, the blank marker, two line feeds, Welt and two line feeds. Splitting on \n\n
            // and dropping empty parts leaves Hallo, the marker and Welt.
            var paragraphs = text.Replace("\r\n", "\n").Replace('\r', '\n').Replace(NonBreakingSpace, ' ')
                .Split(new string[] { ParagraphBreak }, StringSplitOptions.None)
                .Select(p => string.Join("\n", p.Split('\n').Select(line => line.TrimEnd())))
                .Where(p => p.Trim().Length > 0)
                .ToList();

            // Blank markers at the start or end are removed, so only blanks between text
            // paragraphs remain. After the Where filter each paragraph has a non-space character,
            // so [0] is in range.
            while (paragraphs.Count > 0 && paragraphs[0].Trim()[0] == BlankParagraph)
            {
                paragraphs.RemoveAt(0);
            }

            while (paragraphs.Count > 0 && paragraphs[paragraphs.Count - 1].Trim()[0] == BlankParagraph)
            {
                paragraphs.RemoveAt(paragraphs.Count - 1);
            }

            if (paragraphs.Count == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            foreach (var paragraph in paragraphs)
            {
                if (paragraph.Trim()[0] == BlankParagraph)
                {
                    sb.Append("<p><br/></p>");
                    continue;
                }

                // Text is re-encoded, because the earlier HtmlDecode made &lt; into a real "<".
                var body = string.Join("<br/>", paragraph.Split('\n').Select(ConditionalToken.EncodeForHtmlText));
                sb.Append("<p>").Append(body).Append("</p>");
            }

            // Markers are restored last, after encoding, because EncodeForHtmlText would otherwise
            // escape the chip markup.
            return SentinelRegex.Replace(sb.ToString(), match => chips[int.Parse(match.Groups["index"].Value)]);
        }

        /// <summary>
        /// The chip text is encoded here because it was HTML-decoded when the chip was cut out.
        /// </summary>
        private static string BuildChip(string innerText, bool isCondition)
        {
            var css = isCondition
                ? MentionChipCssClass + " " + ConditionalToken.ChipCssClass
                : MentionChipCssClass;
            return "<span contenteditable=\"false\" class=\"" + css + "\"><span>" + ConditionalToken.EncodeForHtmlText(innerText) + "</span></span>";
        }
    }
}
