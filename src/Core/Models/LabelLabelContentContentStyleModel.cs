/*
 * Style block of a label element: stacking order (zIndex) and font size, both 0 when absent.
 */
using Newtonsoft.Json;

namespace EvnoBex.Core.Models
{
    public sealed class LabelLabelContentContentStyleModel
    {
        [JsonProperty("zIndex")]
        public int ZIndex { get; private set; }

        [JsonProperty("fontSize")]
        public int FontSize { get; private set; }
    }
}
