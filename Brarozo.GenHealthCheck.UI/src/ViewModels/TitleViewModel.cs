/*
 * Supplies the window title. The title is rebuilt on each read and is announced as changed only
 * when the master model reports that its models have loaded.
 */
namespace Brarozo.GenHealthCheck.UI.ViewModels
{
    using System;
    using System.Text;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using Brarozo.GenHealthCheck.Quavito;
    using Brarozo.GenHealthCheck.UI;

    [Export (typeof(ITitleView))]
    [PartCreationPolicy (CreationPolicy.Shared)]
    public class TitleViewModel : ScreenEx, IDisposable, ITitleView
    {
        /// <summary>
        /// Before loading, the title is fixed text. After loading, the run mode picks the wording:
        /// for product "P" and version text "5" it gives "P Install Wizard for v5", or in
        /// check-only mode "P Pre-Install Check for v5".
        /// </summary>
        public string AppTitle
        {
            get
            {
                var sb = new StringBuilder ();
                if (this.Model.AreModelsLoaded)
                {
                    var activeInstall = this.Model.HealthModel.ActiveInstall;
                    // The installer info must implement IDRMCurrentInstallerInfo. Otherwise the
                    // cast yields null, and reading ProductName throws.
                    var installerInfo = this.Model.HealthModel.InstallerInfo as IDRMCurrentInstallerInfo;
                    if (!activeInstall.ShouldRunHealthCheckOnly)
                    {
                        sb.AppendFormat ("{0} Install Wizard for v{1}", installerInfo.ProductName, installerInfo.MajorVersionText);
                    }
                    else
                    {
                        sb.AppendFormat ("{0} Pre-Install Check for v{1}", installerInfo.ProductName, installerInfo.MajorVersionText);
                    }
                }
                else
                {
                    sb.Append ("BRAROZO Install Wizard");
                }

                return sb.ToString ();
            }
        }

        // DISPOSABLE
        private bool _isDisposed;

        #region Destruction

        ~TitleViewModel()
        {
            this.Dispose (false);
        }

        public void Dispose()
        {
            this.Dispose (true);
            GC.SuppressFinalize (this);
        }

        // NOTE: Leave out the finalizer altogether if this class doesn't own unmanaged resources, but leave the other methods exactly as they are.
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
            // Only the AreModelsLoaded change refreshes the title. Later changes to the install
            // mode or the product details do not.
            if (e.PropertyName.Equals ("AreModelsLoaded"))
            {
                this.NotifyOfPropertyChange (() => this.AppTitle);
            }
        }

        protected override void OnHealthModelPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void OnSequenceModelPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
