/*
 * Writes the user's install settings, the loaded installer configuration and the current test
 * results into one XML document and saves it. SerializeToFile builds a root element stamped with
 * the local time and adds an installer element that carries the install directory and the customer
 * details. It then appends the raw config element held on the installer info and, when one exists,
 * the root of the packed tests document. Writing to disk is left to SaveConfigToDiskWithWatchers
 * in the base class.
 */
using System;
using System.ComponentModel.Composition;
using System.Text;
using System.Xml.Linq;

using Brarozo.GenHealthCheck.Model;
using Brarozo.GenHealthCheck.XmlSchema;
using Brarozo.GenHealthCheck.XmlSchema.Quavito.v1_0;
using Brarozo.Generic.Flavour;

namespace Brarozo.GenHealthCheck.Quavito
{
    /// <summary>
    /// The user configuration file for the Quavito installation.
    /// </summary>
    [Export(typeof(IPIHCUserConfigFile)), PartCreationPolicy(CreationPolicy.Shared)]
    internal class DRMPIHCUserConfigFile : PIHCUserConfigFileBase, IDRMUserConfigFile, IPIHCUserConfigFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DRMPIHCUserConfigFile"/> class.
        /// </summary>
        /// <param name="xmlSchemaHelper">The XML schema helper.</param>
        [ImportingConstructor]
        public DRMPIHCUserConfigFile(IXmlSchemaHelper xmlSchemaHelper)
            : base(xmlSchemaHelper, FlavourInfo.Quavito.FlavourType)
        {
            // Both values start empty rather than null, so serialization falls back to its
            // placeholder values until a caller sets them.
            CompanyName = string.Empty;
            CustomerReference = string.Empty;
        }

        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Serializes the configuration to file.
        /// </summary>
        /// <param name="pathToFile">The path to file.</param>
        /// <param name="model">The model.</param>
        /// <param name="errors">The errors.</param>
        /// <returns>true if saved</returns>
        public override bool SerializeToFile(string pathToFile, IMasterModel model, StringBuilder errors)
        {
            XDocument doc = new XDocument(
                new XDeclaration("1.0", "UTF-8", "yes"),
                new XElement(XInstallerNames.ROOT_NODE,
                    new XAttribute(XInstallerNames.ROOT_TIMESTAMP, DateTime.Now)
                    )
                );

            // Null and empty values are treated the same: an unset company name is written as
            // "Unregistered" and an unset reference as "????-??".
            XElement installer = new XElement(XInstallerNames.INSTALLER_NODE,
                new XAttribute(XInstallerNames.INSTALL_DIR, InstallDir),
                new XElement(XInstallerNames.CUSTOMER_NODE,
                    new XAttribute(XInstallerNames.COMPANY_NAME, string.IsNullOrEmpty(CompanyName) ? "Unregistered" : CompanyName),
                    new XAttribute(XInstallerNames.COMPANY_REF, string.IsNullOrEmpty(CustomerReference) ? "????-??" : CustomerReference)
                    )
                );

            doc.Root.Add(installer);
            // This is the config element that LoadXml stores in RawConfigDoc, so the saved file
            // carries the installer settings exactly as they were read.
            doc.Root.Add(model.HealthModel.InstallerInfo.RawConfigDoc);

            var testsDoc = model.TestReportPacker.GetRawTestsXmlDocument(model);
            // The tests section is optional; when the packer returns null the file is saved
            // without it.
            if (testsDoc != null)
            {
                doc.Root.Add(testsDoc.Root);
            }

            // The result and any error text come from the base save routine; this method adds no
            // checks of its own.
            return SaveConfigToDiskWithWatchers(pathToFile, doc.ToString(), model, errors);
        }
    }
}
