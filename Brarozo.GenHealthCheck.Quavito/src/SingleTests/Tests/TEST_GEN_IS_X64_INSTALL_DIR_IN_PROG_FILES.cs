/*
 * Defines a health check that fails when, on 64-bit Windows, the chosen install directory contains
 * the Program Files folder of the system drive. The info class supplies the test name, an id and
 * the message texts keyed by integer, including two negative failure codes. The builder is created
 * anew for each MEF import, and its constructor subscribes its handler to the current test run so
 * the run calls it when tests execute. The handler wraps RunDirectoryDetectionTest, which reads
 * the install directory from the active user config file, picks a failure message by install
 * action and records the final status on the helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.IO;

using Brarozo.GenHealthCheck;
using Brarozo.GenHealthCheck.Quavito;
using Brarozo.GenHealthCheck.SingleTests;

using Brarozo.IfxLite;
using Brarozo.IfxLite.DiskDriveInfo;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    /// <summary>
    /// TestInfo
    /// </summary>
    /// <see cref="TestInfoBase"/>
    public class TEST_GEN_IS_X64_INSTALL_DIR_IN_PROG_FILES_INFO : TestInfoBase
    {

        /// <summary>
        /// The id type
        /// </summary>
        public const string NAME = "TEST_GEN_IS_X64_INSTALL_DIR_IN_PROG_FILES";

        /// <summary>
        /// Map from type to id
        /// </summary>
        public static ITestId Id
        {
            get
            {
                // A new TestId is built on each access from the NAME constant.
                return new TestId(NAME);
            }
        }


        /// <summary>
        /// These negative codes are used both as keys into Texts and as the failure code passed to
        /// SetFinalStatusFailed.
        /// </summary>
        public static int IS_BAD_PROG_FILES_DIR_NEW = -100;
        public static int IS_BAD_PROG_FILES_DIR_UPDATE = -101;

        /// <summary>
        /// Init the description texts.
        /// </summary>
        public override void LoadTextDictionary()
        {
            // Keys 10 and 11 hold the title and description. In the failure texts, {0} is the
            // install directory, and in the update text {1} and {2} take the support name and
            // phone number from the flavour.
            Texts = new Dictionary<int, string>
                {
                    { 10, "Is the x64-bit installation directory valid?"},
                    { 11, "Checks that if the target PC is x64-bit OS that the install directory is not invalid"},


                    { IS_BAD_PROG_FILES_DIR_NEW, "Install Directory: [{0}]\n\nThe current install directory on this x64-bit operating system is not supported by this installer.\nThe location must not be in the '\\Program Files\\' path.\n\nPlease update the install directory with another location. e.g. C:\\Tax Assistant\\"},
                    { IS_BAD_PROG_FILES_DIR_UPDATE, "Install Directory: [{0}]\n\nThe current install directory on this x64-bit operating system is not supported by this installer.\nThe location must not be in the '\\Program Files\\' path.\n\nTo move the installed location please contact {1} on {2}"},
                };
        }



    }





    /// <summary>
    /// Builder_Isx64InstallDirInProgFiles
    /// </summary>
    [ExportTestId(TestName = TEST_GEN_IS_X64_INSTALL_DIR_IN_PROG_FILES_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_Isx64InstallDirInProgFiles : TestBuilder
    {

        #region SETUP

        //
        // Note that there must be a valid [ExportTestIdAttribute] attribute that has the same value 
        // as the 'id' string, otherwise the builder will be silently ignored.
        //

        /// <summary>
        /// Initializes a new instance of the <see cref="Builder_Isx64InstallDirInProgFiles" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <remarks>
        /// The test will be accociated with the singleton <see cref="TEST_GEN_IS_X64_INSTALL_DIR_IN_PROG_FILES_INFO.Id" />
        /// </remarks>
        [ImportingConstructor]
        public Builder_Isx64InstallDirInProgFiles(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_IS_X64_INSTALL_DIR_IN_PROG_FILES_INFO())
        {
            //
            // Hook in the test - now the Test instance will fire the
            // event ExecuteTestHandler via ExecuteAll()
            Test.CurrentTestRun.ExecuteTestHandler += this.Isx64InstallDirInProgFiles;
        }

        #endregion


        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns>an identical instance of the builder</returns>
        public override ITestBuilder Clone()
        {
            // The new builder runs the constructor again, so it subscribes its own handler instead
            // of sharing this one.
            return new Builder_Isx64InstallDirInProgFiles(Model);
        }


        #region MAIN TEST

        /// <summary>
        /// Test: Isx64InstallDirInProgFiles
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Brarozo.GenHealthCheck.ExecuteTestEventArgs" /> instance containing the event data.</param>
        public void Isx64InstallDirInProgFiles(object sender, ExecuteTestEventArgs e)
        {
            // The test body runs inside SafeTestActionWithoutRegistry, which also receives the
            // IsInUIMode flag.
            SafeTestActionWithoutRegistry("Isx64InstallDirInProgFiles", e, helper =>
            {
                RunDirectoryDetectionTest(helper);
            }, Model.IsInUIMode);

        }
        internal void RunDirectoryDetectionTest(ITestHelper helper)
        {
            // The test is marked in progress before any check runs.
            helper.SetInProgress();


            var str_install_dir = Model.ActiveInstall.UserConfigFile.InstallDir;
            helper.TraceMessage("Install Directory: [{0}]", str_install_dir);


            // On a 32-bit OS the check is skipped and control falls through to the CanContinue
            // step at the end.
            if (Model.TestFrwx.PcInfo.OSInfo.IsOS64Bit)
            {
                helper.TraceMessage("Detected x64-bit OS.");

                //
                // Work out the 'x:\' path for the install drive - validated in other tests
                // we need the path to the "Program File's" directory on the drive of install options
                // example:
                // x:\Program Files\
                //
                // this is the directory we want to make sure is NOT in the 'full_path_to_install_directory'
                var str_drive_root = Path.GetPathRoot(Environment.SystemDirectory);
                // Worked example: if the system directory is C:\Windows\system32, the root is
                // "C:\" and this value is "C:\Program Files\" with its trailing separator. The
                // match below ignores case, so "c:\program files\App" fails, while "C:\Program
                // Files (x86)\App" passes because " (" follows "Files" instead of a separator.
                var str_prog_files = Path.Combine(str_drive_root, "Program Files").AddTrailingSlash();

                //
                // Quavito: for x64 ensure it is *not* installed into C:\program files
                if (str_install_dir.IndexOf(str_prog_files, StringComparison.OrdinalIgnoreCase) != -1)
                {
                    helper.TraceMessage("The install directory did not passed this location check.");

                    int nFailedInfo = -1;
                    string strFailMsg = string.Empty;

                    // A new install gets the message asking for another folder. Any other
                    // action, such as an upgrade, gets the message that points the user to support.
                    if (helper.Model.ActiveInstall.InstallTypeAction == InstallTypeActions.NewInstall)
                    {
                        nFailedInfo = TEST_GEN_IS_X64_INSTALL_DIR_IN_PROG_FILES_INFO.IS_BAD_PROG_FILES_DIR_NEW;
                        // TraceMessage returns the formatted text, which is reused as the failure
                        // message so the trace and the reported status match.
                        strFailMsg = helper.TraceMessage(InfoClass.Texts[nFailedInfo], str_install_dir);
                    }
                    else
                    {
                        var flavour = Model.InstallerInfo.Flavour;
                        nFailedInfo = TEST_GEN_IS_X64_INSTALL_DIR_IN_PROG_FILES_INFO.IS_BAD_PROG_FILES_DIR_UPDATE;
                        // The support name and phone number are read from the installer's flavour
                        // to fill {1} and {2}.
                        strFailMsg = helper.TraceMessage(InfoClass.Texts[nFailedInfo], str_install_dir, flavour.BrarozoSupport, flavour.SupportPhone);
                    }

                    // The failure records both the negative code and the formatted message.
                    helper.SetFinalStatusFailed(nFailedInfo, strFailMsg);

                }
                else
                {
                    helper.TraceMessage("The install directory passed this location check.");
                }
            }
            else
            {
                // No failure status is set on a 32-bit OS.
                helper.TraceMessage("Detected x32-bit OS...skipping test.");
            }

            //
            // Certain checks indicate no need to display a UI response - only continue down
            // these checks in such an event.
            if (helper.CanContinue)
            {
                // The OK status is set only when the helper reports that it can continue; that
                // state belongs to the helper and is not set here.
                helper.TraceMessage("The Install Directory location is valid [{0}]", str_install_dir);
                helper.SetFinalStatusOK();
            }

        }

        #endregion




    }
}
