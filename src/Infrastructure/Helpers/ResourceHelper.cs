/*
 * Loads key-to-text translation tables from ./Resources/{language}.json, relative to the process
 * working directory, and fills #key# placeholders in text from such a table. A missing file or
 * invalid JSON throws to the caller.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Com.Brimedor.Infrastructure.Helpers
{
    public static class ResourceHelper
    {
        public static Dictionary<string, string> Open()
        {
            var language = Constants.DEFAULT_LANGUAGE;

            var resource = File.ReadAllText("./Resources/" + language + ".json");
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(resource);
        }

        public static Dictionary<string, string> GetTranslation(string? language = null)
        {
            if (language == null) language = Constants.DEFAULT_LANGUAGE;

            var resource = File.ReadAllText("./Resources/" + language + ".json");
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(resource);
        }

        public static string Translate(this string content, Dictionary<string, string> resource)
        {
            Regex regex = new Regex("(?<=\\#).+?(?=\\#)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // The lookarounds leave the # marks unconsumed, so "#A# and #B#" matches "A", " and "
            // and "B". Text between two placeholders is also tried as a key and, when absent, is
            // replaced by itself. Any unknown key keeps its # marks.
            var matches = regex.Matches(content);

            // check for each term start and end with #
            foreach (Match match in matches)
            {
                var keyValue = match.Value;
                var value = resource.GetValueOrDefault(keyValue);

                content = content.Replace("#" + keyValue + "#", value is null ? "#" + keyValue + "#" : value);
            }

            return content;
        }
    }
}
