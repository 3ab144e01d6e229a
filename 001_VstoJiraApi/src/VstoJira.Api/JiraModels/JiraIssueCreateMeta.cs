/*
 * A serializable dictionary whose only constructor is the protected serialization one, so
 * instances come from deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VstoJira.Api.JiraModels
{
    [Serializable]
    public class JiraIssueCreateMeta : Dictionary<string, object>
    {
        protected JiraIssueCreateMeta(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
