/*
 * The results of a run: the packer that puts the run's tests into the flavour's report document
 * and saves it, and the reporter base that turns a live run, a saved tests file, or a saved tests
 * file with a saved user config file into plain HTML.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Caliburn.Micro;

using Brarozo.GenHealthCheck.Model;
using Brarozo.GenHealthCheck.XmlSchema.Quavito.v1_0;

namespace Brarozo.GenHealthCheck.Xml
{
    /// <summary>
    /// The packer writes these names and `ToHtml` reads them back, so a saved tests file and a live
    /// run share one layout.
    /// </summary>
    public static class XReportNames
    {
        public static readonly XName TESTS_NODE = "tests";
        public static readonly XName FLAVOUR = "flavour";
        public static readonly XName TIMESTAMP = "timestamp";
        public static readonly XName TEST_NODE = "test";
        public static readonly XName ID = "id";
        public static readonly XName TITLE = "title";
        public static readonly XName STATUS = "status";
        public static readonly XName ERROR_CODE = "error_code";
        public static readonly XName ERROR_TEXT_NODE = "error_text";
        public static readonly XName TRACE_NODE = "trace";
    }

    /// <summary>
    /// `TestReporterBase` has members with these signatures but does not declare this interface
    /// itself.
    /// </summary>
    public interface ITestReporter
    {
        XDocument CreateEmptyTestReportDocument();
        string ReportAllToHtml(IMasterModel model);
        string LoadedTestsReportFromFileToHtml(IMasterModel model, string inputPath);
        string LoadedTestsReportFromFileToHtml(IMasterModel model, string inputPath, string confPath);
    }

    /// <summary>
    /// `Shared`: the container hands out one packer.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class TestReportPacker
    {
        static readonly ILog _log = LogManager.GetLog(typeof(TestReportPacker));
        /// <summary>
        /// Supplies the empty document whose root receives the tests.
        /// </summary>
        readonly ITestReporter _reporter;

        [ImportingConstructor]
        public TestReportPacker(ITestReporter reporter)
        {
            _reporter = reporter;
        }

        /// <summary>
        /// The tests of the run, in sequence order, in the document the reporter starts.
        /// </summary>
        public XDocument GetRawTestsXmlDocument(IMasterModel model)
        {
            // The reporter's root carries the flavour and timestamp; each test becomes one child
            // of it.
            var doc = _reporter.CreateEmptyTestReportDocument();
            // `AllTests` order becomes document order, and so the row order of the HTML table.
            foreach (var test in model.SequenceModel.AllTests)
            {
                var run = test.CurrentTestRun;
                // Status and error code are written as text attributes. A null error text becomes
                // an empty element.
                doc.Root.Add(new XElement(XReportNames.TEST_NODE,
                    new XAttribute(XReportNames.ID, test.Id.Key),
                    new XAttribute(XReportNames.TITLE, test.Title),
                    new XAttribute(XReportNames.STATUS, run.Status),
                    new XAttribute(XReportNames.ERROR_CODE, run.ErrorCode),
                    new XElement(XReportNames.ERROR_TEXT_NODE, run.ErrorText ?? string.Empty),
                    new XElement(XReportNames.TRACE_NODE, run.Trace)));
            }
            return doc;
        }

        /// <summary>
        /// Saves the run's tests to a time-stamped file in the user's documents folder and
        /// returns its path.
        /// </summary>
        public string CopyTestsToXmlFile(IMasterModel model)
        {
            // The name carries the local time to the second, in yyyyMMdd_HHmmss form.
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                                    string.Format("PIHC_TestResults_{0:yyyyMMdd_HHmmss}.xml", DateTime.Now));
            // `XDocument.Save` replaces any file already at that path.
            GetRawTestsXmlDocument(model).Save(file);
            _log.Info("Test results saved to [{0}]", file);
            return file;
        }
    }

    public abstract class TestReporterBase
    {
        /// <summary>
        /// A subclass's override can call the overload below with its flavour name.
        /// </summary>
        public abstract XDocument CreateEmptyTestReportDocument();

        /// <summary>
        /// `DateTime.Now` is stored through `XAttribute`, which writes it in XML date-time form;
        /// `ToHtml` shows that text as it stands.
        /// </summary>
        public XDocument CreateEmptyTestReportDocument(string flavourType)
        {
            return new XDocument(new XElement(XReportNames.TESTS_NODE,
                new XAttribute(XReportNames.FLAVOUR, flavourType),
                new XAttribute(XReportNames.TIMESTAMP, DateTime.Now)));
        }

        /// <summary>
        /// Goes through the model's packer, which in turn asks the reporter for the empty document.
        /// </summary>
        public string ReportAllToHtml(IMasterModel model)
        {
            return ToHtml(model.TestReportPacker.GetRawTestsXmlDocument(model).Root, null);
        }

        /// <summary>
        /// Reads a file in the layout `CopyTestsToXmlFile` writes.
        /// </summary>
        public string LoadedTestsReportFromFileToHtml(IMasterModel model, string inputPath)
        {
            return ToHtml(XDocument.Load(inputPath).Root, null);
        }

        public string LoadedTestsReportFromFileToHtml(IMasterModel model, string inputPath, string confPath)
        {
            // When the config root has no installer element, `Element` returns null and the
            // details table is left out.
            return ToHtml(XDocument.Load(inputPath).Root, XDocument.Load(confPath).Root.Element(XInstallerNames.INSTALLER_NODE));
        }

        /// <summary>
        /// A page with the install folder and customer of the user config, when given, and a
        /// table of the tests.
        /// </summary>
        static string ToHtml(XElement tests, XElement installer)
        {
            // Casting a missing attribute to string gives null, which `string.Format` prints as
            // empty.
            var body = new XElement("body",
                new XElement("h1", string.Format("Pre-Installer Health Check: {0}", (string)tests.Attribute(XReportNames.FLAVOUR))),
                new XElement("p", string.Format("Run at {0}", (string)tests.Attribute(XReportNames.TIMESTAMP))));
            if (installer != null)
            {
                var customer = installer.Element(XInstallerNames.CUSTOMER_NODE);
                body.Add(new XElement("table",
                    Row("td", "Install directory", (string)installer.Attribute(XInstallerNames.INSTALL_DIR)),
                    Row("td", "Company name", (string)customer.Attribute(XInstallerNames.COMPANY_NAME)),
                    Row("td", "Customer reference", (string)customer.Attribute(XInstallerNames.COMPANY_REF))));
            }
            // A header row comes first, then one row per test element. Details joins the error
            // text and the trace; a null part simply adds nothing.
            body.Add(new XElement("table",
                Row("th", "Test", "Status", "Error code", "Details"),
                tests.Elements(XReportNames.TEST_NODE).Select(t => Row("td",
                    (string)t.Attribute(XReportNames.TITLE),
                    (string)t.Attribute(XReportNames.STATUS),
                    (string)t.Attribute(XReportNames.ERROR_CODE),
                    (string)t.Element(XReportNames.ERROR_TEXT_NODE) + (string)t.Element(XReportNames.TRACE_NODE)))));
            // `XElement.ToString` escapes text, so a '<' in a trace appears as "&lt;" in the page
            // source.
            return new XElement("html", new XElement("head", new XElement("title", "Pre-Installer Health Check")), body).ToString();
        }

        static XElement Row(string cell, params string[] values)
        {
            // Each value becomes one cell of the given tag, `th` or `td`; a null value gives an
            // empty cell.
            return new XElement("tr", values.Select(v => new XElement(cell, v)));
        }
    }
}
