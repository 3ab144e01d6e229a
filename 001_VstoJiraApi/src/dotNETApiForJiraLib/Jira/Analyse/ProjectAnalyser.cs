namespace dotNETApiForJiraLib.Jira.Analyse
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using dotNETApiForJiraLib.Jira.Data;

    /// <summary>
    /// This class is used to analyse the xml text from
    /// Jira and convert it into an instance of 
    /// the <see cref="Project"/> class.
    /// </summary>
    internal static class ProjectAnalyser
    {
        /// <summary>
        /// This method converts the XML representation into an
        /// <see cref="IEnumerable{T}"/> of <see cref="Project"/>.
        /// </summary>
        /// <param name="doc">Represents a Jira REST response.</param>
        /// <returns>All projects in the response.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="doc"/> is <c>null</c>.</exception>
        public static IEnumerable<Project> AnalyseProjects(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // The relative path "data" selects only direct children of the root element. Each one
            // becomes a project, so a response without such children yields an empty list rather
            // than null.
            XmlNodeList nodes = doc.DocumentElement.SelectNodes("data");

            List<Project> projects = new List<Project>();
            foreach (XmlNode xmlProject in nodes)
            {
                projects.Add(AnalyseProject(xmlProject));
            }

            return projects;
        }

        /// <summary>
        /// This method extracts a <see cref="Project"/> from
        /// the XML representation.
        /// </summary>
        /// <param name="doc">Represents a single project.</param>
        /// <returns>The project.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="doc"/> is <c>null</c>.</exception>
        public static Project AnalyseProject(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // Only the first "data" child is used; any further ones are ignored.
            XmlNode xmlProject = doc.DocumentElement.SelectSingleNode("data");
            if (xmlProject != null)
            {
                return AnalyseProject(xmlProject);
            }

            // With no "data" child an empty project is returned instead of null, so callers always
            // get an object whose properties keep their defaults.
            return new Project();
        }

        /// <summary>
        /// This method analyses a <see cref="XmlDocument"/> that contains
        /// meta-data about the issues in projects. The result is
        /// an <see cref="IEnumerable{T}"/> of <see cref="Project"/>.
        /// </summary>
        /// <param name="fields">Available fields.</param>
        /// <param name="doc">Container of resulting issue meta-data.</param>
        /// <returns>All found projects in the container.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="doc"/> is <c>null</c>.</exception>
        public static IEnumerable<Project> AnalyseIssueMeta(FieldsGlobal fields, XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // Here projects sit one level deeper, under "data/projects", and each project element
            // also carries its own issue types as children.
            XmlNodeList xmlProjects = doc.DocumentElement.SelectNodes("data/projects");

            List<Project> results = new List<Project>();
            foreach (XmlNode xmlProject in xmlProjects)
            {
                Project project = AnalyseProject(xmlProject);

                XmlNodeList xmlIssueTypes = xmlProject.SelectNodes("issuetypes");
                foreach (XmlNode xmlIssueType in xmlIssueTypes)
                {
                    IssueType issueType = IssueTypeAnalyser.AnalyseIssueTypeNode(fields, xmlIssueType);
                    // An issue type the analyser could not build comes back as null and is left
                    // out of the project rather than added.
                    if (issueType != null)
                    {
                        project.Add(issueType);
                    }
                }

                results.Add(project);
            }

            return results;
        }

        #region Internals
        /// <summary>
        /// This method analyses the given xml node and create an instance
        /// of the <see cref="Project"/> class. The content of the project is
        /// retrieved in the XML node.
        /// </summary>
        /// <param name="node">XML node that represents a project.</param>
        /// <returns>The resulting project object.</returns>
        internal static Project AnalyseProject(XmlNode node)
        {
            // Every element is optional. A missing child leaves the matching property at its
            // default, and a project is returned even if none of them is present.
            Project project = new Project();
            XmlNode id = node.SelectSingleNode("id");
            if (id != null)
            {
                project.Id = id.InnerText;
            }

            id = node.SelectSingleNode("key");
            if (id != null)
            {
                project.Key = id.InnerText;
            }

            id = node.SelectSingleNode("name");
            if (id != null)
            {
                project.Name = id.InnerText;
            }

            id = node.SelectSingleNode("description");
            if (id != null)
            {
                project.Description = id.InnerText;
            }

            id = node.SelectSingleNode("description");
            if (id != null)
            {
                project.Description = id.InnerText;
            }

            // The lead is a nested element, so it goes to the user analyser instead of taking its
            // text.
            id = node.SelectSingleNode("lead");
            if (id != null)
            {
                project.Lead = UserAnalyser.AnalyseUser(id);
            }

            return project;
        }
        #endregion
    }
}
