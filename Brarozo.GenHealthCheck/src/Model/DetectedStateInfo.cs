/*
 * What the scan for existing installations found: the folders it tested, the one it chose and
 * whether that is an upgrade or a new install.
 */
using System;
using System.Collections.Generic;

using Brarozo.GenHealthCheck;

namespace Brarozo.Generic.Model
{
    public enum IsChecked
    {
        NO,
        YES,
    }

    public class BrarozoInstallDirectoryInfo
    {
        public BrarozoInstallDirectoryInfo(string dir, bool isFromRegistry)
        {
            InstallDir = dir;
            IsFromRegistry = isFromRegistry;
            IsInstallDirValid = IsChecked.NO;
        }

        public string InstallDir { get; set; }
        public bool IsFromRegistry { get; private set; }
        public IsChecked IsInstallDirValid { get; set; }
        public string QuickFailureReason { get; set; }
        public Version CurrentVersion { get; set; }
    }

    public class DetectedStateInfo
    {
        public DetectedStateInfo()
        {
            TestedDirectories = new List<BrarozoInstallDirectoryInfo>();
        }

        public InstallTypeActions DetectedState { get; set; }
        public BrarozoInstallDirectoryInfo ActiveDirectory { get; set; }
        public List<BrarozoInstallDirectoryInfo> TestedDirectories { get; private set; }
    }
}
