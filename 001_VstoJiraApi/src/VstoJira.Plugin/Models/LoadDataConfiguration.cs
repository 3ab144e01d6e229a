/*
 * Holds the settings for loading issues: which of three query sources is active, the query text
 * for each source, a source id and the fields to include. Jql exposes only the query text of the
 * active source.
 */
using System.Collections.Generic;

namespace VstoJira.Plugin.Models
{
    public class LoadDataConfiguration
    {
        public LoadDataConfigurationType ConfigurationType { get; set; }
        public string ProjectJql { get; set; }
        public string FilterJql { get; set; }
        public string SearchJql { get; set; }

        public string Jql
        {
            get
            {
                // Any value other than the three listed, including an undefined enum value, yields
                // an empty string rather than null.
                switch (ConfigurationType)
                {
                    case LoadDataConfigurationType.Project:
                        return ProjectJql;
                    case LoadDataConfigurationType.Filter:
                        return FilterJql;
                    case LoadDataConfigurationType.Jql:
                        return SearchJql;
                    default:
                        return string.Empty;
                }
            }
        }

        public int SourceId { get; set; }
        public List<string> IncludedFields { get; set; }
    }
}
