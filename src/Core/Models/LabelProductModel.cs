/*
 * One product row for label printing: text fields that templates substitute, a price, and repeat,
 * the copy count. Missing keys leave empty strings and zeros; the printer prints a repeat below 1
 * as one copy.
 */
using Newtonsoft.Json;

namespace EvnoBex.Core.Models
{
    public sealed class LabelProductModel
    {
        [JsonProperty("name")]
        public string Name { get; private set; } = string.Empty;
        [JsonProperty("barcode")]
        public string Barcode { get; private set; } = string.Empty;
        [JsonProperty("sku")]
        public string Sku { get; private set; } = string.Empty;
        [JsonProperty("code")]
        public string Code { get; private set; } = string.Empty;
        [JsonProperty("unit")]
        public string Unit { get; private set; } = string.Empty;

        [JsonProperty("price")]
        public double Price { get; private set; } = 0;
        [JsonProperty("repeat")]
        public int Repeat { get; private set; } = 0;
    }
}
