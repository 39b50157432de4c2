/*
 * Top-level print request: the products to print and the single label layout applied to each.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvnoBex.Core.Models
{
    public sealed class LabelModel
    {
        [JsonProperty("list")]
        public IList<LabelProductModel> Products { get; } = new List<LabelProductModel>();

        [JsonProperty("label")]
        public LabelLabelModel Label { get; } = new LabelLabelModel();
    }
}
