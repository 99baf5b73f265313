/*
 * The constructor of the install folder screen: the step, the DRM user config file the folder is
 * written into, and the product name the browse dialog names.
 */
namespace Brarozo.GenHealthCheck.UI.ViewModels.Steps
{
    using Brarozo.GenHealthCheck;
    using Brarozo.GenHealthCheck.Sequence;

    public partial class StepNewInstallDirectoryViewModel
    {
        public StepNewInstallDirectoryViewModel(IStep step) : base(step)
        {
            this.Step = step as IStep_NewInstallDirectory;
            this.UserConfigFile = this.Model.HealthModel.ActiveInstall.UserConfigFile as IDRMUserConfigFile;
            this.ProductName = (this.Model.HealthModel.InstallerInfo as IDRMCurrentInstallerInfo).ProductName;
        }
    }
}
