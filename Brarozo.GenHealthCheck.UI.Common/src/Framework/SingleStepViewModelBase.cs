/*
 * The base of each step's screen: it shows the step's name and passes the step's property
 * changes to a hook.
 */
namespace Brarozo.GenHealthCheck.UI.Framework
{
    using System.ComponentModel;

    using Brarozo.GenHealthCheck.Sequence;

    public abstract class SingleStepViewModelBase : ScreenEx
    {
        protected SingleStepViewModelBase(IStep step)
        {
            this.StepLabel = step.Name;
            step.PropertyChanged += this.OnStepDataPropertyChanged;
        }

        public string StepLabel { get; private set; }

        protected virtual void OnStepDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
