using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers
{
    /// <summary>Tells the host (which owns the cursor) to show or end the wait cursor.</summary>
    public class CursorHelper : ICursorHelper
    {
        public event OnCursorChange Wait;
        public event OnCursorChange EndWait;

        public void TriggerWait()
        {
            Wait?.Invoke();
        }

        public void TriggerEndWait()
        {
            EndWait?.Invoke();
        }
    }
}
