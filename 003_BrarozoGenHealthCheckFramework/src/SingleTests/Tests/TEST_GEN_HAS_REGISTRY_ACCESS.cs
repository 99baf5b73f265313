/*
 * Health check TEST_GEN_HAS_REGISTRY_ACCESS: checks that the current user's registry can be read and written.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_HAS_REGISTRY_ACCESS_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_HAS_REGISTRY_ACCESS";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Registry access" },
                { 11, "Checks that the current user's registry can be read and written." },
            };
        }
    }
}
