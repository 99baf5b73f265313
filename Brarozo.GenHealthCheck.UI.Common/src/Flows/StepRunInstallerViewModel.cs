/*
 * The last screen, shown once the installer has been started.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using Brarozo.GenHealthCheck.Sequence;
    using Brarozo.GenHealthCheck.UI.Framework;

    public class StepRunInstallerViewModel : SingleStepViewModelBase
    {
        public StepRunInstallerViewModel(IStep step) : base(step)
        {
        }
    }
}
