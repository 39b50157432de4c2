/*
 * Position and size of a label element in layout pixel units, from the top, left, width and height
 * keys; a missing key leaves 0.
 */
using Newtonsoft.Json;

namespace EvnoBex.Core.Models
{
    public sealed class LabelLabelContentViewModel
    {
        [JsonProperty("top")]
        public double Top { get; private set; }
        [JsonProperty("left")]
        public double Left { get; private set; }
        [JsonProperty("width")]
        public double Width { get; private set; }
        [JsonProperty("height")]
        public double Height { get; private set; }
    }
}
