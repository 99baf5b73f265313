/*
 * Chooses the view model for each wizard step. This subclass handles two step keys itself and
 * passes every other key to the base implementation.
 */
namespace Brarozo.GenHealthCheck.UI.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;

    using Brarozo.GenHealthCheck.Sequence;
    using Brarozo.GenHealthCheck.UI.ViewModels.Steps;
	using Brarozo.GenHealthCheck.UI.ViewModels.StepPickers;

	/// <summary>
	/// MEF shares one instance under IStepActivityViewModel, so every consumer of that interface
	/// drives the same activity area.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared), Export(typeof(IStepActivityViewModel))]
    public class StepActivityViewModel : StepActivityViewModelBase, IDisposable
    {
        // Implement "Fluent Disposable Model"
        bool _isDisposed;

        /// <summary>
        /// A new step view model is built on every call, so re-entering a step starts from fresh
        /// state. Keys are matched exactly and case-sensitively.
        /// </summary>
        protected override void SetNewActivityView()
        {
            switch (this.CurrentStep.Key)
            {
				case SequenceItemIDs.STEP_INSTALL_DIRECTORY:
					this.SingleStepView = new StepNewInstallDirectoryViewModel (this.CurrentStep);
					break;

                case SequenceItemIDs.STEP_FINAL_SUMMARY:
                    this.SingleStepView = new StepFinalSummaryViewModel(this.CurrentStep);
                    break;

                default:
                    // Any key not listed here, including one that differs only in letter case, is
                    // handled by the base class.
                    base.SetNewActivityView();
                    break;
            }
        }

        #region Destruction

        ~StepActivityViewModel()
        {
            this.Dispose (false);
        }

        // Implement "Fluent Disposable Model"
        public void Dispose()
        {
            this.Dispose (true);
            GC.SuppressFinalize (this);
        }

        // Implement "Fluent Disposable Model"
        private void Dispose(bool disposing)
        {
            if (this._isDisposed == false)
            {
                // nothing hooked - no direct disposable
            }

            this._isDisposed = true;
        }

        #endregion // Destruction

        protected override void OnMasterModelPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            base.OnMasterModelPropertyChanged (sender, e);
        }

        protected override void OnHealthModelPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void OnSequenceModelPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
