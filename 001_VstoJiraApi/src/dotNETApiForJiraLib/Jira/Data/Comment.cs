/*
 * A comment on an issue: text, creation and update times, the original and the last editing
 * author, and its visibility; settable only inside the library.
 */
namespace dotNETApiForJiraLib.Jira.Data
{
    public class Comment
    {
        public string Id { get; internal set; }
        public string Body { get; internal set; }
        public System.DateTime Created { get; internal set; }
        public System.DateTime Updated { get; internal set; }
        public User Author { get; internal set; }
        public User UpdateAuthor { get; internal set; }
        public CommentVisibility Visibility { get; internal set; }
    }
}
