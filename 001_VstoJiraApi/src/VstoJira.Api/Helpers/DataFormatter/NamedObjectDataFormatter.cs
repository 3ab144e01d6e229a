/*
 * Formats named-object field values. To text, it takes the "name" entry of the value's dictionary.
 * From text, non-empty strings pass through unchanged, and null or empty text gives null.
 */
using System;
using System.Collections.Generic;
using dotNETApiForJiraLib.Jira.CreateData;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers.DataFormatter
{
   public class NamedObjectDataFormatter : IDataFormatter
   {
      public object ConvertFromString(string value)
      {
         if ( String.IsNullOrEmpty(value) )
         {
            return null;
         }

         return value;
      }

      /// <summary>
      /// "@" is Excel's text number format.
      /// </summary>
      public object ExcelFormat => "@";

      public string ConvertToString(object value)
      {
         // A value that is not a Dictionary<string, object> makes this cast throw; a null value
         // gives null.
         var d = (Dictionary<string, object>)value;

         if ( d == null || d.Count == 0 )
         {
            return null;
         }

         if ( !d.ContainsKey("name") )
         {
            return null;
         }

         return (string)d["name"];
      }

      public CreateIssue.WrapMode FieldWrapMode => CreateIssue.WrapMode.Name;
      public CreateIssue.WrapMode ValueWrapMode => CreateIssue.WrapMode.None;
   }
}
