/*
 * Health check TEST_GEN_HAS_VALID_IE_VERSION: reads the Internet Explorer version from the
 * registry (svcVersion, which IE 10 and later keep, else Version); skips when there is no Internet
 * Explorer and warns when its major version is below the minimum, since the installation itself
 * does not depend on it.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    /// <summary>
    /// Holds the name, registry path, minimum major version and warning code the builder uses.
    /// </summary>
    public class TEST_GEN_HAS_VALID_IE_VERSION_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_HAS_VALID_IE_VERSION";

        public const string IE_KEY = @"SOFTWARE\Microsoft\Internet Explorer";
        /// <summary>
        /// Compared with the part of the version string before the first dot.
        /// </summary>
        public const int MINIMUM_MAJOR_VERSION = 8;

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        /// <summary>
        /// Serves as the warning code and as the key of its message in `Texts`.
        /// </summary>
        public static int IE_VERSION_TOO_OLD = -50;

        public override void LoadTextDictionary()
        {
            // {0} is the version found, {1} the minimum major version.
            Texts = new Dictionary<int, string>
            {
                { 10, "Internet Explorer version" },
                { 11, "Checks that the installed Internet Explorer version is supported." },

                { IE_VERSION_TOO_OLD, "Internet Explorer version [{0}] is older than the supported version {1}.\n\nPlease update Internet Explorer." },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_HAS_VALID_IE_VERSION_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_HasValidIEVersion : TestBuilder
    {
        [ImportingConstructor]
        public Builder_HasValidIEVersion(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_HAS_VALID_IE_VERSION_INFO())
        {
            // Ties the check to the current test run's execute event.
            Test.CurrentTestRun.ExecuteTestHandler += this.HasValidIEVersion;
        }

        public override ITestBuilder Clone()
        {
            // A new builder from the same `Model`, with its own subscription.
            return new Builder_HasValidIEVersion(Model);
        }

        public void HasValidIEVersion(object sender, ExecuteTestEventArgs e)
        {
            // Uses `SafeTestAction` for the HKLM reads.
            SafeTestAction("HasValidIEVersion", e, helper =>
            {
                helper.SetInProgress();

                string key = TEST_GEN_HAS_VALID_IE_VERSION_INFO.IE_KEY;
                // `Version` is read only when the `svcVersion` read returns null. For example,
                // with no `svcVersion` and a `Version` of "8.0.7601.17514", the latter is used.
                string version = helper.Reg.GetRegistryValueString(helper.Reg.HKLM, key + @"\svcVersion", null)
                                 ?? helper.Reg.GetRegistryValueString(helper.Reg.HKLM, key + @"\Version", null);
                // Null, empty or blank means skip. The `return` keeps the major-version check from
                // running with no version.
                if (string.IsNullOrWhiteSpace(version))
                {
                    helper.SetFinalStatusSkipped(helper.TraceMessage("No Internet Explorer version found at [HKLM\\{0}].", key));
                    return;
                }

                helper.TraceMessage("Internet Explorer version [{0}]", version);
                int major;
                // The parse result is not checked. A first part that does not parse leaves `major`
                // at 0, which is below the minimum, so "abc.1" gives the warning.
                int.TryParse(version.Split('.')[0], out major);
                // For example "11.0.9600.1" gives 11, which is OK, and "7.0.6000.1" gives 7, which
                // is a warning.
                if (major >= TEST_GEN_HAS_VALID_IE_VERSION_INFO.MINIMUM_MAJOR_VERSION)
                {
                    helper.SetFinalStatusOK();
                }
                else
                {
                    int code = TEST_GEN_HAS_VALID_IE_VERSION_INFO.IE_VERSION_TOO_OLD;
                    // Reports a warning, not a failure, with the version found and the minimum
                    // major version.
                    helper.SetFinalStatusWarning(code, helper.TraceMessage(InfoClass.Texts[code], version, TEST_GEN_HAS_VALID_IE_VERSION_INFO.MINIMUM_MAJOR_VERSION));
                }
            }, Model.IsInUIMode);
        }
    }
}
