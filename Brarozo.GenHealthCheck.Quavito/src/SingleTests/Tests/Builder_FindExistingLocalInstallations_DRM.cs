/*
 * Decides whether this run is an update or a new install by reading the install folder from a
 * per-user registry value, then checking that the folder exists, holds the main program, and that
 * the program carries a non-zero file version. The constructor hooks FindExistingInstallations to
 * the current test run, which fills a DetectedStateInfo already handed to the PC info, so later
 * steps read the same object. A valid folder gives UPDATE; anything else falls to
 * SetNewInstallDirectories, which picks a drive with enough free space. The chosen folder and
 * version are then copied into the user config file, and an update-only installer fails when no
 * existing install was found.
 */
using System;
using System.Text;
using System.ComponentModel.Composition;

using Brarozo.IfxLite;
using Brarozo.Generic;
using Brarozo.Generic.Model;
using Brarozo.GenHealthCheck.Quavito;
using Brarozo.IfxLite.DiskDriveInfo;


namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
	// It checks for an existing installation in the registry.

	[ExportTestId(TestName = "TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM")]
	[Export(typeof(ITestBuilder))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	class Builder_FindExistingLocalInstallations_DRM : TestBuilder
	{
		/// <summary>
		/// MEF calls this with the shared model; since the creation policy is NonShared, each
		/// import builds a new instance that adds its own handler to the current test run.
		/// </summary>
		[ImportingConstructor]
		public Builder_FindExistingLocalInstallations_DRM(IGenHealthCheckModel model)
			: base(model, new TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM_INFO())
		{
			Test.CurrentTestRun.ExecuteTestHandler += FindExistingInstallations;
		}
		/// <summary>
		/// Goes through the importing constructor, so the clone subscribes a handler of its own
		/// rather than sharing this one's.
		/// </summary>
		public override ITestBuilder Clone()
		{
			return new Builder_FindExistingLocalInstallations_DRM(this.Model);
		}
		public void FindExistingInstallations(object sender, ExecuteTestEventArgs e)
		{
			SafeTestAction("FindExistingInstallations_DRM", e, (helper) =>
			{
				helper.SetInProgress();

				DetectedStateInfo d = new DetectedStateInfo();
				// Registering the object before the scan lets the PC info see every change made to
				// it in place.
				Model.TestFrwx.PcInfo.SetDetectedStateData(d);

				GetInstallDirFromRegistry(helper, d);

				// Only a registry folder that passed every check in CheckExistingDirectory is
				// marked YES; no entry, a blank or invalid path, a missing folder or program, or a
				// zero version all lead to a new folder, which replaces ActiveDirectory while the
				// rejected one stays in TestedDirectories.
				if (d.ActiveDirectory != null && d.ActiveDirectory.IsInstallDirValid == IsChecked.YES)
				{
					d.DetectedState = InstallTypeActions.Upgrade;
				}
				else
				{
					SetNewInstallDirectories(helper, d, InfoClass);
				}

				// Checked again here because SetNewInstallDirectories may have set a failed status
				// when no drive had room.
				if (helper.CanContinue)
				{
					Model.ActiveInstall.InstallTypeAction = d.DetectedState;

					var f = Model.ActiveInstall.UserConfigFile as IDRMUserConfigFile;
					// For a new install this is the folder chosen by SetNewInstallDirectories; for
					// an update it is the trimmed registry path.
					f.InstallDir = d.ActiveDirectory.InstallDir;
					f.CurrentVersion = d.ActiveDirectory.CurrentVersion;

					if (d.DetectedState == InstallTypeActions.Upgrade)
					{
						helper.TraceMessage("This is an update install");
						helper.TraceMessage("Using install directory [{0}]", f.InstallDir);

						// and customer reference
						f.CustomerReference = "????-??";
					}
					else if (d.DetectedState == InstallTypeActions.NewInstall)
					{
						// A new install is accepted only when the installer can do a clean
						// install; an update-only installer fails here with a text formatted from
						// the product name and the downloads address.
						if (Model.InstallerInfo.CanCleanInstall)
						{
							helper.TraceMessage("This is a new install");
							helper.TraceMessage("No previous installation found in the registry");
						}
						else
						{
							string url = Model.InstallerInfo.Flavour.DownloadsUrl;
							string shortName = (Model.InstallerInfo as IDRMCurrentInstallerInfo).ProductName;
							// TraceMessage returns the formatted text, so the same wording goes to
							// the trace and to the failure detail.
							string traceString = helper.TraceMessage(InfoClass.Texts[TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM_INFO.IS_UPDATE_INSTALLER_ON_NEW], shortName, url);
							helper.SetFinalStatusFailed(TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM_INFO.IS_UPDATE_INSTALLER_ON_NEW, traceString);
						}
					}
				}

				if (helper.CanContinue)
				{
					// Reported only while the helper still allows continuing, so a failure set
					// above is not overwritten.
					helper.SetFinalStatusOK();
				}


			}, Model.IsInUIMode);
		}

		/// <summary>
		/// Picks a fixed drive with at least the network minimum of free space (3 GiB) and sets a
		/// NEW state with the default folder name under it; when the helper returns an empty drive
		/// letter, fails the test with a dump of the drives instead. Public and static, so it runs
		/// without a builder instance.
		/// </summary>
		public static void SetNewInstallDirectories(ITestHelper helper, DetectedStateInfo dirDataMgr, TestInfoBase infoClass)
		{
            string driveLetter = DiskDriveHelperFactory.Helper.Info.GetDefaultFixedDriveLetter(BespokeGlobal.DiskSpace.Network.DISK_SPACE_MIN);

			if (driveLetter != string.Empty)
			{
				dirDataMgr.DetectedState = InstallTypeActions.NewInstall;

                string installDir = System.IO.Path.Combine(driveLetter, BespokeGlobal.Directories.DRM_DEFAULT_INSTALL_DIR_NAME);
				DRMInstallDirectoryInfo d = new DRMInstallDirectoryInfo(installDir, false);
				dirDataMgr.ActiveDirectory = d;
				// Also recorded in TestedDirectories, beside any rejected registry folder.
				dirDataMgr.TestedDirectories.Add(dirDataMgr.ActiveDirectory);
			}
			else
			{
				// The builder gets the NO_DRIVE_LETTER text and a blank line, then
				// ExtendedDriveDump appends the drive details; the same text is traced and used as
				// the failure detail.
				StringBuilder sb = new StringBuilder();

                // Dump details...
                DiskDriveHelper_Impl.ExtendedDriveDump(sb.AppendLine(infoClass.Texts[TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM_INFO.NO_DRIVE_LETTER]).AppendLine());

				helper.TraceMessage(sb.ToString());
				helper.SetFinalStatusFailed(TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM_INFO.NO_DRIVE_LETTER, sb.ToString());
			}
		}

		internal void GetInstallDirFromRegistry(ITestHelper helper, DetectedStateInfo dirData)
		{
			// Joins the key and the value name with a backslash, so the path ends in \Folder, and
			// only that one location is scanned.
			string regPath = System.IO.Path.Combine(BespokeGlobal.Reg.Installer.REG_ROOT_INSTALL_DIR_KEY, BespokeGlobal.Reg.Installer.INSTALLATION_PATH);
			ScanInstallRegistryLocation(helper, dirData, regPath);
		}

		/// <summary>
		/// Reads the install folder from HKCU. With no value present dirData is left untouched, so
		/// ActiveDirectory stays null and the caller moves on to a new install. Otherwise the entry
		/// is recorded, then marked NO when blank or when ValidatePath rejects it, and the folder
		/// checks run only for a valid path.
		/// </summary>
		internal static void ScanInstallRegistryLocation(ITestHelper helper, DetectedStateInfo dirData, string registryPath)
		{
			helper.TraceMessage("Scanning Quavito install dir registry location at [HKCU\\{0}]...", registryPath);

			bool registryEntryExists = helper.Reg.DoesRegistryValueExist(helper.Reg.HKCU, registryPath);

			if (registryEntryExists == true)
			{
				/////////////////////////////////////////////////////////////////////////////
				// Get the registry entry

				string regEntryInstallDir = helper.Reg.GetRegistryValueString(helper.Reg.HKCU, registryPath, string.Empty);
				// Null or empty is kept as it is and caught by the blank check below; other values
				// lose surrounding whitespace and pass through TrimTrailingSlash.
				if (string.IsNullOrEmpty(regEntryInstallDir) == false)
				{
					regEntryInstallDir = regEntryInstallDir.Trim().TrimTrailingSlash();
				}

                // Recorded before validation, so even a rejected entry appears in
                // TestedDirectories.
                dirData.ActiveDirectory = new DRMInstallDirectoryInfo(regEntryInstallDir, true);
				dirData.TestedDirectories.Add(dirData.ActiveDirectory);

				helper.TraceMessage("Found install dir registry entry [{0}] at [HKCU\\{1}].", dirData.ActiveDirectory.InstallDir, registryPath);



				/////////////////////////////////////////////////////////////////////////////
				// Is the registry entry blank

				if (string.IsNullOrWhiteSpace(dirData.ActiveDirectory.InstallDir))
				{
					// The blank value is left in the registry.
					dirData.ActiveDirectory.QuickFailureReason = "Blank Registry Entry";
					dirData.ActiveDirectory.IsInstallDirValid = IsChecked.NO;

					helper.TraceMessage("Quavito install dir registry entry [HKCU\\{0}] is blank.", registryPath);

					// Don't delete... don't know why - may have been left by someone intentionally...
				}
				else
				{
					///////////////////////////////////////////////////////////////////////////
					// Validate path - we may not have one which can be copied

					StringBuilder errorText = new StringBuilder();

					bool validPath = false;
					// ValidatePath reports through the ref flag and writes its reasons into
					// errorText, which is added to the trace when the path is rejected.
					dirData.ActiveDirectory.InstallDir.ValidatePath(errorText, ref validPath);

					if (validPath == true)
					{
						CheckExistingDirectory(helper, dirData, registryPath);
					}
					else
					{
						dirData.ActiveDirectory.QuickFailureReason = "Invalid Path";
						dirData.ActiveDirectory.IsInstallDirValid = IsChecked.NO;

						StringBuilder sb = new StringBuilder();
						sb.AppendFormat("Quavito install dir path registry entry [{0}] is invalid from [HKCU\\{1}].", dirData.ActiveDirectory.InstallDir, registryPath).AppendLine()
										.AppendLine(errorText.ToString());

						helper.TraceMessage(sb.ToString());

						// As PathValidity is used to identify whether a folder should be pre-coppied, invalid
						// folders are removed
						helper.TraceMessage("The registry entry [HKCU\\{0}] is invalid...Deleting invalid registry entry", registryPath);
						// An invalid path value is removed from the registry, so the next run
						// finds no entry there.
						helper.Reg.DeleteRegistryValue(helper.Reg.HKCU, registryPath);

					}
				}
			}
		}


		// This is for checking the physical existence of the folder
		// This is never run from GUI - it always reports back to the UI
		// directly as an output of the registry check
		internal static void CheckExistingDirectory(ITestHelper helper, DetectedStateInfo dirData, string registryPath)
		{
			// A folder holding the program with a non-zero version gives YES; a missing program or
			// zero version gives NO and keeps the registry value; a missing folder gives NO and
			// deletes the value.
			bool dirExists = System.IO.Directory.Exists(dirData.ActiveDirectory.InstallDir);

			if (dirExists == true)
			{
				// Does the Tax Agent executable exist...

				string executableFilePath = System.IO.Path.Combine(dirData.ActiveDirectory.InstallDir, BespokeGlobal.Files.TAX_ASSISTANT_EXE_FILE);

				if (System.IO.File.Exists(executableFilePath) == true)
				{
					// Get version - we should send this back to the UI
					Version zeroVersion = new Version(0, 0, 0);
					// Starts at 0.0.0, so a missing FileVersion leaves the zero value and the
					// folder is rejected below.
					Version currentVersion = zeroVersion;

					System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(executableFilePath);

					// This should never fail on a valid executable
					if (info.FileVersion != null)
					{
						currentVersion = new Version(info.FileVersion);
					}

					// Version's inequality operator compares the parts by value, not by reference,
					// and an unset revision (-1) differs from 0, so "0.0.0.0" is tested as well.
					if (currentVersion != zeroVersion && currentVersion != new Version(0, 0, 0, 0))
					{
						// Send this version back to the UI
						dirData.ActiveDirectory.CurrentVersion = currentVersion;
						dirData.ActiveDirectory.IsInstallDirValid = IsChecked.YES;

						helper.TraceMessage("Tax Assistant executable version [{0}]", currentVersion);
					}
					else
					{
						dirData.ActiveDirectory.QuickFailureReason = string.Format("Invalid {0} executable..Bad version number", BespokeGlobal.Files.TAX_ASSISTANT_EXE_FILE);
						dirData.ActiveDirectory.IsInstallDirValid = IsChecked.NO;

						helper.TraceMessage("The physical folder indicated by registry [HKCU\\{0}] entry [{1}] contains an invalid Tax Assistant executable [{2}]", registryPath, dirData.ActiveDirectory.InstallDir, BespokeGlobal.Files.TAX_ASSISTANT_EXE_FILE);
					}
				}
				else
				{
					dirData.ActiveDirectory.QuickFailureReason = string.Format("File {0} executable..missing", BespokeGlobal.Files.TAX_ASSISTANT_EXE_FILE);
					dirData.ActiveDirectory.IsInstallDirValid = IsChecked.NO;

					helper.TraceMessage("The physical folder indicated by registry [HKCU\\{0}] entry [{1}] does not contain the expected Tax Assistant executable [{2}]", registryPath, dirData.ActiveDirectory.InstallDir, BespokeGlobal.Files.TAX_ASSISTANT_EXE_FILE);
				}


				// Don't delete if we get it wrong..


			}
			else
			{
				// Can't do anything if it's not there...
				// But, interestingly, it can indicate something was uninstalled...

				dirData.ActiveDirectory.QuickFailureReason = "Invalid Path";
				dirData.ActiveDirectory.IsInstallDirValid = IsChecked.NO;

				helper.TraceMessage("The physical folder indicated by registry [HKCU\\{0}] entry [{1}] is missing...Deleting invalid registry entry", registryPath, dirData.ActiveDirectory.InstallDir);
				// Unlike a missing program, a missing folder removes the registry value.
				helper.Reg.DeleteRegistryValue(helper.Reg.HKCU, registryPath);
			}

			// Traced on every path, after any deletion above.
			helper.TraceMessage("Quavito install dir [{0}] from [HKCU\\{1}] {2}.", dirData.ActiveDirectory.InstallDir, registryPath, dirExists ? "exists" : "does not exist");

		}



	}
}
