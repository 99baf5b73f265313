/*
 * Holds the facts about the installer being run, as one shared MEF export, for the DRM product. It
 * is a plain set of properties with no logic. The steps and the active install read its flavour,
 * product name, version text and installer version.
 */
namespace Brarozo.GenHealthCheck.InstallInfo
{
    using System;
    using System.ComponentModel.Composition;
    using System.Xml.Linq;

    using Brarozo.GenHealthCheck;
    using Brarozo.GenHealthCheck.XmlSchema;
    using Brarozo.GenHealthCheck.Quavito;

    [Export(typeof(ICurrentInstallerInfo))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DRMCurrentInstallerInfo : IDRMCurrentInstallerInfo
    {
        /// <summary>
        /// Gives the product name used in messages and the system-requirements URL used by the OS
        /// warning and the free-space test.
        /// </summary>
        public Brarozo.Generic.Flavour.IFlavourInfo Flavour { get; set; }
        /// <summary>
        /// Compared with the config file's CurrentVersion in SetActionSummaryText to choose the
        /// upgrade or repair wording.
        /// </summary>
        public Version InstallerVersion { get; set; }
        /// <summary>release 100, 101 etc.</summary>
        public string MajorVersionText { get; set; }
        /// <summary>releaseidentifier attrib on xml file eg S or W</summary>
        public string InstallerReleaseText { get; set; }
        public Version MinSupportedVersion { get; set; }
        public bool CanCleanInstall { get; set; }
        public string PIHCDisplayText { get; set; }

        /// <summary>Contains the whole XNode block for the Xml file</summary>
        public XNode RawConfigDoc { get; set; }
        public string ProductName { get; set; }
        public DRMInstallerSubType InstallerSubType { get; set; }
        
    }//eof class DRMCurrentInstallerInfo
}//eof namespace
