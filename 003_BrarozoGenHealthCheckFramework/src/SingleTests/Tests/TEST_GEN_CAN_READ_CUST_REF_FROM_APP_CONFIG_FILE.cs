/*
 * Health check TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE: reads the customer reference from the installed application's configuration file.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Read the customer reference" },
                { 11, "Reads the customer reference from the installed application's configuration file." },
            };
        }
    }
}
