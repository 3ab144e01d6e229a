/*
 * Holds only the name of an issue type.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraIssueType
    {
        public string name { get; set; }
    }
}
