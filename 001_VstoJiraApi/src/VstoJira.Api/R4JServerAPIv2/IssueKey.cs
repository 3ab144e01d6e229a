/*
 * Holds an issue key so it serializes as a nested object.
 */
namespace VstoJira.Api.R4JServerAPIv2
{
    public class IssueKey
    {
        public string key { get; set; }
    }
}
