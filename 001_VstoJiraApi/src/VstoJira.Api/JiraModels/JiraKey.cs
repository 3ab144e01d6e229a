/*
 * Base model holding only a key string, shared by subclasses.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraKey
    {
        public string key { get; set; }
    }
}
