/*
 * Sets the welcome text from the DRM installer info, using installer wording for a real run and
 * pre-installer check wording for check-only mode. The step can always continue.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using Brarozo.GenHealthCheck.Sequence.Framework;
using Brarozo.GenHealthCheck.XmlSchema;
using Brarozo.Generic.Flavour;

namespace Brarozo.GenHealthCheck.Sequence
{
    internal class Step_Welcome : StepBase_Welcome
    {
        public Step_Welcome(IGenHealthCheckModel model, IPhase parent) : base(SequenceItemIDs.STEP_WELCOME, model, "Welcome", parent)
        {
        }

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);

            // Runs the base setup first; ShouldRunHealthCheckOnly is read right after it.
            base.InitialiseItem();

            // Cast with as; ProductName and MajorVersionText exist only on the DRM installer info.
            var drmInstallInfo = Model.InstallerInfo as IDRMCurrentInstallerInfo;

            if (ShouldRunHealthCheckOnly == false)
            {
                WelcomeMessage1 = string.Format("Welcome to the {0} version {1} installer.",
                                                drmInstallInfo.ProductName,
                                                drmInstallInfo.MajorVersionText);
            }
            else
            {
                WelcomeMessage1 = string.Format("Welcome to the {0} version {1} pre-installer check.",
                                                drmInstallInfo.ProductName,
                                                drmInstallInfo.MajorVersionText);
            }

            InternalStatus = InternalStatus.NotStarted;
            // Nothing on this page needs confirming, so Next is enabled straight away.
            CanContinue = true;
        }

    }//eof class
}
