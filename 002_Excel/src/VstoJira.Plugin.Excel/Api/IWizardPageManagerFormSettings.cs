/*
 * Declares a read-only Result of type T; because T is marked out, the interface is covariant, so
 * an IWizardPageManagerFormSettings<string> converts to IWizardPageManagerFormSettings<object>.
 */
using VstoJira.Plugin.Excel.Api;

namespace VstoJira.Plugin.Excel.Api
{
    public interface IWizardPageManagerFormSettings<out T>
    {
        T Result { get; }
    }
}
