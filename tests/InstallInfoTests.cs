/*
 * The installer configuration job: reading the file the command line names through the reader
 * MEF composes, saving it back, and the rules the reader refuses a configuration by.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;

using Xunit;

using Brarozo.GenHealthCheck.Quavito;

namespace Brarozo.GenHealthCheck.Tests
{
    /// <summary>
    /// Each test gets its own temporary folder. The constructor creates it and Dispose deletes it,
    /// so the files written by ConfigWith and by the save test never clash between tests.
    /// </summary>
    public class InstallInfoTests : IDisposable
    {
        /// <summary>
        /// The Guid's "N" format is 32 hex digits with no hyphens, which gives each instance a
        /// distinct folder name.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "pihc_tests_" + Guid.NewGuid().ToString("N"));

        public InstallInfoTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The delete is recursive, so it also removes the altered configs, the saved file and
            // the nested "deep" folder.
            Directory.Delete(_dir, true);
        }

        static IInstallInfoReader Reader(string configFile)
        {
            // Composes a fresh program whose /PIHC_CONFIG argument names configFile and takes the
            // reader from the container, so each call reads the file it is given.
            return Composition.Compose("/PIHC_CONFIG=" + configFile).GetExportedValue<IInstallInfoReader>();
        }

        /// <summary>The shipped config with one attribute changed, or removed when value is null.</summary>
        string ConfigWith(string attribute, string value)
        {
            // Starting from the shipped config each time means only the one attribute differs from
            // a file that reads without errors.
            var doc = XDocument.Load(Composition.ShippedConfig);
            // In LINQ to XML, SetAttributeValue with a null value removes the attribute. The
            // missing-attribute cases rely on this.
            doc.Root.Element("pihc_config").SetAttributeValue(attribute, value);
            // Naming the file after the attribute keeps each altered copy separate inside the test
            // folder.
            var file = Path.Combine(_dir, attribute + ".xml");
            doc.Save(file);
            return file;
        }

        [Fact]
        public void ReadSaveAndReadBackTheInstallerConfiguration()
        {
            var errors = new StringBuilder();
            var info = (IDRMCurrentInstallerInfo)Reader(Composition.ShippedConfig).ReadInstallerInfo(errors);

            // An empty errors builder is what marks a clean read.
            Assert.Equal("", errors.ToString());
            Assert.Equal("Quavito", info.Flavour.FlavourType);
            Assert.Equal(new Version(5, 0, 0, 0), info.InstallerVersion);
            Assert.Equal(DRMInstallerSubType.GOLD, info.InstallerSubType);
            Assert.True(info.CanCleanInstall);

            // The "deep" folder does not exist yet, so this save also has to create the folder.
            var saved = Path.Combine(_dir, "deep", "saved.xml");
            Reader(Composition.ShippedConfig).SaveInstallerInfoToFile(info, saved);
            // The save and the read-back use separately composed readers. The errors builder is
            // reused but was empty after the first read, so any text found at the next assertion
            // came from reading the saved file.
            var again = (IDRMCurrentInstallerInfo)Reader(saved).ReadInstallerInfo(errors);

            Assert.Equal("", errors.ToString());
            Assert.Equal(info.InstallerVersion, again.InstallerVersion);
            Assert.Equal(info.MinSupportedVersion, again.MinSupportedVersion);
            Assert.Equal(info.MajorVersionText, again.MajorVersionText);
            Assert.Equal(info.PIHCDisplayText, again.PIHCDisplayText);
            Assert.Equal(info.InstallerSubType, again.InstallerSubType);
            Assert.Equal(info.ProductName, again.ProductName);
        }

        [Fact]
        public void AConfigThatBreaksTheSchemaOrIsMissingIsReportedInTheErrors()
        {
            var errors = new StringBuilder();
            // A non-numeric version breaks the schema. The reader returns null and names the
            // attribute in errors instead of throwing.
            Assert.Null(Reader(ConfigWith("installer_version", "five")).ReadInstallerInfo(errors));
            Assert.Contains("installer_version", errors.ToString());

            // Clearing the builder between cases makes each Contains check see only that case's
            // messages.
            errors.Clear();
            Assert.Null(Reader(ConfigWith("pihc_display_text", null)).ReadInstallerInfo(errors));
            Assert.Contains("pihc_display_text", errors.ToString());

            errors.Clear();
            // No file is ever written at this path, so the reader reports that it does not exist
            // and returns null.
            Assert.Null(Reader(Path.Combine(_dir, "none.xml")).ReadInstallerInfo(errors));
            Assert.Contains("does not exist", errors.ToString());
        }

        [Fact]
        public void AnUnknownOrEmptyInstallerSubtypeIsRefused()
        {
            // Unlike the schema errors, a sub type outside the known values throws
            // ArgumentException. With the attribute removed it also throws, and the message
            // mentions "empty".
            var unknown = Assert.Throws<ArgumentException>(() => Reader(ConfigWith("installer_sub_type", "SILVER")).ReadInstallerInfo(new StringBuilder()));
            Assert.Contains("not valid", unknown.Message);
            var empty = Assert.Throws<ArgumentException>(() => Reader(ConfigWith("installer_sub_type", null)).ReadInstallerInfo(new StringBuilder()));
            Assert.Contains("empty", empty.Message);
        }

        [Fact]
        public void AZeroedVersionIsRefused()
        {
            // "0.0" gets past the schema, but an all-zero version makes the read throw
            // GenHealthCheckException.
            var ex = Assert.Throws<GenHealthCheckException>(() => Reader(ConfigWith("min_supported_version", "0.0")).ReadInstallerInfo(new StringBuilder()));
            Assert.Contains("The MinSupportedVersion property is zeroed", ex.Message);
        }

        [Fact]
        public void ABlankInstallerInfoIsNotSaved()
        {
            var reader = Reader(Composition.ShippedConfig);
            var file = Path.Combine(_dir, "blank.xml");
            // A blank info is refused before anything is written. The message starts with the
            // overall verdict and includes the unknown-subtype reason, and no file is left behind.
            var ex = Assert.Throws<GenHealthCheckException>(() => reader.SaveInstallerInfoToFile(reader.GetBlankInstallerInfo(), file));
            Assert.StartsWith("The supplied ICurrentInstallerInfo was invalid", ex.Message);
            Assert.Contains("The installer subtype is unknown", ex.Message);
            Assert.False(File.Exists(file));
        }
    }
}
