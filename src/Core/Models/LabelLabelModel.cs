/*
 * One label layout: identifier, name, preview string, physical size and the element list. Json.NET
 * fills the get-only Size object and appends to the existing Contents list, so both stay non-null
 * when the JSON omits them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvnoBex.Core.Models
{
    public sealed class LabelLabelModel
    {
        [JsonProperty("_id")]
        public string Id { get; private set; } = string.Empty;

        [JsonProperty("name")]
        public string Name { get; private set; } = string.Empty;

        [JsonProperty("preview")]
        public string Preview { get; private set; } = string.Empty;

        [JsonProperty("size")]
        public LabelLabelSizeModel Size { get; } = new LabelLabelSizeModel();

        [JsonProperty("contents")]
        public IList<LabelLabelContentModel> Contents { get; } = new List<LabelLabelContentModel>();
    }
}
