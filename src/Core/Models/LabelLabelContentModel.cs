/*
 * One element placed on a label: its type string, an optional template, its position (view) and
 * its inner content block. Json.NET sets the private setters through JsonProperty and fills the
 * get-only View and Content objects in place, so neither is ever null.
 */
using Newtonsoft.Json;

namespace EvnoBex.Core.Models
{
    public sealed class LabelLabelContentModel
    {
        /// <summary>
        /// The CONTENT_TYPE_* strings are the accepted element types; the empty default matches
        /// none of the others.
        /// </summary>
        public const string CONTENT_TYPE_NONE = "";
        public const string CONTENT_TYPE_IMAGE = "image";
        public const string CONTENT_TYPE_TEXT = "text";
        public const string CONTENT_TYPE_BARCODE = "barcode";
        /// <summary>
        /// Most template names equal product JSON keys (name, price, code, unit, sku, barcode).
        /// </summary>
        public const string CONTENT_TEMPLATE_NAME = "name";
        public const string CONTENT_TEMPLATE_PRICE = "price";
        public const string CONTENT_TEMPLATE_PRICE_INT = "price_int";
        public const string CONTENT_TEMPLATE_CODE = "code";
        public const string CONTENT_TEMPLATE_UNIT = "unit";
        public const string CONTENT_TEMPLATE_SKU = "sku";
        public const string CONTENT_TEMPLATE_BARCODE = "barcode";
        public const string CONTENT_TEMPLATE_PATTERN = "%.*%";

        [JsonProperty("type")]
        public string Type { get; private set; } = CONTENT_TYPE_NONE;

        [JsonProperty("template")]
        public string Template { get; private set; } = string.Empty;

        [JsonProperty("view")]
        public LabelLabelContentViewModel View { get; } = new LabelLabelContentViewModel();

        [JsonProperty("content")]
        public LabelLabelContentContentModel Content { get; } = new LabelLabelContentContentModel();
    }
}
