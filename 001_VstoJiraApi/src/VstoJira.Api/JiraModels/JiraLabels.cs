/*
 * Holds a label's value and display name, based on JiraBase.
 */
namespace VstoJira.Api.JiraModels
{
    public class JiraLabels : JiraBase
    {
        public string value { get; set; }
        public string displayName { get; set; }
        public JiraLabels()
        {
        }
    }
}
