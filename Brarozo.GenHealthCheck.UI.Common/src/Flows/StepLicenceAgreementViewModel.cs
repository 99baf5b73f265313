/*
 * The licence screen: the licence's RTF text and the box the user ticks to agree.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using Brarozo.GenHealthCheck.Sequence;
    using Brarozo.GenHealthCheck.UI.Framework;

    public class StepLicenceAgreementViewModel : SingleStepViewModelBase
    {
        public StepLicenceAgreementViewModel(IStep step) : base(step)
        {
            // The agreement and the RTF text both live on this typed step, so leaving and
            // returning to the screen keeps the tick.
            this.Step = step as IStep_LicenceAgreement;
        }

        private IStep_LicenceAgreement Step { get; set; }

        public string LicenceTextRTF
        {
            get
            {
                return this.Step.LicenceTextRTF;
            }
        }

        public bool HasAgreedLicence
        {
            get
            {
                return this.Step.HasAgreedLicence;
            }
            set
            {
                this.Step.HasAgreedLicence = value;
                // No recheck message is published here; MasterViewModel updates Next only when the
                // step raises CanContinue itself.
                this.NotifyOfPropertyChange(() => this.HasAgreedLicence);
            }
        }
    }
}
