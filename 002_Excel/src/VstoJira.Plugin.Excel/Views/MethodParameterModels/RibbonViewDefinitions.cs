/*
 * Groups five collaborators in one object: three helpers, a Lorrofen requirement tree service and
 * an about form. The constructor stores each argument unchanged in a get-only property, so the set
 * chosen at construction stays fixed for the instance's lifetime.
 */
using VstoJira.Api.Interface;
using VstoJira.Api.Screens;

namespace VstoJira.Plugin.Excel.Views.MethodParameterModels
{
    /// <summary>The helpers and screens the ribbon view takes beside its services.</summary>
    public class RibbonViewDefinitions
    {
        public RibbonViewDefinitions(IMessageBoxHelper msgHelper, IWindowHelper windowHelper, ILanguageHelper languageHelper,
            ILorrofenRequirementTreeService lorrofenTreeService, AboutForm about)
        {
            MsgHelper = msgHelper;
            WindowHelper = windowHelper;
            LanguageHelper = languageHelper;
            LorrofenTreeService = lorrofenTreeService;
            About = about;
        }

        public IMessageBoxHelper MsgHelper { get; }
        public IWindowHelper WindowHelper { get; }
        public ILanguageHelper LanguageHelper { get; }
        public ILorrofenRequirementTreeService LorrofenTreeService { get; }
        public AboutForm About { get; }
    }
}
