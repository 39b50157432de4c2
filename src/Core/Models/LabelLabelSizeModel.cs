/*
 * Label dimensions in millimetres, both 0 when the keys are absent.
 */
using Newtonsoft.Json;

namespace EvnoBex.Core.Models
{
    public sealed class LabelLabelSizeModel
    {
        [JsonProperty("width")]
        public double Width { get; private set; }
        [JsonProperty("height")]
        public double Height { get; private set; }
    }
}
