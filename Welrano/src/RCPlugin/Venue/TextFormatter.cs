/*
 * Builds XAML inline markup strings (Run, Bold, Underline, Hyperlink) from plain text. WrapInlines
 * turns mixed text into a sequence of inlines by wrapping the plain stretches between tag pairs in
 * Runs.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// This class is a collection of common string format methods.
    /// </summary>
    public class TextFormatter
    {
        public static string CreateRun(string str)
        {
            string strFormat = "<Run xml:space='preserve'>{0}</Run>";
            // Decoding before encoding keeps already escaped text from being escaped twice:
            // "&amp;" decodes to "&" and comes back as "&amp;", not "&amp;amp;".
            str = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(str));
            return string.Format(strFormat, str);
        }
        public static string CreateBold(string str)
        {
            string strFormat = "<Bold>{0}</Bold>";
            str = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(str));
            return string.Format(strFormat, str);
        }

        public static string CreateUnderLine(string str)
        {
            string strFormat = "<Underline>{0}</Underline>";
            str = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(str));
            return string.Format(strFormat, str);
        }

        public static string CreateHyperLink(string linkDescript, string url)
        {
            string strFormat = "<Hyperlink NavigateUri='{0}'>{1}</Hyperlink>";
            linkDescript = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(linkDescript));
            // The URL is escaped as well, since it sits inside a single-quoted attribute.
            url = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(url));
            return string.Format(strFormat, url, linkDescript);
        }

        public static string WrapInlines(string str)
        {
            // Matches a pair of matching tags with optional quoted attributes; the attributes and
            // the content are lazy, so the nearest closing tag wins.
            Regex regex = new Regex(@"<(?<tag>\w+)\s*(\s+(.+?='.+?'))*>(.*?)</\k<tag>>");
            string newstr = "";
            MatchCollection matches = regex.Matches(str);
            int index = 0;
            for (int i = 0; i < matches.Count; i++)
            {
                if (index < matches[i].Index)
                {
                    string normalText = str.Substring(index, matches[i].Index - index);
                    // Plain text is escaped through CreateRun, but the matched tag text is
                    // appended as it is, so its markup reaches the XAML parser unchanged.
                    newstr = newstr + CreateRun(normalText) + matches[i].Value;
                }
                else if (index == matches[i].Index)
                {
                    newstr += matches[i].Value;
                }
                // For "Hi <Bold>x</Bold> there", the match starts at 3 with length 14. "Hi "
                // becomes a Run, the tag text is copied, and index moves to 17.
                index = matches[i].Index + matches[i].Length;
            }

            // Text after the last match, or the whole string when nothing matched, becomes a final
            // Run. An empty input returns an empty string.
            if (index < str.Length)
            {
                string normalText = str.Substring(index, str.Length - index);
                newstr += CreateRun(normalText);
            }
            return newstr;
        }
    }
}
