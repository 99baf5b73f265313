/*
 * Health check TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE: reads the customer reference and
 * company name from the user config file the last installation left in the install directory and
 * copies them into the current user config file; fails when the file is missing or unreadable or
 * holds no customer reference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Xml;
using System.Xml.Linq;

using Brarozo.GenHealthCheck.XmlSchema.Quavito.v1_0;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE";

        /// <summary>
        /// Must match BespokeGlobal.Files.PTPAPP_CONFIG_XML_FILE, which this assembly cannot
        /// reference.
        /// </summary>
        public const string APP_CONFIG_XML_FILE = "ptp_userconfig.xml";

        /// <summary>What the user config file holds when no reference was given.</summary>
        public const string UNSET_CUSTOMER_REFERENCE = "????-??";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        /// <summary>
        /// Each code is also the key of its message in Texts.
        /// </summary>
        public static int APP_CONFIG_FILE_MISSING = -110;
        public static int APP_CONFIG_FILE_UNREADABLE = -111;
        public static int CUSTOMER_REFERENCE_MISSING = -112;

        public override void LoadTextDictionary()
        {
            // {0} is the file, {1} the reason.
            Texts = new Dictionary<int, string>
            {
                { 10, "Read the customer reference" },
                { 11, "Reads the customer reference from the installed application's configuration file." },

                { APP_CONFIG_FILE_MISSING, "The application configuration file [{0}] does not exist.\n\nThe existing installation may be incomplete; please contact support." },
                { APP_CONFIG_FILE_UNREADABLE, "The application configuration file [{0}] could not be read:\n{1}" },
                { CUSTOMER_REFERENCE_MISSING, "The application configuration file [{0}] holds no customer reference.\n\nPlease contact support for your customer reference." },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_CanReadCustRefFromAppConfigFile : TestBuilder
    {
        [ImportingConstructor]
        public Builder_CanReadCustRefFromAppConfigFile(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO())
        {
            Test.CurrentTestRun.ExecuteTestHandler += this.CanReadCustRefFromAppConfigFile;
        }

        public override ITestBuilder Clone()
        {
            return new Builder_CanReadCustRefFromAppConfigFile(Model);
        }

        public void CanReadCustRefFromAppConfigFile(object sender, ExecuteTestEventArgs e)
        {
            SafeTestActionWithoutRegistry("CanReadCustRefFromAppConfigFile", e, helper =>
            {
                helper.SetInProgress();

                // The model's own user config object: on success the check writes into it, so
                // other code that reads the model sees the new values.
                var userConfig = Model.ActiveInstall.UserConfigFile;
                // A null InstallDir makes Path.Combine throw, ending in RunSafely with code -1; an
                // empty one gives the bare file name, resolved against the working directory.
                string file = Path.Combine(userConfig.InstallDir, TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.APP_CONFIG_XML_FILE);
                helper.TraceMessage("Application configuration file: [{0}]", file);

                // File.Exists also gives false when the path is invalid or cannot be accessed, so
                // those cases are reported as missing.
                if (!File.Exists(file))
                {
                    int code = TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.APP_CONFIG_FILE_MISSING;
                    helper.SetFinalStatusFailed(code, helper.TraceMessage(InfoClass.Texts[code], file));
                    return;
                }

                XElement customer;
                try
                {
                    // Load errors are sorted by the filter below: bad XML, I/O and access errors
                    // become APP_CONFIG_FILE_UNREADABLE, and anything else goes to RunSafely.
                    var root = XDocument.Load(file).Root;
                    // Names are compared as XName, namespace included, so a root of another name
                    // or namespace, or a missing installer element, leaves customer null and ends
                    // as a missing reference rather than an unreadable file.
                    var installer = root.Name == XInstallerNames.ROOT_NODE ? root.Element(XInstallerNames.INSTALLER_NODE) : null;
                    customer = installer == null ? null : installer.Element(XInstallerNames.CUSTOMER_NODE);
                }
                catch (Exception ex) when (ex is XmlException || ex is IOException || ex is UnauthorizedAccessException)
                {
                    int code = TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.APP_CONFIG_FILE_UNREADABLE;
                    helper.SetFinalStatusFailed(code, helper.TraceMessage(InfoClass.Texts[code], file, ex.Message));
                    return;
                }

                // The explicit string cast of a missing attribute gives null.
                string reference = customer == null ? null : (string)customer.Attribute(XInstallerNames.COMPANY_REF);
                // A blank value and the placeholder written when no reference was given both count
                // as missing.
                if (string.IsNullOrWhiteSpace(reference) || reference == TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.UNSET_CUSTOMER_REFERENCE)
                {
                    int code = TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.CUSTOMER_REFERENCE_MISSING;
                    helper.SetFinalStatusFailed(code, helper.TraceMessage(InfoClass.Texts[code], file));
                    return;
                }

                // Trimmed before storing, so " AB12-34 " is stored as "AB12-34".
                userConfig.CustomerReference = reference.Trim();
                // A missing company attribute keeps the current name, but an empty one replaces it
                // with "".
                userConfig.CompanyName = (string)customer.Attribute(XInstallerNames.COMPANY_NAME) ?? userConfig.CompanyName;
                helper.TraceMessage("Customer reference [{0}], company [{1}]", userConfig.CustomerReference, userConfig.CompanyName);
                helper.SetFinalStatusOK();
            }, Model.IsInUIMode);
        }
    }
}
