/*
 * Holds field names and issues for an export; Fields starts as an empty list, while Issues starts
 * null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace VstoJira.Api.JiraModels
{
    public class JiraExportConfiguration
    {
        public List<string> Fields { get; set; }
        public List<JiraIssue> Issues { get; set; }
        public JiraExportConfiguration() :base()
        {
            Fields = new List<string>();
        }

    }
}
