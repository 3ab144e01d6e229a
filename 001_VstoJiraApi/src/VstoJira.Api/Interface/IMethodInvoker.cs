/*
 * Declares running a Windows Forms MethodInvoker delegate through an implementer.
 */
using System.Windows.Forms;

namespace VstoJira.Api.Interface
{
    public interface IMethodInvoker
    {
        void InvokeMethod(MethodInvoker invoker);
    }
}
