/*
 * Reads and writes values in nested string-keyed dictionaries using dot-separated paths such as
 * "project.key". Every section except the last names a nested Dictionary<string, object>, and the
 * last names the entry itself. SetValue creates missing intermediate dictionaries, while GetValue
 * returns null for them.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace VstoJira.Api.Extentions
{
   public static class DictionaryExtensions
   {
      public static object GetValue(this Dictionary<string, object> dictionary, string path)
      {
         // Empty sections are dropped, so "a..b" and "a.b" address the same entry.
         var sections = path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
         var value = dictionary;

         var sectionCnt = 0;
         foreach (var section in sections)
         {
            // the last element must be the name of the property
            sectionCnt++;
            // The last section is looked up after the loop, so the walk stops one step early.
            if ( sectionCnt == sections.Length )
               break;

            if ( !value.ContainsKey(section) )
            {
               return null;
            }

            // Intermediate entries must be nested dictionaries; an entry of another type makes
            // this cast throw InvalidCastException.
            value = (Dictionary<string, object>)value[section];
         }

         // Reached when an intermediate entry is stored as null.
         if ( value == null )
         {
            return null;
         }

         // we should have the property now
         if ( value.ContainsKey(sections[sections.Length - 1]) )
         {
            return value[sections[sections.Length - 1]];
         }

         return null;
      }

      public static void SetValue(this Dictionary<string, object> dictionary, string path, object value)
      {
         var sections = path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
         var parent = dictionary;

         var sectionCnt = 0;
         foreach (var section in sections)
         {
            // the last element must be the name of the property
            sectionCnt++;
            if ( sectionCnt == sections.Length )
            {
               // The value is round-tripped through JSON into a new instance of its own type, so
               // the stored object is separate from the caller's. MaxJsonLength is raised so large
               // values stay within the serializer's size limit.
               var serializer = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };

               if ( value != null )
                  value = serializer.Deserialize(serializer.Serialize(value), value.GetType());

               parent[section] = value;
               break;
            }

            // next section
            if ( !parent.ContainsKey(section) )
            {
               // add the dictionary that we need to traverse
               parent.Add(section, new Dictionary<string, object>());
            }

            parent = (Dictionary<string, object>)parent[section];
         }
      }
   }
}
