/*
 * The wizard's sequence as the program composes it: an upgrade walked to the summary, check-only
 * mode, and the branches the steps rest on. The window's walk of a new install is in UiViewModelTests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

using Microsoft.Win32;
using Xunit;

using Brarozo.GenHealthCheck.Model;
using Brarozo.GenHealthCheck.Sequence;
using Brarozo.GenHealthCheck.Sequence.Framework;
using Brarozo.GenHealthCheck.SingleTests.Tests;

namespace Brarozo.GenHealthCheck.Tests
{
    public class SequenceTests : IDisposable
    {
        /// <summary>
        /// The installer script is resolved from the test binaries' folder, four levels up.
        /// GetFullPath collapses the ".." parts so /INSTALLER receives an absolute path.
        /// </summary>
        public static readonly string Installer = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/installer/stand_in_installer.sh"));
        /// <summary>
        /// This argument points the program at the shipped configuration. The other test classes
        /// use it too.
        /// </summary>
        public static readonly string Config = "/PIHC_CONFIG=" + Composition.ShippedConfig;

        /// <summary>
        /// Each instance has its own temporary folder, created in the constructor and deleted
        /// recursively in Dispose.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "pihc_tests_" + Guid.NewGuid().ToString("N"));

        public SequenceTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>Runs the walk with Windows XP facts in the registry, removed afterwards.</summary>
        public static void OnAnExpiredSystem(Action walk)
        {
            string osKey = TEST_GEN_IS_VALID_OS_INFO.WINDOWS_VERSION_KEY;
            // The OS key must be absent beforehand, so the values written here are the only ones
            // and can be removed afterwards.
            Assert.Null(Registry.LocalMachine.OpenSubKey(osKey));
            // RegistryInput takes name-value pairs after the key. The using block disposes it once
            // the walk returns, even if the walk throws.
            using (new HealthCheckTests.RegistryInput(Registry.LocalMachine, osKey, "ProductName", "Microsoft Windows XP", "CurrentVersion", "5.1"))
            {
                walk();
            }
        }

        static string[] StepKeys(IMasterModel master)
        {
            // Flattens the steps of every phase, in order, into their keys, so a test can check
            // which steps the sequence left out.
            return master.SequenceModel.Sequence.Phases.SelectMany(p => p.Steps).Select(s => s.Key).ToArray();
        }

        [Fact]
        public void AnUpgradeFoundThroughTheRegistrySkipsTheNewInstallSteps()
        {
            var app = Path.Combine(_dir, "app");
            Directory.CreateDirectory(app);
            // Copying the assembly that holds GenHealthCheckException gives the folder an
            // executable with a real file version. That version appears in the summary text.
            File.Copy(typeof(GenHealthCheckException).Assembly.Location, Path.Combine(app, "Folder.exe"));
            var version = FileVersionInfo.GetVersionInfo(Path.Combine(app, "Folder.exe")).FileVersion;
            // Writes a minimal user config into the app folder. The customer reference read later
            // comes from here.
            new XDocument(new XElement("pihc_user_config", new XElement("installer",
                new XElement("customer", new XAttribute("company_name", "Old Company"), new XAttribute("company_ref", "9876-54")))))
                .Save(Path.Combine(app, "ptp_userconfig.xml"));
            IMasterModel master;
            // The registry value points at the app folder with a trailing backslash. Loading and
            // walking happen inside the using block, so the value exists while the install is
            // detected.
            using (new HealthCheckTests.RegistryInput(Registry.CurrentUser, HealthCheckTests.DRM_KEY, "Folder", app + "\\"))
            {
                master = Composition.Load(Config, "/INSTALLER=" + Installer);
                Composition.Walk(master, SequenceItemIDs.STEP_FINAL_SUMMARY);
            }

            var userConfig = master.HealthModel.ActiveInstall.UserConfigFile;
            Assert.Equal(InstallTypeActions.Upgrade, master.HealthModel.ActiveInstall.InstallTypeAction);
            // The folder is compared without the trailing backslash it had in the registry.
            Assert.Equal(app, userConfig.InstallDir);
            Assert.Equal("9876-54", userConfig.CustomerReference);
            // The file version string is run through Version before it is formatted into the
            // expected summary text.
            Assert.Equal(string.Format("Upgrade installation of Quavito Cloud Suite v5.0.0.0 from existing {0} version", new Version(version)),
                         ((IStep_FinalSummary)master.SequenceModel.Sequence.CurrentStep).ActionSummaryText);
            // An upgrade leaves out the customer details, install directory and operating system
            // validation steps.
            Assert.DoesNotContain(SequenceItemIDs.STEP_CUSTOMER_DETAILS, StepKeys(master));
            Assert.DoesNotContain(SequenceItemIDs.STEP_INSTALL_DIRECTORY, StepKeys(master));
            Assert.DoesNotContain(SequenceItemIDs.STEP_OPERATING_SYSTEM_VALIDATION, StepKeys(master));
        }

        [Fact]
        public void CheckOnlyModeShowsNoOperatingSystemWarningAndEndsAtTheSummary()
        {
            // The walk runs with Windows XP values in the registry. The missing validation step
            // then shows that check-only mode skips it even on that system.
            OnAnExpiredSystem(WalkInCheckOnlyMode);
        }

        static void WalkInCheckOnlyMode()
        {
            // No /INSTALLER argument is given. The welcome text and the missing run-installer step
            // show this to be check-only mode.
            var master = Composition.Load(Config);
            var sequence = master.SequenceModel.Sequence;
            Assert.Equal("Welcome to the Quavito Cloud Suite version 5.0 pre-installer check.", ((StepBase_Welcome)sequence.CurrentStep).WelcomeMessage1);

            Composition.Walk(master, SequenceItemIDs.STEP_FINAL_SUMMARY);
            // In check-only mode the summary cannot continue, and GoNext leaves the summary as the
            // current step.
            Assert.False(sequence.CurrentStep.CanContinue);
            sequence.GoNext();
            Assert.Equal(SequenceItemIDs.STEP_FINAL_SUMMARY, sequence.CurrentStep.Key);
            Assert.DoesNotContain(SequenceItemIDs.STEP_OPERATING_SYSTEM_VALIDATION, StepKeys(master));
            Assert.DoesNotContain(SequenceItemIDs.STEP_RUN_INSTALLER, StepKeys(master));
            Assert.DoesNotContain(SequenceItemIDs.STEP_CUSTOMER_DETAILS, StepKeys(master));
        }

        [Fact]
        public void NextIsBlockedByAnUnagreedLicenceAndByAFailedAbortCheck()
        {
            var master = Composition.Load(Config, "/INSTALLER=" + Installer);
            var sequence = master.SequenceModel.Sequence;
            Composition.Walk(master, SequenceItemIDs.STEP_LICENCE_AGREEMENT);
            var licence = (IStep_LicenceAgreement)sequence.CurrentStep;
            // The licence text is RTF, as its header shows.
            Assert.StartsWith(@"{\rtf1", licence.LicenceTextRTF);
            // Without agreement, GoNext keeps the same step instance current.
            sequence.GoNext();
            Assert.Same(licence, sequence.CurrentStep);

            // Sends web requests through an unreachable local port, so the last test of the
            // install-specific scan fails. That failure stops the scan from continuing.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            Composition.Walk(master, SequenceItemIDs.STEP_INSTALL_SPECIFIC_SCAN);
            var scan = (StepBase_WithTests)sequence.CurrentStep;
            Assert.Equal(TestStatus.Fail, scan.Tests.Last().CurrentTestRun.Status);
            Assert.False(scan.CanContinue);
            sequence.GoNext();
            Assert.Same(scan, sequence.CurrentStep);
        }
    }
}
