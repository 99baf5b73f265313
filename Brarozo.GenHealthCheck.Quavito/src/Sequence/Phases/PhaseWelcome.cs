/*
 * Gives the introduction phase its one welcome step and marks the phase initialised as soon as the
 * step is added.
 */
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence.Phases
{
    internal class PhaseWelcome : PhaseBase
    {
        public PhaseWelcome(ISequence parent) : base(SequenceItemIDs.PHASE_WELCOME, parent, "Introduction")
        {
        }

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);
            
            // The only step; its message depends on whether only the health check is to run.
            Steps.Add(new Step_Welcome(Model, this));

            //Leave as flagged in init phase as this is static
            IsInitialised = true;
        }

    }//eof class
}
