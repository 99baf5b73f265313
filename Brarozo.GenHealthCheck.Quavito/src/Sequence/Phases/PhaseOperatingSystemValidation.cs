/*
 * Adds the operating-system warning step only when the installer is running and a valid-OS test
 * has failed with one of two specific error codes. The test comes from Step_InitialScan, whose
 * phase is registered before this one in DRMSequenceModel, and its current run is read through the
 * sequence model passed in.
 */
using System.Linq;
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence.Phases
{
    internal class PhaseOperatingSystemValidation : PhaseBase
    {
        public PhaseOperatingSystemValidation(ISequence parent, ISequenceModel sequenceModel) : base(SequenceItemIDs.PHASE_OPERATING_SYSTEM_VALIDATION, parent, "Operating System Validation")
        {
            SequenceModel = sequenceModel;
        }

        private ISequenceModel SequenceModel { get; set; }

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);
            
            var aii = Model.ActiveInstall;
            if (aii.IsRunningInstaller)
            {
                // Matches tests by Id.Key and reads each one's CurrentTestRun; a failure with any
                // other error code, or a pass, leaves the phase with no steps.
                var allValidOsTest = 
                    SequenceModel.AllTests
                                 .Where(t => t.Id.Key == SingleTests.Tests.TEST_GEN_IS_VALID_OS_INFO.Id.Key
                                    && t.CurrentTestRun.Status == TestStatus.Fail
                                    && (t.CurrentTestRun.ErrorCode == SingleTests.Tests.TEST_GEN_IS_VALID_OS_INFO.XP_OS_HAS_EXPIRED
                                    || t.CurrentTestRun.ErrorCode == SingleTests.Tests.TEST_GEN_IS_VALID_OS_INFO.WIN_SERVER_2003_ABOUT_TO_EXPIRE)).ToList();

                // One matching test is enough to add the step.
                if (allValidOsTest.Count != 0)
                {
                    Steps.Add(new Step_OperatingSystemValidation(Model, this));
                }
            }
            


        }

    }//eof class PhaseOperatingSystemValidation
}//eof namespace
