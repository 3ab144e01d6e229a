/*
 * Carries one attachment for an issue: target issue, file name, MIME type and content stream.
 */
using System.IO;

namespace VstoJira.Api.JiraModels
{
    public class JiraAttachments : JiraBase
    {
        public string IssueIdOrKey { get; set; }
        public Stream content { get; set; }
        public string mimeType { get; set; }
        public string FileName { get; set; }
        public JiraAttachments()
        {
        }
    }
}
