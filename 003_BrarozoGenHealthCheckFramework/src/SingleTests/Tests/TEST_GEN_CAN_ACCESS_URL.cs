/*
 * Health check TEST_GEN_CAN_ACCESS_URL: checks that a web address the product needs can be reached.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_CAN_ACCESS_URL_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_CAN_ACCESS_URL";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Can a web address be reached?" },
                { 11, "Checks that a web address the product needs can be reached." },
            };
        }
    }
}
