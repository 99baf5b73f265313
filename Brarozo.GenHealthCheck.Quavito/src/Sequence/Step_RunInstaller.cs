/*
 * Final step that starts the installer: initialising it publishes a message asking the app to run
 * the installer with the gathered config. The Next button carries the install label.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence
{
    public class Step_RunInstaller : StepBase
    {
        public Step_RunInstaller(IGenHealthCheckModel model, IPhase parentPhase) : base(SequenceItemIDs.STEP_RUN_INSTALLER, model, "Install", parentPhase)
        {
            NextStepLabel = INSTALL_BUTTON;
        }

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);
            //now set it all logically..
            SetInitialised();
            CanContinue = true;
            InternalStatus = InternalStatus.NotStarted;

            // Published on the current thread during initialisation itself, so reaching this step
            // sends the request without any further button press.
            EventAggregator.PublishOnCurrentThread(Brarozo.GenHealthCheck.AppUIActionMsg.SendRunInstallerWithConfigMessage(this));
        }

        public override IEnumerable<IResult> ExecuteTheGoNextAction()
        {
            // Returns null rather than an action; nothing follows this step.
            return null; 
        }

    }//eof class
}
