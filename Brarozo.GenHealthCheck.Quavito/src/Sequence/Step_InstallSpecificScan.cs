/*
 * Builds the pre-install test list: drive scan, install-folder checks, a minimum-free-space check
 * and a reachability check for a web page. Upgrades add one more test that reads the customer
 * reference from the app config file. Each test comes from a builder taken from TestFrwx by test
 * Id. Parameterised builders are cast to their parameter interface and filled before BuildTest is
 * called.
 */
using Brarozo.Generic.Model;
using Brarozo.GenHealthCheck.Sequence.Framework;

namespace Brarozo.GenHealthCheck.Sequence
{
    using System.ComponentModel.Composition;

    using Brarozo.GenHealthCheck.SingleTests;
    using Tests = Brarozo.GenHealthCheck.SingleTests.Tests;

    internal class Step_InstallSpecificScan : StepBase_WithTests
    {
        public Step_InstallSpecificScan(IGenHealthCheckModel model, IPhase parent)
            : base(SequenceItemIDs.STEP_INSTALL_SPECIFIC_SCAN, model, "Pre-Install Scan", parent)
        {
        }

        /// <summary>
        /// creates and adds all the individual tests required for this configuration
        /// </summary>
        public override void InitialiseTests()
        {
            _log.Info("{0} Key={1}: InitialiseSequence", this.GetType(), this.Key);

            // The folder checks act on the install directory that Step_NewInstallDirectory writes
            // to the user config file earlier in the same phase.
            Tests.Add(TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_SCAN_SIMPLE_DRIVE_INFO.Id).BuildTest());
            Tests.Add(TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_IS_INSTALL_DIR_LOCATION_VALID_INFO.Id).BuildTest());
            Tests.Add(TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_IS_X64_INSTALL_DIR_IN_PROG_FILES_INFO.Id).BuildTest());

            // The builder is kept in a variable because its parameters must be added before
            // BuildTest; a test built earlier would lack them.
            var param = TestFrwx.GetTestBuilder(
                Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_DOES_INSTALL_DRIVE_MEET_MIN_SPACE_REQS_INFO.Id);
            (param as IHasMinimumDriveSpaceParameters)
                                .AddParameters(
                                    BespokeGlobal.DiskSpace.Standalone.DISK_SPACE_MIN, // 3GB for new install
                                    BespokeGlobal.DiskSpace.Standalone.DISK_SPACE_RECOMMENDED, // 15GB for upgrade install
                                    Model.InstallerInfo.Flavour.SystemRequirementsUrl);
            // Thresholds are in bytes: new install 3 GiB, upgrade 15 GiB. The flavour's
            // system-requirements URL goes with them.
            Tests.Add(param.BuildTest());

            //on upgrade, read the customer reference from the app config file
            if (Model.ActiveInstall.InstallTypeAction == InstallTypeActions.Upgrade)
            {
                // Added only for Upgrade; a new install has no existing app config file to read.
                Tests.Add(
                    TestFrwx.GetTestBuilder(
                        Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_CAN_READ_CUST_REF_FROM_APP_CONFIG_FILE_INFO.Id).
                        BuildTest());
            }
            #region Dr can we reach key Cloud Suite web pages
            // Bundles the URL, product and friendly description that are passed to the URL test
            // below.
            var testData
                = new Brarozo.GenHealthCheck.SingleTests.Tests.UrlTestData
                        (
                            "http://portal.example/",
                            "Quavito",
                            "Cloud Suite access"
                        );

            // Parameters go in the order URL, description, product, error action. The action is
            // passed as the text of ActionOnError.Abort rather than as the enum value.
            var paramCloudSuiteAccess =  TestFrwx.GetTestBuilder(Brarozo.GenHealthCheck.SingleTests.Tests.TEST_GEN_CAN_ACCESS_URL_INFO.Id);
            (paramCloudSuiteAccess as IHas4Parameters).AddParameters(testData.Url, testData.FriendlyDescription, testData.Product, Brarozo.GenHealthCheck.ActionOnError.Abort.ToString());
            Tests.Add(paramCloudSuiteAccess.BuildTest());
            #endregion Dr can we reach key Cloud Suite web pages
        }

    }//eof class Step_InstallSpecificScan
}
