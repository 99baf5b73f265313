/*
 * The test framework: builders exported under their test name, the helper a check's code works
 * through (statuses, trace and registry), the guard that turns an exception into a failed status,
 * and what the checks learn about this PC.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using Microsoft.Win32;

using Brarozo.IfxLite;
using Brarozo.Generic.Model;

namespace Brarozo.GenHealthCheck.SingleTests
{
    /// <summary>
    /// Names the test a builder exports, as MEF metadata beside its Export of ITestBuilder.
    /// </summary>
    [MetadataAttribute, AttributeUsage(AttributeTargets.Class)]
    public class ExportTestIdAttribute : Attribute
    {
        /// <summary>
        /// MEF copies this into ITestIdMetadata.TestName by matching the property name, and
        /// TestBuilder's constructor reads it by reflection.
        /// </summary>
        public string TestName { get; set; }
    }

    /// <summary>
    /// A MEF metadata view: its property names must match those of ExportTestIdAttribute.
    /// </summary>
    public interface ITestIdMetadata
    {
        string TestName { get; }
    }

    public interface ITestBuilder
    {
        /// <summary>
        /// TestBuilder returns the same test on every call, so callers share that test and its run.
        /// </summary>
        ISingleTest BuildTest();
        /// <summary>
        /// TestFrwx only hands out clones, so each caller gets a fresh test and run; any parameters
        /// must be carried over by the clone itself.
        /// </summary>
        ITestBuilder Clone();
    }

    public interface IHasMinimumDriveSpaceParameters
    {
        void AddParameters(long newInstallMinimum, long upgradeMinimum, string systemRequirementsUrl);
    }

    public interface IHas4Parameters
    {
        void AddParameters(string param1, string param2, string param3, string param4);
    }

    public abstract class TestBuilder : ITestBuilder
    {
        /// <summary>The error code of a check that ended in an exception.</summary>
        public const int EXCEPTION_ERROR_CODE = -1;

        protected TestBuilder(IGenHealthCheckModel model, TestInfoBase infoClass)
        {
            Model = model;
            InfoClass = infoClass;
            // GetType() is the runtime type, so the concrete builder must carry
            // ExportTestIdAttribute; without it the cast yields null and reading TestName throws
            // NullReferenceException.
            var name = ((ExportTestIdAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ExportTestIdAttribute))).TestName;
            // The id's Key is the exported name, the same string GetTestBuilder matches on.
            Test = new SingleTest(new TestId(name), infoClass);
        }

        public IGenHealthCheckModel Model { get; private set; }
        public TestInfoBase InfoClass { get; private set; }
        public ISingleTest Test { get; private set; }

        public ISingleTest BuildTest()
        {
            return Test;
        }

        public abstract ITestBuilder Clone();

        public void SafeTestAction(string testName, ExecuteTestEventArgs e, Action<ITestHelper> action, bool isInUIMode)
        {
            // Each run gets its own helper and a new RegistryHelper.
            RunSafely(new TestHelper(Model, e.TestRun, new RegistryHelper()), testName, action);
        }

        public void SafeTestActionWithoutRegistry(string testName, ExecuteTestEventArgs e, Action<ITestHelper> action, bool isInUIMode)
        {
            // Reg is null here, so a check run this way must not touch helper.Reg.
            RunSafely(new TestHelper(Model, e.TestRun, null), testName, action);
        }

        /// <summary>
        /// Any exception from the action, even one thrown after a final status was set, ends the
        /// run as Fail with code -1.
        /// </summary>
        static void RunSafely(ITestHelper helper, string testName, Action<ITestHelper> action)
        {
            try
            {
                action(helper);
            }
            catch (Exception ex)
            {
                // The message is formed and added to the trace before the status is set; the
                // exception details go in as an argument, not as the format, so braces in them
                // cannot break string.Format.
                helper.SetFinalStatusFailed(EXCEPTION_ERROR_CODE, helper.TraceMessage("{0} failed with an exception:\n{1}", testName, ex.ExceptionToDetailsString()));
            }
        }
    }

    public interface ITestHelper
    {
        IGenHealthCheckModel Model { get; }
        /// <summary>Registry access, or null for a check run without it.</summary>
        RegistryHelper Reg { get; }
        /// <summary>True until the check sets a final status.</summary>
        bool CanContinue { get; }
        void SetInProgress();
        string TraceMessage(string format, params object[] args);
        void SetFinalStatusOK();
        void SetFinalStatusWarning(int code, string text);
        void SetFinalStatusFailed(int code, string text);
        void SetFinalStatusSkipped(string text);
    }

    public class TestHelper : ITestHelper
    {
        readonly ISingleTestRun _run;

        public TestHelper(IGenHealthCheckModel model, ISingleTestRun run, RegistryHelper reg)
        {
            Model = model;
            _run = run;
            Reg = reg;
        }

        public IGenHealthCheckModel Model { get; private set; }
        public RegistryHelper Reg { get; private set; }
        /// <summary>
        /// Reads the run's live status, so it turns false after any SetFinalStatus call, including
        /// Skip.
        /// </summary>
        public bool CanContinue { get { return _run.Status == TestStatus.NotRun || _run.Status == TestStatus.InProgress; } }

        public void SetInProgress()
        {
            _run.Status = TestStatus.InProgress;
        }

        /// <summary>Adds the text, formatted when arguments are given, to the trace and returns it.</summary>
        public string TraceMessage(string format, params object[] args)
        {
            // With no arguments the text is used as it stands, so braces in a plain message are
            // harmless; with arguments it must be a valid composite format or string.Format throws
            // FormatException.
            string text = args.Length == 0 ? format : string.Format(format, args);
            _run.AppendTrace(text);
            return text;
        }

        public void SetFinalStatusOK()
        {
            // Leaves ErrorCode and ErrorText as they are, which after Execute's reset are 0 and
            // null.
            _run.Status = TestStatus.Pass;
        }

        public void SetFinalStatusWarning(int code, string text)
        {
            SetFinalStatus(TestStatus.Warn, code, text);
        }

        public void SetFinalStatusFailed(int code, string text)
        {
            SetFinalStatus(TestStatus.Fail, code, text);
        }

        public void SetFinalStatusSkipped(string text)
        {
            // A skip carries code 0.
            SetFinalStatus(TestStatus.Skip, 0, text);
        }

        /// <summary>
        /// Never checks for an earlier final status, so the last call wins.
        /// </summary>
        void SetFinalStatus(TestStatus status, int code, string text)
        {
            _run.Status = status;
            _run.ErrorCode = code;
            _run.ErrorText = text;
        }
    }

    /// <summary>
    /// Registry values named by a key path and value name joined with '\' or '/'.
    /// </summary>
    public class RegistryHelper
    {
        public RegistryKey HKCU { get { return Registry.CurrentUser; } }
        public RegistryKey HKLM { get { return Registry.LocalMachine; } }

        /// <summary>
        /// The value name is matched case-insensitively; a missing key gives false.
        /// </summary>
        public bool DoesRegistryValueExist(RegistryKey hive, string path)
        {
            string valueName;
            using (var key = OpenKey(hive, path, false, out valueName))
            {
                return key != null && key.GetValueNames().Contains(valueName, StringComparer.OrdinalIgnoreCase);
            }
        }

        public string GetRegistryValueString(RegistryKey hive, string path, string defaultValue)
        {
            string valueName;
            using (var key = OpenKey(hive, path, false, out valueName))
            {
                // GetValue gives null for a missing value, which falls back to the default; other
                // values become text through ToString, for example a DWORD of 5 becomes "5".
                var value = key == null ? null : key.GetValue(valueName);
                return value == null ? defaultValue : value.ToString();
            }
        }

        public void DeleteRegistryValue(RegistryKey hive, string path)
        {
            string valueName;
            using (var key = OpenKey(hive, path, true, out valueName))
            {
                if (key != null)
                {
                    // Passing false makes a missing value no error; a missing key means nothing is
                    // deleted.
                    key.DeleteValue(valueName, false);
                }
            }
        }

        static RegistryKey OpenKey(RegistryKey hive, string path, bool writable, out string valueName)
        {
            // Example: "SOFTWARE\\Vendor\\App\\Version" splits into key "SOFTWARE\\Vendor\\App"
            // and value "Version"; a path ending in a separator names the key's default
            // (empty-named) value.
            int split = path.LastIndexOfAny(new[] { '\\', '/' });
            valueName = path.Substring(split + 1);
            // With no separator the whole path is the value name, read from the hive itself.
            return split < 0 ? hive : hive.OpenSubKey(path.Substring(0, split), writable);
        }
    }

    /// <summary>
    /// Hands out a fresh clone of the builder exported under a test's name.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class TestFrwx
    {
        public TestFrwx()
        {
            PcInfo = new PcInfo();
        }

        /// <summary>
        /// Each Lazy makes its builder when Value is first read and keeps it; GetTestBuilder uses
        /// that instance only as a prototype to clone.
        /// </summary>
        [ImportMany]
        public IEnumerable<Lazy<ITestBuilder, ITestIdMetadata>> Builders { get; set; }

        public PcInfo PcInfo { get; private set; }

        /// <summary>
        /// Names are compared with ordinal ==; when two builders export the same name, the first in
        /// import order wins.
        /// </summary>
        public ITestBuilder GetTestBuilder(ITestId id)
        {
            var builder = Builders.FirstOrDefault(b => b.Metadata.TestName == id.Key);
            if (builder == null)
            {
                throw new GenHealthCheckException(string.Format("No test builder is exported for [{0}].", id.Key));
            }
            // The caller gets a new builder with its own test and run; only what that builder's
            // Clone copies carries over.
            return builder.Value.Clone();
        }
    }

    public class PcInfo
    {
        public PcInfo()
        {
            OSInfo = new OSInfo();
        }

        public OSInfo OSInfo { get; private set; }

        /// <summary>What the scan for existing installations found, or null before it ran.</summary>
        public DetectedStateInfo DetectedState { get; private set; }

        /// <summary>
        /// Replaces any earlier result; null puts it back to "not scanned".
        /// </summary>
        public void SetDetectedStateData(DetectedStateInfo detectedState)
        {
            DetectedState = detectedState;
        }
    }

    public class OSInfo
    {
        /// <summary>
        /// Reports the operating system, so a 32-bit process on 64-bit Windows still sees true.
        /// </summary>
        public bool IsOS64Bit { get { return Environment.Is64BitOperatingSystem; } }
    }
}
