using System;
using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
	/// <summary>
	/// Contains a list of resources added for a successfully added attachment via the api.
	/// </summary>
	public class AttachmentResult
	{
		/// <summary>
		/// Holder for added attachments.
		/// </summary>
		private readonly List<Attachment> _attachments;

		/// <summary>
		/// Initializes a new instance of the <see cref="AttachmentResult"/> class.
		/// </summary>
		internal AttachmentResult()
		{
			// The list only ever grows, and null entries are never stored, so Total counts real
			// attachments only.
			this._attachments = new List<Attachment>();
		}

		/// <summary>
		/// Adds an attachment information object to the list of returned results.
		/// </summary>
		/// <param name="attachment">The attachment definition information to add.</param>
		internal void Add(Attachment attachment)
		{
			// A null attachment is silently skipped rather than rejected.
			if (attachment != null)
			{
				this._attachments.Add(attachment);
			}
		}

		/// <summary>
		/// Gets the number of attachments created.
		/// </summary>
		/// <value>The number of attachments.</value>
		public Int32 Total
		{
			get
			{
				return this._attachments.Count;
			}
		}

		/// <summary>
		/// Gets the attachments.
		/// </summary>
		/// <value>The attachments.</value>
		public IEnumerable<Attachment> Attachments
		{
			get
			{
				// Returns the internal list itself, so later Add calls show through it, and an Add
				// during enumeration throws.
				return this._attachments;
			}
		}
	}
}
