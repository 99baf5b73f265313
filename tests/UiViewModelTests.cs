/*
 * The window's view models on the composed program, built under Mono: the title, the install
 * folder screen, the summary, and the master view walked through every screen of a new install
 * to the stand-in installer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

using Caliburn.Micro;
using Xunit;

using Brarozo.GenHealthCheck.Model;
using Brarozo.GenHealthCheck.Sequence;
using Brarozo.GenHealthCheck.UI.Common.Flows;
using Brarozo.GenHealthCheck.UI.Framework;
using Brarozo.GenHealthCheck.UI.ViewModels;
using Brarozo.GenHealthCheck.UI.ViewModels.Steps;

namespace Brarozo.GenHealthCheck.Tests
{
    public class UiViewModelTests
    {
        /// <summary>
        /// The shipped-config argument, as in SequenceTests.
        /// </summary>
        static readonly string Config = "/PIHC_CONFIG=" + Composition.ShippedConfig;

        /// <summary>Counts the navigation rechecks the screens ask for.</summary>
        class RecheckCounter : IHandle<AppUIActionMsg>
        {
            public int Count;

            /// <summary>
            /// Only messages whose Action is RecheckNavStatus raise Count. Other actions are
            /// ignored.
            /// </summary>
            public void Handle(AppUIActionMsg message)
            {
                if (message.Action == AppUIAction.RecheckNavStatus)
                {
                    Count++;
                }
            }
        }

        static RecheckCounter SubscribeCounter()
        {
            var counter = new RecheckCounter();
            // Subscribing through the IoC event aggregator lets the counter receive the messages
            // the screens publish. The test then reads Count from the returned counter.
            IoC.Get<IEventAggregator>().Subscribe(counter);
            return counter;
        }

        static IMasterModel LoadAt(string stepKey, params string[] args)
        {
            // The shipped config comes first, then any extra arguments. The master is returned
            // positioned at stepKey.
            var master = Composition.Load(new[] { Config }.Concat(args).ToArray());
            Composition.Walk(master, stepKey);
            return master;
        }

        [Fact]
        public void TheTitleIsFixedUntilLoadedThenNamesProductVersionAndRunMode()
        {
            // Composes without loading, so the title can be checked both before and after
            // LoadModels.
            var master = Composition.Compose(Config).GetExportedValue<IMasterModel>();
            var title = new TitleViewModel();
            var changes = new List<string>();
            title.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            Assert.Equal("BRAROZO Install Wizard", title.AppTitle);

            // LoadModels raises AppTitle on the existing view model. With no /INSTALLER argument,
            // the new title names the pre-install check.
            master.LoadModels();
            Assert.Contains("AppTitle", changes);
            Assert.Equal("Quavito Cloud Suite Pre-Install Check for v5.0", title.AppTitle);

            // With /INSTALLER given, a newly created title uses the install-wizard wording
            // instead.
            Composition.Load(Config, "/INSTALLER=x");
            Assert.Equal("Quavito Cloud Suite Install Wizard for v5.0", new TitleViewModel().AppTitle);
        }

        [Fact]
        public void TheInstallFolderIsNormalisedAndOnlyARootedValidPathLetsTheStepContinue()
        {
            var master = LoadAt(SequenceItemIDs.STEP_INSTALL_DIRECTORY);
            var step = (IStep_NewInstallDirectory)master.CurrentStep;
            var userConfig = master.HealthModel.ActiveInstall.UserConfigFile;
            // The screen wraps the step, and typing into InstallDirectory updates the user
            // config's InstallDir.
            var screen = new StepNewInstallDirectoryViewModel(step);
            var counter = SubscribeCounter();
            Assert.Equal(step.Name, screen.StepLabel);

            // Each case gives the typed text, the stored folder and the validity. " D: " is
            // trimmed, and a bare drive letter becomes D:\Tax Assistant. "E:Apps\" gains a
            // backslash after the colon and loses the trailing one. "Apps" is kept but is not
            // rooted. The pipe keeps "C:\Apps|Old" invalid, while the UNC path is valid.
            var cases = new[]
            {
                new { Typed = " D: ", Stored = @"D:\Tax Assistant", Valid = true },
                new { Typed = "D", Stored = @"D:\Tax Assistant", Valid = true },
                new { Typed = "Apps", Stored = "Apps", Valid = false },
                new { Typed = @"E:Apps\", Stored = @"E:\Apps", Valid = true },
                new { Typed = "", Stored = "", Valid = false },
                new { Typed = @"\\server\share\Apps", Stored = @"\\server\share\Apps", Valid = true },
                new { Typed = @"C:\Apps|Old", Stored = @"C:\Apps|Old", Valid = false },
            };
            foreach (var c in cases)
            {
                screen.InstallDirectory = c.Typed;
                Assert.Equal(c.Stored, userConfig.InstallDir);
                Assert.Equal(c.Valid, screen.HasValidSettings);
                Assert.Equal(c.Valid, step.HasValidSettings);
                Assert.Equal(c.Valid, step.CanContinue);
            }
            // Each assignment publishes exactly one recheck, so the count equals the number of
            // cases.
            Assert.Equal(cases.Length, counter.Count);
        }

        [Fact]
        public void TheSummaryCountsAndListsPassedWarnedFailedAndSkippedChecks()
        {
            var master = LoadAt(SequenceItemIDs.STEP_FINAL_SUMMARY);
            var tests = master.SequenceModel.AllTests.ToList();
            // More than six tests means at least two are left at Pass after the five mixed
            // statuses.
            Assert.True(tests.Count > 6);
            var mix = new[] { TestStatus.Warn, TestStatus.Fail, TestStatus.Skip, TestStatus.Warn, TestStatus.Skip };
            for (int i = 0; i < tests.Count; i++)
            {
                // By index, the statuses are Warn at 0 and 3, Fail at 1 and Skip at 2 and 4, with
                // Pass elsewhere. That gives 2 warnings, 1 failure, 2 skips and Count − 5 passes.
                tests[i].CurrentTestRun.Status = i < mix.Length ? mix[i] : TestStatus.Pass;
            }

            var summary = new StepFinalSummaryViewModel(master.CurrentStep);
            Assert.Equal(tests.Count + " Tests completed.", summary.TestsCompletedText);
            Assert.Equal("Passed " + (tests.Count - mix.Length), summary.TestsPassedText);
            Assert.Equal("Failed 1", summary.TestsFailedText);
            Assert.Equal("Warnings 2", summary.TestsWarningsText);
            Assert.Equal("Skipped 2", summary.TestsSkippedText);
            // Each list keeps the tests' own order.
            Assert.Equal(new[] { tests[0].Title, tests[3].Title }, summary.ListOfWarnings.Select(t => t.Title));
            Assert.Equal(new[] { tests[1].Title }, summary.ListOfFailedTests.Select(t => t.Title));
            Assert.Equal(new[] { tests[2].Title, tests[4].Title }, summary.ListOfSkippedTests.Select(t => t.Title));
            Assert.All(summary.ListOfWarnings, t => Assert.Null(t.Trace));
            Assert.True(summary.HasWarnings && summary.HasFailedTests && summary.HasSkippedTests);
            // No upgrade was found, so the summary reports a new install and shows the user
            // config's folder.
            Assert.True(summary.IsNewInstall);
            Assert.Equal(master.HealthModel.ActiveInstall.UserConfigFile.InstallDir, summary.InstallDir);
            Assert.Equal(((IStep_FinalSummary)master.CurrentStep).ActionSummaryText, summary.ActionSummaryText);
        }

        [Fact]
        public void TheMasterViewLoadsTheModelsShowsEachStepAndFollowsItsNextButton()
        {
            // A unique record path reaches the installer through the PIHC_INSTALLER_RECORD
            // environment variable. The finally block clears the variable and deletes the file.
            var record = Path.Combine(Path.GetTempPath(), "pihc_installer_record_" + Guid.NewGuid().ToString("N") + ".txt");
            Environment.SetEnvironmentVariable("PIHC_INSTALLER_RECORD", record);
            try
            {
                // The Windows XP registry values make the operating system warning screen part of
                // the walk.
                SequenceTests.OnAnExpiredSystem(() => WalkTheWindowToTheInstaller(record));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PIHC_INSTALLER_RECORD", null);
                File.Delete(record);
            }
        }

        /// <summary>
        /// Next is refused, and pressing it stays on the screen, until the input is given; then
        /// the master view is told to recheck and allows it.
        /// </summary>
        static void NextAllowedOnlyAfter(MasterViewModel view, System.Action input)
        {
            // The current screen is kept so the test can check that a refused Next leaves the same
            // instance showing.
            var screen = ((StepActivityViewModel)view.StepActivity).SingleStepView;
            Assert.False(view.CanNext);
            view.Next();
            Assert.Same(screen, ((StepActivityViewModel)view.StepActivity).SingleStepView);

            var changes = new List<string>();
            // The handler is attached after the refused press, so only changes caused by input are
            // recorded. The input must raise CanNext.
            view.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            input();
            Assert.Contains("CanNext", changes);
            Assert.True(view.CanNext);
            view.Next();
        }

        static void WalkTheWindowToTheInstaller(string record)
        {
            // This only composes. Activating the master view is what loads the models, as the
            // first assertion after activation checks.
            var master = Composition.Compose(Config, "/INSTALLER=" + SequenceTests.Installer).GetExportedValue<IMasterModel>();
            var activity = new StepActivityViewModel();
            var view = new MasterViewModel(new TitleViewModel(), activity);
            ((IActivate)view).Activate();

            Assert.True(master.AreModelsLoaded);
            var welcome = Assert.IsType<StepWelcomeViewModel>(activity.SingleStepView);
            Assert.Equal("Welcome to the Quavito Cloud Suite version 5.0 installer.", welcome.WelcomeMessage1);
            Assert.True(view.CanNext);
            Assert.Equal("Next", view.NextStepLabel);

            view.Next();
            var scan = Assert.IsType<StepWithTestsViewModel>(activity.SingleStepView);
            var step = (Sequence.Framework.StepBase_WithTests)master.CurrentStep;
            Assert.Equal(SequenceItemIDs.STEP_INITIAL_SCAN, step.Key);
            // The scan screen mirrors the step's tests, with titles and statuses in the same
            // order.
            Assert.Equal(step.Tests.Select(t => t.Title), scan.Tests.Select(t => t.Title));
            Assert.Equal(step.Tests.Select(t => t.CurrentTestRun.Status), scan.Tests.Select(t => t.Status));

            view.Next();
            var warning = Assert.IsType<StepOperatingSystemValidationViewModel>(activity.SingleStepView);
            Assert.Contains("Windows XP", warning.MessageLine2);
            NextAllowedOnlyAfter(view, () => warning.HasAgreedOperatingSystemWarning = true);

            Assert.IsType<StepWithTestsViewModel>(activity.SingleStepView);
            Assert.Equal(SequenceItemIDs.STEP_SCAN_PC_ENVIRONMENT, master.CurrentStep.Key);
            view.Next();
            var licence = Assert.IsType<StepLicenceAgreementViewModel>(activity.SingleStepView);
            Assert.StartsWith(@"{\rtf", licence.LicenceTextRTF);
            NextAllowedOnlyAfter(view, () => licence.HasAgreedLicence = true);

            var details = Assert.IsType<StepCustomerDetailsViewModel>(activity.SingleStepView);
            details.CompanyName = "Test Company";
            // A company name alone is not enough. The indexer returns the validation message for
            // the named property.
            Assert.False(view.CanNext);
            Assert.Equal("The customer reference is a mandatory field", details["CustomerReference"]);
            details.CustomerReference = "1234-56";
            Assert.True(view.CanNext);
            // A company name of only spaces counts as missing and blocks Next again.
            details.CompanyName = "  ";
            Assert.Equal("The company name is a mandatory field", details["CompanyName"]);
            NextAllowedOnlyAfter(view, () => details.CompanyName = "Test Company");

            var folder = Assert.IsType<StepNewInstallDirectoryViewModel>(activity.SingleStepView);
            // The default folder is "Tax Assistant" on the root of the first fixed drive.
            var defaultDir = Path.Combine(DriveInfo.GetDrives().First(d => d.DriveType == DriveType.Fixed).Name, "Tax Assistant");
            Assert.Equal(defaultDir, folder.InstallDirectory);
            NextAllowedOnlyAfter(view, () => folder.InstallDirectory = @"C:\Apps\Tax Assistant");

            Assert.IsType<StepWithTestsViewModel>(activity.SingleStepView);
            Assert.Equal(SequenceItemIDs.STEP_INSTALL_SPECIFIC_SCAN, master.CurrentStep.Key);
            view.Next();
            var summary = Assert.IsType<StepFinalSummaryViewModel>(activity.SingleStepView);
            Assert.Equal("New installation of Quavito Cloud Suite v5.0.0.0", summary.ActionSummaryText);
            Assert.Equal("Install", view.NextStepLabel);
            Assert.True(view.CanNext);
            // The record does not exist yet, so the installer has not run before Install is
            // pressed.
            Assert.False(File.Exists(record));

            // Install shows the run-installer screen. The test polls every 100 ms, for up to 20
            // seconds, for the record file, then waits another 200 ms before reading it.
            view.Next();
            Assert.IsType<StepRunInstallerViewModel>(activity.SingleStepView);
            var stopwatch = Stopwatch.StartNew();
            while (!File.Exists(record) && stopwatch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(200);
            var recorded = File.ReadAllText(record);
            // The record shows the installer received the temp user config path as its argument,
            // and shows that file's folder, customer details and installer version.
            Assert.Contains("ARGS: " + Path.Combine(Path.GetTempPath(), MasterModel.USER_CONFIG_FILE), recorded);
            Assert.Contains("install_dir=\"C:\\Apps\\Tax Assistant\"", recorded);
            Assert.Contains("company_name=\"Test Company\"", recorded);
            Assert.Contains("company_ref=\"1234-56\"", recorded);
            Assert.Contains("installer_version=\"5.0.0.0\"", recorded);
        }
    }
}
