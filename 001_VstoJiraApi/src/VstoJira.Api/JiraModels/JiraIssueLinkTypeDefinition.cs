/*
 * One issue link type: id, name, the inward and outward wording, its URL, and a flag for the
 * inward direction.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraIssueLinkTypeDefinition
    {
        public string id { get; set; }
        public string name { get; set; }
        public string inward { get; set; }
        public string outward { get; set; }
        public string self { get; set; }
        public bool isInwardIssue { get; set; }
    }
}
