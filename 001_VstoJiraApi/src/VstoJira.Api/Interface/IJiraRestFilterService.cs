/*
 * Asynchronously gets the filters as a list of JiraFilter objects.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
   public interface IJiraRestFilterService
   {
      Task<List<JiraFilter>> GetFiltersAsync();
   }
}
