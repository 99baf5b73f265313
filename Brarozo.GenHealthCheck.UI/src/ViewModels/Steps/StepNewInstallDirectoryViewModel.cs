/*
 * Lets the user type or browse for the install folder and writes it straight into the user config
 * file. The property setter normalises the path and stores it. It then raises change notification
 * and refreshes the navigation flags: it copies the current validity into the step and publishes a
 * message asking the wizard to recheck its navigation state. Validity is the absence of validation
 * errors from the Required and PathValidator attributes. Loading the view and health-model changes
 * also push validity to the step, so the wizard's buttons track the current folder.
 */
namespace Brarozo.GenHealthCheck.UI.ViewModels.Steps
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.Composition;

    using Caliburn.Micro;

    using Brarozo.GenHealthCheck;
    using Brarozo.GenHealthCheck.Quavito;
    using Brarozo.GenHealthCheck.Sequence;
    using Brarozo.GenHealthCheck.UI.Framework;
    using Brarozo.IfxLite;
    using System.Windows.Forms;
	using System.Text.RegularExpressions;

    // ReSharper disable once CheckNamespace
    [PartCreationPolicy(CreationPolicy.NonShared), Export]
    public partial class StepNewInstallDirectoryViewModel : ValidatingSingleStepViewModel<StepNewInstallDirectoryViewModel>, IDisposable
    {
        /// <summary>
        /// Refreshing once the view loads makes the navigation buttons reflect the validity of
        /// whatever folder the config already holds, before the user edits anything.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            this.RefreshNavFlags();
        }

        // DISPOSABLE
        private bool _isDisposed;
        private IStep_NewInstallDirectory Step {get; set;}
        private IDRMUserConfigFile UserConfigFile { get; set; }
		/// <summary>
		/// Matches a bare drive letter with or without a colon, such as "D" or "D:".
		/// </summary>
		private Regex DRIVE_ONLY_PATTERN = new Regex(@"^[a-zA-Z](\:)?$", RegexOptions.Compiled);
		/// <summary>
		/// The trailing class is optional, so any string starting with a letter and a colon
		/// matches. The setter checks position 2 itself to tell "D:Apps" from "D:\Apps".
		/// </summary>
		private Regex DRIVE_LETTER_START_PATTERN = new Regex(@"^[a-zA-Z]\:[^\\]?", RegexOptions.Compiled);
		private string ProductName { get; set; }
        /// <summary>
        /// The attributes feed the base class's error tracking, and HasValidSettings reports the
        /// inverse of that.
        /// </summary>
        [Required (ErrorMessage="The installation directory is a mandatory field" )]
        [PathValidator(MustPathBeRooted=true)]
        public string InstallDirectory 
        {
            get
            {
                return this.UserConfigFile.InstallDir;
            }
            set
            {
                // A null value throws here, before anything is stored.
                string pathValue = value.Trim ().TrimTrailingSlash ();

				// A bare drive, with or without its colon, gets a default subfolder. For example,
				// "D" and "D:" both become "D:\Tax Assistant".
				if (this.DRIVE_ONLY_PATTERN.IsMatch (pathValue))
				{
					pathValue = string.Format ("{0}:\\{1}", pathValue[0], BespokeGlobal.Directories.DRM_DEFAULT_INSTALL_DIR_NAME);
				}

				// Index 2 always exists at this point: the only two-character value this pattern
				// can match is "X:", and the previous rule has already lengthened it. For example,
				// "E:Apps" becomes "E:\Apps".
				if (this.DRIVE_LETTER_START_PATTERN.IsMatch (pathValue) && (pathValue [2] != '\\'))
				{
					pathValue = string.Format ("{0}\\{1}", pathValue.Substring (0, 2), pathValue.Substring (2));
				}
				
				// The value is stored and its change raised before the navigation flags refresh,
				// so the refresh sees the new folder.
				this.UserConfigFile.InstallDir = pathValue;
                this.NotifyOfPropertyChange (() => this.InstallDirectory);
                this.RefreshNavFlags ();
            }
        }

        private void RefreshNavFlags()
        {
            this.NotifyOfPropertyChange (() => this.HasValidSettings);
            this.Step.HasValidSettings = this.HasValidSettings;
            // The step flag is updated before the message is sent, so the wizard reads the new
            // validity when it rechecks navigation.
            this.EventAggregator.PublishOnCurrentThread (AppUIActionMsg.SendRecheckNavStatusMessage (this));
        }

        public bool CanBrowseToInstallDirectory
        {
            get
            {
                return true;
            }
        }

        public void BrowseToInstallDirectory()
        {
            if (this.CanBrowseToInstallDirectory)
            {
                FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
                folderBrowser.ShowNewFolderButton = true;
                folderBrowser.Description = string.Format ("Select the installation directory for {0}.", this.ProductName);
                // With no folder entered yet, the dialog opens at the install's default directory
                // instead.
                if (string.IsNullOrWhiteSpace (this.InstallDirectory))
                {
                    folderBrowser.SelectedPath = this.Step.Model.ActiveInstall.DefaultInstallDir;
                }
                else
                {
                    folderBrowser.SelectedPath = this.InstallDirectory;
                }
                DialogResult ret = folderBrowser.ShowDialog();
                // The setter runs only when the user confirms a different folder. Cancelling, or
                // confirming the same path, skips normalisation and the navigation refresh.
                if (ret == DialogResult.OK && (folderBrowser.SelectedPath != this.InstallDirectory))
                {
                    this.InstallDirectory = folderBrowser.SelectedPath;
                }
                folderBrowser.Dispose ();
            }
        }

        public bool HasValidSettings
        {
            get
            {
                return !this.HasErrors;
            }
        }

        #region Destruction

        ~StepNewInstallDirectoryViewModel()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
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
        }

        /// <summary>
        /// Revalidates on any health-model change but, unlike RefreshNavFlags, publishes no
        /// navigation recheck message.
        /// </summary>
        protected override void OnHealthModelPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            this.NotifyOfPropertyChange (() => this.HasValidSettings);
            this.Step.HasValidSettings = this.HasValidSettings;
        }

        protected override void OnSequenceModelPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void OnStepDataPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
