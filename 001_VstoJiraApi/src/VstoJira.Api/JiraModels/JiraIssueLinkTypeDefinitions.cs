/*
 * Wraps the list of link types under issueLinkTypes; the list starts empty, not null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace VstoJira.Api.JiraModels
{
    public class JiraIssueLinkTypeDefinitions
    {
        public List<JiraIssueLinkTypeDefinition> issueLinkTypes { get; set; }
        public JiraIssueLinkTypeDefinitions()
        {
            issueLinkTypes = new List<JiraIssueLinkTypeDefinition>(); 
        }
    }
}
