/*
 * Version data read from version_code, version_name and version_description; Name and Description
 * stay null when their keys are missing.
 */
using Newtonsoft.Json;

namespace EvnoBex.Core.Models
{
    public class VersionModel
    {
        [JsonProperty("version_code")]
        public int Code { get; private set; }
        [JsonProperty("version_name")]
        public string Name { get; private set; }
        [JsonProperty("version_description")]
        public string Description { get; private set; }
    }
}
