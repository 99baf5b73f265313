/*
 * Builds the install-specific phase's steps from the active install's action type. The licence
 * step always comes first and the pre-install scan always comes last. New installs add a
 * customer-details step and a folder step between them, and upgrades add nothing there.
 */
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence.Phases
{
    internal class PhaseInstallSpecificScan : PhaseBase
    {
        public PhaseInstallSpecificScan(ISequence parent) : base(SequenceItemIDs.PHASE_INSTALL_SPECIFIC_SCAN, parent, "Installation-Specific Scan")
        {
        }

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);
            var aii = Model.ActiveInstall;
            // Runs before any step is created, so the action summary is already on the user config
            // file when Step_FinalSummary reads it.
            aii.SetActionSummaryText();
            //do licence 
            Steps.Add(new Step_LicenceAgreement(Model, this));
            if (aii.InstallTypeAction == InstallTypeActions.NewInstall)
            {
                if (aii.IsRunningInstaller)
                {
                    Steps.Add(new Step_CustomerDetails(Model, this));
                }
                    // Sits outside the IsRunningInstaller check, so every new install gets the
                    // folder step; only customer details depend on that flag.
                    Steps.Add(new Step_NewInstallDirectory(Model, this));
            }
            else if (aii.InstallTypeAction == InstallTypeActions.Upgrade)
            {
                //do nothing
            }
            Steps.Add(new Step_InstallSpecificScan(Model, this));
        }

    }//eof class PhaseInstallSpecificScan
}//eof namespace
