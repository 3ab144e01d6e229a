/*
 * The status a transition leads to: name, description and category.
 */
namespace dotNETApiForJiraLib.Jira.Data
{
    public class TransitionTo
    {
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public StatusCategory StatusCategory { get; internal set; }
    }
}
