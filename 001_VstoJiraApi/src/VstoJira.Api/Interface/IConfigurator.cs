/*
 * Exposes the current Configuration for reading and replacing.
 */
namespace VstoJira.Api.Interface
{
   public interface IConfigurator
   {
      Configuration Configuration { get; set; }
   }
}
