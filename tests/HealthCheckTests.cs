/*
 * Runs each health check through the composed program against input the test makes on this PC
 * (registry values, a process, folders and files, a local web server) and checks the status and
 * code it reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using Microsoft.Win32;
using Xunit;

using Brarozo.GenHealthCheck.Model;
using Brarozo.GenHealthCheck.Quavito;
using Brarozo.GenHealthCheck.SingleTests;
using Brarozo.GenHealthCheck.SingleTests.Tests;

namespace Brarozo.GenHealthCheck.Tests
{
    /// <summary>
    /// Each test composes a fresh container through NewModel. The IoC hooks, the default web proxy,
    /// the registry and environment variables are process-wide, though, and the assembly disables
    /// test parallelisation so these changes do not overlap.
    /// </summary>
    public class HealthCheckTests
    {
        /// <summary>
        /// This is the HKCU key whose Folder value the DRM scan tests write through RegistryInput
        /// before each run.
        /// </summary>
        internal const string DRM_KEY = @"Software\VB and VBA Program Settings\Tax Assistant\Installation";

        /// <summary>
        /// A null config selects the shipped configuration, passed through the /PIHC_CONFIG=
        /// switch. Installer info is read from the same container and stored on the model, because
        /// composing alone leaves it unset. The StringBuilder handed to the reader is discarded.
        /// </summary>
        static IGenHealthCheckModel NewModel(string config = null)
        {
            var c = Composition.Compose("/PIHC_CONFIG=" + (config ?? Composition.ShippedConfig));
            var model = c.GetExportedValue<IGenHealthCheckModel>();
            model.InstallerInfo = c.GetExportedValue<IInstallInfoReader>().ReadInstallerInfo(new StringBuilder());
            return model;
        }

        /// <summary>
        /// Parameters must be added before BuildTest. Execute runs the current test run in place,
        /// and the returned test is read afterwards for Status, ErrorCode, Trace and ErrorText.
        /// </summary>
        static ISingleTest Run(IGenHealthCheckModel model, ITestId id, Action<ITestBuilder> addParameters = null)
        {
            var builder = model.TestFrwx.GetTestBuilder(id);
            addParameters?.Invoke(builder);
            var test = builder.BuildTest();
            test.CurrentTestRun.Execute();
            return test;
        }

        /// <summary>
        /// Status and code are checked in one assertion so that a failure message shows both pairs
        /// together with the run's trace.
        /// </summary>
        static void AssertResult(TestStatus status, int code, ISingleTest test)
        {
            Assert.True(status == test.CurrentTestRun.Status && code == test.CurrentTestRun.ErrorCode,
                string.Format("Expected {0} {1}, got {2} {3}: {4}", status, code, test.CurrentTestRun.Status, test.CurrentTestRun.ErrorCode, test.CurrentTestRun.Trace));
        }

        /// <summary>
        /// The N format gives 32 hex digits with no hyphens, so each call makes a distinct folder.
        /// Callers delete it in their finally blocks.
        /// </summary>
        static string NewTempFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "pihc_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void RegistryAccess_WritesReadsBackAndDeletesItsValue()
        {
            // Passing no names only makes sure the product key exists. It is created if missing
            // and then removed on dispose.
            using (new RegistryInput(Registry.CurrentUser, TEST_GEN_HAS_REGISTRY_ACCESS_INFO.PRODUCT_KEY))
            {
                AssertResult(TestStatus.Pass, 0, Run(NewModel(), TEST_GEN_HAS_REGISTRY_ACCESS_INFO.Id));
                // The key cannot be null here because RegistryInput created it if needed. A null
                // value proves the check removed the value it wrote.
                using (var key = Registry.CurrentUser.OpenSubKey(TEST_GEN_HAS_REGISTRY_ACCESS_INFO.PRODUCT_KEY))
                {
                    Assert.Null(key.GetValue(TEST_GEN_HAS_REGISTRY_ACCESS_INFO.CHECK_VALUE_NAME));
                }
            }
        }

        [Fact]
        public void ValidOs_FailsXpServer2003OlderAndUnknownWindows_PassesLaterOnes()
        {
            // Item1 is ProductName and Item2 is CurrentVersion. Null removes the value, which
            // gives the unrecognised-OS case. Item3 and Item4 are the expected status and code.
            var cases = new[]
            {
                Tuple.Create("Microsoft Windows XP", "5.1", TestStatus.Fail, TEST_GEN_IS_VALID_OS_INFO.XP_OS_HAS_EXPIRED),
                Tuple.Create("Microsoft Windows Server 2003", "5.2", TestStatus.Fail, TEST_GEN_IS_VALID_OS_INFO.WIN_SERVER_2003_ABOUT_TO_EXPIRE),
                Tuple.Create("Microsoft Windows 2000", "5.0", TestStatus.Fail, TEST_GEN_IS_VALID_OS_INFO.OS_TOO_OLD),
                Tuple.Create((string)null, (string)null, TestStatus.Fail, TEST_GEN_IS_VALID_OS_INFO.OS_NOT_RECOGNISED),
                Tuple.Create("Windows 7 Professional", "6.1", TestStatus.Pass, 0),
            };
            foreach (var c in cases)
            {
                // Each case restores the registry before the next one starts, so no case sees
                // another's values.
                using (new RegistryInput(Registry.LocalMachine, TEST_GEN_IS_VALID_OS_INFO.WINDOWS_VERSION_KEY, "ProductName", c.Item1, "CurrentVersion", c.Item2))
                {
                    AssertResult(c.Item3, c.Item4, Run(NewModel(), TEST_GEN_IS_VALID_OS_INFO.Id));
                }
            }
        }

        [Fact]
        public void MsiexecProcesses_FailsWhileAnMsiexecProcessRuns()
        {
            // This baseline pass assumes no msiexec process is already running on the machine.
            AssertResult(TestStatus.Pass, 0, Run(NewModel(), TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES_INFO.Id));

            var dir = NewTempFolder();
            // The sleep binary is copied under the name msiexec so that a process with that name
            // exists. The argument 60 keeps it alive well beyond the check.
            var exe = Path.Combine(dir, "msiexec");
            File.Copy("/bin/sleep", exe);
            var process = Process.Start(new ProcessStartInfo(exe, "60") { UseShellExecute = false });
            try
            {
                // The 200 ms pause gives the process time to appear in the process list before the
                // check enumerates it.
                Thread.Sleep(200);
                AssertResult(TestStatus.Fail, TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES_INFO.MSIEXEC_IS_RUNNING, Run(NewModel(), TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES_INFO.Id));
            }
            finally
            {
                // Kill and WaitForExit must run before Directory.Delete, so the executable is no
                // longer in use when its folder is removed.
                process.Kill();
                process.WaitForExit();
                process.Dispose();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void IeVersion_SkipsWithoutIe_PrefersSvcVersion_WarnsBelowVersion8()
        {
            // The three cases are: both values absent gives Skip; svcVersion present gives Pass
            // even with a Version of 7, showing svcVersion is preferred; and Version 7 alone gives
            // Warn.
            string key = TEST_GEN_HAS_VALID_IE_VERSION_INFO.IE_KEY;
            using (new RegistryInput(Registry.LocalMachine, key, "svcVersion", null, "Version", null))
            {
                AssertResult(TestStatus.Skip, 0, Run(NewModel(), TEST_GEN_HAS_VALID_IE_VERSION_INFO.Id));
            }
            using (new RegistryInput(Registry.LocalMachine, key, "svcVersion", "11.0.9600.19036", "Version", "7.0.5730.13"))
            {
                AssertResult(TestStatus.Pass, 0, Run(NewModel(), TEST_GEN_HAS_VALID_IE_VERSION_INFO.Id));
            }
            using (new RegistryInput(Registry.LocalMachine, key, "svcVersion", null, "Version", "7.0.5730.13"))
            {
                AssertResult(TestStatus.Warn, TEST_GEN_HAS_VALID_IE_VERSION_INFO.IE_VERSION_TOO_OLD, Run(NewModel(), TEST_GEN_HAS_VALID_IE_VERSION_INFO.Id));
            }
        }

        [Fact]
        public void Scans_TraceDrivesOsFactsAndEnvironmentAndPass()
        {
            // The variable is set only in this process's environment. The finally block removes it
            // so later tests do not see it.
            Environment.SetEnvironmentVariable("PIHC_TEST_MARKER", "marker-value");
            try
            {
                // One model serves all three scans, so each result is read from its own returned
                // test.
                var model = NewModel();
                var drives = Run(model, TEST_GEN_SCAN_SIMPLE_DRIVE_INFO.Id);
                var os = Run(model, TEST_GEN_SCAN_EXTENDED_OS_DATA_INFO.Id);
                var env = Run(model, TEST_GEN_GET_ENVIRONMENT_VARIABLES_INFO.Id);

                AssertResult(TestStatus.Pass, 0, drives);
                // The expected text follows the format of ExtendedDriveDump, with the root drive
                // reported as fixed.
                Assert.Contains("Drive [/] type [Fixed]", drives.CurrentTestRun.Trace);
                AssertResult(TestStatus.Pass, 0, os);
                Assert.Contains("Machine name: [" + Environment.MachineName + "]", os.CurrentTestRun.Trace);
                AssertResult(TestStatus.Pass, 0, env);
                Assert.Contains("PIHC_TEST_MARKER=marker-value", env.CurrentTestRun.Trace);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PIHC_TEST_MARKER", null);
            }
        }

        [Fact]
        public void NetFrameworks_FailsWithout48_PassesWithIt()
        {
            // SetValue stores the int Release as a DWORD. The first case expects Fail and the
            // second Pass, and the trace is expected to show the subkey name beside its Version.
            string key = TEST_GEN_GET_NET_FRAMEWORKS_INFO.NDP_KEY + @"\v4\Full";
            using (new RegistryInput(Registry.LocalMachine, key, "Release", 461808, "Version", "4.7.03062"))
            {
                AssertResult(TestStatus.Fail, TEST_GEN_GET_NET_FRAMEWORKS_INFO.NET_48_MISSING, Run(NewModel(), TEST_GEN_GET_NET_FRAMEWORKS_INFO.Id));
            }
            using (new RegistryInput(Registry.LocalMachine, key, "Release", 528040, "Version", "4.8.03761"))
            {
                var test = Run(NewModel(), TEST_GEN_GET_NET_FRAMEWORKS_INFO.Id);
                AssertResult(TestStatus.Pass, 0, test);
                Assert.Contains("[v4\\Full]: version 4.8.03761", test.CurrentTestRun.Trace);
            }
        }

        [Fact]
        public void InstallDirLocation_FailsBlankInvalidAndRelativeFolders_PassesRootedOnes()
        {
            // Each key is the folder under test and each value is the expected code, where 0 means
            // Pass. A whitespace-only path counts as blank, a pipe as invalid, a relative path as
            // not rooted, and both drive-letter and slash-rooted paths pass.
            var cases = new Dictionary<string, int>
            {
                { " ", TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO.INSTALL_DIR_BLANK },
                { @"C:\Tax|Assistant", TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO.INSTALL_DIR_INVALID },
                { @"Tax Assistant", TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO.INSTALL_DIR_NOT_ROOTED },
                { @"C:\Tax Assistant", 0 },
                { "/opt/Tax Assistant", 0 },
            };
            foreach (var c in cases)
            {
                // A fresh model per case keeps one case's InstallDir from reaching the next.
                var model = NewModel();
                model.ActiveInstall.UserConfigFile.InstallDir = c.Key;
                AssertResult(c.Value == 0 ? TestStatus.Pass : TestStatus.Fail, c.Value, Run(model, TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO.Id));
            }
        }

        [Fact]
        public void InstallDriveSpace_UsesTheMinimumOfTheInstallAction_FailsWithoutDrive()
        {
            // The default install action passes against the minimum of 1. Once the action is
            // Upgrade the run fails, because no drive has long.MaxValue bytes free. The URL is
            // expected in the error text.
            Action<ITestBuilder> minimums = b => ((IHasMinimumDriveSpaceParameters)b).AddParameters(1, long.MaxValue, "http://requirements.example/");
            var model = NewModel();
            // A folder under the temp path gives the check a drive that exists on this machine.
            model.ActiveInstall.UserConfigFile.InstallDir = Path.Combine(Path.GetTempPath(), "Tax Assistant");
            AssertResult(TestStatus.Pass, 0, Run(model, TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO.Id, minimums));

            model.ActiveInstall.InstallTypeAction = InstallTypeActions.Upgrade;
            var test = Run(model, TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO.Id, minimums);
            AssertResult(TestStatus.Fail, TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO.NOT_ENOUGH_FREE_SPACE, test);
            Assert.Contains("http://requirements.example/", test.CurrentTestRun.ErrorText);

            // An empty InstallDir leaves the check with no drive, which gives NO_INSTALL_DRIVE
            // instead of a space failure.
            model.ActiveInstall.UserConfigFile.InstallDir = string.Empty;
            AssertResult(TestStatus.Fail, TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO.NO_INSTALL_DRIVE, Run(model, TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO.Id, minimums));
        }

        [Fact]
        public void CustomerReference_ReadsTheSavedUserConfig_FailsMissingUnreadableOrUnsetReference()
        {
            var dir = NewTempFolder();
            var file = Path.Combine(dir, TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.APP_CONFIG_XML_FILE);
            // A null reference leaves the file as it is. Any other value saves a user config
            // through a second, separate container, so the file is written by the program's own
            // serializer.
            Func<string, ISingleTest> run = reference =>
            {
                var model = NewModel();
                model.ActiveInstall.UserConfigFile.InstallDir = dir;
                if (reference != null)
                {
                    var c = Composition.Compose("/PIHC_CONFIG=" + Composition.ShippedConfig);
                    var master = c.GetExportedValue<IMasterModel>();
                    // This copies the installer info NewModel read, since the second container's
                    // model has none set.
                    master.HealthModel.InstallerInfo = model.InstallerInfo;
                    var saved = master.HealthModel.ActiveInstall.UserConfigFile;
                    saved.InstallDir = dir;
                    saved.CustomerReference = reference;
                    saved.CompanyName = "Example Ltd";
                    Assert.True(saved.SerializeToFile(file, master, new StringBuilder()));
                }
                return Run(model, TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.Id);
            };
            try
            {
                // The order matters: no file yet, then non-XML text, then a saved config with an
                // empty reference, then a valid one. Each step overwrites what the previous one
                // left.
                AssertResult(TestStatus.Fail, TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.APP_CONFIG_FILE_MISSING, run(null));

                File.WriteAllText(file, "not xml");
                AssertResult(TestStatus.Fail, TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.APP_CONFIG_FILE_UNREADABLE, run(null));

                AssertResult(TestStatus.Fail, TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.CUSTOMER_REFERENCE_MISSING, run(string.Empty));

                var test = run("QV-1234");
                AssertResult(TestStatus.Pass, 0, test);
                Assert.Contains("[QV-1234], company [Example Ltd]", test.CurrentTestRun.Trace);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AccessUrl_PassesBelow400_FailsOn404AndUnresolvableNameWithItsAction()
        {
            // The HTTP server answers /ok with 200 and every other path with 404.
            var port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            // When the listener is stopped, GetContext throws one of the caught exception types,
            // which ends the loop. The thread is a background thread so it cannot keep the process
            // alive.
            var server = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        context.Response.StatusCode = context.Request.Url.AbsolutePath == "/ok" ? 200 : 404;
                        context.Response.Close();
                    }
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                }
            }) { IsBackground = true };
            server.Start();
            Func<string, ISingleTest> run = url =>
            {
                var model = NewModel();
                // Composition points the default proxy at a listener that answers 200 to
                // everything. Clearing it after NewModel sends the request straight to this
                // server; clearing it before NewModel would be undone by Compose.
                WebRequest.DefaultWebProxy = null;
                // The error text is expected to join the second and third parameters with "for".
                // The action is passed as the enum's name and read back through ActionOnError.
                return Run(model, TEST_GEN_CAN_ACCESS_URL_INFO.Id,
                    b => ((IHas4Parameters)b).AddParameters(url, "Cloud Suite access", "Quavito", ActionOnError.Abort.ToString()));
            };
            try
            {
                AssertResult(TestStatus.Pass, 0, run(string.Format("http://127.0.0.1:{0}/ok", port)));
                AssertResult(TestStatus.Fail, TEST_GEN_CAN_ACCESS_URL_INFO.URL_NOT_REACHABLE, run(string.Format("http://127.0.0.1:{0}/missing", port)));
            }
            finally
            {
                // Stopping and closing the listener ends the server thread before the
                // unresolvable-name case runs.
                listener.Stop();
                listener.Close();
            }

            // Names under the reserved .invalid top-level domain never resolve. The check must
            // report failure within 15 seconds rather than hang.
            var watch = Stopwatch.StartNew();
            var test = run("http://nonexistent.invalid/");
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(15), "took " + watch.Elapsed);
            AssertResult(TestStatus.Fail, TEST_GEN_CAN_ACCESS_URL_INFO.URL_NOT_REACHABLE, test);
            Assert.Contains("Cloud Suite access for Quavito", test.CurrentTestRun.ErrorText);
            Assert.Equal(ActionOnError.Abort, test.ActionOnError);
        }

        /// <summary>
        /// Binding port 0 makes the OS choose a free port. The listener is stopped so that the
        /// HttpListener can bind the same number.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void DrmScan_FolderWithVersionedProgramGivesUpgradeWithItsVersion()
        {
            var dir = NewTempFolder();
            // The test assembly is copied in as a file with a known FileVersion.
            var program = typeof(HealthCheckTests).Assembly.Location;
            File.Copy(program, Path.Combine(dir, "Folder.exe"));
            try
            {
                // The folder is stored with a trailing slash. The assertion on InstallDir expects
                // it back without one.
                using (new RegistryInput(Registry.CurrentUser, DRM_KEY, "Folder", dir + "/"))
                {
                    var model = NewModel();
                    AssertResult(TestStatus.Pass, 0, Run(model, TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM_INFO.Id));
                    var config = (IDRMUserConfigFile)model.ActiveInstall.UserConfigFile;
                    Assert.Equal(InstallTypeActions.Upgrade, model.ActiveInstall.InstallTypeAction);
                    Assert.Equal(dir, config.InstallDir);
                    // The expected version is the copied file's FileVersion parsed into a Version.
                    Assert.Equal(new Version(FileVersionInfo.GetVersionInfo(program).FileVersion), config.CurrentVersion);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DrmScan_NoUsableFolderGivesNewInstall_DeletesInvalidAndMissingButNotBlankEntries()
        {
            // Item1 is the Folder value, where null leaves it absent. Item2 is whether the value
            // should still exist after the scan: an invalid or missing folder is deleted, a blank
            // one is kept, and an absent one stays absent.
            var cases = new[]
            {
                Tuple.Create((string)null, false),
                Tuple.Create(@"C:\Tax|Assistant", false),
                Tuple.Create("/nonexistent/Tax Assistant", false),
                Tuple.Create(string.Empty, true),
            };
            foreach (var c in cases)
            {
                using (new RegistryInput(Registry.CurrentUser, DRM_KEY, "Folder", c.Item1))
                {
                    var model = NewModel();
                    AssertResult(TestStatus.Pass, 0, Run(model, TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM_INFO.Id));
                    Assert.Equal(InstallTypeActions.NewInstall, model.ActiveInstall.InstallTypeAction);
                    // With no usable folder, the default install dir is "Tax Assistant" combined
                    // with the root of the first fixed drive, which is "/" on this machine.
                    Assert.Equal(Path.Combine("/", "Tax Assistant"), model.ActiveInstall.UserConfigFile.InstallDir);
                    using (var key = Registry.CurrentUser.OpenSubKey(DRM_KEY))
                    {
                        Assert.Equal(c.Item2, key.GetValue("Folder") != null);
                    }
                }
            }
        }

        [Fact]
        public void DrmScan_UpdateOnlyInstallerFailsOnNewInstall()
        {
            // This writes a temporary copy of the shipped configuration that is update-only: sub
            // type UPDATE and no clean install.
            var config = Path.Combine(Path.GetTempPath(), "pihc_update_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(config, File.ReadAllText(Composition.ShippedConfig)
                .Replace("installer_sub_type=\"GOLD\"", "installer_sub_type=\"UPDATE\"")
                .Replace("can_clean_install=\"true\"", "can_clean_install=\"false\""));
            try
            {
                // Removing Folder means no existing install is found, so the scan would choose a
                // new install, which an update-only installer refuses.
                using (new RegistryInput(Registry.CurrentUser, DRM_KEY, "Folder", null))
                {
                    AssertResult(TestStatus.Fail, TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM_INFO.IS_UPDATE_INSTALLER_ON_NEW,
                        Run(NewModel(config), TEST_SCAN_FOR_EXISTING_LOCAL_INSTALLATIONS_DRM_INFO.Id));
                }
            }
            finally
            {
                File.Delete(config);
            }
        }

        [Fact]
        public void X64ProgramFilesCheck_FailsByItsOwnExceptionWithoutASystemDirectory()
        {
            // This is a precondition on the machine: a 64-bit OS reporting an empty system
            // directory. The check is then expected to throw, and the framework records that as
            // Fail with EXCEPTION_ERROR_CODE.
            Assert.True(Environment.Is64BitOperatingSystem && Environment.SystemDirectory == string.Empty);
            AssertResult(TestStatus.Fail, TestBuilder.EXCEPTION_ERROR_CODE, Run(NewModel(), TEST_GEN_IS_X64_INSTALL_DIR_IN_PROG_FILES_INFO.Id));
        }

        /// <summary>
        /// Sets (or, for null, removes) values under a registry key for the length of a test and
        /// puts back what was there: the old values, or no key at all when it had to be created.
        /// </summary>
        internal sealed class RegistryInput : IDisposable
        {
            readonly RegistryKey _hive;
            readonly string _key;
            /// <summary>
            /// This is the topmost path segment that did not exist, or null when the whole key
            /// already existed.
            /// </summary>
            readonly string _createdKey;
            /// <summary>
            /// Each value here is the one found before the test set it, or null when the name was
            /// absent.
            /// </summary>
            readonly Dictionary<string, object> _oldValues = new Dictionary<string, object>();

            /// <summary>
            /// The arguments must alternate name and value. For example, with key A\B\C where A
            /// exists but A\B does not, _createdKey becomes A\B, CreateSubKey makes both B and C,
            /// and Dispose deletes the tree from A\B.
            /// </summary>
            public RegistryInput(RegistryKey hive, string key, params object[] namesAndValues)
            {
                _hive = hive;
                _key = key;
                string path = null;
                foreach (var part in key.Split('\\'))
                {
                    path = path == null ? part : path + "\\" + part;
                    using (var k = hive.OpenSubKey(path))
                    {
                        if (k == null)
                        {
                            _createdKey = path;
                            break;
                        }
                    }
                }
                using (var k = hive.CreateSubKey(key))
                {
                    for (int i = 0; i < namesAndValues.Length; i += 2)
                    {
                        var name = (string)namesAndValues[i];
                        // An absent name reads back as null, so Dispose deletes it again.
                        _oldValues[name] = k.GetValue(name);
                        Set(k, name, namesAndValues[i + 1]);
                    }
                }
            }

            public void Dispose()
            {
                // A key this class created is deleted whole, so there are no individual values to
                // restore.
                if (_createdKey != null)
                {
                    _hive.DeleteSubKeyTree(_createdKey, false);
                    return;
                }
                // The second argument opens the key writable, which both SetValue and DeleteValue
                // need.
                using (var k = _hive.OpenSubKey(_key, true))
                {
                    foreach (var old in _oldValues)
                    {
                        Set(k, old.Key, old.Value);
                    }
                }
            }

            /// <summary>
            /// A null value deletes the name, and passing false means a name that is already absent
            /// does not throw. For anything else, SetValue infers the registry kind from the type:
            /// int becomes DWORD and string becomes String.
            /// </summary>
            static void Set(RegistryKey key, string name, object value)
            {
                if (value == null)
                {
                    key.DeleteValue(name, false);
                }
                else
                {
                    key.SetValue(name, value);
                }
            }
        }
    }
}
