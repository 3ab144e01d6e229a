/*
 * Supplies the configuration path and the installation path as strings.
 */
namespace VstoJira.Api.Interface
{
   public interface IAppDataProvider
   {
      string GetConfigPath();
      string GetInstallPath();
   }
}
