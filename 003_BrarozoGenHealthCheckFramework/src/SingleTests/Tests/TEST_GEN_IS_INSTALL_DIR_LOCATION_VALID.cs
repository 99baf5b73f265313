/*
 * Health check TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID: checks that the installation directory is a valid, rooted path on a fixed drive.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Is the installation directory valid?" },
                { 11, "Checks that the installation directory is a valid, rooted path on a fixed drive." },
            };
        }
    }
}
