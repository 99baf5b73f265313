/*
 * Health check TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES: fails when any Windows Installer (msiexec)
 * process is running, since Windows Installer runs one installation at a time.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES_INFO : TestInfoBase
    {
        /// <summary>
        /// Must equal the ExportTestId name below; it is the key GetTestBuilder matches.
        /// </summary>
        public const string NAME = "TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES";

        public const string MSIEXEC_PROCESS_NAME = "msiexec";

        /// <summary>
        /// A new instance on each read; TestId does not override Equals, so compare Keys, not
        /// instances.
        /// </summary>
        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        /// <summary>
        /// Both the error code the run records and the key of its message in Texts; negative codes
        /// stay clear of keys 10 and 11.
        /// </summary>
        public static int MSIEXEC_IS_RUNNING = -40;

        public override void LoadTextDictionary()
        {
            // {0} is the number of processes, {1} their ids.
            Texts = new Dictionary<int, string>
            {
                { 10, "Are other installations running?" },
                { 11, "Checks that no other Windows Installer (msiexec) process is running." },

                { MSIEXEC_IS_RUNNING, "{0} Windows Installer (msiexec) process(es) are running, with id(s) [{1}].\n\nWindows Installer can only run one installation at a time. Please let the other installation finish, or restart the PC, then run this installer again." },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_AreExistingMsiexecProcesses : TestBuilder
    {
        [ImportingConstructor]
        public Builder_AreExistingMsiexecProcesses(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES_INFO())
        {
            // Subscribes to this builder's own run, so Execute on that run runs the check.
            Test.CurrentTestRun.ExecuteTestHandler += this.AreExistingMsiexecProcesses;
        }

        public override ITestBuilder Clone()
        {
            // This check has no parameters, so a plain new builder is a full clone.
            return new Builder_AreExistingMsiexecProcesses(Model);
        }

        public void AreExistingMsiexecProcesses(object sender, ExecuteTestEventArgs e)
        {
            SafeTestActionWithoutRegistry("AreExistingMsiexecProcesses", e, helper =>
            {
                helper.SetInProgress();

                // Matches the process name without ".exe" among all processes this one can see on
                // the local PC.
                var processes = Process.GetProcessesByName(TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES_INFO.MSIEXEC_PROCESS_NAME);
                // The ids are read before the objects are disposed, for example "1234, 5678".
                var ids = string.Join(", ", processes.Select(p => p.Id));
                foreach (var p in processes)
                {
                    p.Dispose();
                }

                // No process at all is the only passing case.
                if (processes.Length == 0)
                {
                    helper.TraceMessage("No msiexec process is running.");
                    helper.SetFinalStatusOK();
                }
                else
                {
                    int code = TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES_INFO.MSIEXEC_IS_RUNNING;
                    // Example: two processes give "2 Windows Installer (msiexec) process(es) are
                    // running, with id(s) [1234, 5678]...", which goes to both the trace and
                    // ErrorText.
                    helper.SetFinalStatusFailed(code, helper.TraceMessage(InfoClass.Texts[code], processes.Length, ids));
                }
            }, Model.IsInUIMode);
        }
    }
}
