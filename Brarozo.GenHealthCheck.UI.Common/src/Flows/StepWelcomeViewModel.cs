/*
 * The welcome screen: the step's welcome message.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using Brarozo.GenHealthCheck.Sequence;
    using Brarozo.GenHealthCheck.Sequence.Framework;
    using Brarozo.GenHealthCheck.UI.Framework;

    public class StepWelcomeViewModel : SingleStepViewModelBase
    {
        public StepWelcomeViewModel(IStep step) : base(step)
        {
            // The text is copied once, so later changes on the step do not reach this screen; the
            // step must derive from StepBase_Welcome for the member access to succeed.
            this.WelcomeMessage1 = (step as StepBase_Welcome).WelcomeMessage1;
        }

        public string WelcomeMessage1 { get; private set; }
    }
}
