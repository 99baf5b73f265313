/*
 * Declares the info class for a test that scans the PC for existing installations of this flavour,
 * plus a small holder for an install directory location. The info class exposes the test name, an
 * id built from that name, and the message texts keyed by integer. Two negative codes cover an
 * update package run on a machine without an existing installation and the case where no suitable
 * fixed drive is found. InstallDirLocation pairs a directory string with a flag that says whether
 * it holds a valid entry, and Reset returns both to their empty state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using Brarozo.IfxLite;
using Brarozo.IfxLite.DiskDriveInfo;

using Brarozo.GenHealthCheck;
using Brarozo.GenHealthCheck.Model;
using Brarozo.GenHealthCheck.SingleTests;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    /// <summary>
    /// TestInfo: TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM
    /// </summary>
    /// <see cref="TestInfoBase"/>
    public class TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM_INFO : TestInfoBase
    {

        /// <summary>
        /// The id type
        /// </summary>
        public const string NAME = "TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM";

        /// <summary>
        /// Map from type to id
        /// </summary>
        public static TestId Id
        {
            get
            {
                // A new TestId is built on each access from the NAME constant.
                return new TestId(NAME);
            }
        }

        /// <summary>
        /// Negative code for an update package used for a new installation; its text takes the
        /// package name in {0} and a website in {1}.
        /// </summary>
        public static int IS_UPDATE_INSTALLER_ON_NEW = -7;

        /// <summary>
        /// Negative code for the case where no fixed drive is suitable for the install directory;
        /// its text has no placeholders.
        /// </summary>
        public static int NO_DRIVE_LETTER = -8;


        /// <summary>
        /// Init the description texts.
        /// </summary>
        /// <remarks>
        /// Child class have their test texts placed in an xml names 'Lang_En.xml' 
        /// </remarks>
        /// <see cref="TestInfoBase"/>
        public override void LoadTextDictionary()
        {
            // Keys 10 and 11 hold the test title and description shown for this test id.
            Texts = new Dictionary<int, string>
            {
                // Do not remove test_id mapping
                { 10, "Scan Installation Environment"},
                { 11, "Scan PC for existing Quavito installations."},

                { IS_UPDATE_INSTALLER_ON_NEW, "This {0} installer can only be applied to a fully configured Quavito installation.\n\nThis installation package cannot be used to deploy a new installation.\n\nPlease check our website {1} for details on our installers."},
                { NO_DRIVE_LETTER, "No suitable fixed drive found for the installation directory\n\nPlease check permissions and drive space availablity" }
            };
        }


    }




    /// <summary>
    /// InstallDirValidator
    /// 
    /// DRM: Only gets created once a install directory has been passed the testsuite
    /// </summary>
    internal class InstallDirLocation
    {
        public InstallDirLocation()
        {
            // Calling Reset here means a new instance starts with the flag false and an empty
            // string rather than null.
            Reset();
        }
        public void Reset()
        {
            // The flag and the directory are always cleared together, so a reset instance never
            // reports a valid entry alongside an old path.
            HasValidEntry = false;
            InstallDir = string.Empty;
        }
        public bool HasValidEntry { get; set; }
        public string InstallDir { get; set; }

    }
}
