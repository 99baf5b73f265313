/*
 * Builds the PC environment scan: browser version, drive details, extended OS data, environment
 * variables, installed .NET frameworks and a search for existing local installs. Each test is
 * built without parameters from its builder in TestFrwx and added in the order it will appear.
 */
using Brarozo.Generic.Model;
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence
{
    using System.ComponentModel.Composition;

    using Brarozo.GenHealthCheck.SingleTests;
    using Tests = Brarozo.GenHealthCheck.SingleTests.Tests;

    internal class Step_ScanPcEnvironment : StepBase_WithTests
    {
        public Step_ScanPcEnvironment(IGenHealthCheckModel model, IPhase parent)
            : base(SequenceItemIDs.STEP_SCAN_PC_ENVIRONMENT, model, "PC Environment Scan", parent)
        {
        }

        /// <summary>
        /// creates and adds all the individual tests required for this configuration
        /// </summary>
        public override void InitialiseTests()
        {
            _log.Info("{0} Key={1}: InitialiseSequence", this.GetType(), this.Key);

            Tests.Add(TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_HAS_VALID_IE_VERSION_INFO.Id).BuildTest());
            // The same simple drive scan is added again by Step_InstallSpecificScan, so it shows
            // up in both phases.
            Tests.Add(TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_SCAN_SIMPLE_DRIVE_INFO.Id).BuildTest());
            Tests.Add(TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_SCAN_EXTENDED_OS_DATA_INFO.Id).BuildTest());
            Tests.Add(TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_GET_ENVIRONMENT_VARIABLES_INFO.Id).BuildTest());
            Tests.Add(TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_GET_NET_FRAMEWORKS_INFO.Id).BuildTest());
            // The only DRM-specific test in this list; it looks for existing local installations
            // on the PC.
            Tests.Add(TestFrwx.GetTestBuilder(
                Brarozo.GenHealthCheck.SingleTests.Tests.TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM_INFO.Id)
                    .BuildTest());
                    }

    }//eof class Step_ScanPcEnvironment
}
