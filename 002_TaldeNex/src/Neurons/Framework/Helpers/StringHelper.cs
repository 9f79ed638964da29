using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TaldeNex.Neurons.Framework.Helpers
{
    public static class StringHelper
    {
        public static string Remove(this string str, string StringToRemove)
        {
            return str.Replace(StringToRemove, string.Empty);
        }
        public static string AddSemiColomnToMalformedAscii(this string str)
        {
            string newValue = str;
            // Finds numeric character references with no closing semicolon, for example "&#39" in
            // "it&#39s". The whole number must be followed by something else, so "&#233;" is
            // left whole.
            var matches = new Regex("&#[0-9]+(?![0-9;])").Matches(str);  
            List<string> distinct = new List<string>();  
            foreach (Match match in matches)
            {  
                distinct.Add(match.Value);  
            }  
            // Deduplicated because Replace changes every occurrence at once; a second pass over
            // the same value would turn "&#39;" into "&#39;;".
            distinct = distinct.Distinct().ToList();  
            foreach (string matchValue in distinct)
            {  
                newValue = newValue.Replace(matchValue, matchValue + ";");  
            }
            return newValue;
        }
        private static string ConvertExtendedASCII(this string HTML)
        {
            string result = "";

            foreach (char ch in HTML.ToCharArray())
            {
                if (Convert.ToInt32(ch) > 127)
                {
                    // Any character above 127 becomes a numeric reference, for example 'é' (233)
                    // becomes "&#233;".
                    result += "&#"+ Convert.ToInt32(ch) + ";";
                }
                else
                {
                    result += ch;
                }
            }
            return result;
        }

        public static string HtmlDecode(this string HTML)
        {
           return System.Net.HttpUtility.HtmlDecode(HTML);
        }

        public static string CleanHtml(this string HTML)
        {
           // Semicolons are added first so HtmlDecode sees complete references. The Replace calls
           // then turn characters U+0091 to U+0097 into an ASCII apostrophe, double quote or
           // hyphen.
           return  HtmlDecode(AddSemiColomnToMalformedAscii(HTML)).
               Replace('\u0091', '\'').
               Replace('\u0092', '\'').
               Replace('\u0093', '\"').
               Replace('\u0094', '\"').
               Replace('\u0096', '-').
               Replace('\u0097', '-');
        }
    }
}
