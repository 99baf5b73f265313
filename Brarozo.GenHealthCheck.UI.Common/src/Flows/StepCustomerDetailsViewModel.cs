/*
 * The customer details screen: the company name and customer reference, both required, written
 * into the user config file. Each change tells the step whether the details are valid and asks
 * the window to recheck its navigation.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Flows
{
    using System.ComponentModel.DataAnnotations;

    using Caliburn.Micro;

    using Brarozo.GenHealthCheck.Sequence;
    using Brarozo.GenHealthCheck.UI.Framework;

    /// <summary>
    /// The view model the step activity area creates for the customer details step; both fields are
    /// stored on the active install's user config file rather than on this object.
    /// </summary>
    public class StepCustomerDetailsViewModel : ValidatingSingleStepViewModel<StepCustomerDetailsViewModel>
    {
        public StepCustomerDetailsViewModel(IStep step) : base(step)
        {
            this.Step = step as IStep_CustomerDetails;
            // The config file is read once here, so the fields keep writing to the install that
            // was active when the screen was built.
            this.UserConfigFile = this.Model.HealthModel.ActiveInstall.UserConfigFile;
        }

        private IStep_CustomerDetails Step { get; set; }
        private IPIHCUserConfigFile UserConfigFile { get; set; }

        /// <summary>
        /// With the default settings, Required rejects null, empty and whitespace-only strings, so
        /// a name of two spaces fails just as an empty box does.
        /// </summary>
        [Required(ErrorMessage = "The company name is a mandatory field")]
        public string CompanyName
        {
            get
            {
                return this.UserConfigFile.CompanyName;
            }
            set
            {
                // The value is written before RefreshNavFlags runs because validation reads it
                // back through the getter; in the other order the check would see the old value.
                this.UserConfigFile.CompanyName = value;
                this.NotifyOfPropertyChange(() => this.CompanyName);
                this.RefreshNavFlags();
            }
        }

        [Required(ErrorMessage = "The customer reference is a mandatory field")]
        public string CustomerReference
        {
            get
            {
                return this.UserConfigFile.CustomerReference;
            }
            set
            {
                this.UserConfigFile.CustomerReference = value;
                this.NotifyOfPropertyChange(() => this.CustomerReference);
                this.RefreshNavFlags();
            }
        }

        private void RefreshNavFlags()
        {
            // HasErrors checks both fields, so a filled company name with an empty reference still
            // sets false; the published message then makes MasterViewModel re-raise CanNext.
            this.Step.HasValidCustomerDetails = !this.HasErrors;
            this.EventAggregator.PublishOnCurrentThread(AppUIActionMsg.SendRecheckNavStatusMessage(this));
        }
    }
}
