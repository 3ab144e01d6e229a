/*
 * Holds an issue priority identified only by its name.
 */
namespace VstoJira.Api.JiraModels
{
    public class JiraIssuePriority
    {
        public string name { get; set; }
        public JiraIssuePriority()
        {
        }
    }
}
