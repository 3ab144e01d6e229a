/*
 * A comment's visibility restriction as a type and a value.
 */
namespace dotNETApiForJiraLib.Jira.Data
{
    public class CommentVisibility
    {
        public string Type { get; internal set; }
        public string Value { get; internal set; }
    }
}
