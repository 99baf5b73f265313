/*
 * Health check TEST_GEN_IS_VALID_OS: reads the Operating System's name and version from the
 * registry key where Windows keeps them and fails for Windows XP and Server 2003 (the codes
 * PhaseOperatingSystemValidation looks for), for anything older than XP, and when there is no
 * readable Windows version at all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    /// <summary>
    /// Holds the name, registry key, four failure codes and their messages.
    /// </summary>
    public class TEST_GEN_IS_VALID_OS_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_IS_VALID_OS";

        /// <summary>The HKLM key holding the ProductName and CurrentVersion values.</summary>
        public const string WINDOWS_VERSION_KEY = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        /// <summary>
        /// Each code is also the key of its message in `Texts`.
        /// </summary>
        public static int XP_OS_HAS_EXPIRED = -20;
        public static int WIN_SERVER_2003_ABOUT_TO_EXPIRE = -21;
        public static int OS_TOO_OLD = -22;
        public static int OS_NOT_RECOGNISED = -23;

        /// <summary>
        /// Every message takes the product name and the version text.
        /// </summary>
        public override void LoadTextDictionary()
        {
            // {0} is the product name, {1} the version.
            Texts = new Dictionary<int, string>
            {
                { 10, "Is the Operating System supported?" },
                { 11, "Checks that the Operating System is one the installer supports." },

                { XP_OS_HAS_EXPIRED, "Operating System: [{0}] version [{1}]\n\nWindows XP is no longer supported by Microsoft or by this product." },
                { WIN_SERVER_2003_ABOUT_TO_EXPIRE, "Operating System: [{0}] version [{1}]\n\nWindows Server 2003 is about to reach the end of its support and will not be supported by this product." },
                { OS_TOO_OLD, "Operating System: [{0}] version [{1}]\n\nThis version of Windows is older than Windows XP and is not supported by this installer." },
                { OS_NOT_RECOGNISED, "Operating System: [{0}] version [{1}]\n\nNo Windows version could be read from the registry. This installer needs Windows." },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_IS_VALID_OS_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_IsValidOS : TestBuilder
    {
        [ImportingConstructor]
        public Builder_IsValidOS(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_IS_VALID_OS_INFO())
        {
            // Ties the check to the current test run's execute event.
            Test.CurrentTestRun.ExecuteTestHandler += this.IsValidOS;
        }

        public override ITestBuilder Clone()
        {
            // A new builder from the same `Model`, with its own subscription.
            return new Builder_IsValidOS(Model);
        }

        public void IsValidOS(object sender, ExecuteTestEventArgs e)
        {
            // Uses `SafeTestAction` for the HKLM reads.
            SafeTestAction("IsValidOS", e, helper =>
            {
                helper.SetInProgress();

                string key = TEST_GEN_IS_VALID_OS_INFO.WINDOWS_VERSION_KEY;
                // The empty default keeps `IndexOf` below free of null checks, and an empty
                // version makes `Version.TryParse` fail.
                string productName = helper.Reg.GetRegistryValueString(helper.Reg.HKLM, key + @"\ProductName", string.Empty);
                string versionText = helper.Reg.GetRegistryValueString(helper.Reg.HKLM, key + @"\CurrentVersion", string.Empty);
                helper.TraceMessage("Operating System: [{0}] version [{1}] from [HKLM\\{2}]", productName, versionText, key);

                Version version;
                int code = 0;
                // `Version.TryParse` needs two to four numeric parts. "6.3" parses, while "" or
                // "6" do not and give `OS_NOT_RECOGNISED`.
                if (!Version.TryParse(versionText, out version))
                {
                    code = TEST_GEN_IS_VALID_OS_INFO.OS_NOT_RECOGNISED;
                }
                else if (productName.IndexOf("XP", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    code = TEST_GEN_IS_VALID_OS_INFO.XP_OS_HAS_EXPIRED;
                }
                else if (productName.IndexOf("Server 2003", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    code = TEST_GEN_IS_VALID_OS_INFO.WIN_SERVER_2003_ABOUT_TO_EXPIRE;
                }
                else if (version < new Version(5, 1))
                {
                    code = TEST_GEN_IS_VALID_OS_INFO.OS_TOO_OLD;
                }

                if (code == 0)
                {
                    helper.TraceMessage("The Operating System is supported.");
                    helper.SetFinalStatusOK();
                }
                else
                {
                    // Fails with the chosen code and its message, filled with the name and the raw
                    // version text.
                    helper.SetFinalStatusFailed(code, helper.TraceMessage(InfoClass.Texts[code], productName, versionText));
                }
            }, Model.IsInUIMode);
        }
    }
}
