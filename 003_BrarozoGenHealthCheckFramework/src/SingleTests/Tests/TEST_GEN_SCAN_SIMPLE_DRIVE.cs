/*
 * Health check TEST_GEN_SCAN_SIMPLE_DRIVE: lists the drives of this PC with their free space.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_SCAN_SIMPLE_DRIVE_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_SCAN_SIMPLE_DRIVE";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Scan drives" },
                { 11, "Lists the drives of this PC with their free space." },
            };
        }
    }
}
