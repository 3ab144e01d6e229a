/*
 * One column's settings: display name, value path into an issue, formatter, validator, field kind,
 * custom flag and an IncludeInRequest flag; ToString returns the display name.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;
using VstoJira.Api.Interface;

namespace VstoJira.Api.JiraModels
{
    public class JiraIssueFieldDefinition
    {
        public IDataFormatter DataFormatter { get; set; }
        public IDataValidator DataValidator { get; set; }
        public string FieldName { get; set; }
        public string FieldPath { get; set; }
        public bool IncludeInRequest { get; set; }
        public FieldType FieldType { get; set; }

        /// <summary>The field is a custom field of the server.</summary>
        public bool IsCustom { get; set; }
        public override string ToString()
        {
            return FieldName;
        }
    }
}
