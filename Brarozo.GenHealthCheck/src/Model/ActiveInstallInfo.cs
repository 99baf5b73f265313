/*
 * The state of the install being prepared: what the scan decided to do, what the user agreed and
 * entered, the user config file handed to the installer and the licence to show.
 */
using System.ComponentModel.Composition;
using System.Text;

using Brarozo.GenHealthCheck.Model;

namespace Brarozo.GenHealthCheck
{
    /// <summary>
    /// What the installer is to do, as decided by the scan for existing installations.
    /// </summary>
    public sealed class InstallTypeActions
    {
        /// <summary>
        /// These three instances are the only values the type ever has, because its constructor is
        /// private. Equals is not overridden, so two values match only when they are the same
        /// instance.
        /// </summary>
        public static readonly InstallTypeActions NewInstall = new InstallTypeActions("New Installation");
        public static readonly InstallTypeActions Upgrade = new InstallTypeActions("Upgrade Installation");
        public static readonly InstallTypeActions Uninstall = new InstallTypeActions("Uninstall");

        InstallTypeActions(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public interface IActiveInstallInfo
    {
        IPIHCUserConfigFile UserConfigFile { get; }
        ILicenceAgreementHelper LicenceAgreementHelper { get; }
        IGenHealthCheckModel HealthModel { get; set; }
        InstallTypeActions InstallTypeAction { get; set; }
        string SetActionSummaryText();
        bool IsRunningInstaller { get; }
        bool ShouldRunHealthCheckOnly { get; }
        bool HasValidCustomerDetails { get; set; }
        bool HasAgreedLicence { get; set; }
        bool HasAgreedOperatingSystemWarning { get; set; }
        string DefaultInstallDir { get; }
    }

    public interface IPIHCUserConfigFile
    {
        string InstallDir { get; set; }
        string CustomerReference { get; set; }
        string CompanyName { get; set; }
        string ActionSummaryText { get; set; }
        bool SerializeToFile(string pathToFile, IMasterModel model, StringBuilder errors);
    }
}

namespace Brarozo.GenHealthCheck.Model
{
    using System;
    using System.IO;

    public abstract class ActiveInstallInfoBase
    {
        /// <summary>
        /// The action starts as NewInstall, so it has a value before the scan for existing
        /// installations sets another one.
        /// </summary>
        protected ActiveInstallInfoBase()
        {
            InstallTypeAction = InstallTypeActions.NewInstall;
        }

        /// <summary>The command line, which tells whether an installer is to be started.</summary>
        [Import]
        public ICmdLineProvider CmdLine { get; set; }

        public IPIHCUserConfigFile UserConfigFile { get; protected set; }
        public ILicenceAgreementHelper LicenceAgreementHelper { get; protected set; }
        public IGenHealthCheckModel HealthModel { get; set; }
        public InstallTypeActions InstallTypeAction { get; set; }

        /// <summary>
        /// Both flags read CmdLine, which MEF fills through [Import]. Reading either flag before
        /// composition finishes throws a NullReferenceException.
        /// </summary>
        public bool IsRunningInstaller { get { return CmdLine.IsRunningInstaller; } }
        public bool ShouldRunHealthCheckOnly { get { return CmdLine.ShouldRunHealthCheckOnly; } }

        public bool HasValidCustomerDetails { get; set; }
        public bool HasAgreedLicence { get; set; }
        public bool HasAgreedOperatingSystemWarning { get; set; }

        /// <summary>
        /// The folder the scan for existing installations chose, or null before it ran.
        /// </summary>
        public string DefaultInstallDir
        {
            get
            {
                // HealthModel must already be set (GenHealthCheckModel's constructor sets it), and
                // so must TestFrwx and PcInfo. Of the values on this path, only DetectedState and
                // its ActiveDirectory are checked for null.
                var state = HealthModel.TestFrwx.PcInfo.DetectedState;
                // The result is null when the scan found no state or chose no folder. Otherwise it
                // is the chosen folder's InstallDir.
                return state == null || state.ActiveDirectory == null ? null : state.ActiveDirectory.InstallDir;
            }
        }

