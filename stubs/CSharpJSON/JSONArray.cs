// Stand-in for the CSharpJSON library, which no package registry serves here: only the members
// that EvnoBex calls, with the parsing handed on to Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace CSharpJSON
{
    /// <summary>
    /// A JSON array whose Opt methods return a fallback for an index out of range or an item of
    /// another type.
    /// </summary>
    public class JSONArray
    {
        private readonly JArray jArray;

        internal JSONArray(JArray jArray)
        {
            this.jArray = jArray;
        }

        public int Count => jArray.Count;

        public int Length()
        {
            return jArray.Count;
        }

        public JSONObject OptJSONObject(int index)
        {
            return JSONObject.ToJSONObject(Item(index));
        }

        public string OptString(int index)
        {
            return JSONObject.ToText(Item(index), "");
        }

        private JToken Item(int index)
        {
            return index >= 0 && index < jArray.Count ? jArray[index] : null;
        }
    }
}
