/*
 * The installer configuration: what the installer info holds, the reader that loads and saves it,
 * the command line that names the files, and the base reader that validates the file against its
 * schema before the flavour turns it into an installer info.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Schema;

using Brarozo.GenHealthCheck.XmlSchema;
using Brarozo.Generic.Flavour;

namespace Brarozo.GenHealthCheck
{
    public interface ICurrentInstallerInfo
    {
        IFlavourInfo Flavour { get; }
        Version InstallerVersion { get; }
        string MajorVersionText { get; }
        string InstallerReleaseText { get; }
        Version MinSupportedVersion { get; }
        bool CanCleanInstall { get; }
        string PIHCDisplayText { get; }
        XNode RawConfigDoc { get; }
    }

    public interface IInstallInfoReader
    {
        ICurrentInstallerInfo ReadInstallerInfo(StringBuilder errMsg);
        ICurrentInstallerInfo GetBlankInstallerInfo();
        void SaveInstallerInfoToFile(ICurrentInstallerInfo info, string file);
        ICmdLineProvider CmdLine { get; }
        IXmlSchemaHelper XmlSchemaHelper { get; }
    }

    public interface ICmdLineProvider
    {
        /// <summary>The installer configuration: /PIHC_CONFIG=file, else pihc_config.xml beside the exe.</summary>
        string PIHCConfigFile { get; }
        /// <summary>The installer to start at the end: /INSTALLER=file, or null.</summary>
        string InstallerFile { get; }
        bool IsRunningInstaller { get; }
        bool ShouldRunHealthCheckOnly { get; }
    }

    /// <summary>
    /// Reads the switches from the process command line, in the App's /SWITCH style.
    /// </summary>
    [Export(typeof(ICmdLineProvider)), PartCreationPolicy(CreationPolicy.Shared)]
    public class CmdLineProvider : ICmdLineProvider
    {
        public const string PIHC_CONFIG_SWITCH = "/PIHC_CONFIG=";
        public const string INSTALLER_SWITCH = "/INSTALLER=";
        public const string DEFAULT_PIHC_CONFIG_FILE = "pihc_config.xml";

        public CmdLineProvider()
            : this(Environment.GetCommandLineArgs())
        {
        }

        public CmdLineProvider(string[] args)
        {
            PIHCConfigFile = ReadSwitch(args, PIHC_CONFIG_SWITCH)
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DEFAULT_PIHC_CONFIG_FILE);
            InstallerFile = ReadSwitch(args, INSTALLER_SWITCH);
        }

        public string PIHCConfigFile { get; private set; }
        public string InstallerFile { get; private set; }
        public bool IsRunningInstaller { get { return !string.IsNullOrWhiteSpace(InstallerFile); } }
        public bool ShouldRunHealthCheckOnly { get { return !IsRunningInstaller; } }

        static string ReadSwitch(string[] args, string name)
        {
            var arg = args.FirstOrDefault(a => a.StartsWith(name, StringComparison.OrdinalIgnoreCase));
            return arg == null ? null : arg.Substring(name.Length).Trim('"');
        }
    }
}

namespace Brarozo.GenHealthCheck.Framework
{
    public abstract class InstallInfoReaderBase
    {
        protected InstallInfoReaderBase(ICmdLineProvider cmdLine, IXmlSchemaHelper xmlSchemaHelper)
        {
            CmdLine = cmdLine;
            XmlSchemaHelper = xmlSchemaHelper;
        }

        public ICmdLineProvider CmdLine { get; private set; }
        public IXmlSchemaHelper XmlSchemaHelper { get; private set; }

        /// <summary>
        /// Reads the configuration file named on the command line and validates it against the
        /// schema. Every problem goes into errMsg and gives null; a valid file is handed to LoadXml.
        /// </summary>
        protected ICurrentInstallerInfo ReadPIHCConfigFile(StringBuilder errMsg, XmlSchemaSet schema)
        {
            var file = CmdLine.PIHCConfigFile;
            if (!File.Exists(file))
            {
                errMsg.AppendFormat("The installer configuration file [{0}] does not exist.", file).AppendLine();
                return null;
            }

            string xml = File.ReadAllText(file);
            int count = errMsg.Length;
            try
            {
                XDocument.Parse(xml, LoadOptions.SetLineInfo).Validate(schema, (s, e) =>
                    errMsg.AppendFormat("[{0}] line {1}: {2}", file, e.Exception.LineNumber, e.Message).AppendLine());
            }
            catch (System.Xml.XmlException ex)
            {
                errMsg.AppendFormat("The installer configuration file [{0}] is not valid XML: {1}", file, ex.Message).AppendLine();
            }
            return errMsg.Length == count ? LoadXml(xml) : null;
        }

        protected abstract ICurrentInstallerInfo LoadXml(string xml);
    }
}
