namespace dotNETApiForJiraLib.Jira.Analyse
{
    using System;
    using System.Linq;
    using System.Xml;
    using dotNETApiForJiraLib.Atlassian;
    using dotNETApiForJiraLib.Jira.Data;

    /// <summary>
    /// This class is used to analyse a document returned from
    /// a Jira search function invocation. There are many different
    /// search function and each of them returns a special
    /// document. The analyser is used to convert the returned
    /// document into an instance of <see cref="SearchResult{T}"/>
    /// where T is suitable for the search function invocation.
    /// </summary>
    internal static class SearchResultAnalyser
    {
        /// <summary>
        /// This method will create an instance of the given type T
        /// and populates it using the XML node.
        /// </summary>
        /// <param name="fields">Fields to use in the analysation process.</param>
        /// <param name="doc">XML node that represents a search result.</param>
        /// <returns>The search result.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="fields"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="doc"/> is <c>null</c>.</exception>
        public static SearchResult<Issue> AnalyseIssues(FieldsGlobal fields, XmlDocument doc)
        {
            // Both checks run before the document is read, so a null argument fails at once rather
            // than as a null reference inside the XPath calls.
            if (fields == null)
            {
                throw new ArgumentNullException("fields");
            }

            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            SearchResult<Issue> results = new SearchResult<Issue>();
            // Without data/total the method stops here and returns an empty result. Total,
            // StartAt, MaxResults and IsLast keep their defaults, and any issues in the document
            // are not read. Boards and sprints instead mark a missing total as -1 and go on.
            XmlNode total = doc.DocumentElement.SelectSingleNode("data/total");
            if (total == null)
            {
                return results;
            }

            results.Total = total.InnerText.ToInt();

            // Read start at.
            XmlNode startAt = doc.DocumentElement.SelectSingleNode("data/startAt");
            // startAt and maxResults are optional; when absent they keep the defaults of
            // SearchResult.
            if (startAt != null)
            {
                results.StartAt = startAt.InnerText.ToInt();
            }

            XmlNode maxResults = doc.DocumentElement.SelectSingleNode("data/maxResults");
            if (maxResults != null)
            {
                results.MaxResults = maxResults.InnerText.ToInt();
            }

            XmlNodeList nodes = doc.DocumentElement.SelectNodes("data/issues");
            // Every node named issues directly under data is taken as one issue, in document
            // order.
            foreach (XmlNode node in nodes)
            {
                Issue issue = IssueAnalyser.AnalyseIssueFields(fields, node);
                // An issue the analyser cannot build comes back null and is left out, so Items can
                // hold fewer entries than the document had.
                if (issue != null)
                {
                    results.Add(issue);
                }
            }

            // The last page is derived from counts, not read from the document. Example: StartAt
            // 50, 25 items and Total 75 give 75 >= 75, so IsLast is true; with Total 100 it is
            // false. A skipped null issue lowers the count by one.
            results.IsLast = results.StartAt + results.Items.Count() >= results.Total;
            return results;
        }

        /// <summary>
        /// This method analyse the given xml document and creates an instance of 
        /// the <see cref="SearchResult{T}"/> class. If sucessful the boards is added
        /// to the container.
        /// </summary>
        /// <param name="document">Document to analyse.</param>
        /// <returns>The result contains boards.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="document"/> is <c>null</c>.</exception>
        public static SearchResult<Board> AnalyseBoards(XmlDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            SearchResult<Board> results = new SearchResult<Board>();
            XmlNode xmlTotal = document.DocumentElement.SelectSingleNode("data/total");
            if (xmlTotal == null)
            {
                // -1 marks that the document carried no total; callers must not use it as a count.
                results.Total = -1;
            }
            else
            {
                results.Total = xmlTotal.InnerText.ToInt();
            }

            // Read start at.
            XmlNode xmlStartAt = document.DocumentElement.SelectSingleNode("data/startAt");
            if (xmlStartAt != null)
            {
                results.StartAt = xmlStartAt.InnerText.ToInt();
            }

            // Read max results.
            XmlNode xmlMaxResult = document.DocumentElement.SelectSingleNode("data/maxResults");
            if (xmlMaxResult != null)
            {
                results.MaxResults = xmlMaxResult.InnerText.ToInt();
            }

            // Is last?
            XmlNode xmlIsLast = document.DocumentElement.SelectSingleNode("data/isLast");
            if (xmlIsLast == null)
            {
                // With no isLast the page counts as the last one, so a caller paging until IsLast
                // stops after this page instead of looping.
                results.IsLast = true;
            }
            else
            {
                results.IsLast = xmlIsLast.InnerText.ToBool();
            }

            // The board entries sit under data/values; the variable name is shared with the sprint
            // method.
            XmlNodeList xmlIssueParts = document.DocumentElement.SelectNodes("data/values");
            foreach (XmlNode xmlIssuePart in xmlIssueParts)
            {
                // Get the board.
                Board board = BoardAnalyser.AnalyseBoard(xmlIssuePart);
                if (board != null)
                {
                    results.Add(board);
                }
            }

            return results;
        }

        /// <summary>
        /// This method analyse the given xml document and creates an instance of 
        /// the <see cref="SearchResult{T}"/> class. If sucessful the sprints is added
        /// to the container.
        /// </summary>
        /// <param name="document">Document to analyse.</param>
        /// <returns>The result contains sprints.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="document"/> is <c>null</c>.</exception>
        public static SearchResult<Sprint> AnalyseSprints(XmlDocument document)
        {
            // Same layout as AnalyseBoards: a missing total gives -1, a missing isLast counts as
            // the last page, and null sprints are skipped.
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            SearchResult<Sprint> results = new SearchResult<Sprint>();
            XmlNode xmlTotal = document.DocumentElement.SelectSingleNode("data/total");
            if (xmlTotal == null)
            {
                results.Total = -1;
            }
            else
            {
                results.Total = xmlTotal.InnerText.ToInt();
            }

            // Read start at.
            XmlNode xmlStartAt = document.DocumentElement.SelectSingleNode("data/startAt");
            if (xmlStartAt != null)
            {
                results.StartAt = xmlStartAt.InnerText.ToInt();
            }

            // Read max results.
            XmlNode xmlMaxResult = document.DocumentElement.SelectSingleNode("data/maxResults");
            if (xmlMaxResult != null)
            {
                results.MaxResults = xmlMaxResult.InnerText.ToInt();
            }

            // Is last?
            XmlNode xmlIsLast = document.DocumentElement.SelectSingleNode("data/isLast");
            if (xmlIsLast == null)
            {
                results.IsLast = true;
            }
            else
            {
                results.IsLast = xmlIsLast.InnerText.ToBool();
            }

            XmlNodeList xmlIssueParts = document.DocumentElement.SelectNodes("data/values");
            foreach (XmlNode xmlIssuePart in xmlIssueParts)
            {
                // Get the sprint.
                Sprint sprint = SprintAnalyser.AnalyseSprint(xmlIssuePart);
                if (sprint != null)
                {
                    results.Add(sprint);
                }
            }

            return results;
        }
    }
}
