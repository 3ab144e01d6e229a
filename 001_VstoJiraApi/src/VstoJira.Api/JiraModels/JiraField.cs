/*
 * Describes one server field by id and display name, with custom, navigable and orderable flags
 * and its schema.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraField
    {
        public bool custom { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public bool navigable { get; set; }
        public bool orderable { get; set; }
        public JiraFieldSchema schema { get; set; }
    }
}
