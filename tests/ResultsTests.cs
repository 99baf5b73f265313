/*
 * What the wizard produces: the saved test results, the HTML reports and the failures of the
 * hand-off to the installer.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using Caliburn.Micro;
using Xunit;

using Brarozo.GenHealthCheck.Model;
using Brarozo.GenHealthCheck.Sequence;
using Brarozo.GenHealthCheck.Xml;

namespace Brarozo.GenHealthCheck.Tests
{
    public class ResultsTests
    {
        [Fact]
        public void SavedResultsAndTheReportsHoldTheRunsTests()
        {
            // Walking to the final summary runs every step, so each test has a status before the
            // results are packed.
            var master = Composition.Load(SequenceTests.Config);
            Composition.Walk(master, SequenceItemIDs.STEP_FINAL_SUMMARY);
            var tests = master.SequenceModel.AllTests.ToList();
            // CopyTestsToXmlFile returns the path of the file it wrote. The finally block deletes
            // that file and conf.
            var results = master.TestReportPacker.CopyTestsToXmlFile(master);
            var conf = Path.Combine(Path.GetTempPath(), "pihc_tests_conf.xml");
            try
            {
                var saved = XDocument.Load(results).Root.Elements("test").ToList();
                // The saved "test" elements must follow the model's test order, and their id and
                // status attributes must match the model's.
                Assert.Equal(tests.Select(t => t.Id.Key), saved.Select(t => (string)t.Attribute("id")));
                Assert.Equal(tests.Select(t => t.CurrentTestRun.Status.ToString()), saved.Select(t => (string)t.Attribute("status")));

                var userConfig = master.HealthModel.ActiveInstall.UserConfigFile;
                userConfig.CompanyName = "Report Company";
                // SerializeToFile returns true when it succeeds. The changed company name makes
                // the report built from this file recognisable.
                Assert.True(userConfig.SerializeToFile(conf, master, new StringBuilder()));

                var reporter = IoC.Get<ITestReporter>();
                // There are three reports: from the live model, from the saved results alone, and
                // from the saved results plus the user config file. Each one must hold every test
                // title in a table cell.
                var live = reporter.ReportAllToHtml(master);
                var loaded = reporter.LoadedTestsReportFromFileToHtml(master, results);
                var withConf = reporter.LoadedTestsReportFromFileToHtml(master, results, conf);
                foreach (var html in new[] { live, loaded, withConf })
                {
                    Assert.All(tests, t => Assert.Contains("<td>" + t.Title + "</td>", html));
                }
                Assert.Contains("<td>Report Company</td>", withConf);
                Assert.Contains("<td>" + userConfig.InstallDir + "</td>", withConf);
                // Only the report that was given the conf file shows the company name.
                Assert.DoesNotContain("Report Company", loaded);
            }
            finally
            {
                File.Delete(results);
                File.Delete(conf);
            }
        }

        [Fact]
        public void AUserConfigThatCannotBeWrittenAndAMissingInstallerAreReported()
        {
            // A directory is placed where the user config file is written in the temp folder, so
            // writing the file fails. File.Delete clears any file left there first, because a file
            // at that path would make CreateDirectory throw.
            var blocked = Path.Combine(Path.GetTempPath(), MasterModel.USER_CONFIG_FILE);
            File.Delete(blocked);
            Directory.CreateDirectory(blocked);
            try
            {
                var master = Composition.Load(SequenceTests.Config, "/INSTALLER=" + SequenceTests.Installer);
                Composition.Walk(master, SequenceItemIDs.STEP_FINAL_SUMMARY);
                // Next from the summary writes the user config. The blocked path makes it throw
                // "could not be written", and the sequence stays on the summary step.
                var ex = Assert.Throws<GenHealthCheckException>(() => master.SequenceModel.Sequence.GoNext());
                Assert.Contains("could not be written", ex.Message);
                Assert.Equal(SequenceItemIDs.STEP_FINAL_SUMMARY, master.SequenceModel.Sequence.CurrentStep.Key);
            }
            finally
            {
                Directory.Delete(blocked);
            }

            // With an installer path that does not exist, the same Next throws "could not be
            // started" instead.
            var missing = Composition.Load(SequenceTests.Config, "/INSTALLER=" + Path.Combine(Path.GetTempPath(), "no_such_installer.exe"));
            Composition.Walk(missing, SequenceItemIDs.STEP_FINAL_SUMMARY);
            var notStarted = Assert.Throws<GenHealthCheckException>(() => missing.SequenceModel.Sequence.GoNext());
            Assert.Contains("could not be started", notStarted.Message);
        }
    }
}
