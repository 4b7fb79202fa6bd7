using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;

namespace Welririx.Tests
{
    /// <summary>Does what a person's browser does: opens pages and posts their form with the values shown.</summary>
    public class Browser
    {
        private readonly HttpClient client;

        public Browser(string baseAddress)
        {
            // The timeout applies to each request, and every call below blocks on its result.
            client = new HttpClient { BaseAddress = new Uri(baseAddress), Timeout = TimeSpan.FromMinutes(2) };
        }

        public string Html { get; private set; }

        public string Open(string pathAndQuery)
        {
            Html = client.GetStringAsync(pathAndQuery).Result;
            return Html;
        }

        /// <summary>Presses the submit button whose value is method|source|argument, with the form's values and the ones given.</summary>
        public string Post(string eventValue, params string[] nameValuePairs)
        {
            Dictionary<string, string> form = FormValues();
            // The pairs alternate name then value, and a given value replaces the one the form
            // shows.
            for (int i = 0; i < nameValuePairs.Length; i += 2)
                form[nameValuePairs[i]] = nameValuePairs[i + 1];
            // This is set last so no pair can replace it; FormValues never carries names starting
            // with "__" over from the page.
            form["__event"] = eventValue;
            // An action attribute is HTML-encoded (for example "&amp;"), so it is decoded before
            // use; with no form on the page this is "", a post to the base address.
            string action = HttpUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            HttpResponseMessage response = client.PostAsync(action, new FormUrlEncodedContent(form)).Result;
            Html = response.Content.ReadAsStringAsync().Result;
            return Html;
        }

        /// <summary>Presses a tree node's button (select, expand or a context menu command).</summary>
        public string Node(string method, string nodeId)
        {
            return Post(method + "|Tree|" + nodeId);
        }

        /// <summary>Answers the message box shown.</summary>
        public string Answer(string button)
        {
            return Post("__msgbox||" + button);
        }

        /// <summary>The values the form would post: text and hidden inputs, checked boxes, selected options.</summary>
        public Dictionary<string, string> FormValues()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input ([^>]*)/?>"))
            {
                string attributes = input.Groups[1].Value;
                string name = Attribute(attributes, "name");
                // As in a browser, disabled inputs are not posted; "__" fields are written only by
                // Post and Answer.
                if (name == null || name.StartsWith("__") || attributes.Contains("disabled=")) continue;
                // An unchecked box posts nothing at all, not an empty value.
                if (attributes.Contains("type=\"checkbox\"") && !attributes.Contains("checked=")) continue;
                values[name] = Attribute(attributes, "value") ?? "";
            }
            foreach (Match select in Regex.Matches(Html, "<select [^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // A select posts its selected option, or else its first one, as a browser does.
                Match selected = Regex.Match(select.Groups[2].Value, "<option value=\"([^\"]*)\" selected");
                Match first = Regex.Match(select.Groups[2].Value, "<option value=\"([^\"]*)\"");
                values[select.Groups[1].Value] = HttpUtility.HtmlDecode(selected.Success ? selected.Groups[1].Value : first.Groups[1].Value);
            }
            return values;
        }

        public string Value(string nameEnding)
        {
            // Controls inside user controls get prefixed names such as
            // "Swap_Condition_uc_ebDaysToKeep", so the first name ending this way is used; null
            // when none does.
            return FormValues().Where(v => v.Key.EndsWith(nameEnding)).Select(v => v.Value).FirstOrDefault();
        }

        /// <summary>The keys of the grid rows shown, in order.</summary>
        public string[] GridKeys()
        {
            return Regex.Matches(Html, "<tr data-key=\"([^\"]*)\"").Cast<Match>().Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
        }

        /// <summary>The ids of the tree's nodes, in the order shown.</summary>
        public List<string> Nodes()
        {
            return Regex.Matches(Html, "data-node=\"([^\"]*)\"").Cast<Match>().Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value)).ToList();
        }

        private static string Attribute(string attributes, string name)
        {
            // The "\b" keeps a name from matching the end of a longer one, such as "value" inside
            // "defaultvalue"; the first match wins.
            Match m = Regex.Match(attributes, "\\b" + name + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }
}
