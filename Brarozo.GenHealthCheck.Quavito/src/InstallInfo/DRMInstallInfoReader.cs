/*
 * Loads, validates and saves the installer configuration for one branded flavour, exported through
 * MEF as a single shared reader. ReadInstallerInfo fetches the PIHC schema and passes it with the
 * error buffer to the base reader. LoadXml is the override that turns XML text into a
 * DRMCurrentInstallerInfo, and SaveInstallerInfoToFile writes such an object back out. Both
 * directions run ValidateInstallInfo, so reading and saving share one set of rules. Any broken
 * rule surfaces as a GenHealthCheckException that lists every problem found.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;

using System.Xml.Linq;

using Brarozo.IfxLite;

using Brarozo.GenHealthCheck.Xml;
using Brarozo.GenHealthCheck.XmlSchema;

using Brarozo.GenHealthCheck.Framework;
using Brarozo.GenHealthCheck.XmlSchema.Quavito.v1_0;
using Brarozo.GenHealthCheck.Quavito;

using Brarozo.Generic.Flavour;

namespace Brarozo.GenHealthCheck.InstallInfo
{
    /// <summary>
    /// Reads install information for for the Quavito customized installation.
    /// </summary>
    /// <seealso cref="Brarozo.GenHealthCheck.Framework.InstallInfoReaderBase" />
    [Export(typeof(IInstallInfoReader)), PartCreationPolicy(CreationPolicy.Shared)]
    public class DRMInstallInfoReader : InstallInfoReaderBase, IInstallInfoReader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DRMInstallInfoReader"/> class.
        /// </summary>
        /// <param name="cmdLine">The command line.</param>
        /// <param name="helper">The helper.</param>
        [ImportingConstructor]
        public DRMInstallInfoReader(ICmdLineProvider cmdLine, IXmlSchemaHelper helper)
            : base(cmdLine, helper)
        {
            // The flavour is set on the schema helper here, before any schema lookup, so the
            // GetSchema call in ReadInstallerInfo resolves against this flavour.
            helper.FlavourType = FlavourInfo.Quavito.FlavourType;
        }

        /// <summary>
        /// Reads the installer information.
        /// </summary>
        /// <param name="errMsg">The error MSG.</param>
        /// <returns>The installer info</returns>
        public ICurrentInstallerInfo ReadInstallerInfo(StringBuilder errMsg)
        {
            // The PIHC schema is looked up on each call rather than cached in a field.
            var pihc_schema = XmlSchemaHelper.GetSchema(SchemaType.PIHC);
            // errMsg is passed through unchanged, so any messages the base reader collects end up
            // in the caller's builder.
            return ReadPIHCConfigFile(errMsg, pihc_schema);
        }

        /// <summary>
        /// Gets a blank installer information.
        /// </summary>
        /// <returns>A blank ICurrentInstallerInfo</returns>
        public ICurrentInstallerInfo GetBlankInstallerInfo()
        {
            // The object starts with default property values and is not validated, so passing it
            // straight to SaveInstallerInfoToFile would throw.
            return new DRMCurrentInstallerInfo() { };
        }

        #region SAVE PIHC CONFIG
        /// <summary>
        /// Saves the installer information to file.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="file">The file.</param>
        public void SaveInstallerInfoToFile(ICurrentInstallerInfo info, string file)
        {

            // Validation runs before anything touches the disk, so invalid info throws before the
            // directory is created or an existing file is deleted.
            ValidateInstallInfo(info);

            XDocument doc = new XDocument(
                 new XDeclaration("1.0", "utf-8", "yes"),
                 new XElement(XPIHCNames.NODE_ROOT,
                    new XElement(XPIHCNames.NODE_PIHC_CONFIG,
                        new XAttribute(XPIHCNames.FLAVOUR_TYPE, info.Flavour.FlavourType),
                        new XAttribute(XPIHCNames.INSTALLER_VERSION, info.InstallerVersion.ToString()),
                        new XAttribute(XPIHCNames.MAJOR_VERSION_TEXT, info.MajorVersionText),
                        new XAttribute(XPIHCNames.INSTALLER_RELEASE_TEXT, info.InstallerReleaseText),
                        new XAttribute(XPIHCNames.CAN_CLEAN_INSTALL, info.CanCleanInstall),
                        new XAttribute(XPIHCNames.PIHC_DISPLAY_TEXT, info.PIHCDisplayText),
                        new XAttribute(XPIHCNames.MIN_SUPPORTED_VERSION, info.MinSupportedVersion.ToString()),
                        new XAttribute(XPIHCNames.INSTALLER_SUB_TYPE, ((IDRMCurrentInstallerInfo)info).InstallerSubType)
                        )
                    )
                 );

            //
            // Save to disk
            var di = Path.GetDirectoryName(file);

            // Directory.CreateDirectory also creates any missing parent folders, so a deep target
            // path needs only this one call.
            if (!Directory.Exists(di))
            {
                Directory.CreateDirectory(di);
            }

            // Any existing file is removed first, so what is left on disk is only the document
            // built above.
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            doc.Save(file);
        }

        /// <summary>
        /// Validates the install information.
        /// </summary>
        /// <param name="info">The information.</param>
        internal void ValidateInstallInfo(ICurrentInstallerInfo info)
        {
            // Messages are collected rather than thrown one at a time, so a single exception
            // reports every rule the object breaks.
            StringBuilder sb = new StringBuilder();
            if (info != null)
            {
                // new Version() has Major 0, Minor 0, Build -1 and Revision -1, so "0.0" parses to
                // an equal value and counts as zeroed, while "0.0.0" has Build 0 and does not.
                Version empty_version = new Version();

                if (info.Flavour == null)
                {
                    sb.AppendLine("The Flavour property is null");
                }
                // The null test must come first because the else-if comparison is only reached for
                // a non-null version.
                if (info.InstallerVersion == null)
                {
                    sb.AppendLine("The InstallerVersion property is null");
                }
                else if (info.InstallerVersion == empty_version)
                {
                    sb.AppendLine("The InstallerVersion property is zeroed");
                }
                if (string.IsNullOrEmpty(info.MajorVersionText))
                {
                    sb.AppendLine("The MajorVersionText property is empty");
                }
                if (string.IsNullOrEmpty(info.InstallerReleaseText))
                {
                    sb.AppendLine("The InstallerReleaseText property is empty");
                }
                if (info.MinSupportedVersion == null)
                {
                    sb.AppendLine("The MinSupportedVersion property is null");
                }
                else if (info.MinSupportedVersion == empty_version)
                {
                    sb.AppendLine("The MinSupportedVersion property is zeroed");
                }
                if (string.IsNullOrEmpty(info.PIHCDisplayText))
                {
                    sb.AppendLine("The PIHCDisplayText property is empty");
                }

                // A subtype of UNKNOWN is reported as an error, so only UPDATE or GOLD pass
                // validation.
                var drinfo = info as IDRMCurrentInstallerInfo;
                if (drinfo.InstallerSubType == DRMInstallerSubType.UNKNOWN)
                {
                    sb.AppendLine("The installer subtype is unknown");
                }
                //
                // Build the validity message
                if (sb.Length > 0)
                {
                    // The two inserts at position 0 run in reverse order: the newline goes in
                    // first and the heading then lands before it, giving "The supplied
                    // ICurrentInstallerInfo was invalid", a newline, and then each message on its
                    // own line.
                    sb.Insert(0, Environment.NewLine);
                    sb.Insert(0, "The supplied ICurrentInstallerInfo was invalid");
                }
            }
            else
            {
                // A null object gets this single line with no heading.
                sb.AppendLine("The supplied ICurrentInstallerInfo was null");
            }
            if (sb.Length > 0)
            {
                // The exception text is the whole buffer, so callers see the heading and every
                // collected message at once.
                throw new GenHealthCheckException(sb.ToString());
            }
        }
        #endregion

        #region READ CONFIG
        /// <summary>
        /// Loads the XML.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns></returns>
        protected override ICurrentInstallerInfo LoadXml(string xml)
        {
            // Parse throws on malformed XML, and FirstOrDefault takes the first config element at
            // any depth under the root.
            var doc = XDocument.Parse(xml);
            var config = doc.Root.Descendants(XPIHCNames.NODE_PIHC_CONFIG).FirstOrDefault();

            // Missing attributes fall back to defaults: the flavour to this flavour's type, texts
            // to empty strings and CanCleanInstall to false. ProductName and InstallerSubType are
            // both derived from the same subtype attribute, and RawConfigDoc keeps the parsed
            // element.
            DRMCurrentInstallerInfo rc = new DRMCurrentInstallerInfo()
            {
                RawConfigDoc = config,

                Flavour = FlavourInfo.FromFlavourType(config.ReadStringAttributeOrDefault(XPIHCNames.FLAVOUR_TYPE, FlavourInfo.Quavito.FlavourType)),
                InstallerVersion = new Version(config.ReadStringAttributeOrDefault(XPIHCNames.INSTALLER_VERSION, "")),
                MajorVersionText = config.ReadStringAttributeOrDefault(XPIHCNames.MAJOR_VERSION_TEXT, ""),
                InstallerReleaseText = config.ReadStringAttributeOrDefault(XPIHCNames.INSTALLER_RELEASE_TEXT, ""),
                CanCleanInstall = config.ReadBoolAttributeOrDefault(XPIHCNames.CAN_CLEAN_INSTALL, false),
                MinSupportedVersion = new Version(config.ReadStringAttributeOrDefault(XPIHCNames.MIN_SUPPORTED_VERSION, "")),
                PIHCDisplayText = config.ReadStringAttributeOrDefault(XPIHCNames.PIHC_DISPLAY_TEXT, ""),

                ProductName = ReadProductName(config, XPIHCNames.INSTALLER_SUB_TYPE),
                InstallerSubType = ReadInstallerSubType(config, XPIHCNames.INSTALLER_SUB_TYPE),
            };
            // Validation runs on the freshly built object, so a parsed config that breaks any rule
            // throws out of LoadXml instead of being returned.
            ValidateInstallInfo(rc);

            return rc;

        }


        /// <summary>
        /// The comparison ignores case, so "gold" or "Gold" give GOLD and "Update" gives UPDATE. A
        /// blank, whitespace-only or any other value throws ArgumentException, so this method never
        /// returns UNKNOWN.
        /// </summary>
        DRMInstallerSubType ReadInstallerSubType(XElement config, XName xName)
        {
            string installerSubType = config.ReadStringAttributeOrDefault(xName, "");
            DRMInstallerSubType subtype = DRMInstallerSubType.UNKNOWN;
            if (string.IsNullOrWhiteSpace(installerSubType))
            {
                throw new System.ArgumentException("The Quavito Subtype is empty.");
            }
            else
            {
                if (String.Equals("UPDATE", installerSubType, StringComparison.OrdinalIgnoreCase))
                {
                    subtype = DRMInstallerSubType.UPDATE;
                }
                else if (String.Equals("GOLD", installerSubType, StringComparison.OrdinalIgnoreCase))
                {
                    subtype = DRMInstallerSubType.GOLD;
                }
                else
                {
                    throw new System.ArgumentException("The Quavito Subtype is not valid.");
                }
            }
            return subtype;
        }

        /// <summary>
        /// The subtype is parsed again through ReadInstallerSubType, so this throws on the same bad
        /// input. Both known subtypes map to the same name, and the empty fallback is never
        /// returned because unknown values throw first.
        /// </summary>
        string ReadProductName(XElement config, XName xName)
        {
            String productName = string.Empty;

            DRMInstallerSubType subtype = ReadInstallerSubType(config, xName);
            if (subtype == DRMInstallerSubType.UPDATE)
            {
                productName = "Quavito Cloud Suite";
            }
            else if (subtype == DRMInstallerSubType.GOLD)
            {
                productName = "Quavito Cloud Suite";
            }
            return productName;
        }


        #endregion

        /// <summary>
        /// Explicit interface implementation that exposes the base class's command-line provider.
        /// </summary>
        ICmdLineProvider IInstallInfoReader.CmdLine
        {
            get
            {
                return base.CmdLine;
            }
        }

        /// <summary>
        /// Explicit interface implementation that exposes the schema helper held by the base class.
        /// </summary>
        IXmlSchemaHelper IInstallInfoReader.XmlSchemaHelper
        {
            get
            {
                return base.XmlSchemaHelper;
            }
        }

    }
}
