// Stand-in for the CSharpJSON library, which no package registry serves here: only the members
// that EvnoBex calls, with the parsing handed on to Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.IO;

namespace CSharpJSON
{
    /// <summary>
    /// A JSON object whose Opt methods return a fallback instead of throwing on a missing key or a
    /// value of another type.
    /// </summary>
    public class JSONObject
    {
        private readonly JObject jObject;

        /// <summary>
        /// Throws on text that is not a single JSON object.
        /// </summary>
        public JSONObject(string json) : this(Parse(json)) { }

        internal JSONObject(JObject jObject)
        {
            this.jObject = jObject;
        }

        public bool IsNull(string key)
        {
            JToken token = jObject[key];
            return token == null || token.Type == JTokenType.Null;
        }

        public JSONObject OptJSONObject(string key)
        {
            return ToJSONObject(jObject[key]);
        }

        public JSONArray OptJSONArray(string key)
        {
            return jObject[key] is JArray array ? new JSONArray(array) : null;
        }

        public string OptString(string key, string fallback)
        {
            return ToText(jObject[key], fallback);
        }

        public int OptInt(string key, int fallback)
        {
            return TryGetDouble(jObject[key], out double value) ? (int)value : fallback;
        }

        public long OptLong(string key, long fallback)
        {
            return TryGetDouble(jObject[key], out double value) ? (long)value : fallback;
        }

        public double OptDouble(string key, double fallback)
        {
            return TryGetDouble(jObject[key], out double value) ? value : fallback;
        }

        public bool OptBoolean(string key, bool fallback)
        {
            JToken token = jObject[key];
            if (token?.Type == JTokenType.Boolean)
            {
                return (bool)token;
            }
            return token?.Type == JTokenType.String && bool.TryParse((string)token, out bool value) ? value : fallback;
        }

        internal static JSONObject ToJSONObject(JToken token)
        {
            return token is JObject item ? new JSONObject(item) : null;
        }

        /// <summary>
        /// A string as it is; any other value as its JSON text, which is culture-independent.
        /// </summary>
        internal static string ToText(JToken token, string fallback)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return fallback;
            }
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        private static bool TryGetDouble(JToken token, out double value)
        {
            value = 0;
            switch (token?.Type)
            {
                case JTokenType.Integer:
                case JTokenType.Float:
                    value = (double)token;
                    return true;
                case JTokenType.String:
                    return double.TryParse((string)token, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                default:
                    return false;
            }
        }

        private static JObject Parse(string json)
        {
            // Dates stay strings, so OptString gives them back as they were written.
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                JObject result = JObject.Load(reader);
                if (reader.Read())
                {
                    throw new JsonReaderException("Unexpected text after the JSON object.");
                }
                return result;
            }
        }
    }
}
