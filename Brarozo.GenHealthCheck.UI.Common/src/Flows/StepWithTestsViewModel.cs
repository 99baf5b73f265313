/*
 * The screen of a step that runs health checks: each check's title, status and details.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using System.Linq;

    using Caliburn.Micro;

    using Brarozo.GenHealthCheck.Sequence;
    using Brarozo.GenHealthCheck.Sequence.Framework;
    using Brarozo.GenHealthCheck.UI.Framework;

    public class StepWithTestsViewModel : SingleStepViewModelBase
    {
        public StepWithTestsViewModel(IStep step) : base(step)
        {
            this.Tests = new BindableCollection<SummaryTestItemViewModel>((step as StepBase_WithTests).Tests.Select(t => new SummaryTestItemViewModel(t, true)));
        }

        public BindableCollection<SummaryTestItemViewModel> Tests { get; private set; }
    }
}