        public abstract string SetActionSummaryText();
    }

    public abstract class PIHCUserConfigFileBase
    {
        protected PIHCUserConfigFileBase(Brarozo.GenHealthCheck.XmlSchema.IXmlSchemaHelper xmlSchemaHelper, string flavourType)
        {
            XmlSchemaHelper = xmlSchemaHelper;
            FlavourType = flavourType;
            // InstallDir starts as an empty string rather than null. CurrentVersion,
            // CustomerReference and ActionSummaryText stay null until something sets them.
            InstallDir = string.Empty;
        }

        protected Brarozo.GenHealthCheck.XmlSchema.IXmlSchemaHelper XmlSchemaHelper { get; private set; }
        public string FlavourType { get; private set; }
        public string InstallDir { get; set; }
        public Version CurrentVersion { get; set; }
        public string CustomerReference { get; set; }
        public string ActionSummaryText { get; set; }

        public abstract bool SerializeToFile(string pathToFile, IMasterModel model, StringBuilder errors);

        /// <summary>
        /// Writes the document to pathToFile, creating its folder. False, with the reason in
        /// errors, when the file cannot be written.
        /// </summary>
        protected bool SaveConfigToDiskWithWatchers(string pathToFile, string xml, IMasterModel model, StringBuilder errors)
        {
            try
            {
                // The path is made absolute first so that a bare file name still has a folder. For
                // "cfg.xml", GetDirectoryName alone gives an empty string, which CreateDirectory
                // rejects; the full path gives the current folder. CreateDirectory does nothing
                // when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(pathToFile)));
                // An existing file is replaced. Encoding.UTF8 writes a byte order mark before the
                // text.
                File.WriteAllText(pathToFile, xml, Encoding.UTF8);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                // The message is appended, so one errors builder can gather the failures of
                // several calls, one line each.
                errors.AppendFormat("The user config file [{0}] could not be written: {1}", pathToFile, ex.Message).AppendLine();
                return false;
            }
        }
    }

    public interface ILicenceAgreementHelper
    {
        string LicenceAgreementRtfText { get; }
        bool HasPdf { get; }
        string LicenceAgreementPdfLocation { get; }
    }

    /// <summary>
    /// Reads the licence text that the flavour's assembly embeds; the derived class names the
    /// resource after this constructor, so the text is read when asked for.
    /// </summary>
    public abstract class LicenceAgreementHelperBase
    {
        /// <summary>
        /// The assembly is kept so the licence text can be read later, on demand.
        /// </summary>
        readonly System.Reflection.Assembly _assembly;

        /// <summary>
        /// schemaHelper is accepted but not kept by this base class.
        /// </summary>
        protected LicenceAgreementHelperBase(System.Reflection.Assembly assembly, Brarozo.GenHealthCheck.XmlSchema.IXmlSchemaHelper schemaHelper)
        {
            _assembly = assembly;
        }

        protected string ManifestLabelForRtf { get; set; }
        protected bool HasRtf { get; set; }

        public string LicenceAgreementRtfText
        {
            get
            {
                // When HasRtf is false, the empty string is returned without touching the assembly
                // or ManifestLabelForRtf.
                if (!HasRtf)
                {
                    return string.Empty;
                }
                // Nothing is cached, so each read of this property opens the resource and reads it
                // again.
                using (var stream = _assembly.GetManifestResourceStream(ManifestLabelForRtf))
                {
                    if (stream == null)
                    {
                        // A resource that is missing from the assembly makes the stream null,
                        // which is reported with both the resource name and the assembly name.
                        throw new GenHealthCheckException(string.Format("The licence text [{0}] is not embedded in [{1}].", ManifestLabelForRtf, _assembly.GetName().Name));
                    }
                    using (var reader = new StreamReader(stream))
                    {
                        // The StreamReader uses UTF-8 unless the resource starts with a byte order
                        // mark for another encoding. Disposing the reader also closes the stream,
                        // so the outer using closes it a second time, which is harmless.
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        public bool HasPdf { get; protected set; }
        public string LicenceAgreementPdfLocation { get; protected set; }
    }
}
