/*
 * Health check TEST_GEN_SCAN_EXTENDED_OS_DATA: records the Operating System name, version and architecture.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_SCAN_EXTENDED_OS_DATA_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_SCAN_EXTENDED_OS_DATA";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Scan Operating System details" },
                { 11, "Records the Operating System name, version and architecture." },
            };
        }
    }
}
