/*
 * Builds the wizard's closing summary from the sequence model's test list. The constructor takes
 * one snapshot of that list: it sorts tests by status into bindable lists, formats count captions
 * and sets flags for whether each list has items. All of these stay fixed after construction,
 * because the property-change overrides are empty. Only ActionSummaryText reads through to the
 * step each time it is fetched. SaveResults hands the whole model to the report packer, which
 * writes it as XML.
 */
namespace Brarozo.GenHealthCheck.UI.ViewModels.Steps
{
	using System;
	using System.ComponentModel;
	using Caliburn.Micro;
	using Brarozo.GenHealthCheck;
	using Brarozo.GenHealthCheck.Sequence;
	using Brarozo.GenHealthCheck.UI.Common.Flows;
	using Brarozo.GenHealthCheck.UI.Framework;
	using Brarozo.Generic.Flavour;
	using System.Linq;
	using System.ComponentModel.Composition;
	using System.Collections.Generic;

// ReSharper disable once CheckNamespace
	[PartCreationPolicy(CreationPolicy.NonShared), Export]
	public class StepFinalSummaryViewModel : SingleStepViewModelBase, IDisposable
	{
		/// <summary>
		/// The step must implement IStep_FinalSummary. Otherwise the cast leaves Step null, and
		/// reading Step.Model on the next line throws before any list is built.
		/// </summary>
		public StepFinalSummaryViewModel (IStep step) : base (step)
		{
			this.Step = step as IStep_FinalSummary;

			this.ActiveInstall = this.Step.Model.ActiveInstall;
			this.InstallerInfo = base.Model.HealthModel.InstallerInfo;
			this.Flavour = base.Model.HealthModel.InstallerInfo.Flavour;
			this.Sequence = base.Model.SequenceModel;
			this.InstallDir = this.ActiveInstall.UserConfigFile.InstallDir;
			this.AllTests = this.Sequence.AllTests;

			// Each list item is built with false as its second argument. Skipped, warning and
			// failed items are all created the same way.
			this.ListOfSkippedTests = new BindableCollection<SummaryTestItemViewModel>(this.AllTests.GetFilteredTests(TestStatus.Skip).Select( t => new SummaryTestItemViewModel(t, false)));

			var listOfInstallerWarnings = this.AllTests.GetFilteredTests(TestStatus.Warn).Select(
				t => new SummaryTestItemViewModel(t, false)
			).ToList();

			this.ListOfWarnings = new BindableCollection<SummaryTestItemViewModel>(listOfInstallerWarnings);

			var listOfFailedTests = this.AllTests.GetFilteredTests(TestStatus.Fail).Select(
				t => new SummaryTestItemViewModel(t, false)
			);
			this.ListOfFailedTests = new BindableCollection<SummaryTestItemViewModel>(listOfFailedTests);

			// The completed count covers every test whatever its status, and passes are counted by
			// filtering again. For example, 10 tests with 6 pass, 1 fail, 2 warn and 1 skip give
			// "10 Tests completed.", "Passed 6", "Failed 1", "Warnings 2" and "Skipped 1".
			this.TestsCompletedText = $"{this.AllTests.Count()} Tests completed.";
			this.TestsPassedText = $"Passed {this.AllTests.GetFilteredTests(TestStatus.Pass).Count()}";
			this.TestsFailedText = $"Failed {this.ListOfFailedTests.Count}";
			this.TestsWarningsText = $"Warnings {this.ListOfWarnings.Count}";
			this.TestsSkippedText = $"Skipped {this.ListOfSkippedTests.Count}";

			// These flags are computed once from the list counts. Adding to a list later would not
			// change them or raise a notification.
			this.HasWarnings = (this.ListOfWarnings.Count != 0);
			this.HasFailedTests = (this.ListOfFailedTests.Count != 0);
			this.HasSkippedTests = (this.ListOfSkippedTests.Count != 0);
		}

		// DISPOSABLE
		private bool _isDisposed;
		private IStep_FinalSummary Step {get; set;}
		private IActiveInstallInfo ActiveInstall { get; set; }
		private ICurrentInstallerInfo InstallerInfo { get; set; }
		private IFlavourInfo Flavour { get; set; }
		private ISequenceModel Sequence { get; set; }
		private IEnumerable<ISingleTest> AllTests { get; set; }
		public string TestsCompletedText { get; private set; }
		public string TestsPassedText { get; private set; }
		public string TestsFailedText { get; private set; }
		public string TestsWarningsText { get; private set; }
		public string TestsSkippedText { get; private set; }
		public string InstallDir { get; private set; }
		/// <summary>
		/// Read through to the step on every get, but no change notification is ever raised for it.
		/// </summary>
		public string ActionSummaryText
		{
			get
			{
				return this.Step.ActionSummaryText;
			}
		}

		public BindableCollection<SummaryTestItemViewModel> ListOfWarnings { get; private set; }
		public BindableCollection<SummaryTestItemViewModel> ListOfSkippedTests { get; private set; }
		public BindableCollection<SummaryTestItemViewModel> ListOfFailedTests { get; private set; }

		public bool HasWarnings { get; private set; }
		public bool HasFailedTests { get; private set; }
		public bool HasSkippedTests { get; private set; }

		/// <summary>
		/// The three install-type flags compare the same ActiveInstall.InstallTypeAction, so at
		/// most one of them is true at a time.
		/// </summary>
		public bool IsNewInstall
		{
			get
			{
				return (this.ActiveInstall.InstallTypeAction == InstallTypeActions.NewInstall);
			}
		}

		public bool IsUpgradeInstall
		{
			get
			{
				return (this.ActiveInstall.InstallTypeAction == InstallTypeActions.Upgrade);
			}
		}

		public bool IsRemoveInstall
		{
			get
			{
				return (this.ActiveInstall.InstallTypeAction == InstallTypeActions.Uninstall);
			}
		}

		/// <summary>
		/// Caliburn.Micro pairs this guard with SaveResults by name. Returning true keeps the Save
		/// Results button always enabled.
		/// </summary>
		public bool CanSaveResults
		{
			get
			{
				return true;
			}
		}

		public void SaveResults()
		{
			if (this.CanSaveResults)
			{
				// The entire master model is passed, so the packer decides which tests and details
				// go into the XML file.
				this.Model.TestReportPacker.CopyTestsToXmlFile(this.Model);
			}
		}

		#region Destruction

		~StepFinalSummaryViewModel()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		// NOTE: Leave out the finalizer altogether if this class doesn't own unmanaged resources, but leave the other methods exactly as they are.
		private void Dispose(bool disposing)
		{
			// No resources are held. The flag is set whether the call comes from Dispose or from
			// the finalizer, so repeated calls do nothing further.
			if (this._isDisposed == false)
			{
				// nothing hooked - no direct disposable
			}

			this._isDisposed = true;
		}

		#endregion // Destruction

		protected override void OnMasterModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{

		}

		protected override void OnHealthModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected override void OnSequenceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected override void OnStepDataPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}
	}
}
