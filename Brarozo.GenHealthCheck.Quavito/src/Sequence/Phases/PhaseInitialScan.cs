/*
 * Gives the initial-scan phase its one step, the preliminary scan.
 */
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence.Phases
{
    internal class PhaseInitialScan : PhaseBase
    {
        public PhaseInitialScan(ISequence parent) : base(SequenceItemIDs.PHASE_INITIAL_SCAN, parent, "Initial Scan")
        {
        }

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);
            // The preliminary scan's results, including the valid-OS test, are read by the OS
            // validation phase.
            Steps.Add(new Step_InitialScan(Model, this));
        }

    }//eof class PhaseInitialScan
}
