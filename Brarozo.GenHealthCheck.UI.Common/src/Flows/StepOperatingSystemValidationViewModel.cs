/*
 * The operating system warning screen: the step's message lines, the system requirements
 * address and the box the user ticks to go on regardless.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using Brarozo.GenHealthCheck.Sequence;
    using Brarozo.GenHealthCheck.UI.Framework;

    public class StepOperatingSystemValidationViewModel : SingleStepViewModelBase
    {
        public StepOperatingSystemValidationViewModel(IStep step) : base(step)
        {
            // Every property below reads from or writes to this typed step, which holds the state
            // rather than this view model.
            this.Step = step as IStep_OperatingSystemValidation;
        }

        private IStep_OperatingSystemValidation Step { get; set; }

        /// <summary>
        /// The message lines and requirements address are read on each get and raise no change
        /// notification, so the view shows what the step holds when it binds.
        /// </summary>
        public string MessageLine1
        {
            get
            {
                return this.Step.MessageLine1;
            }
        }

        public string MessageLine2
        {
            get
            {
                return this.Step.MessageLine2;
            }
        }

        public string MessageLine3
        {
            get
            {
                return this.Step.MessageLine3;
            }
        }

        public string OperatingSystemRequirementURL
        {
            get
            {
                return this.Step.OperatingSystemRequirementURL;
            }
        }

        public bool HasAgreedOperatingSystemWarning
        {
            get
            {
                return this.Step.HasAgreedOperatingSystemWarning;
            }
            set
            {
                // The tick is stored on the step; as with the licence screen, Next follows only
                // the step's own CanContinue change, since no recheck message is sent.
                this.Step.HasAgreedOperatingSystemWarning = value;
                this.NotifyOfPropertyChange(() => this.HasAgreedOperatingSystemWarning);
            }
        }
    }
}
