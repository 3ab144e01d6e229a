/*
 * Asynchronously validates a Configuration, with a CancellationToken that lets the caller abandon
 * the check.
 */
using System.Threading;
using System.Threading.Tasks;
using VstoJira.Api.Helpers.Validators;

namespace VstoJira.Api.Interface
{
   public interface IConfigurationValidator
   {
      Task<ValidationResult> Validate(Configuration c, CancellationToken token);
   }
}
