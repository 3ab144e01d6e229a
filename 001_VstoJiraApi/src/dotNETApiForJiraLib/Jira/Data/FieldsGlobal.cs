using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>All fields known to the server (rest/api/2/field), by id.</summary>
    public class FieldsGlobal
    {
        private readonly Dictionary<string, Field> _fields = new Dictionary<string, Field>();

        public IEnumerable<Field> Fields
        {
            get { return _fields.Values; }
        }

        internal void AddField(Field field)
        {
            _fields[field.Id] = field;
        }

        /// <summary>The field with this id, or null.</summary>
        public Field FindField(string id)
        {
            Field field;
            return id != null && _fields.TryGetValue(id, out field) ? field : null;
        }
    }
}
