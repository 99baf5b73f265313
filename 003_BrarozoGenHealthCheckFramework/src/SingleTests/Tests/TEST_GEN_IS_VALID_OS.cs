/*
 * Health check TEST_GEN_IS_VALID_OS: checks that the Operating System is one the installer supports.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_IS_VALID_OS_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_IS_VALID_OS";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public static int XP_OS_HAS_EXPIRED = -20;
        public static int WIN_SERVER_2003_ABOUT_TO_EXPIRE = -21;

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Is the Operating System supported?" },
                { 11, "Checks that the Operating System is one the installer supports." },
            };
        }
    }
}
