/*
 * Health check TEST_GEN_SCAN_EXTENDED_OS_DATA: records the Operating System's version and
 * architecture, the processor count, the machine name and, where the registry holds one, the
 * Windows product name; always passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    /// <summary>
    /// Holds the name and title texts; this check has no failure codes.
    /// </summary>
    public class TEST_GEN_SCAN_EXTENDED_OS_DATA_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_SCAN_EXTENDED_OS_DATA";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Scan Operating System details" },
                { 11, "Records the Operating System name, version and architecture." },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_SCAN_EXTENDED_OS_DATA_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_ScanExtendedOSData : TestBuilder
    {
        [ImportingConstructor]
        public Builder_ScanExtendedOSData(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_SCAN_EXTENDED_OS_DATA_INFO())
        {
            // Ties the check to the current test run's execute event.
            Test.CurrentTestRun.ExecuteTestHandler += this.ScanExtendedOSData;
        }

        public override ITestBuilder Clone()
        {
            // A new builder from the same `Model`, with its own subscription.
            return new Builder_ScanExtendedOSData(Model);
        }

        public void ScanExtendedOSData(object sender, ExecuteTestEventArgs e)
        {
            // Uses `SafeTestAction` for the single HKLM read.
            SafeTestAction("ScanExtendedOSData", e, helper =>
            {
                helper.SetInProgress();

                // Reuses the key defined by the OS validity check. When no name is read, the
                // default text is traced.
                string productName = helper.Reg.GetRegistryValueString(helper.Reg.HKLM, TEST_GEN_IS_VALID_OS_INFO.WINDOWS_VERSION_KEY + @"\ProductName", "(none in the registry)");
                helper.TraceMessage("Product name: [{0}]", productName);
                // This comes from the runtime, so it can differ from the registry `ProductName`
                // above.
                helper.TraceMessage("OS version: [{0}]", Environment.OSVersion);
                helper.TraceMessage("64-bit OS: [{0}]", Environment.Is64BitOperatingSystem);
                // A 32-bit process on a 64-bit Windows shows True on the line above and False
                // here.
                helper.TraceMessage("64-bit process: [{0}]", Environment.Is64BitProcess);
                helper.TraceMessage("Processor count: [{0}]", Environment.ProcessorCount);
                helper.TraceMessage("Machine name: [{0}]", Environment.MachineName);

                // Reached after tracing, so the check itself never fails.
                helper.SetFinalStatusOK();
            }, Model.IsInUIMode);
        }
    }
}
