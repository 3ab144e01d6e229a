/*
 * Validation outcomes; Ok is the first member, so it is the default value.
 */
namespace VstoJira.Api.Helpers.Validators
{
   public enum Validationstatus
   {
      Ok,
      FatalError,
      Error,
      Warning,
      Unknown
   } 
}
