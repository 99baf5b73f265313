/*
 * The step activity area: it follows the sequence's current step and shows a screen for it. The
 * program's subclass picks the screens it supplies itself and leaves the others to this base.
 */
namespace Brarozo.GenHealthCheck.UI.ViewModels.StepPickers
{
    using System.ComponentModel;

    using Brarozo.GenHealthCheck.Sequence;
    using Brarozo.GenHealthCheck.UI.Common.Flows;

    /// <summary>
    /// What the master view shows as the current step's area.
    /// </summary>
    public interface IStepActivityViewModel
    {
    }

    /// <summary>
    /// Subclasses override SetNewActivityView for the step keys they own and call this base for the
    /// rest, which throws on keys it does not know.
    /// </summary>
    public abstract class StepActivityViewModelBase : ScreenEx, IStepActivityViewModel
    {
        private IStep _currentStep;
        private object _singleStepView;

        public IStep CurrentStep
        {
            get
            {
                return this._currentStep;
            }
            set
            {
                this._currentStep = value;
                // Notifies on every set, even when the same step is assigned again.
                this.NotifyOfPropertyChange(() => this.CurrentStep);
            }
        }

        /// <summary>
        /// Holds a step view model; Caliburn finds the view by name, so StepWelcomeViewModel is
        /// shown with StepWelcomeView.
        /// </summary>
        public object SingleStepView
        {
            get
            {
                return this._singleStepView;
            }
            set
            {
                this._singleStepView = value;
                this.NotifyOfPropertyChange(() => this.SingleStepView);
            }
        }

        public string SupportEmailAddress
        {
            get
            {
                // A fixed contact the view can show; it does not come from the flavour or the
                // installer configuration.
                return "support@helpdesk.example";
            }
        }

        protected virtual void SetNewActivityView()
        {
            // A new view model is created on every step change, so a screen starts again from the
            // step's current data rather than from anything the previous instance held.
            switch (this.CurrentStep.Key)
            {
                case SequenceItemIDs.STEP_WELCOME:
                    this.SingleStepView = new StepWelcomeViewModel(this.CurrentStep);
                    break;

                case SequenceItemIDs.STEP_LICENCE_AGREEMENT:
                    this.SingleStepView = new StepLicenceAgreementViewModel(this.CurrentStep);
                    break;

                case SequenceItemIDs.STEP_CUSTOMER_DETAILS:
                    this.SingleStepView = new StepCustomerDetailsViewModel(this.CurrentStep);
                    break;

                case SequenceItemIDs.STEP_OPERATING_SYSTEM_VALIDATION:
                    this.SingleStepView = new StepOperatingSystemValidationViewModel(this.CurrentStep);
                    break;

                // These three scan steps share one screen, which lists the tests of a
                // StepBase_WithTests step; a step under these keys that does not derive from it
                // fails in that constructor.
                case SequenceItemIDs.STEP_INITIAL_SCAN:
                case SequenceItemIDs.STEP_SCAN_PC_ENVIRONMENT:
                case SequenceItemIDs.STEP_INSTALL_SPECIFIC_SCAN:
                    this.SingleStepView = new StepWithTestsViewModel(this.CurrentStep);
                    break;

                case SequenceItemIDs.STEP_RUN_INSTALLER:
                    this.SingleStepView = new StepRunInstallerViewModel(this.CurrentStep);
                    break;

                default:
                    // Reaching here means neither the subclass nor this base handles the key, and
                    // the step change fails with the key in the message.
                    throw new GenHealthCheckException(string.Format("No screen shows the step [{0}].", this.CurrentStep.Key));
            }
        }

        protected override void OnMasterModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentStep")
            {
                // CurrentStep is set first because SetNewActivityView reads it to choose the
                // screen.
                this.CurrentStep = this.Model.CurrentStep;
                this.SetNewActivityView();
            }
        }
    }
}
