/*
 * Base for paged lists: the paging figures plus the items of one page, which only the library
 * adds.
 */
using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>The paging figures Jira returns with a list (total, startAt, maxResults).</summary>
    public abstract class PagedResult<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Total { get; internal set; }
        public int StartAt { get; internal set; }
        public int MaxResults { get; internal set; }

        /// <summary>
        /// Protected so each subclass can expose the items under its own name, such as Histories.
        /// </summary>
        protected IEnumerable<T> Items
        {
            get { return _items; }
        }

        internal void Add(T item)
        {
            _items.Add(item);
        }
    }
}
