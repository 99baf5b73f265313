/*
 * Health check TEST_GEN_GET_ENVIRONMENT_VARIABLES: records the environment variables of this process.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_GET_ENVIRONMENT_VARIABLES_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_GET_ENVIRONMENT_VARIABLES";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Environment variables" },
                { 11, "Records the environment variables of this process." },
            };
        }
    }
}
