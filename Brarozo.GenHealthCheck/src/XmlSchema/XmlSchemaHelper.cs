/*
 * The schemas of the health check's XML files, embedded per flavour, the names of the Quavito
 * v1.0 elements and attributes, and the attribute readers the configuration reader uses.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Brarozo.GenHealthCheck.XmlSchema
{
    /// <summary>
    /// The member name is lowercased into the embedded resource name that GetSchema loads, so PIHC
    /// selects the resource ending in pihc_config.xsd. Renaming a member changes which resource is
    /// looked up.
    /// </summary>
    public enum SchemaType
    {
        PIHC,
    }

    /// <summary>
    /// FlavourType must be set before GetSchema is called, because it forms the folder segment of
    /// the resource name.
    /// </summary>
    public interface IXmlSchemaHelper
    {
        /// <summary>The flavour whose schemas GetSchema returns.</summary>
        string FlavourType { get; set; }
        /// <summary>
        /// Throws GenHealthCheckException instead of returning null when nothing is embedded under
        /// the computed name.
        /// </summary>
        XmlSchemaSet GetSchema(SchemaType schemaType);
    }

    /// <summary>
    /// Shared creation gives one instance per container, so a FlavourType set through one importer
    /// is seen by every other importer of the same container.
    /// </summary>
    [Export(typeof(IXmlSchemaHelper)), PartCreationPolicy(CreationPolicy.Shared)]
    public class XmlSchemaHelper : IXmlSchemaHelper
    {
        public string FlavourType { get; set; }

        /// <summary>
        /// Loads the schema embedded for the current flavour, such as
        /// Brarozo.GenHealthCheck.XmlSchema.Quavito.v1_0.pihc_config.xsd.
        /// </summary>
        public XmlSchemaSet GetSchema(SchemaType schemaType)
        {
            // The version segment is fixed at v1_0, so every flavour needs its schema embedded
            // under that version. Resource names are case-sensitive, so FlavourType must match the
            // folder segment exactly.
            string name = string.Format("Brarozo.GenHealthCheck.XmlSchema.{0}.v1_0.{1}_config.xsd", FlavourType, schemaType.ToString().ToLowerInvariant());
            // GetManifestResourceStream returns null rather than throwing when no resource has
            // that name, which is why the null check below is needed.
            using (var stream = typeof(XmlSchemaHelper).Assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                {
                    throw new GenHealthCheckException(string.Format("No {0} schema is embedded for the flavour [{1}].", schemaType, FlavourType));
                }
                // A new set is built on every call. Nothing is cached, so each call reads the
                // resource again.
                var set = new XmlSchemaSet();
                // With a null validation handler, XmlSchema.Read throws XmlSchemaException on a
                // malformed schema instead of reporting the error and carrying on.
                set.Add(System.Xml.Schema.XmlSchema.Read(stream, null));
                return set;
            }
        }
    }
}

namespace Brarozo.GenHealthCheck.XmlSchema.Quavito.v1_0
{
    /// <summary>
    /// The installer configuration file (pihc_config.xml).
    /// </summary>
    public static class XPIHCNames
    {
        /// <summary>
        /// Implicit string-to-XName conversion puts every name in no namespace, so these names
        /// match only unqualified elements and attributes.
        /// </summary>
        public static readonly XName NODE_ROOT = "pihc";
        public static readonly XName NODE_PIHC_CONFIG = "pihc_config";
        public static readonly XName FLAVOUR_TYPE = "flavour_type";
        public static readonly XName INSTALLER_VERSION = "installer_version";
        public static readonly XName MAJOR_VERSION_TEXT = "major_version_text";
        public static readonly XName INSTALLER_RELEASE_TEXT = "installer_release_text";
        public static readonly XName CAN_CLEAN_INSTALL = "can_clean_install";
        public static readonly XName PIHC_DISPLAY_TEXT = "pihc_display_text";
        public static readonly XName MIN_SUPPORTED_VERSION = "min_supported_version";
        public static readonly XName INSTALLER_SUB_TYPE = "installer_sub_type";
    }

    /// <summary>
    /// The user configuration file handed to the installer.
    /// </summary>
    public static class XInstallerNames
    {
        /// <summary>
        /// These are the names of the user configuration file. Later code in this document reads
        /// and saves that file through CompanyName, CustomerReference and InstallDir.
        /// </summary>
        public static readonly XName ROOT_NODE = "pihc_user_config";
        public static readonly XName ROOT_TIMESTAMP = "timestamp";
        public static readonly XName INSTALLER_NODE = "installer";
        public static readonly XName INSTALL_DIR = "install_dir";
        public static readonly XName CUSTOMER_NODE = "customer";
        public static readonly XName COMPANY_NAME = "company_name";
        public static readonly XName COMPANY_REF = "company_ref";
    }
}

namespace Brarozo.GenHealthCheck.Xml
{
    public static class XElementExtensions
    {
        /// <summary>
        /// A missing attribute gives defaultValue. An attribute that is present but empty gives the
        /// empty string, not the default.
        /// </summary>
        public static string ReadStringAttributeOrDefault(this XElement element, XName name, string defaultValue)
        {
            var attribute = element.Attribute(name);
            return attribute == null ? defaultValue : attribute.Value;
        }

        /// <summary>
        /// XmlConvert.ToBoolean accepts only true, false, 1 or 0 (surrounding whitespace ignored).
        /// Any other text throws FormatException; the default is used only when the attribute is
        /// missing.
        /// </summary>
        public static bool ReadBoolAttributeOrDefault(this XElement element, XName name, bool defaultValue)
        {
            var attribute = element.Attribute(name);
            return attribute == null ? defaultValue : XmlConvert.ToBoolean(attribute.Value);
        }
    }
}
