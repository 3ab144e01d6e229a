/*
 * Adds a numeric id and a self URL string to the inherited key.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraBase : JiraKey
    {
        public int id { get; set; }
        public string self { get; set; }
    }
}
