/*
 * Warns that the current operating system is no longer supported and makes the user confirm the
 * warning before continuing. It is added only by PhaseOperatingSystemValidation after the valid-OS
 * test fails with one of its expiry codes. The confirmation is stored on the active install, and
 * the message text uses the flavour's product name and system-requirements URL.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using Brarozo.GenHealthCheck.Sequence.Framework;
using Brarozo.GenHealthCheck.SingleTests;
using Tests = Brarozo.GenHealthCheck.SingleTests.Tests;
using Brarozo.GenHealthCheck.XmlSchema;
using Brarozo.Generic.Flavour;
using Brarozo.Generic.Model;

namespace Brarozo.GenHealthCheck.Sequence
{
    public class Step_OperatingSystemValidation : StepBase, IStep_OperatingSystemValidation
    {

        public Step_OperatingSystemValidation(IGenHealthCheckModel model, IPhase parent)
            : base(SequenceItemIDs.STEP_OPERATING_SYSTEM_VALIDATION, model, "Operating System Validation", parent)
        {
        }

        #region UI properties


        /// <summary>
        /// Its setter is protected and is never assigned in this class, so the warning text comes
        /// from the three message lines instead.
        /// </summary>
        public string OperatingSystemWarning { get; protected set; }


        public bool HasAgreedOperatingSystemWarning
        {
            get { return Model.ActiveInstall.HasAgreedOperatingSystemWarning; }
            // Unlike the licence and customer-details setters, this one raises a property change,
            // so a bound checkbox refreshes when the step resets it.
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
                // Written through to the active install, so the getter and any other reader see
                // the confirmed state.
                Model.ActiveInstall.HasAgreedOperatingSystemWarning = value;

                NotifyOfPropertyChange(() => HasAgreedOperatingSystemWarning);

            }
        }

        public string OperatingSystemRequirementURL { get; private set; }
        public string MessageLine1 { get; private set; }
        public string MessageLine2 { get; private set; }
        public string MessageLine3 { get; private set; }


        #endregion UI properties

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);
            SetInitialised();
            // Setting this to false already clears CanContinue; the next line repeats the same
            // value.
            HasAgreedOperatingSystemWarning = false;
            CanContinue = false;
            // The same flavour URL is passed to the minimum-space test in
            // Step_InstallSpecificScan.
            OperatingSystemRequirementURL =  Model.InstallerInfo.Flavour.SystemRequirementsUrl;

            // {0} appears twice in the string and both are filled from the one product-name
            // argument.
            MessageLine1 = string.Format("Microsoft no longer supports the Operating System you are currently running on. From our Autumn 2017 release, BRAROZO will be taking advantage of new Microsoft technologies to increase the performance, richness and functionality of the {0} and therefore it will no longer be possible to upgrade {0} on this system beyond our Summer 2017 release.", Model.InstallerInfo.Flavour.ProductBRAROZO);
            MessageLine2 = string.Format("From our Autumn 2017 release {0} will no longer function on any workstation that is using Windows XP or any servers that are running Windows Server 2003.", Model.InstallerInfo.Flavour.ProductBRAROZO);
            // The text for the confirmation checkbox that is bound to
            // HasAgreedOperatingSystemWarning.
            MessageLine3 = "I confirm that I have read the warning about Windows XP and Windows Server 2003";

            InternalStatus = InternalStatus.NotStarted;
        }

        /// <summary>
        /// Returns the default go-next action.
        /// </summary>
        public override IEnumerable<IResult> ExecuteTheGoNextAction()
        {
            return DefaultExecuteTheGoNextAction();
        }

    }//eof class Step_OperatingSystemValidation
}
