/*
 * Carries the issues read in an import; the list starts empty, not null, after construction.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraImportResult
    {
        public List<JiraIssue> Issues { get; set; }
        public JiraImportResult() : base()
        {
            Issues = new List<JiraIssue>();
        }

    }
}
