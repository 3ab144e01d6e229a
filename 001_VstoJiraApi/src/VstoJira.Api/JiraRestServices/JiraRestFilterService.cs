/*
 * Fetches the favourite filters through the client and maps each one to a JiraFilter with its JQL,
 * name and numeric id. When debug logging is on, the request is logged before the call and the
 * response inside the continuation, before mapping.
 */
using dotNETApiForJiraLib;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.JiraRestServices
{
    public class JiraRestFilterService : JiraRestBase, IJiraRestFilterService
    {
        public JiraRestFilterService(log4net.ILog log, Configuration configuration, ILanguageHelper languageHelper, IConfigurationHelper configurationHelper) : base(configuration, languageHelper, configurationHelper, log)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }
        }

        public Task<List<JiraFilter>> GetFiltersAsync()
        {            
            var client = CreateLib4JClient();
            if (WriteDebugLogs)
            {
                WriteRequestToLog("GET", "rest/api/2/filter/favourite", null);
            }

            return client.GetFilterFavouritesAsync().ContinueWith(t =>
            {
                // Reading t.Result here rethrows a failed request as an AggregateException, before
                // any logging or mapping.
                if (WriteDebugLogs)
                {
                    WriteResponseToLog("GET", "rest/api/2/filter/favourite", t.Result);
                }

                var filters = new List<JiraFilter>();
                foreach (var f in t.Result)
                {
                    int id;
                    // searchUrl is always an empty string for these filters.
                    JiraFilter filter = new JiraFilter()
                    {
                        jql = f.Jql,
                        name = f.Name,
                        searchUrl = ""
                    };
                    
                    // Ids arrive as strings; one that is not a valid int, such as "abc" or a value
                    // beyond int range, leaves filter.id unset, but the filter is still added.
                    if (int.TryParse(f.Id, out id)) {
                        filter.id = id;
                    }
                    filters.Add(filter);
                }

                return filters;
            });
        }        
    }
}
