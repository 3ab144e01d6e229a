namespace VstoJira.Api.Helpers
{
    /// <summary>
    /// Asks the host document through the events the add-in answers against it: is it ready, is it empty,
    /// clean it up. Without an answer a document counts as ready and empty.
    /// </summary>
    public class OfficeDocumentHelper : IOfficeDocumentHelper
    {
        public event CheckOfficeDocumentIsReady OnCheckOfficeDocumentIsReady;

        public event CheckOfficeDocumentIsEmpty OnCheckOfficeDocumentIsEmpty;

        public event CleanUpDocument OnCleanUpDocument;

        public bool IsOfficeDocumentReady()
        {
            return OnCheckOfficeDocumentIsReady?.Invoke() ?? true;
        }

        public bool IsOfficeDocumentEmpty()
        {
            return OnCheckOfficeDocumentIsEmpty?.Invoke() ?? true;
        }

        public void CleanUpDocument()
        {
            OnCleanUpDocument?.Invoke();
        }
    }
}
