using System.Linq;
using System.Xml;
using dotNETApiForJiraLib.Atlassian;

namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>The value prototype of fields whose values are JSON objects or arrays.</summary>
    public class FieldComplex
    {
        private static readonly string[] MainValueNames = { "value", "name", "key", "id" };

        /// <summary>The type name Jira gives the values (schema type, or items type of an array).</summary>
        public string NameByJira { get; internal set; }

        /// <summary>Reads a value: the text of a plain value, or a <see cref="FieldComplexValue"/> of an object.</summary>
        internal object Analyse(XmlNode xml, Field field)
        {
            var elements = xml.ChildNodes.OfType<XmlElement>().ToList();
            if (elements.Count == 0)
            {
                return xml.InnerText;
            }
            var result = new FieldComplexValue(field);
            foreach (var element in elements)
            {
                var part = new Field { Id = element.Name, DisplayName = element.Name, Schema = field.Schema, ValuePrototype = this };
                result.Add(part.CreateValue(Analyse(element, part)));
            }
            result.Value = MainValueNames
                .Select(name => result.Values.FirstOrDefault(v => v.Field.Id == name)?.Value as string)
                .FirstOrDefault(v => v != null);
            return result;
        }

        /// <summary>The JSON text of a value written to such a field.</summary>
        internal string ToContent(object value)
        {
            return value is System.DateTime ? JsonRetrieve.FromDateTime(value) : JsonRetrieve.FromValue(value);
        }
    }
}
