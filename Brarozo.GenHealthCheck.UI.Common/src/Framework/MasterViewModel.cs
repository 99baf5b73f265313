/*
 * The master view: the title, the current step's screen and the Next button. It loads the models
 * when first shown, follows the current step's Next label and whether it can continue, and
 * rechecks that when a screen asks.
 */
namespace Brarozo.GenHealthCheck.UI.Framework
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Windows;

    using Caliburn.Micro;

    using Brarozo.GenHealthCheck.Sequence;
    using Brarozo.GenHealthCheck.UI.ViewModels.StepPickers;
    using Brarozo.IfxLite;
    using Brarozo.IfxLite.MsgBox.Wpf;

    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class MasterViewModel : ScreenEx, IHandle<AppUIActionMsg>
    {
        private IStep _step;

        [ImportingConstructor]
        public MasterViewModel(ITitleView title, IStepActivityViewModel stepActivity)
        {
            this.Title = title;
            this.StepActivity = stepActivity;
            this.EventAggregator.Subscribe(this);
        }

        public ITitleView Title { get; private set; }
        public IStepActivityViewModel StepActivity { get; private set; }

        public string NextStepLabel
        {
            get
            {
                return this._step == null ? string.Empty : this._step.NextStepLabel;
            }
        }

        public bool CanNext
        {
            get
            {
                return this._step != null && this._step.CanContinue;
            }
        }

        public void Next()
        {
            try
            {
                this.Model.SequenceModel.Sequence.GoNext();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// Kept apart from Next so that Next compiles without the WPF assemblies, as under Mono.
        /// </summary>
        private void ShowError(Exception ex)
        {
            new MsgBoxFactory().Show(ex.ExceptionToDetailsString(), "Error in Pre-Installer Health Check", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void Handle(AppUIActionMsg message)
        {
            if (message.Action == AppUIAction.RecheckNavStatus)
            {
                this.NotifyOfPropertyChange(() => this.CanNext);
            }
        }

        /// <summary>
        /// A configuration that cannot be loaded throws out of here to the program's fatal-error box.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            this.Model.LoadModels();
        }

        protected override void OnMasterModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentStep")
            {
                if (this._step != null)
                {
                    this._step.PropertyChanged -= this.OnStepPropertyChanged;
                }
                this._step = this.Model.CurrentStep;
                this._step.PropertyChanged += this.OnStepPropertyChanged;
                this.NotifyOfPropertyChange(() => this.NextStepLabel);
                this.NotifyOfPropertyChange(() => this.CanNext);
            }
        }

        private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CanContinue")
            {
                this.NotifyOfPropertyChange(() => this.CanNext);
            }
            else if (e.PropertyName == "NextStepLabel")
            {
                this.NotifyOfPropertyChange(() => this.NextStepLabel);
            }
        }
    }
}
