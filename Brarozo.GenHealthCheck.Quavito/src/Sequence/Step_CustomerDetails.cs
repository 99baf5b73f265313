/*
 * Shows the customer-details page and lets the user continue only once valid details are flagged.
 * The flag is stored on the active install rather than on the step, so it is shared with the rest
 * of the sequence. Going next uses the base class's default action.
 */
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence
{
    using System.ComponentModel.Composition;
    using System.Collections.Generic;

    using Brarozo.GenHealthCheck.XmlSchema;
    using Brarozo.GenHealthCheck.SingleTests;
    using Caliburn.Micro;

    /// <summary>
    /// UI step for the customer details
    /// </summary>
    public class Step_CustomerDetails : StepBase, IStep_CustomerDetails
    {
        public Step_CustomerDetails(IGenHealthCheckModel model, IPhase parent)
            : base(SequenceItemIDs.STEP_CUSTOMER_DETAILS, model, "Customer Details", parent)
        {
        }

        #region UI properties

        /// <summary>
        /// Is this a new installation? (UI info)
        /// </summary>
        public bool IsNewInstall
        {
            // True only for NewInstall; an upgrade or any other action gives false.
            get { return Model.ActiveInstall.InstallTypeAction == InstallTypeActions.NewInstall; } 
        }
        /// <summary>
        /// Have valid customer details been entered? (UI info)
        /// </summary>
        public bool HasValidCustomerDetails
        {
            get { return Model.ActiveInstall.HasValidCustomerDetails; }
            // CanContinue always follows the new value, so clearing the flag blocks the Next
            // button again.
            set
            {
                if (value)
                {
                    CanContinue = true;
                }
                else
                {
                    CanContinue = false;
                }
                // Written through to the active install, so the getter and other readers see the
                // same value.
                Model.ActiveInstall.HasValidCustomerDetails = value;
            }
        }

        #endregion UI properties

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);
            // Does not reset HasValidCustomerDetails, so a value already stored on the active
            // install carries over into this step.
            SetInitialised();
            InternalStatus = InternalStatus.NotStarted;
        }

        /// <summary>
        /// Returns the default go-next action.
        /// </summary>
        public override IEnumerable<IResult> ExecuteTheGoNextAction()
        {
            return DefaultExecuteTheGoNextAction();
        }
    }//eof class Step_CustomerDetails

}
