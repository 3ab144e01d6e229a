/*
 * Plain settable values of a filter to create: name, description, JQL and the favourite and
 * editable flags.
 */
namespace dotNETApiForJiraLib.Jira.CreateData
{
    public class CreateFilter
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Jql { get; set; }
        public bool Favourite { get; set; }
        public bool Editable { get; set; }
    }
}
