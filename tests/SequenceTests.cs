/*
 * The wizard's sequence as the program composes it: walks from the welcome step to the end for a
 * new install and an upgrade, and the branches the steps rest on.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;

using Microsoft.Win32;
using Xunit;

using Brarozo.GenHealthCheck.Model;
using Brarozo.GenHealthCheck.Sequence;
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Tests
{
    public class SequenceTests : IDisposable
    {
        const string InstallKey = @"Software\VB and VBA Program Settings\Tax Assistant\Installation";
        const string OsKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public static readonly string Installer = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/installer/stand_in_installer.sh"));
        public static readonly string Config = "/PIHC_CONFIG=" + Composition.ShippedConfig;

        readonly string _dir = Path.Combine(Path.GetTempPath(), "pihc_tests_" + Guid.NewGuid().ToString("N"));
        readonly string _record;

        public SequenceTests()
        {
            Directory.CreateDirectory(_dir);
            _record = Path.Combine(_dir, "installer_record.txt");
            Environment.SetEnvironmentVariable("PIHC_INSTALLER_RECORD", _record);
            Registry.CurrentUser.DeleteSubKeyTree(InstallKey, false);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(InstallKey, false);
            Environment.SetEnvironmentVariable("PIHC_INSTALLER_RECORD", null);
            Directory.Delete(_dir, true);
        }

        static string[] StepKeys(IMasterModel master)
        {
            return master.SequenceModel.Sequence.Phases.SelectMany(p => p.Steps).Select(s => s.Key).ToArray();
        }

        [Fact]
        public void ANewInstallWalksFromWelcomeToTheInstallerStartedWithTheGatheredConfig()
        {
            var master = Composition.Load(Config, "/INSTALLER=" + Installer);
            var sequence = master.SequenceModel.Sequence;
            var userConfig = master.HealthModel.ActiveInstall.UserConfigFile;
            Assert.True(master.AreModelsLoaded);
            Assert.Equal("Welcome to the Quavito Cloud Suite version 5.0 installer.", ((StepBase_Welcome)sequence.CurrentStep).WelcomeMessage1);

            Composition.Walk(master, SequenceItemIDs.STEP_INSTALL_DIRECTORY);
            Assert.Equal(InstallTypeActions.NewInstall, master.HealthModel.ActiveInstall.InstallTypeAction);
            Assert.Equal(Path.Combine(DriveInfo.GetDrives().First(d => d.DriveType == DriveType.Fixed).Name, "Tax Assistant"), userConfig.InstallDir);
            Assert.Equal(userConfig.InstallDir, master.HealthModel.ActiveInstall.DefaultInstallDir);
            userConfig.InstallDir = Path.Combine(_dir, "Tax Assistant");

            Composition.Walk(master, SequenceItemIDs.STEP_FINAL_SUMMARY);
            Assert.Equal("New installation of Quavito Cloud Suite v5.0.0.0", ((IStep_FinalSummary)sequence.CurrentStep).ActionSummaryText);
            Assert.Equal("Install", sequence.CurrentStep.NextStepLabel);
            Assert.False(File.Exists(_record));

            Composition.Walk(master, SequenceItemIDs.STEP_RUN_INSTALLER);
            Assert.Equal(new[] { SequenceItemIDs.STEP_WELCOME, SequenceItemIDs.STEP_INITIAL_SCAN, SequenceItemIDs.STEP_SCAN_PC_ENVIRONMENT,
                                 SequenceItemIDs.STEP_LICENCE_AGREEMENT, SequenceItemIDs.STEP_CUSTOMER_DETAILS, SequenceItemIDs.STEP_INSTALL_DIRECTORY,
                                 SequenceItemIDs.STEP_INSTALL_SPECIFIC_SCAN, SequenceItemIDs.STEP_FINAL_SUMMARY, SequenceItemIDs.STEP_RUN_INSTALLER },
                         StepKeys(master));

            var stopwatch = Stopwatch.StartNew();
            while (!File.Exists(_record) && stopwatch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(200);
            var record = File.ReadAllText(_record);
            Assert.Contains("ARGS: " + Path.Combine(Path.GetTempPath(), MasterModel.USER_CONFIG_FILE), record);
            Assert.Contains("install_dir=\"" + userConfig.InstallDir + "\"", record);
            Assert.Contains("company_name=\"Test Company\"", record);
            Assert.Contains("company_ref=\"1234-56\"", record);
            Assert.Contains("installer_version=\"5.0.0.0\"", record);
        }

        [Fact]
        public void AnUpgradeFoundThroughTheRegistrySkipsTheNewInstallSteps()
        {
            var app = Path.Combine(_dir, "app");
            Directory.CreateDirectory(app);
            File.Copy(typeof(GenHealthCheckException).Assembly.Location, Path.Combine(app, "Folder.exe"));
            var version = FileVersionInfo.GetVersionInfo(Path.Combine(app, "Folder.exe")).FileVersion;
            new XDocument(new XElement("pihc_user_config", new XElement("installer",
                new XElement("customer", new XAttribute("company_name", "Old Company"), new XAttribute("company_ref", "9876-54")))))
                .Save(Path.Combine(app, "ptp_userconfig.xml"));
            using (var key = Registry.CurrentUser.CreateSubKey(InstallKey))
            {
                key.SetValue("Folder", app + "\\");
            }

            var master = Composition.Load(Config, "/INSTALLER=" + Installer);
            Composition.Walk(master, SequenceItemIDs.STEP_FINAL_SUMMARY);

            var userConfig = master.HealthModel.ActiveInstall.UserConfigFile;
            Assert.Equal(InstallTypeActions.Upgrade, master.HealthModel.ActiveInstall.InstallTypeAction);
            Assert.Equal(app, userConfig.InstallDir);
            Assert.Equal("9876-54", userConfig.CustomerReference);
            Assert.Equal(string.Format("Upgrade installation of Quavito Cloud Suite v5.0.0.0 from existing {0} version", new Version(version)),
                         ((IStep_FinalSummary)master.SequenceModel.Sequence.CurrentStep).ActionSummaryText);
            Assert.DoesNotContain(SequenceItemIDs.STEP_CUSTOMER_DETAILS, StepKeys(master));
            Assert.DoesNotContain(SequenceItemIDs.STEP_INSTALL_DIRECTORY, StepKeys(master));
        }

        [Fact]
        public void TheOperatingSystemWarningAppearsOnlyWhenTheInstallerRunsOnAnExpiredSystem()
        {
            Assert.Null(Registry.LocalMachine.OpenSubKey(OsKey));
            using (var key = Registry.LocalMachine.CreateSubKey(OsKey))
            {
                key.SetValue("ProductName", "Microsoft Windows XP");
                key.SetValue("CurrentVersion", "5.1");
            }
            try
            {
                WalkOnAnExpiredSystem();
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(OsKey);
            }
        }

        static void WalkOnAnExpiredSystem()
        {
            var checkOnly = Composition.Load(Config);
            Composition.Walk(checkOnly, SequenceItemIDs.STEP_SCAN_PC_ENVIRONMENT);
            Assert.DoesNotContain(SequenceItemIDs.STEP_OPERATING_SYSTEM_VALIDATION, StepKeys(checkOnly));

            var master = Composition.Load(Config, "/INSTALLER=" + Installer);
            var sequence = master.SequenceModel.Sequence;
            Composition.Walk(master, SequenceItemIDs.STEP_INITIAL_SCAN);
            sequence.GoNext();
            var warning = (IStep_OperatingSystemValidation)sequence.CurrentStep;
            Assert.Contains("Windows XP", warning.MessageLine2);
            sequence.GoNext();
            Assert.Same(warning, sequence.CurrentStep);
            warning.HasAgreedOperatingSystemWarning = true;
            sequence.GoNext();
            Assert.Equal(SequenceItemIDs.STEP_SCAN_PC_ENVIRONMENT, sequence.CurrentStep.Key);
        }

        [Fact]
        public void CheckOnlyModeEndsAtTheSummary()
        {
            var master = Composition.Load(Config);
            var sequence = master.SequenceModel.Sequence;
            Assert.Equal("Welcome to the Quavito Cloud Suite version 5.0 pre-installer check.", ((StepBase_Welcome)sequence.CurrentStep).WelcomeMessage1);

            Composition.Walk(master, SequenceItemIDs.STEP_FINAL_SUMMARY);
            Assert.False(sequence.CurrentStep.CanContinue);
            sequence.GoNext();
            Assert.Equal(SequenceItemIDs.STEP_FINAL_SUMMARY, sequence.CurrentStep.Key);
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
            Assert.StartsWith(@"{\rtf1", licence.LicenceTextRTF);
            sequence.GoNext();
            Assert.Same(licence, sequence.CurrentStep);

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
