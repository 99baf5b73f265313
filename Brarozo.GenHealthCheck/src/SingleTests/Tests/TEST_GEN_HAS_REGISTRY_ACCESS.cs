/*
 * Health check TEST_GEN_HAS_REGISTRY_ACCESS: writes a value under the product's key in the current
 * user's registry, reads it back and deletes it; fails when any of the three cannot be done.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Security;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    /// <summary>
    /// Holds the name, key, value name and failure code the builder uses.
    /// </summary>
    public class TEST_GEN_HAS_REGISTRY_ACCESS_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_HAS_REGISTRY_ACCESS";

        /// <summary>The key under HKCU the check writes its value to, and the value's name.</summary>
        public const string PRODUCT_KEY = @"Software\BRAROZO\PIHC";
        /// <summary>
        /// The builder creates this value and deletes it within one run.
        /// </summary>
        public const string CHECK_VALUE_NAME = "RegistryAccessCheck";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        /// <summary>
        /// Serves both as the failure code and as the key of its message in `Texts`.
        /// </summary>
        public static int NO_REGISTRY_ACCESS = -30;

        public override void LoadTextDictionary()
        {
            // {0} is the key, {1} the reason.
            Texts = new Dictionary<int, string>
            {
                { 10, "Registry access" },
                { 11, "Checks that the current user's registry can be read and written." },

                { NO_REGISTRY_ACCESS, "The registry key [HKCU\\{0}] could not be written, read back and cleared:\n{1}\n\nPlease check the permissions of the current user." },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_HAS_REGISTRY_ACCESS_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_HasRegistryAccess : TestBuilder
    {
        [ImportingConstructor]
        public Builder_HasRegistryAccess(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_HAS_REGISTRY_ACCESS_INFO())
        {
            // Ties the check to the current test run's execute event.
            Test.CurrentTestRun.ExecuteTestHandler += this.HasRegistryAccess;
        }

        public override ITestBuilder Clone()
        {
            // A new builder from the same `Model`, with its own subscription.
            return new Builder_HasRegistryAccess(Model);
        }

        public void HasRegistryAccess(object sender, ExecuteTestEventArgs e)
        {
            // Uses `SafeTestAction` because `helper.Reg.HKCU` is needed.
            SafeTestAction("HasRegistryAccess", e, helper =>
            {
                helper.SetInProgress();

                string key = TEST_GEN_HAS_REGISTRY_ACCESS_INFO.PRODUCT_KEY;
                // A new GUID on each run means a value left from an earlier run cannot pass as the
                // one just written.
                string written = Guid.NewGuid().ToString();
                // Staying null means all three steps worked; any text set below marks failure and
                // becomes the {1} of the message.
                string reason = null;
                try
                {
                    // `CreateSubKey` opens the key or creates it. The `using` closes the handle
                    // even when a step throws.
                    using (var k = helper.Reg.HKCU.CreateSubKey(key))
                    {
                        k.SetValue(TEST_GEN_HAS_REGISTRY_ACCESS_INFO.CHECK_VALUE_NAME, written);
                        // `as string` yields null when the value is absent or not a string, and
                        // null then fails the comparison below.
                        var read = k.GetValue(TEST_GEN_HAS_REGISTRY_ACCESS_INFO.CHECK_VALUE_NAME) as string;
                        // The delete comes before the comparison, so the value is removed even
                        // when the read-back differs. The key itself is left in place.
                        k.DeleteValue(TEST_GEN_HAS_REGISTRY_ACCESS_INFO.CHECK_VALUE_NAME);
                        // String `!=` compares contents, not references.
                        if (read != written)
                        {
                            reason = string.Format("The value read back was [{0}] instead of [{1}].", read, written);
                        }
                    }
                }
                catch (Exception ex) when (ex is UnauthorizedAccessException || ex is SecurityException || ex is IOException)
                {
                    reason = ex.Message;
                }

                if (reason == null)
                {
                    helper.TraceMessage("Wrote, read back and deleted a value under [HKCU\\{0}].", key);
                    helper.SetFinalStatusOK();
                }
                else
                {
                    int code = TEST_GEN_HAS_REGISTRY_ACCESS_INFO.NO_REGISTRY_ACCESS;
                    // Fills {0} with the key and {1} with the reason before failing with the code.
                    helper.SetFinalStatusFailed(code, helper.TraceMessage(InfoClass.Texts[code], key, reason));
                }
            }, Model.IsInUIMode);
        }
    }
}
