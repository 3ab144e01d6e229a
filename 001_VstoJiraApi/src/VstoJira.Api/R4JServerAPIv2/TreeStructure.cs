/*
 * Maps the folder tree JSON from the R4J project folders endpoint: a root with nested folders,
 * where each folder holds subfolders and issues, and issues hold child issues.
 */
using System.Collections.Generic;

namespace VstoJira.Api.R4JServerAPIv2
{
    public class TreeStructure
    {
        public long id { get; set; }
        public string name { get; set; }
        public long parentId { get; set; }
        public long position { get; set; }
        public long absolutePosition { get; set; }
        /// <summary>
        /// Can be null when the root has no folders; the folder search then returns without walking
        /// the tree.
        /// </summary>
        public List<FolderNode> folders { get; set; }
        public string description { get; set; }
        public List<IssueNode> issues { get; set; }
    }

    public class FolderNode
    {
        public long id { get; set; }
        public string name { get; set; }
        public long parentId { get; set; }
        public long position { get; set; }
        public long absolutePosition { get; set; }
        /// <summary>
        /// The path and name searches walk this list to descend one level at a time.
        /// </summary>
        public List<FolderNode> folders { get; set; }
        public string description { get; set; }
        public List<IssueNode> issues { get; set; }
    }

    public class IssueNode
    {
        public long id { get; set; }
        public long position { get; set; }
        public long positionTime { get; set; }
        public long absolutePosition { get; set; }
        public List<IssueNode> issues { get; set; }
    }
}
