/*
 * Gives the PC environment scan phase its one step, the environment test list.
 */
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence.Phases
{

    internal class PhaseScanPcEnvironment : PhaseBase
    {
        public PhaseScanPcEnvironment(ISequence parent) : base(SequenceItemIDs.PHASE_PC_ENVIRONMENT_SCAN, parent, "PC Environment Scan")
        {
        }

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);
            // No conditions, so every run includes this step.
            Steps.Add(new Step_ScanPcEnvironment(Model, this));
        }

    }//eof class
}
