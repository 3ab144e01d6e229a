/*
 * Walks a dotted path through the nested object values of a field.
 */
using System;
using System.Linq;

namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>Reads a part of a value by a path "fieldId.property.property", e.g. "issuelinks.type.inward".</summary>
    public static class FieldPathExtract
    {
        public static object Extract(FieldValue value, string path)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            object current = value.Value;
            // Skip(1) drops the field id, so "issuelinks.type.inward" steps into type, then
            // inward; a null or one-part path returns the value itself.
            foreach (var name in (path ?? string.Empty).Split('.').Skip(1))
            {
                var complex = current as FieldComplexValue;
                if (complex == null)
                {
                    return null;
                }
                // An absent part yields null, and the next step then returns null as well.
                current = complex.Values.FirstOrDefault(v => v.Field.Id == name)?.Value;
            }
            return current;
        }
    }
}
