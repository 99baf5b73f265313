/*
 * Ends the sequence with a summary step, followed by the installer step unless only the health
 * check is to run.
 */
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence.Phases
{
    internal class PhaseRunInstaller : PhaseBase
    {
        public PhaseRunInstaller(ISequence parent) : base(SequenceItemIDs.PHASE_RUN_INSTALLER, parent, "Run Installer")
        {
        }

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);

            Steps.Add(new Step_FinalSummary(Model, this));
            // In check-only mode the summary is the last step.
            if (!Model.ActiveInstall.ShouldRunHealthCheckOnly)
            {
                Steps.Add(new Step_RunInstaller(Model, this));
            }
        }

    }//eof class
}
