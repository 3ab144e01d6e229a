/*
 * Converts filter XML into Filter objects and their share permissions. AnalyseFilters reads every
 * "data" child of the root, while AnalyseFilter(XDocument) reads only the first one. Both pass
 * each element to the private AnalyseFilter(XElement), which reads the scalar children and
 * collects the nested "sharePermissions" children. AnalyseFilterSharePermissions(XDocument)
 * instead treats the root's "data" children themselves as permissions. Each permission element
 * goes through AnalyseFilterSharePermission, which picks a subclass from its "type" and leaves
 * project, user and group parts to their own analysers.
 */
using dotNETApiForJiraLib.Jira.Data;
using dotNETApiForJiraLibShared;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using static dotNETApiForJiraLib.Atlassian.JsonRetrieve;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class FilterAnalyser
    {
        /// <summary>
        /// No entry is skipped here, and a root with no "data" children yields an empty list.
        /// </summary>
        public static IEnumerable<Filter> AnalyseFilters(XDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            List<Filter> filters = new List<Data.Filter>();
            foreach (var filterData in document.Root.Elements("data"))
            {
                filters.Add(AnalyseFilter(filterData));
            }
            return filters;
        }

        /// <summary>
        /// Element returns the first "data" child or null; a null is rejected by the private
        /// overload with ArgumentNullException.
        /// </summary>
        public static Filter AnalyseFilter(XDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }
            var filterData = document.Root.Element("data");
            return AnalyseFilter(filterData);
        }

        public static IEnumerable<FilterSharePermission> AnalyseFilterSharePermissions(XDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }
            return AnalyseFilterSharePermissions(document.Root, "data");
        }

        static Filter AnalyseFilter(XElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // Missing children leave the string properties null, and favourite counts as false
            // when absent.
            var result = new Filter()
            {
                Id = element.Element("id")?.Value,
                Description = element.Element("description")?.Value,
                Favourite = element.Element("favourite") == null ? false : ToBool(element.Element("favourite").Value),
                Jql = element.Element("jql")?.Value,
                Name = element.Element("name")?.Value,
            };
            result.AddSharePermissions(AnalyseFilterSharePermissions(element, "sharePermissions"));
            return result;
        }

        /// <summary>
        /// The child name lets the same loop serve both the root "data" list and a filter's nested
        /// "sharePermissions". When there are no matching children the result is an empty list.
        /// </summary>
        static IEnumerable<FilterSharePermission> AnalyseFilterSharePermissions(XElement element, string childElementName)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            List<FilterSharePermission> result = new List<FilterSharePermission>();
            foreach (var permission in element.Elements(childElementName))
            {
                result.Add(AnalyseFilterSharePermission(permission));
            }
            return result;
        }

        /// <summary>
        /// The "type" text selects the permission subclass. An unknown or missing type throws
        /// NotSupportedException, which stops the whole enclosing list.
        /// </summary>
        private static FilterSharePermission AnalyseFilterSharePermission(XElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            FilterSharePermission result;

            switch (element.Element("type")?.Value)
            {
                // In every case view and edit fall back to "false" when their element is absent,
                // before ToBool is applied.
                case "global":
                    result = new FilterGlobalSharePermission()
                    {
                        Id = ToInt(element.Element("id")?.Value),
                        View = ToBool(element.Element("view")?.Value ?? "false"),
                        Edit = ToBool(element.Element("edit")?.Value ?? "false")
                    };
                    break;
                case "loggedin":
                    result = new FilterLoggedinSharePermission()
                    {
                        Id = ToInt(element.Element("id")?.Value),
                        View = ToBool(element.Element("view")?.Value ?? "false"),
                        Edit = ToBool(element.Element("edit")?.Value ?? "false")
                    };
                    break;
                case "project":
                    result = new FilterProjectSharePermission()
                    {
                        Id = ToInt(element.Element("id")?.Value),
                        Project = ProjectAnalyser.AnalyseProject(element.Element("project")?.ToXmlNode()),
                        View = ToBool(element.Element("view")?.Value ?? "false"),
                        Edit = ToBool(element.Element("edit")?.Value ?? "false")
                    };
                    break;
                case "user":
                    result = new FilterUserSharePermission()
                    {
                        Id = ToInt(element.Element("id")?.Value),
                        User = UserAnalyser.AnalyseUser(element.Element("user")?.ToXmlNode()),
                        View = ToBool(element.Element("view")?.Value ?? "false"),
                        Edit = ToBool(element.Element("edit")?.Value ?? "false")
                    };
                    break;
                case "group":
                    result = new FilterGroupSharePermission()
                    {
                        Id = ToInt(element.Element("id")?.Value),
                        Group = GroupAnalyser.AnalyseGroup(element.Element("group")),
                        View = ToBool(element.Element("view")?.Value ?? "false"),
                        Edit = ToBool(element.Element("edit")?.Value ?? "false")
                    };
                    break;
                default:
                    throw new NotSupportedException(string.Format("Filter share permission type \"{0}\" not supported", element.Element("type")?.Value));
            }
            // The raw type string is kept on every result, whichever subclass was built.
            result.FilterShareType = element.Element("type")?.Value;
            return result;
        }
    }
}
