/*
 * A saved filter with its query text, name and search URL; ToString returns the name, so lists
 * show it.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraFilter : JiraBase
    {
        public string jql { get; set; }
        public string name { get; set; }
        public string searchUrl { get; set; }

        public override string ToString()
        {
            return name;
        }
    }
}
