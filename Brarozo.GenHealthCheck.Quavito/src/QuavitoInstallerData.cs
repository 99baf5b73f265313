/*
 * Adds a product name, used in the update-only failure text, and an installer sub type to the
 * common installer info.
 */
using Brarozo.GenHealthCheck.Quavito;

namespace Brarozo.GenHealthCheck
{
	public interface IDRMCurrentInstallerInfo : ICurrentInstallerInfo
	{
		string ProductName { get; }

		DRMInstallerSubType InstallerSubType { get; }
	}

	public interface IDRMUserConfigFile : IPIHCUserConfigFile
	{
		System.Version CurrentVersion { get; set; }
	}

	public interface IDRMInstallDirectoryInfo
	{
	}

	public interface IDRMModel
	{
	}
}


namespace Brarozo.GenHealthCheck.Quavito
{
    // Installer sub types...
    public enum DRMInstallerSubType
    {
        UNKNOWN,
        UPDATE,
        GOLD,
    }
}
