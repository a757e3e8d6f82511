/*
 * Tells whether text holds JSON: the trimmed text must be wrapped in braces or brackets and must
 * then parse with Json.NET; null gives false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RestServer.Services.Senders
{
    public static class FileTypeStringExtensions
    {
        /// <summary>
        /// True when the trimmed text is a JSON object or array.
        /// </summary>
        public static bool IsJson(this string text)
        {
            text = text?.Trim() ?? "";
            if (!(text.StartsWith("{") && text.EndsWith("}")) && !(text.StartsWith("[") && text.EndsWith("]")))
            {
                return false;
            }
            try
            {
                // Parsing rejects text that only looks like JSON, such as "{abc}", which throws
                // and gives false.
                JToken.Parse(text);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }
    }
}
