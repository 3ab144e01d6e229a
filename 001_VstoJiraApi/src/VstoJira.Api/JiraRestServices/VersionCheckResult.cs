/*
 * Holds a version string and a license flag that can stay unset as null.
 */
namespace VstoJira.Api.JiraRestServices
{
    public class VersionCheckResult
    {
        public string Version {get;set;}
        public bool? ActiveLicense { get; set; }        
    }
}
