/*
 * Collects the results of an export: per-issue outcomes and, separately, results for created
 * issues; both lists start empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraProjectExportResult
    {
        public List<JiraIOResult<JiraIssue>> IOResults { get; set; }
        public List<JiraIOResult<JiraIssue>> CreatedIssues { get; set; }
        public JiraProjectExportResult() : base()
        {
            IOResults = new List<JiraIOResult<JiraIssue>>();
            CreatedIssues = new List<JiraIOResult<JiraIssue>>();
        }

    }
}
