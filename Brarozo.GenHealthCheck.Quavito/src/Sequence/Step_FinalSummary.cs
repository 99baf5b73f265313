/*
 * Shows the action summary before installing, with the Next button labelled as install. Continuing
 * is blocked in check-only mode, so the summary is where that run stops.
 */
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence
{
    using System.ComponentModel.Composition;
    using System.Collections.Generic;

    using Brarozo.GenHealthCheck.XmlSchema;
    using Caliburn.Micro;

    /// <summary>
    /// UI step showing the final summary
    /// </summary>
    public class Step_FinalSummary : StepBase, IStep_FinalSummary
    {
        public Step_FinalSummary(IGenHealthCheckModel model, IPhase parentPhase)
            : base(SequenceItemIDs.STEP_FINAL_SUMMARY, model, "Summary", parentPhase)
        {
            // Set in the constructor, so the label is in place before InitialiseItem runs.
            NextStepLabel = INSTALL_BUTTON;
        }

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);
            SetInitialised();
            // False when only the health check is to run, which matches PhaseRunInstaller leaving
            // out the installer step.
            CanContinue = !Model.ActiveInstall.ShouldRunHealthCheckOnly;
            InternalStatus = InternalStatus.NotStarted;
        }

        public override IEnumerable<IResult> ExecuteTheGoNextAction()
        {
            return DefaultExecuteTheGoNextAction();
        }

        public string ActionSummaryText
        {
            // Reads the text stored by SetActionSummaryText when the install-specific phase was
            // initialised.
            get { return Model.ActiveInstall.UserConfigFile.ActionSummaryText; }
        }
    }//eof class
}
