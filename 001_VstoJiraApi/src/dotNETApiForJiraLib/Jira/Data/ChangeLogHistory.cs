/*
 * One change history entry: its id, when it was made and by whom, plus its field changes, which
 * only the library adds and which keep their order.
 */
using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class ChangeLogHistory
    {
        private readonly List<ChangeLogHistoryItem> _items = new List<ChangeLogHistoryItem>();

        public string Id { get; internal set; }
        public System.DateTime Created { get; internal set; }
        public User Author { get; internal set; }

        public IEnumerable<ChangeLogHistoryItem> Items
        {
            get { return _items; }
        }

        internal void Add(ChangeLogHistoryItem item)
        {
            _items.Add(item);
        }
    }
}
