/*
 * Inner "content" block of one label element as Json.NET reads it: the show_nums integer, a url
 * string and a nested style object filled in place.
 */
using Newtonsoft.Json;

namespace EvnoBex.Core.Models
{
    public sealed class LabelLabelContentContentModel
    {
        [JsonProperty("show_nums")]
        public int ShowNums { get; private set; }

        [JsonProperty("url")]
        public string Url { get; private set; } = string.Empty;

        [JsonProperty("style")]
        public LabelLabelContentContentStyleModel Style { get; } = new LabelLabelContentContentStyleModel();
    }
}
