/*
 * Type information for a field, all kept as strings: the type, item type, system name and custom
 * ids.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraFieldSchema
    {
        public string custom { get; set; }
        public string customId { get; set; }
        public string items { get; set; }
        public string system { get; set; }
        public string type { get; set; }
    }
}
