/*
 * Converts a field value to and from text, and gives the Excel cell format and the field and value
 * wrap modes used when creating issues.
 */
using dotNETApiForJiraLib.Jira.CreateData;

namespace VstoJira.Api.Interface
{
   public interface IDataFormatter
   {
      string ConvertToString(object value);
      object ConvertFromString(string value);
      object ExcelFormat { get;}
      CreateIssue.WrapMode FieldWrapMode { get; }
      CreateIssue.WrapMode ValueWrapMode { get; }
   }
}
