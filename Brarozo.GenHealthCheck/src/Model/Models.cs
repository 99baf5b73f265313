/*
 * The models the wizard runs on. The health model holds the installer info, the active install
 * and the test framework; the master model loads the installer configuration, builds and starts
 * the sequence, and starts the installer with the gathered user config when the last step asks.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Text;

using Caliburn.Micro;

using Brarozo.GenHealthCheck.Sequence;
using Brarozo.GenHealthCheck.SingleTests;
using Brarozo.GenHealthCheck.Xml;

namespace Brarozo.GenHealthCheck
{
    public interface IGenHealthCheckModel : INotifyPropertyChanged
    {
        IActiveInstallInfo ActiveInstall { get; }
        ICurrentInstallerInfo InstallerInfo { get; set; }
        TestFrwx TestFrwx { get; }
        bool IsInUIMode { get; set; }
    }

    [Export(typeof(IGenHealthCheckModel)), PartCreationPolicy(CreationPolicy.Shared)]
    public class GenHealthCheckModel : PropertyChangedBase, IGenHealthCheckModel
    {
        ICurrentInstallerInfo _installerInfo;

        [ImportingConstructor]
        public GenHealthCheckModel(IActiveInstallInfo activeInstall, TestFrwx testFrwx)
        {
            ActiveInstall = activeInstall;
            ActiveInstall.HealthModel = this;
            TestFrwx = testFrwx;
        }

        public IActiveInstallInfo ActiveInstall { get; private set; }
        public TestFrwx TestFrwx { get; private set; }
        public bool IsInUIMode { get; set; }

        public ICurrentInstallerInfo InstallerInfo
        {
            get { return _installerInfo; }
            set
            {
                _installerInfo = value;
                NotifyOfPropertyChange(() => InstallerInfo);
            }
        }
    }
}

namespace Brarozo.GenHealthCheck.Model
{
    public interface IMasterModel : INotifyPropertyChanged
    {
        IGenHealthCheckModel HealthModel { get; }
        ISequenceModel SequenceModel { get; }
        TestReportPacker TestReportPacker { get; }
        bool AreModelsLoaded { get; }
        IStep CurrentStep { get; }
        void LoadModels();
    }

    [Export(typeof(IMasterModel)), PartCreationPolicy(CreationPolicy.Shared)]
    public class MasterModel : PropertyChangedBase, IMasterModel, IHandle<AppUIActionMsg>
    {
        public const string USER_CONFIG_FILE = "pihc_userconfig.xml";

        readonly IInstallInfoReader _reader;
        bool _areModelsLoaded;

        [ImportingConstructor]
        public MasterModel(IGenHealthCheckModel healthModel, ISequenceModel sequenceModel, IInstallInfoReader reader,
                           TestReportPacker testReportPacker, IEventAggregator eventAggregator)
        {
            HealthModel = healthModel;
            SequenceModel = sequenceModel;
            TestReportPacker = testReportPacker;
            _reader = reader;
            SequenceModel.Sequence.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "CurrentStep")
                {
                    NotifyOfPropertyChange(() => CurrentStep);
                }
            };
            eventAggregator.Subscribe(this);
        }

        public IGenHealthCheckModel HealthModel { get; private set; }
        public ISequenceModel SequenceModel { get; private set; }
        public TestReportPacker TestReportPacker { get; private set; }
        public IStep CurrentStep { get { return SequenceModel.Sequence.CurrentStep; } }

        public bool AreModelsLoaded
        {
            get { return _areModelsLoaded; }
            private set
            {
                _areModelsLoaded = value;
                NotifyOfPropertyChange(() => AreModelsLoaded);
            }
        }

        /// <summary>
        /// Reads the installer configuration, builds the sequence and starts it at its first step.
        /// An unreadable or invalid configuration throws with every problem found.
        /// </summary>
        public void LoadModels()
        {
            var errors = new StringBuilder();
            var info = _reader.ReadInstallerInfo(errors);
            if (info == null)
            {
                throw new GenHealthCheckException(errors.ToString());
            }
            HealthModel.InstallerInfo = info;
            SequenceModel.InitialiseItem();
            SequenceModel.Sequence.Start();
            AreModelsLoaded = true;
        }

        public void Handle(AppUIActionMsg message)
        {
            if (message.Action == AppUIAction.RunInstallerWithConfig)
            {
                RunInstallerWithConfig();
            }
        }

        /// <summary>
        /// Writes the user config file to the temporary folder and starts the installer named on
        /// the command line with that file's path. Either failure throws with its reason.
        /// </summary>
        void RunInstallerWithConfig()
        {
            var configFile = Path.Combine(Path.GetTempPath(), USER_CONFIG_FILE);
            var errors = new StringBuilder();
            if (!HealthModel.ActiveInstall.UserConfigFile.SerializeToFile(configFile, this, errors))
            {
                throw new GenHealthCheckException(errors.ToString());
            }
            var installer = _reader.CmdLine.InstallerFile;
            try
            {
                Process.Start(new ProcessStartInfo(installer, "\"" + configFile + "\"") { UseShellExecute = false });
            }
            catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException)
            {
                throw new GenHealthCheckException(ex, string.Format("The installer [{0}] could not be started: {1}", installer, ex.Message));
            }
        }
    }
}

namespace Brarozo.GenHealthCheck
{
    /// <summary>
    /// The one event aggregator the steps, the models and the screens share.
    /// </summary>
    public class EventAggregatorProvider
    {
        [Export(typeof(IEventAggregator))]
        public readonly IEventAggregator EventAggregator = new EventAggregator();
    }
}
