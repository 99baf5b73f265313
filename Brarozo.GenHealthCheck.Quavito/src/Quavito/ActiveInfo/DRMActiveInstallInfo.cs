/*
 * Holds the state of the current install for the DRM product as one shared MEF export. The user
 * config file and the licence helper are injected at creation, and the phases and steps reach them
 * through the active install. SetActionSummaryText builds the text that describes the planned
 * action and stores it on the config file for the final summary step.
 */
using Caliburn.Micro;
using Brarozo.GenHealthCheck.Model;
using System.ComponentModel.Composition;
using System.Linq;

namespace Brarozo.GenHealthCheck.Quavito.ActiveInfo
{
    // Marking like this means that multiple calls will always return the same shared object 
    [Export(typeof(IActiveInstallInfo))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class DRMActiveInstallInfo : ActiveInstallInfoBase, IActiveInstallInfo
    {
        #region Constructors

        /// <summary>
        /// Constructs the object and explicitly injects the required configuration
        /// at creation-time.
        /// </summary>
        /// <param name="userConfig"></param>
        /// <param name="licenceHelper"></param>
        [ImportingConstructor]
        public DRMActiveInstallInfo(IPIHCUserConfigFile userConfig, ILicenceAgreementHelper licenceHelper)
        {
            // Both values are set only here, so every importer of the shared instance sees the
            // same config file and helper.
            UserConfigFile = userConfig;
            LicenceAgreementHelper = licenceHelper;
        }

        #endregion Constructors

        public override string SetActionSummaryText()
        {
            
            // Cast with as, so the DRM-only CurrentVersion is available; it is needed only in the
            // Upgrade branch.
            var ucf = UserConfigFile as IDRMUserConfigFile;

            // Default text, kept when an upgrade finds a current version newer than the
            // installer's, because neither inner branch matches.
            string actionSummaryText = InstallTypeAction.Name;
            string product = HealthModel.InstallerInfo.Flavour.ProductBRAROZO;

            if (InstallTypeAction == InstallTypeActions.NewInstall)
            {
                actionSummaryText = string.Format("New installation of {0} v{1}", product, HealthModel.InstallerInfo.InstallerVersion);
            }
            else if (InstallTypeAction == InstallTypeActions.Upgrade)
            {
                // Example: current 1.2 with installer 1.3 gives "Upgrade installation of P v1.3
                // from existing 1.2 version"; current 1.3 gives "Repair installation of P v1.3".
                if (ucf.CurrentVersion < HealthModel.InstallerInfo.InstallerVersion)
                {
                    actionSummaryText = string.Format("Upgrade installation of {0} v{1} from existing {2} version", product,
                                     HealthModel.InstallerInfo.InstallerVersion, ucf.CurrentVersion);
                }
                else if (ucf.CurrentVersion == HealthModel.InstallerInfo.InstallerVersion)
                {
                    actionSummaryText = string.Format("Repair installation of {0} v{1}", product,
                                     HealthModel.InstallerInfo.InstallerVersion);
                }
            }
            else
            {
                actionSummaryText = InstallTypeAction.Name;
            }


            // Saved on the config file, where Step_FinalSummary's ActionSummaryText reads it.
            UserConfigFile.ActionSummaryText = actionSummaryText;

            return actionSummaryText;

        }

    }//eof class DRMActiveInstallInfo
}
