/*
 * Defines the XML names used in health-check reports, together with the test reporter for this
 * flavour, which is exported through MEF. XReport builds element names in a single namespace and
 * groups them in nested classes with the plain attribute-name strings for the internal data node
 * and the active configuration node. DRMTestReporter passes this flavour's type to the base when
 * it creates an empty report document. Its ITestReporter HTML methods forward to the base
 * implementations.
 */
using System.ComponentModel.Composition;
using System.Net.Mail;
using System.Xml.Linq;
using System.Xml.XPath;


using Brarozo.IfxLite;

using Brarozo.GenHealthCheck.Model;
using Brarozo.GenHealthCheck.Xml;
using Brarozo.GenHealthCheck.XmlSchema;
using Brarozo.GenHealthCheck.SingleTests;
using Brarozo.GenHealthCheck.XmlSchema.Quavito.v1_0;
using Brarozo.Generic.Flavour;


namespace Brarozo.GenHealthCheck.Xml.Quavito
{
    internal static class XReport
    {

        /// <summary>
        /// The static constructor assigns NS before any member of XReport is first used, so every
        /// element name built below carries that namespace.
        /// </summary>
        internal static XNamespace NS;
        static XReport()
        {
            NS = "http://www.schemas-vendor.example/schemas/quavito_healthcheck";
        }


        internal static class XInternalData
        {
            /// <summary>
            /// A new XName is built on every access by combining NS with the local name.
            /// </summary>
            internal static XName INTERNAL_DATA_NODE
            {
                get
                {
                    return NS + "internal_data";
                }
            }
            /// <summary>
            /// Attribute names are plain strings with no namespace, unlike the element names in
            /// this class.
            /// </summary>
            internal static string INTERNAL_FLAVOUR = "flavour";
            internal static string INTERNAL_INSTALLER_VERSION = "installer_version";
            internal static string INTERNAL_MAJOR_VERSION_TEXT = "major_version_text";
            internal static string INTERNAL_INSTALLER_RELEASE_TEXT = "installer_release_text";
            internal static string INTERNAL_CAN_CLEAN_INSTALL = "can_clean_install";
            internal static string INTERNAL_MIN_SUPPORTED_VERSION = "min_supported_version";
        }

        internal static class XActive
        {
            /// <summary>
            /// Built the same way as INTERNAL_DATA_NODE, in the same namespace.
            /// </summary>
            internal static XName ACTIVE_CFG_NODE
            {
                get
                {
                    return NS + "active_cfg";
                }
            }

            internal static string ACTIVE_DETECTED_STATE = "detected_state";

            internal static string ACTIVE_COMPANY_NAME = "company_name";
            internal static string ACTIVE_COMPANY_REF = "company_ref";
            internal static string ACTIVE_INSTALL_DIR = "install_dir";
            internal static string ACTIVE_IS_STANDALONE = "is_standalone";
            internal static string ACTIVE_ACTION_SUMMARY_TEXT = "action_summary_text";
            internal static string ACTIVE_INSTALL_TYPE_ACTION = "install_type_action";


        }


    }

    /// <summary>
    /// Class DRMTestReporter
    /// </summary>
    [Export(typeof(ITestReporter)), PartCreationPolicy(CreationPolicy.Shared)]
    public class DRMTestReporter : TestReporterBase, ITestReporter
    {

        /// <summary>
        /// Creates an empty test report document.
        /// </summary>
        /// <returns></returns>
        public override XDocument CreateEmptyTestReportDocument()
        {
            // The only flavour-specific step: this flavour's type is passed so the base creates an
            // empty document for this edition.
            return base.CreateEmptyTestReportDocument(FlavourInfo.Quavito.FlavourType);
        }




        /// <summary>
        /// Explicit interface implementation, so calls made through ITestReporter reach the base
        /// report code unchanged.
        /// </summary>
        string ITestReporter.ReportAllToHtml(IMasterModel model)
        {
            return base.ReportAllToHtml(model);
        }


        string ITestReporter.LoadedTestsReportFromFileToHtml(IMasterModel model, string inputPath)
        {
            return base.LoadedTestsReportFromFileToHtml(model, inputPath);
        }
        /// <summary>
        /// Overload that also passes confPath on to the base unchanged.
        /// </summary>
        string ITestReporter.LoadedTestsReportFromFileToHtml(IMasterModel model, string inputPath, string confPath)
        {
            return base.LoadedTestsReportFromFileToHtml(model, inputPath, confPath);
        }
    }

}
