/*
 * Health check TEST_GEN_GET_ENVIRONMENT_VARIABLES: records the environment variables of this
 * process, sorted by name; always passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    /// <summary>
    /// Carries the check's name and its text table; the builder hands a new instance to the base
    /// constructor, and the same class is used through `InfoClass.Texts` in the other checks.
    /// </summary>
    public class TEST_GEN_GET_ENVIRONMENT_VARIABLES_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_GET_ENVIRONMENT_VARIABLES";

        /// <summary>
        /// Builds a new `TestId` from `NAME` on each read, so two reads give two separate objects.
        /// </summary>
        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        /// <summary>
        /// Replaces `Texts` with a new dictionary on each call.
        /// </summary>
        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Environment variables" },
                { 11, "Records the environment variables of this process." },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_GET_ENVIRONMENT_VARIABLES_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_GetEnvironmentVariables : TestBuilder
    {
        [ImportingConstructor]
        public Builder_GetEnvironmentVariables(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_GET_ENVIRONMENT_VARIABLES_INFO())
        {
            // The check runs only when the current test run raises `ExecuteTestHandler`. This
            // subscription is its only link to that run.
            Test.CurrentTestRun.ExecuteTestHandler += this.GetEnvironmentVariables;
        }

        /// <summary>
        /// Goes through the importing constructor again. The clone therefore gets its own info
        /// object and its own subscription; nothing is copied from this builder.
        /// </summary>
        public override ITestBuilder Clone()
        {
            return new Builder_GetEnvironmentVariables(Model);
        }

        public void GetEnvironmentVariables(object sender, ExecuteTestEventArgs e)
        {
            // The body runs as a lambda, together with the action name, the event args and the
            // model's UI-mode flag.
            SafeTestActionWithoutRegistry("GetEnvironmentVariables", e, helper =>
            {
                helper.SetInProgress();

                // `GetEnvironmentVariables` returns a non-generic `IDictionary`, so
                // `Cast<DictionaryEntry>` is needed before LINQ can order it. Keys compare ordinal
                // and case-insensitive, so "Path" comes before "PROCESSOR_ARCHITECTURE", because
                // 'A' < 'R'.
                foreach (var v in Environment.GetEnvironmentVariables().Cast<DictionaryEntry>().OrderBy(v => (string)v.Key, StringComparer.OrdinalIgnoreCase))
                {
                    // Writes one trace line per variable, in NAME=value form.
                    helper.TraceMessage("{0}={1}", v.Key, v.Value);
                }

                // Reached whatever the variables hold, so this check never fails on their content.
                helper.SetFinalStatusOK();
            }, Model.IsInUIMode);
        }
    }
}
