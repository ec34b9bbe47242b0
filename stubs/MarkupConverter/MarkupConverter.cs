// Stands in for MarkupConverter's MarkupConverter: converts HTML to RTF, keeping the text, line
// and paragraph breaks, list bullets, and bold, italic and underline.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace MarkupConverter
{
    public class MarkupConverter
    {
        private static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)(\w+)[^>]*>|[^<]+|<", RegexOptions.Singleline);

        public string ConvertHtmlToRtf(string htmlText)
        {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Times New Roman;}}\f0\fs24 ");
            int skip = 0;
            bool bLineStart = true;
            foreach (Match m in Token.Matches(htmlText ?? ""))
            {
                string tag = m.Groups[2].Value.ToLowerInvariant();
                bool bClose = m.Groups[1].Value == "/";
                if (m.Value.StartsWith("<!--"))
                    continue;
                if (tag.Length == 0)
                {
                    if (skip == 0)
                        bLineStart = AppendText(rtf, WebUtility.HtmlDecode(m.Value), bLineStart);
                    continue;
                }
                switch (tag)
                {
                case "head": case "style": case "script": case "title":
                    skip += bClose ? (skip > 0 ? -1 : 0) : 1;
                    break;
                case "b": case "strong":
                    rtf.Append(bClose ? @"\b0 " : @"\b ");
                    break;
                case "i": case "em":
                    rtf.Append(bClose ? @"\i0 " : @"\i ");
                    break;
                case "u":
                    rtf.Append(bClose ? @"\ulnone " : @"\ul ");
                    break;
                case "br":
                    rtf.Append(@"\line ");
                    bLineStart = true;
                    break;
                case "li":
                    if (!bClose)
                    {
                        if (!bLineStart)
                            rtf.Append(@"\par ");
                        rtf.Append(@"\bullet\tab ");
                        bLineStart = true;
                    }
                    break;
                case "p": case "div": case "tr": case "ul": case "ol": case "table":
                case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                    if (!bLineStart)
                        rtf.Append(@"\par ");
                    if (tag[0] == 'h')
                        rtf.Append(bClose ? @"\b0 " : @"\b ");
                    bLineStart = true;
                    break;
                case "td": case "th":
                    if (bClose)
                        rtf.Append(@"\tab ");
                    break;
                }
            }
            return rtf.Append("}").ToString();
        }

        /// <summary>
        /// Appends text with HTML white space folded into single spaces (none at a line start) and
        /// RTF special and non-ASCII characters escaped. Returns whether a line is still empty.
        /// </summary>
        private static bool AppendText(StringBuilder rtf, string text, bool bLineStart)
        {
            foreach (char c in Regex.Replace(text, @"\s+", " "))
            {
                if (c == ' ' && bLineStart)
                    continue;
                if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c > 127)
                    rtf.Append(@"\u").Append((int)(short)c).Append('?');
                else
                    rtf.Append(c);
                bLineStart = false;
            }
            return bLineStart;
        }
    }
}
