/*
 * Health check TEST_GEN_SCAN_SIMPLE_DRIVE: lists the drives of this PC with their free space in the
 * trace; warns when no fixed drive is ready, the failure itself being left to the install drive
 * checks.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;

using Brarozo.IfxLite.DiskDriveInfo;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    /// <summary>
    /// Holds the name and the single warning code with its message.
    /// </summary>
    public class TEST_GEN_SCAN_SIMPLE_DRIVE_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_SCAN_SIMPLE_DRIVE";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        /// <summary>
        /// Serves as the warning code and as the key of its message in `Texts`.
        /// </summary>
        public static int NO_FIXED_DRIVE_READY = -60;

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Scan drives" },
                { 11, "Lists the drives of this PC with their free space." },

                { NO_FIXED_DRIVE_READY, "No fixed drive of this PC is ready.\n\nPlease check the drives and their permissions." },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_SCAN_SIMPLE_DRIVE_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_ScanSimpleDrive : TestBuilder
    {
        [ImportingConstructor]
        public Builder_ScanSimpleDrive(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_SCAN_SIMPLE_DRIVE_INFO())
        {
            // Ties the check to the current test run's execute event.
            Test.CurrentTestRun.ExecuteTestHandler += this.ScanSimpleDrive;
        }

        public override ITestBuilder Clone()
        {
            // A new builder from the same `Model`, with its own subscription.
            return new Builder_ScanSimpleDrive(Model);
        }

        public void ScanSimpleDrive(object sender, ExecuteTestEventArgs e)
        {
            // Uses only drive APIs, no registry.
            SafeTestActionWithoutRegistry("ScanSimpleDrive", e, helper =>
            {
                helper.SetInProgress();

                // The dump is built into a fresh `StringBuilder` and traced as one message.
                helper.TraceMessage(DiskDriveHelper_Impl.ExtendedDriveDump(new StringBuilder()).ToString());

                // Only fixed drives count, so a PC with only removable or network drives warns.
                // `Any` stops at the first fixed drive that is ready.
                if (DriveInfo.GetDrives().Any(d => d.DriveType == DriveType.Fixed && d.IsReady))
                {
                    helper.SetFinalStatusOK();
                }
                else
                {
                    int code = TEST_GEN_SCAN_SIMPLE_DRIVE_INFO.NO_FIXED_DRIVE_READY;
                    // The message has no placeholders, so only the text is passed.
                    helper.SetFinalStatusWarning(code, helper.TraceMessage(InfoClass.Texts[code]));
                }
            }, Model.IsInUIMode);
        }
    }
}
