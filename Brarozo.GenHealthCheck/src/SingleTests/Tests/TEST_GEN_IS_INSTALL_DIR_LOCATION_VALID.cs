/*
 * Health check TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID: fails when the install directory of the user
 * config file is blank, is refused by ValidatePath, or is not rooted (neither a drive-letter path
 * such as C:\Tax Assistant nor one starting with a slash).
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Text;

using Brarozo.IfxLite;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    /// <summary>
    /// Holds the name, the three failure codes and their messages.
    /// </summary>
    public class TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        /// <summary>
        /// Each of the three codes is also the key of its message in `Texts`.
        /// </summary>
        public static int INSTALL_DIR_BLANK = -80;
        public static int INSTALL_DIR_INVALID = -81;
        public static int INSTALL_DIR_NOT_ROOTED = -82;

        /// <summary>
        /// The messages share the same arguments; only `INSTALL_DIR_INVALID` shows {1}.
        /// </summary>
        public override void LoadTextDictionary()
        {
            // {0} is the install directory, {1} the reasons ValidatePath gives.
            Texts = new Dictionary<int, string>
            {
                { 10, "Is the installation directory valid?" },
                { 11, "Checks that the installation directory is a valid, rooted folder path." },

                { INSTALL_DIR_BLANK, "No install directory has been chosen.\n\nPlease choose an install directory, e.g. C:\\Tax Assistant\\" },
                { INSTALL_DIR_INVALID, "Install Directory: [{0}]\n\nThe install directory is not a valid folder path:\n{1}" },
                { INSTALL_DIR_NOT_ROOTED, "Install Directory: [{0}]\n\nThe install directory must be a full path starting with a drive, e.g. C:\\Tax Assistant\\" },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_IsInstallDirLocationValid : TestBuilder
    {
        [ImportingConstructor]
        public Builder_IsInstallDirLocationValid(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO())
        {
            // Ties the check to the current test run's execute event.
            Test.CurrentTestRun.ExecuteTestHandler += this.IsInstallDirLocationValid;
        }

        public override ITestBuilder Clone()
        {
            // A new builder from the same `Model`, with its own subscription.
            return new Builder_IsInstallDirLocationValid(Model);
        }

        public void IsInstallDirLocationValid(object sender, ExecuteTestEventArgs e)
        {
            // The path comes from the active install's user config, not from the registry.
            SafeTestActionWithoutRegistry("IsInstallDirLocationValid", e, helper =>
            {
                helper.SetInProgress();

                string dir = Model.ActiveInstall.UserConfigFile.InstallDir;
                helper.TraceMessage("Install Directory: [{0}]", dir);

                // Goes to `ValidatePath` and is passed as {1} to whichever message is chosen.
                var errors = new StringBuilder();
                // Starts false, so the path counts as valid only if `ValidatePath` sets it to
                // true.
                bool isValid = false;
                // 0 means valid. The if-chain below stops at the first problem, so only one code
                // is ever reported.
                int code = 0;
                if (string.IsNullOrWhiteSpace(dir))
                {
                    code = TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO.INSTALL_DIR_BLANK;
                }
                else
                {
                    // An extension method from `Brarozo.IfxLite`; its verdict comes back through
                    // `ref isValid`.
                    dir.ValidatePath(errors, ref isValid);
                    if (!isValid)
                    {
                        code = TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO.INSTALL_DIR_INVALID;
                    }
                    else if (!IsRooted(dir))
                    {
                        code = TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO.INSTALL_DIR_NOT_ROOTED;
                    }
                }

                if (code == 0)
                {
                    helper.TraceMessage("The install directory is valid.");
                    helper.SetFinalStatusOK();
                }
                else
                {
                    // Fills the chosen message with the directory and the `errors` builder before
                    // failing with that code.
                    helper.SetFinalStatusFailed(code, helper.TraceMessage(InfoClass.Texts[code], dir, errors));
                }
            }, Model.IsInUIMode);
        }

        /// <summary>
        /// True for a drive-letter path such as C:\x and for one starting with '\' or '/';
        /// Path.IsPathRooted knows drive letters only on Windows.
        /// </summary>
        static bool IsRooted(string dir)
        {
            // `dir[0]` is safe because blank directories never reach this method. Examples are
            // "\\server\share" and "/opt/app".
            if (dir[0] == '\\' || dir[0] == '/')
            {
                return true;
            }
            // "C:\Tax Assistant" and "d:/x" are true. "C:Tax" is false (no separator) and "1:\x"
            // is false (not a letter).
            return dir.Length >= 3 && char.IsLetter(dir[0]) && dir[1] == ':' && (dir[2] == '\\' || dir[2] == '/');
        }
    }
}
