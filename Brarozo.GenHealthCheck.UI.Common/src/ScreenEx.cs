/*
 * The screen every view model of the window derives from: it reaches the master model and the
 * shared event aggregator through IoC and passes the models' property changes to three hooks.
 */
namespace Brarozo.GenHealthCheck.UI
{
    using System.ComponentModel;

    using Caliburn.Micro;

    using Brarozo.GenHealthCheck.Model;

    /// <summary>
    /// What the master view shows as its title.
    /// </summary>
    public interface ITitleView
    {
    }

    public abstract class ScreenEx : Screen
    {
        protected ScreenEx()
        {
            this.Model = IoC.Get<IMasterModel>();
            this.EventAggregator = IoC.Get<IEventAggregator>();
            this.Model.PropertyChanged += this.OnMasterModelPropertyChanged;
            this.Model.HealthModel.PropertyChanged += this.OnHealthModelPropertyChanged;
            this.Model.SequenceModel.PropertyChanged += this.OnSequenceModelPropertyChanged;
        }

        public IMasterModel Model { get; private set; }
        public IEventAggregator EventAggregator { get; private set; }

        protected virtual void OnMasterModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnHealthModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnSequenceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
