using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Data;

namespace dotNETApiForJiraLib.Jira.Transform
{
	/// <summary>
	/// A transform that performs the content transformation required for embedding search parameters as JSON content.
	/// </summary>
	internal static class SearchTransformer
	{
		/// <summary>
		/// The embedded class for JSON serialization for the search payload content.
		/// </summary>
		private class SearchPayload
		{
			/// <summary>
			/// Gets or sets the JQL condition clause.
			/// </summary>
			/// <value>The JQL condition to use in the search.</value>
			public string jql { get; set; }

			/// <summary>
			/// Gets or sets the zero based index as to start at in the returned result set.
			/// </summary>
			public int startAt { get; set; }

			/// <summary>
			/// Gets or sets the maximum number of entities in the returned result set.
			/// </summary>
			public int maxResults { get; set; }

			/// <summary>
			/// Gets or sets the list of field ids to restrict the search result to.
			/// </summary>
			public List<string> fields { get; set; }
		}
		/// <summary>
		/// Creates the content of the search query by applying the arguments to a JSON content.
		/// </summary>
		/// <param name="restricted">The optional restricted set of fields, if empty or <c>null</c> all possible fields will be returned.</param>
		/// <param name="jql">The JQL query to apply.</param>
		/// <param name="maxResults">The number if max results to return, use <c>0</c> to use the server default value.</param>
		/// <param name="startAt">The result set zero based index to start the returned results at.</param>
		/// <returns>The created JSON content.</returns>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="jql"/> or <paramref name="restricted"/> is <c>null</c>.</exception>
		public static string CreateSearch(IEnumerable<Field> restricted, string jql, int maxResults, int startAt)
		{
			if (restricted == null)
			{
				throw new ArgumentNullException(nameof(restricted));
			}
			if (jql == null)
			{
				throw new ArgumentNullException(nameof(jql));
			}

			// Negative paging values are clamped to zero; for example, startAt = -5 becomes 0. A
			// maxResults of 0 asks for the server default.
			SearchTransformer.SearchPayload payload = new SearchPayload()
			{
				jql = jql,
				startAt = Math.Max(0, startAt),
				maxResults = Math.Max(0, maxResults),
			};
			// When restricted is empty, fields stays null, meaning no field restriction and all
			// fields are returned.
			if (restricted.Any())
			{
				payload.fields = new List<string>();
				foreach (Field field in restricted)
				{
					// Each element must be non-null or this throws. Duplicate ids are kept as
					// given.
					payload.fields.Add(field.Id);
				}
			}
			return JsonRetrieve.FromValue(payload);
		}
	}
}
