/*
 * Joins a string list with the separator between items. For example, ["a", "b"] with ", " gives
 * "a, b"; an empty list gives an empty string.
 */
using System.Collections.Generic;
using System.Text;

namespace VstoJira.Api.Extentions
{
  public static class ListOfStringExtensions
  {
    public static string ToString(this List<string> list, string separator)
    {
      StringBuilder returnValue = new StringBuilder();
      int index = 0;
      foreach (string item in list)
      {
        if (index++ == 0)
        {
          returnValue.Append(item);
        }
        else
        {
          returnValue.AppendFormat("{0}{1}", separator, item);
        }
      }

      return returnValue.ToString();

    }
  }
}
