/*
 * A search page whose items are public, with a flag for the last page.
 */
using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class SearchResult<T> : PagedResult<T>
    {
        public bool IsLast { get; internal set; }

        public new IEnumerable<T> Items
        {
            get { return base.Items; }
        }
    }
}
