/*
 * Holds one JSON-serialized comparison setting, a flag for showing changes as Excel comments,
 * which starts false.
 */
using Newtonsoft.Json;

namespace VstoJira.Api
{
    [JsonObject]
    public class CompareConfiguration
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool ShowChangesAsExcelComments { get; set; }

        public CompareConfiguration()
        {
            ShowChangesAsExcelComments = false;
        }
    }
}
