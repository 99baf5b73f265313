/*
 * Health check TEST_GEN_GET_NET_FRAMEWORKS: checks which .NET Framework versions are installed.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_GET_NET_FRAMEWORKS_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_GET_NET_FRAMEWORKS";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Installed .NET Frameworks" },
                { 11, "Checks which .NET Framework versions are installed." },
            };
        }
    }
}
