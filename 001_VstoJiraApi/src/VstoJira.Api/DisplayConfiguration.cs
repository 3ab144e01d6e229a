using Newtonsoft.Json;

namespace VstoJira.Api
{
    /// <summary>
    /// With no constructor, ShowIssueKeyHyperlink starts as false, and Populate also writes false
    /// when the JSON leaves the property out.
    /// </summary>
    [JsonObject]
    public class DisplayConfiguration
    {
        /// <summary>
        /// Determines the default value of the configuration "ShowIssueKeyHyperlink" for new projects in the config.xml.
        /// <para />
        /// true = issues rpeviously not imported nor uploaded, will automatically make jira issue key field content an hyperlink when imported to the worksheet.
        /// false = issues rpeviously not imported nor uploaded, will automatically make jira issue key field content an none hyperlink when imported to the worksheet.
        /// </summary>
        /// <remarks>Initial value = false</remarks>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool ShowIssueKeyHyperlink { get; set; }
    }
}
