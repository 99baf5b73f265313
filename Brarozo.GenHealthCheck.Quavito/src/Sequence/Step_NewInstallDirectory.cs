/*
 * Lets the user edit the install folder of a new install. The value is read from and written to
 * the DRM user config file of the active install, so later folder tests and the installer see the
 * same path. Going next uses the base default action.
 */
using Brarozo.GenHealthCheck.Quavito;
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence
{
    using System;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;

    using Brarozo.GenHealthCheck.XmlSchema;
    using Caliburn.Micro;

    /// <summary>
    /// UI Validation step on install location
    /// </summary>
    public class Step_NewInstallDirectory : StepBase_InputFields, IStep_NewInstallDirectory
    {
        public Step_NewInstallDirectory(IGenHealthCheckModel model, IPhase parent)
            : base(SequenceItemIDs.STEP_INSTALL_DIRECTORY, model, "Install Directory Settings", parent)
        {
            // Cast with as, so UserConfigFile is null when the active install's config file does
            // not implement IDRMUserConfigFile.
            UserConfigFile = Model.ActiveInstall.UserConfigFile as IDRMUserConfigFile;
        }

        #region useful functions

        /// <summary>
        /// convenient accessor
        /// </summary>
        internal IDRMUserConfigFile UserConfigFile { get; set; }

        /// <summary>
        /// Instal Directory Location (UI info)
        /// </summary>
        public string InstallDir
        {
            get { return UserConfigFile.InstallDir; }
            set
            {
                // Compared without regard to case: changing "C:\App" to "c:\app" neither writes
                // the value nor raises a change notification.
                if (string.Equals(UserConfigFile.InstallDir, value, StringComparison.OrdinalIgnoreCase) == false)
                {
                    UserConfigFile.InstallDir = value;
                    NotifyOfPropertyChange(() => InstallDir);
                }
            }
        }



        #endregion UI properties

        public override void InitialiseItem()
        {
            _log.Info("{0} Key={1}: InitialiseItem", this.GetType(), this.Key);
            SetInitialised();
            // Starts as ChecksComplete, unlike the other UI steps, which start as NotStarted.
            InternalStatus = InternalStatus.ChecksComplete;
        }

        /// <summary>
        /// Returns the default go-next action.
        /// </summary>
        public override IEnumerable<IResult> ExecuteTheGoNextAction()
        {
                return DefaultExecuteTheGoNextAction();
        }


    }//eof class Step_NewInstallDirectory
}
