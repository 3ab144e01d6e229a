/*
 * A project summary (id, key, name) extended with a description text.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraProjectDetail : JiraProjectSummary
    {
        public string Description { get; set; }
    }
}
