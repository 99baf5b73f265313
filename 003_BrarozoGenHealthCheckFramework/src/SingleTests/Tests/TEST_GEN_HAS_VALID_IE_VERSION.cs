/*
 * Health check TEST_GEN_HAS_VALID_IE_VERSION: checks that the installed Internet Explorer version is supported.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_HAS_VALID_IE_VERSION_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_HAS_VALID_IE_VERSION";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Internet Explorer version" },
                { 11, "Checks that the installed Internet Explorer version is supported." },
            };
        }
    }
}
