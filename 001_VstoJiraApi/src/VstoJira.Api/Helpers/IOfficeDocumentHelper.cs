/*
 * Declares three parameterless delegate types and an interface that pairs each Office document
 * check or cleanup method with an event of the matching delegate type.
 */
namespace VstoJira.Api.Helpers
{
   public delegate bool CheckOfficeDocumentIsReady();

   public delegate bool CheckOfficeDocumentIsEmpty();

   public delegate void CleanUpDocument();

   public interface IOfficeDocumentHelper
   {
      bool IsOfficeDocumentReady();

      bool IsOfficeDocumentEmpty();

      void CleanUpDocument();

      event CheckOfficeDocumentIsReady OnCheckOfficeDocumentIsReady;

      event CheckOfficeDocumentIsEmpty OnCheckOfficeDocumentIsEmpty;

      event CleanUpDocument OnCleanUpDocument;
   }
}
