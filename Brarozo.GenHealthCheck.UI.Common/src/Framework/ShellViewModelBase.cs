/*
 * The shell: the window's root view model, which holds and activates the master view.
 */
namespace Brarozo.GenHealthCheck.UI.Framework
{
    using System.ComponentModel.Composition;

    using Caliburn.Micro;

    public interface IShell
    {
    }

    public abstract class ShellViewModelBase : Conductor<object>, IShell
    {
        protected ShellViewModelBase()
        {
            // Caliburn shows this as the window's caption.
            this.DisplayName = "Pre-Installer Health Check";
        }

        [Import]
        public MasterViewModel MasterView { get; set; }

        protected override void OnActivate()
        {
            base.OnActivate();
            this.ActivateItem(this.MasterView);
        }
    }
}
