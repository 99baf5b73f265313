/*
 * Health check TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES: checks that no other Windows Installer (msiexec) process is running.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_ARE_EXISTING_MSIEXEC_PROCESSES";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Are other installations running?" },
                { 11, "Checks that no other Windows Installer (msiexec) process is running." },
            };
        }
    }
}
