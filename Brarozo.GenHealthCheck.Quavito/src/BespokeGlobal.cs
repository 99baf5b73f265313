/*
 * Holds the constants the install scan depends on: the default folder name, free-space thresholds,
 * the main program's file name and the per-user registry location of an existing install.
 */
using System;
using System.ComponentModel.Composition;

using Microsoft.Win32;

using Brarozo.GenHealthCheck.Quavito;


namespace Brarozo.GenHealthCheck
{
	/// <summary>
	/// Enumerates bespoke item here
	/// </summary>
	public static class BespokeGlobal
	{
        /// <summary>
        /// The folder name placed under the chosen drive root when a new install directory is
        /// picked.
        /// </summary>
        public static class Directories
        {
			/// <summary>
			/// For the Quavito installation this should match
			/// the VALUE of TaxAgentOverridableState.GLOBAL_APP_NAME as 
			/// defined in the Install (or Genus) projects
			/// </summary>
			public const string DRM_DEFAULT_INSTALL_DIR_NAME = "Tax Assistant";
		}

		#region DiskSpaceData

        public static class DiskSpace
        {
            public static class Network
            {
                /// <summary>
                /// The long cast comes first so the product is computed in 64 bits: 3 × 1024³ =
                /// 3,221,225,472 bytes, which would not fit in an int.
                /// </summary>
                public const long DISK_SPACE_MIN = (long)3 * 1024 * 1024 * 1024;
                /// <summary>
                /// 20 × 1024³ = 21,474,836,480 bytes.
                /// </summary>
                public const long DISK_SPACE_RECOMMENDED = (long)20 * 1024 * 1024 * 1024;
            }

            public static class Standalone
            {
                public const long DISK_SPACE_MIN = (long)3 * 1024 * 1024 * 1024;
                /// <summary>
                /// Five times the minimum, so 15 GiB, or 16,106,127,360 bytes.
                /// </summary>
                public const long DISK_SPACE_RECOMMENDED = DISK_SPACE_MIN * 5;
            }
        }


		#endregion


		public static class Files
		{
			/// <summary>
			/// The file looked for inside the install folder, whose file version decides whether an
			/// existing install counts as valid.
			/// </summary>
			public const string TAX_ASSISTANT_EXE_FILE = "Folder.exe";

			/// <summary>
			/// For the Quavito installation this should match
			/// the VALUE of TaxAgentOverridableState.PTPAPP_CONFIG_XML_FILE_NAME
			/// As defined in the Install (or Genus) projects
			/// </summary>
			public const string PTPAPP_CONFIG_XML_FILE = "ptp_userconfig.xml";
		}

        // Where will the installer store it's installation details for this old install...not for new installs
		public static class Reg
		{
            public static class Installer
			{
                /// <summary>
                /// Opened under HKCU by the scan.
                /// </summary>
                public const string REG_ROOT_INSTALL_DIR_KEY = @"Software\VB and VBA Program Settings\Tax Assistant\Installation";
                /// <summary>
                /// Name of the value under that key holding the install folder; the scan combines
                /// it with the key path.
                /// </summary>
                public const string INSTALLATION_PATH = "Folder";

                public const string INSTALLATION_VERSION = "Version";
			}
		}

        /// <summary>
        /// Steps in the installer (GenusV2.wixobj) code that defines our installation.
        /// </summary>
        public static class Steps
        {
            /// <summary>
            /// Step related to the configure install directory.
            /// </summary>
            public const string STEP_INSTALL_DIRECTORY = "STEP_INSTALL_DIRECTORY";
        }

	}
}
