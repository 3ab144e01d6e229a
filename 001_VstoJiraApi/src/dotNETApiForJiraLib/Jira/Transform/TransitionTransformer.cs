using System;
using Newtonsoft.Json;
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Data;
using System.IO;
using dotNETApiForJiraLib.Jira.TransitionData;

namespace dotNETApiForJiraLib.Jira.Transform
{
	/// <summary>
	/// A transform that performs the content transformation for issue transition.
	/// </summary>
	internal static class TransitionTransformer
	{
		/// <summary>
		/// Creates the JSON content to transition a JIRA issue.
		/// </summary>
		/// <param name="transition">The <see cref="Transition"/> to apply to an issue.</param>
		/// <param name="issue">The <see cref="TransitionIssue"/> that is applied to issue as part of the transition.</param>
		/// <returns>The JSON transition content.</returns>
		/// <exception cref="ArgumentNullException">Parameter <paramref name="transition"/> or <paramref name="issue"/> is <c>null</c>.</exception>
		public static string CreateIssueTransition(Transition transition, TransitionIssue issue)
		{
			if (transition == null)
			{
				throw new ArgumentNullException(nameof(transition));
			}
			if (issue == null)
			{
				throw new ArgumentNullException(nameof(issue));
			}
			using (StringWriter stringWriter = new StringWriter())
			{
				JsonTextWriter jsonWriter = JsonRetrieve.CreateWriter(stringWriter);
				// Produces {"transition":{"id":...}, <fields>}. The fields belong to the outer
				// object, not inside "transition".
				jsonWriter.WriteStartObject();
				jsonWriter.WritePropertyName("transition");
				jsonWriter.WriteStartObject();
				jsonWriter.WritePropertyName("id");
				jsonWriter.WriteValue(transition.Id);
				jsonWriter.WriteEndObject();
				// This must come after the inner object is closed and before the outer one is, so
				// the fields land beside "transition".
				IssueTransformer.WriteFields(jsonWriter, issue.Values);
				jsonWriter.WriteEndObject();
				// Flush so that all buffered JSON reaches the StringWriter before it is read.
				jsonWriter.Flush(); ;
				return stringWriter.ToString();
			}
		}
	}
}
