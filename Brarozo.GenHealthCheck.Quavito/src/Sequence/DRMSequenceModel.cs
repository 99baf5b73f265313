/*
 * Defines the DRM wizard's phase order as one shared MEF export of the sequence model.
 * InitialiseItem appends the phases to the sequence's linked list in the order they run: welcome,
 * initial scan, OS validation, PC scan, install-specific scan, then run installer.
 */
using System.ComponentModel.Composition;
using Brarozo.GenHealthCheck.Sequence.Framework;
using Brarozo.GenHealthCheck.Sequence.Phases;

namespace Brarozo.GenHealthCheck.Sequence
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (ISequenceModel))]
    internal class DRMSequenceModel : SequenceModelBase
    {

        [ImportingConstructor]
        public DRMSequenceModel(IGenHealthCheckModel model, ISequence sequence)
            : base("DRMSequenceModel", model, sequence)
        {
        }

        public override void InitialiseItem()
        {
            Sequence.Phases.AddLast(new PhaseWelcome(Sequence));
            Sequence.Phases.AddLast(new PhaseInitialScan(Sequence));
            // Gets this model so the phase can search AllTests for the valid-OS result made in the
            // initial-scan phase before it.
            Sequence.Phases.AddLast(new PhaseOperatingSystemValidation(Sequence, this));
            Sequence.Phases.AddLast(new PhaseScanPcEnvironment(Sequence));
            Sequence.Phases.AddLast(new PhaseInstallSpecificScan(Sequence));
            Sequence.Phases.AddLast(new PhaseRunInstaller(Sequence));
        }
    }
}
