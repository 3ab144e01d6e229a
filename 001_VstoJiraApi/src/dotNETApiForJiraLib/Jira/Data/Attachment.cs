/*
 * Metadata of a file attached to an issue: id, name, MIME type, size, creation time and uploader,
 * settable only inside the library.
 */
namespace dotNETApiForJiraLib.Jira.Data
{
    public class Attachment
    {
        public string Id { get; internal set; }
        public string FileName { get; internal set; }
        public string MimeType { get; internal set; }
        public System.DateTime Created { get; internal set; }
        public int Size { get; internal set; }
        public User Author { get; internal set; }
    }
}
