/*
 * One health check as a list shows it: its title, status and error text, and its trace when
 * details are asked for.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    public class SummaryTestItemViewModel
    {
        public SummaryTestItemViewModel(ISingleTest test, bool showDetails)
        {
            this.Title = test.Title;
            this.Status = test.CurrentTestRun.Status;
            this.ErrorText = test.CurrentTestRun.ErrorText;
            this.Trace = showDetails ? test.CurrentTestRun.Trace : null;
        }

        public string Title { get; private set; }
        public TestStatus Status { get; private set; }
        public string ErrorText { get; private set; }
        public string Trace { get; private set; }
    }
}
