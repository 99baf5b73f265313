/*
 * Health check TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS: finds the drive holding the install
 * directory and fails when its free space is below the minimum for the install action (the
 * upgrade minimum for an upgrade, else the new-install minimum), or when no drive holds it. The
 * minimums and the system requirements address are the builder's parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

using Brarozo.IfxLite;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        /// <summary>
        /// Each code is also the key of its message in Texts.
        /// </summary>
        public static int NOT_ENOUGH_FREE_SPACE = -90;
        public static int NO_INSTALL_DRIVE = -91;

        public override void LoadTextDictionary()
        {
            // {0} is the install directory, {1} the drive, {2} its free bytes, {3} the minimum,
            // {4} the system requirements address.
            Texts = new Dictionary<int, string>
            {
                { 10, "Does the install drive have enough free space?" },
                { 11, "Checks the free space of the installation drive against the minimum for this installation." },

                { NOT_ENOUGH_FREE_SPACE, "Install Directory: [{0}]\n\nThe drive [{1}] has {2:N0} bytes free; this installation needs at least {3:N0} bytes.\n\nPlease free some space or choose another drive. The system requirements are at {4}" },
                { NO_INSTALL_DRIVE, "Install Directory: [{0}]\n\nNo ready drive of this PC holds the install directory.\n\nPlease choose an install directory on a fixed drive. The system requirements are at {4}" },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_DoesInstallDriveMeetMinSpaceReqs : TestBuilder, IHasMinimumDriveSpaceParameters
    {
        /// <summary>
        /// Until AddParameters these are 0 and null; a minimum of 0 passes on any ready drive.
        /// </summary>
        long _newInstallMinimum;
        long _upgradeMinimum;
        string _systemRequirementsUrl;

        [ImportingConstructor]
        public Builder_DoesInstallDriveMeetMinSpaceReqs(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO())
        {
            Test.CurrentTestRun.ExecuteTestHandler += this.DoesInstallDriveMeetMinSpaceReqs;
        }

        public void AddParameters(long newInstallMinimum, long upgradeMinimum, string systemRequirementsUrl)
        {
            _newInstallMinimum = newInstallMinimum;
            _upgradeMinimum = upgradeMinimum;
            _systemRequirementsUrl = systemRequirementsUrl;
        }

        public override ITestBuilder Clone()
        {
            var clone = new Builder_DoesInstallDriveMeetMinSpaceReqs(Model);
            // Copies even values never set, so a clone of an unparameterized builder also has zero
            // minimums.
            clone.AddParameters(_newInstallMinimum, _upgradeMinimum, _systemRequirementsUrl);
            return clone;
        }

        public void DoesInstallDriveMeetMinSpaceReqs(object sender, ExecuteTestEventArgs e)
        {
            SafeTestActionWithoutRegistry("DoesInstallDriveMeetMinSpaceReqs", e, helper =>
            {
                helper.SetInProgress();

                string dir = Model.ActiveInstall.UserConfigFile.InstallDir;
                // Any action other than Upgrade uses the new-install minimum.
                bool isUpgrade = Model.ActiveInstall.InstallTypeAction == InstallTypeActions.Upgrade;
                long minimum = isUpgrade ? _upgradeMinimum : _newInstallMinimum;
                helper.TraceMessage("Install Directory: [{0}], {1} minimum {2:N0} bytes", dir, isUpgrade ? "upgrade" : "new install", minimum);

                var drive = FindInstallDrive(dir);
                // A drive that is not ready, such as an empty removable drive, is reported the
                // same way as no drive.
                if (drive == null || !drive.IsReady)
                {
                    int code = TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO.NO_INSTALL_DRIVE;
                    // null and 0 fill {1} and {2}, which this message does not use, so that the
                    // address still lands on {4}.
                    helper.SetFinalStatusFailed(code, helper.TraceMessage(InfoClass.Texts[code], dir, null, 0, minimum, _systemRequirementsUrl));
                    return;
                }

                // AvailableFreeSpace counts only what the current user may use, disk quotas
                // included, not the disk's total free space.
                long free = drive.AvailableFreeSpace;
                helper.TraceMessage("Drive [{0}] has {1:N0} bytes free.", drive.Name, free);
                // Equal passes; for example 1,000,000,000 bytes free against a minimum of
                // 1,073,741,824 fails.
                if (free >= minimum)
                {
                    helper.SetFinalStatusOK();
                }
                else
                {
                    int code = TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO.NOT_ENOUGH_FREE_SPACE;
                    helper.SetFinalStatusFailed(code, helper.TraceMessage(InfoClass.Texts[code], dir, drive.Name, free, minimum, _systemRequirementsUrl));
                }
            }, Model.IsInUIMode);
        }

        /// <summary>
        /// The drive whose root is the longest leading part of the full install path ("C:\" on
        /// Windows, a mount point such as "/" elsewhere), or null for a blank path or no match.
        /// </summary>
        static DriveInfo FindInstallDrive(string dir)
        {
            if (string.IsNullOrWhiteSpace(dir))
            {
                return null;
            }
            // Windows paths are compared case-insensitively, and other systems compare exactly.
            var comparison = Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // GetFullPath resolves a relative directory against the working directory and throws
            // for an invalid path, which ends in RunSafely with code -1.
            string fullPath = Path.GetFullPath(dir).AddTrailingSlash();
            // Several roots can match, so the longest wins: on Linux both "/" and "/home" match
            // "/home/me/app/", and "/home" is chosen; OrderByDescending is stable, so ties keep
            // GetDrives order.
            return DriveInfo.GetDrives()
                            .Where(d => fullPath.StartsWith(d.Name.AddTrailingSlash(), comparison))
                            .OrderByDescending(d => d.Name.Length)
                            .FirstOrDefault();
        }
    }
}
