/*
 * A single health check and its run: the status, error code and trace a run records, the event
 * that runs the check's code, and the filter the summary lists tests by.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Brarozo.GenHealthCheck.SingleTests;

namespace Brarozo.GenHealthCheck
{
    /// <summary>
    /// A check's fixed identity and texts, plus the one run object that holds its latest result;
    /// ActionOnError is settable so a builder can fill it from its parameters after the test
    /// exists.
    /// </summary>
    public interface ISingleTest
    {
        ITestId Id { get; }
        string Title { get; }
        string Description { get; }
        ActionOnError ActionOnError { get; set; }
        ISingleTestRun CurrentTestRun { get; }
    }

    public interface ISingleTestRun
    {
        TestStatus Status { get; set; }
        int ErrorCode { get; set; }
        string ErrorText { get; set; }
        string Trace { get; }
        void AppendTrace(string text);
        /// <summary>
        /// A check's code subscribes here, and each Execute raises it once; every builder attaches
        /// its handler in its constructor.
        /// </summary>
        event EventHandler<ExecuteTestEventArgs> ExecuteTestHandler;
        /// <summary>Clears the last result and raises ExecuteTestHandler.</summary>
        void Execute();
    }

    public class ExecuteTestEventArgs : EventArgs
    {
        public ExecuteTestEventArgs(ISingleTestRun testRun)
        {
            TestRun = testRun;
        }

        public ISingleTestRun TestRun { get; private set; }
    }

    public static class SingleTestExtensions
    {
        /// <summary>
        /// Where is lazy, so each test's Status is read when the result is enumerated, not when
        /// this is called; enumerating it again after more runs can give a different set.
        /// </summary>
        public static IEnumerable<ISingleTest> GetFilteredTests(this IEnumerable<ISingleTest> tests, TestStatus status)
        {
            return tests.Where(t => t.CurrentTestRun.Status == status);
        }
    }
}

namespace Brarozo.GenHealthCheck.SingleTests
{
    public interface ITestId
    {
        string Key { get; }
    }

    public class TestId : ITestId
    {
        public TestId(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }

    public class SingleTest : ISingleTest
    {
        /// <summary>
        /// The info class's Texts must already hold keys 10 and 11, or the Dictionary indexer
        /// throws KeyNotFoundException here.
        /// </summary>
        public SingleTest(ITestId id, TestInfoBase infoClass)
        {
            Id = id;
            Title = infoClass.Texts[10];
            Description = infoClass.Texts[11];
            // Each test owns one run for its whole life; Execute resets that object in place, so a
            // new run overwrites the result of the previous one.
            CurrentTestRun = new SingleTestRun();
        }

        public ITestId Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public ActionOnError ActionOnError { get; set; }
        public ISingleTestRun CurrentTestRun { get; private set; }
    }

    public class SingleTestRun : ISingleTestRun
    {
        readonly StringBuilder _trace = new StringBuilder();

        public TestStatus Status { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorText { get; set; }
        /// <summary>
        /// Builds a new string from the buffer on every read.
        /// </summary>
        public string Trace { get { return _trace.ToString(); } }

        public event EventHandler<ExecuteTestEventArgs> ExecuteTestHandler;

        public void AppendTrace(string text)
        {
            // AppendLine puts a line break after each entry, so every TraceMessage call starts on
            // its own line.
            _trace.AppendLine(text);
        }

        /// <summary>
        /// The reset comes before the event so a handler starts at NotRun with an empty trace,
        /// which TestHelper.CanContinue relies on. With no subscriber the run just stays NotRun.
        /// </summary>
        public void Execute()
        {
            Status = TestStatus.NotRun;
            ErrorCode = 0;
            ErrorText = null;
            _trace.Clear();
            // Handlers run synchronously on the caller's thread, and an exception a handler does
            // not catch leaves Execute; builders route their code through RunSafely for this
            // reason.
            ExecuteTestHandler?.Invoke(this, new ExecuteTestEventArgs(this));
        }
    }

    /// <summary>
    /// The texts of one check, keyed by integer: 10 the title, 11 the description, and the codes
    /// of its failures.
    /// </summary>
    public abstract class TestInfoBase
    {
        /// <summary>
        /// The abstract method runs from the base constructor before any derived constructor body,
        /// so an override may only use constants and static members, as every override shown does.
        /// </summary>
        protected TestInfoBase()
        {
            LoadTextDictionary();
        }

        /// <summary>
        /// LoadTextDictionary must assign this; SingleTest and each check index into it directly.
        /// </summary>
        public Dictionary<int, string> Texts { get; protected set; }

        public abstract void LoadTextDictionary();
    }
}
