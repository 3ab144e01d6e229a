/*
 * A project's id, key and name; ToString returns the name, for display in lists.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraProjectSummary : JiraBase
    {
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
