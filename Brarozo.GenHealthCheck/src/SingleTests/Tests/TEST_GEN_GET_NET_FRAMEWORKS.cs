/*
 * Health check TEST_GEN_GET_NET_FRAMEWORKS: records the .NET Framework versions the registry lists
 * as installed (2.0, 3.5 and 4.x) and fails when .NET Framework 4.8, which this program and the
 * product target, is missing.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    /// <summary>
    /// Holds the name, registry path, release threshold and failure code the builder below reads.
    /// </summary>
    public class TEST_GEN_GET_NET_FRAMEWORKS_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_GET_NET_FRAMEWORKS";

        /// <summary>
        /// A path under HKLM; the builder appends a framework subkey and a value name to it.
        /// </summary>
        public const string NDP_KEY = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";

        /// <summary>The lowest v4\Full Release value of .NET Framework 4.8.</summary>
        public const int NET_48_RELEASE = 528040;

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        /// <summary>
        /// The same number is passed as the failure code and used as the key of its message in
        /// `Texts`.
        /// </summary>
        public static int NET_48_MISSING = -70;

        /// <summary>
        /// Only the failure message takes arguments.
        /// </summary>
        public override void LoadTextDictionary()
        {
            // {0} is the release found, {1} the release needed.
            Texts = new Dictionary<int, string>
            {
                { 10, "Installed .NET Frameworks" },
                { 11, "Checks which .NET Framework versions are installed." },

                { NET_48_MISSING, ".NET Framework 4.8 is not installed (release [{0}] found, {1} or later needed).\n\nPlease install .NET Framework 4.8 or later." },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_GET_NET_FRAMEWORKS_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_GetNetFrameworks : TestBuilder
    {
        [ImportingConstructor]
        public Builder_GetNetFrameworks(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_GET_NET_FRAMEWORKS_INFO())
        {
            // Ties the check to the current test run's execute event.
            Test.CurrentTestRun.ExecuteTestHandler += this.GetNetFrameworks;
        }

        public override ITestBuilder Clone()
        {
            // A new builder from the same `Model`, with its own info object and subscription.
            return new Builder_GetNetFrameworks(Model);
        }

        public void GetNetFrameworks(object sender, ExecuteTestEventArgs e)
        {
            // Uses `SafeTestAction`, whose helper exposes `Reg` for the registry reads below.
            SafeTestAction("GetNetFrameworks", e, helper =>
            {
                helper.SetInProgress();

                string ndp = TEST_GEN_GET_NET_FRAMEWORKS_INFO.NDP_KEY;
                // 4.x keeps its values under the extra `Full` subkey, so that entry carries it in
                // its path.
                foreach (var framework in new[] { "v2.0.50727", "v3.5", @"v4\Full" })
                {
                    // The path ends in the value name, for example `...\NDP\v3.5\Version`. The
                    // default of null is what the next line reports as "not installed".
                    string version = helper.Reg.GetRegistryValueString(helper.Reg.HKLM, ndp + @"\" + framework + @"\Version", null);
                    helper.TraceMessage(".NET Framework [{0}]: {1}", framework, version == null ? "not installed" : "version " + version);
                }

                // The default "none" is traced as it stands and does not parse as a number, so a
                // missing value leads to the failure branch.
                string release = helper.Reg.GetRegistryValueString(helper.Reg.HKLM, ndp + @"\v4\Full\Release", "none");
                helper.TraceMessage(".NET Framework 4 release [{0}]", release);

                int releaseNumber;
                // The value must parse and reach the threshold. For example "528040" passes,
                // "528039" fails, and "none" fails because the parse fails.
                if (int.TryParse(release, out releaseNumber) && releaseNumber >= TEST_GEN_GET_NET_FRAMEWORKS_INFO.NET_48_RELEASE)
                {
                    helper.SetFinalStatusOK();
                }
                else
                {
                    int code = TEST_GEN_GET_NET_FRAMEWORKS_INFO.NET_48_MISSING;
                    // The message is filled with the release found and the release needed. The
                    // value `TraceMessage` returns goes to `SetFinalStatusFailed` with the code.
                    helper.SetFinalStatusFailed(code, helper.TraceMessage(InfoClass.Texts[code], release, TEST_GEN_GET_NET_FRAMEWORKS_INFO.NET_48_RELEASE));
                }
            }, Model.IsInUIMode);
        }
    }
}
