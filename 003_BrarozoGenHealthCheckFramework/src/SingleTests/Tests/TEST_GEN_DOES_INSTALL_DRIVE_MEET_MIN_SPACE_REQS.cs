/*
 * Health check TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS: checks the free space of the installation drive against the minimum for this installation.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS";

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public override void LoadTextDictionary()
        {
            Texts = new Dictionary<int, string>
            {
                { 10, "Does the install drive have enough free space?" },
                { 11, "Checks the free space of the installation drive against the minimum for this installation." },
            };
        }
    }
}
