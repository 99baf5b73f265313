/*
 * Builds the preliminary scan, which checks registry access, whether the OS is supported and
 * whether other msiexec processes are already running. Each test is built from its builder in
 * TestFrwx without parameters.
 */
namespace Brarozo.GenHealthCheck.Sequence
{
    using System.ComponentModel.Composition;

    using Brarozo.Generic.Model;
    using Brarozo.GenHealthCheck.SingleTests;
    using Tests = Brarozo.GenHealthCheck.SingleTests.Tests;
    using Brarozo.GenHealthCheck.XmlSchema;

    internal class Step_InitialScan : Framework.StepBase_WithTests
    {
        public Step_InitialScan(IGenHealthCheckModel model, IPhase parent)
                : base(SequenceItemIDs.STEP_INITIAL_SCAN, model, "Preliminary Scan", parent)
        {

        }

        /// <summary>
        /// creates and adds all the individual tests required for this configuration
        /// </summary>
        public override void InitialiseTests()
        {
            Tests.Add(TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_HAS_REGISTRY_ACCESS_INFO.Id).BuildTest());
            // Its failed result with an expiry error code is what PhaseOperatingSystemValidation
            // looks for to decide whether to add the OS warning step.
            Tests.Add(TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_IS_VALID_OS_INFO.Id).BuildTest());
            Tests.Add(TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES_INFO.Id).BuildTest());
        }

    }//eof class 
}
