/*
 * Drives the form view for the current test. It covers segment-list editing, the signal and token
 * dialogs, choosing the file directory, saving and loading procedures, creating a new test, and a
 * title that shows the current run's position in its queue. When the model's current test changes,
 * a missing directory or file path is filled with a default, and IsEnabled and Title are
 * refreshed. Instrument, cortex and application-service events raise TestModeList and IsEnabled
 * changes and can open the firmware upgrade dialog. A change to the user's save-procedures setting
 * makes the edit, signal-selection and save commands re-check. Dispose detaches the application
 * and instrument subscriptions and clears those references.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;

using Microsoft.Win32;

using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonTestService.Model;
using CalroVex.MercuryCommonTestService.Model.Enums;
using CalroVex.PrismUtility;
using CalroVex.PublicInterfaces.Guardian;
using CalroVex.ThermalResources.Properties;
using CalroVex.UIComponents;

using Prism;
using Prism.Services.Dialogs;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
	public class FormViewModel : ViewModel<ITestService>, IFormViewModel
	{
		#region Fields

		private IApplicationService _applicationService;
		private INotificationService _notificationService;
		private IDialogService _dialogService;
		/// <summary>
		/// Set on the first ResumeCompleted notification, so the startup firmware check in
		/// ApplicationServicePropertyChanged runs at most once per instance.
		/// </summary>
		private bool _seenOnce = false;

		private IMercuryInstrument _instrumentService;
		private ICalibrationService _calibrationService;
		private GridLength _standardRowHeight;
		private string _title;

		#endregion

		#region Construction/Destruction

		/// <summary>
		/// Every service argument is required, and null throws. Title is computed last, after the
		/// commands and subscriptions exist, from the model's current filter type and its filtered
		/// list.
		/// </summary>
		public FormViewModel(IApplicationService applicationService, ICalibrationService calibrationService, IMercuryInstrument instrumentService,
			INotificationService notificationService, IDialogService dialogService)
		{
			_applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
			_calibrationService = calibrationService ?? throw new ArgumentNullException(nameof(calibrationService));
			_instrumentService = instrumentService ?? throw new ArgumentNullException(nameof(instrumentService));
			_notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
			_dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

			EditSegmentsCommand = new StrongDelegateCommand<object>(OnEditSegments, CanEditSegments);
			CancelEditSegmentsCommand = new StrongDelegateCommand<object>(OnCancelEditSegments);
			SignalSelectionCommand = new StrongDelegateCommand<object>(OnSignalSelectionCommand, CanSignalSelectionCommand);
			TokenSelectionCommand = new StrongDelegateCommand<object>(OnTokenSelectButton);
			DefaultFilePathCommand = new StrongDelegateCommand<object>(OnDefaultFilePathCommand);
			SelectFilePathCommand = new StrongDelegateCommand<object>(OnSelectFilePathCommand);
			SaveProcedureCommand = new StrongDelegateCommand<object>(OnSaveProcedureCommand, CanSaveProcedureCommand);
			LoadProcedureCommand = new StrongDelegateCommand<object>(OnLoadProcedureCommand, CanLoadProcedureCommand);
			CreateNewCommand = new StrongDelegateCommand<object>(OnCreateNew);

			// Dispose removes these subscriptions.
			_instrumentService.PropertyChanged += InstrumentService_PropertyChanged;
			_instrumentService.Cortex.PropertyChanged += CortexOnPropertyChanged;
			_applicationService.PropertyChanged += ApplicationServicePropertyChanged;
			_applicationService.Guardian.CurrentUser.SettingChanged += CurrentUser_SettingChanged;
			Title = GetTitleString();
		}

		#endregion

		protected override void Model_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Base handling runs first; after that, only the Current and Tests properties are
			// acted on.
			base.Model_OnPropertyChanged(sender, e);
			switch (e.PropertyName) {
				case nameof(Model.Current):
					if (Model.Current != null) {
						// A default is filled only when the value is null, so a directory or path
						// the user chose, even an empty string, is kept. The directory is set
						// first because the path below is built from it. Example: directory
						// D:\Runs with SampleName S1 gives D:\Runs\S1.tri, and with no sample name
						// the Default resource text replaces the sample name.
						if (Model.Current.FileDirectory == null) {
							Model.Current.FileDirectory = _applicationService.DefaultSavePath;
						}

						if (Model.Current.AbsoluteFilePath == null) {
							if (Model.Current.SampleName == null) {
								Model.Current.AbsoluteFilePath = Model.Current.FileDirectory + "\\" + Resources.Default
								                                 + ".tri";
							} else {
								Model.Current.AbsoluteFilePath = Model.Current.FileDirectory + "\\" + Model.Current.SampleName +
								                                 ".tri";
							}
						}

						// Title is recomputed only when a current test exists; with none, only
						// IsEnabled is raised and the previous title stays.
						RaisePropertyChanged(nameof(IsEnabled));
						Title = GetTitleString();
					} else {
						RaisePropertyChanged(nameof(IsEnabled));
					}

					break;
				case nameof(Model.Tests):
					RaisePropertyChanged(nameof(IsEnabled));
					break;
			}
		}

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]

		// bound property
		public IMercuryInstrument InstrumentService
		{
			get => _instrumentService;
			protected set => RaisePropertyChanged(value, ref _instrumentService, () => InstrumentService);
		}

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]

		// bound property
		public ICalibrationService CalibrationService
		{
			get => _calibrationService;
			protected set => RaisePropertyChanged(value, ref _calibrationService, () => CalibrationService);
		}

		/// <summary>
		/// The form can be edited only when a current test exists, is not running, and has a status
		/// that is neither Queued nor Running. For example, a Ready test that is not running is
		/// editable, while a Queued test is not.
		/// </summary>
		public bool IsEnabled => Model.Current != null && !Model.Current.IsRunning &&
		                         (Model.Current.Status != MercuryTestStatus.Queued && Model.Current.Status != MercuryTestStatus.Running);

		/// <summary>
		/// Refreshes the three commands whose CanExecute reads the save-procedures setting. The
		/// other commands either have no CanExecute predicate or, for load, one that always returns
		/// true.
		/// </summary>
		private void AssertCanExecuteChanges()
		{
			EditSegmentsCommand.ReEvaluateCanExecutCommand(Dispatcher);
			SignalSelectionCommand.ReEvaluateCanExecutCommand(Dispatcher);
			SaveProcedureCommand.ReEvaluateCanExecutCommand(Dispatcher);
		}

		/// <summary>
		/// Rebuilt from the user level on every read; InstrumentService_PropertyChanged raises this
		/// property when the heat-flow type changes, so bindings fetch the list again.
		/// </summary>
		public List<KeyValuePair<MercuryTestMode, string>> TestModeList =>
			Model.TriosPluginDelegate.GetModeList(_applicationService.UserLevel);

		public ICommand EditSegmentsCommand { get; private set; }
		public ICommand CancelEditSegmentsCommand { get; private set; }
		public ICommand SignalSelectionCommand { get; private set; }
		public ICommand TokenSelectionCommand { get; private set; }
		public ICommand CreateNewCommand { get; private set; }
		public ICommand DefaultFilePathCommand { get; private set; }
		public ICommand SelectFilePathCommand { get; private set; }
		public ICommand SaveProcedureCommand { get; private set; }
		public ICommand LoadProcedureCommand { get; private set; }

		public GridLength StandardRowHeight
		{
			get => _standardRowHeight;
			set
			{
				_standardRowHeight = value;
				RaisePropertyChanged(nameof(StandardRowHeight));
			}
		}

		public string Title
		{
			get => _title;
			set => RaisePropertyChanged(value, ref _title, () => Title);
		}

		private void OnEditSegments(object arg)
		{
			// The same button toggles: while editing, a press applies the program-segment edit,
			// and otherwise it begins one. CancelEditSegmentsCommand is the other way out of
			// editing.
			if (Model.IsEditingSegments) {
				_notificationService.LogDebugButtonPressMessage("Apply Segment List pressed from the form view");
				Model.ApplyEdit(SegmentCollection.ProgramSegment);
			} else {
				_notificationService.LogDebugButtonPressMessage("Edit Segment List pressed from the form view");
				Model.BeginEdit(SegmentCollection.ProgramSegment);
			}
		}

		private bool CanEditSegments(object arg)
		{
			return Model.ApplicationService.Guardian.CurrentUser.IsEnabled(SettingConstants.Modify_SaveProceduresSettingGuid);
		}

		private bool CanSignalSelectionCommand(object arg)
		{
			return Model.ApplicationService.Guardian.CurrentUser.IsEnabled(SettingConstants.Modify_SaveProceduresSettingGuid);
		}

		private void OnSignalSelectionCommand(object arg)
		{
			_notificationService.LogDebugButtonPressMessage("Saved Signal Selection pressed from form view");
			_dialogService.ShowDialog("SignalSelectionDialog",
				new DialogParameters($"title={Resources.SignalSelection}"), r => { });
		}

		private void OnTokenSelectButton(object arg)
		{
			_notificationService.LogDebugButtonPressMessage("Token Selection pressed from form view");
			_dialogService.ShowDialog("TokenSelectionDialog", new DialogParameters($"title={Resources.InsertTemplateToken}"),
				r => { });
		}

		/// <summary>
		/// Both file-path commands write to Model.Current directly, so they need a current test to
		/// exist.
		/// </summary>
		private void OnDefaultFilePathCommand(object arg)
		{
			_notificationService.LogDebugButtonPressMessage("Default File Path button pressed from form view");
			Model.Current.FileDirectory = _applicationService.DefaultSavePath;
		}

		private void OnSelectFilePathCommand(object arg)
		{
			_notificationService.LogDebugButtonPressMessage("Select File Path button pressed from form view");
			TAFolderBrowser folderBrowser = new TAFolderBrowser();
			// Only an OK result changes the directory; cancelling keeps the previous one.
			if (folderBrowser.ShowDialog() == DialogResult.OK) {
				Model.Current.FileDirectory = folderBrowser.SelectedDirectory;
			}
		}

		private void OnCancelEditSegments(object arg)
		{
			_notificationService.LogDebugButtonPressMessage("Cancel Edit Segments pressed from form view");
			Model.CancelEdit(SegmentCollection.ProgramSegment);
		}

		private void InstrumentService_PropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof(IMercuryInstrument.HeatFlowType)) {
				RaisePropertyChanged(nameof(TestModeList));
			}
		}

		private void CortexOnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof(ICortex.ProcedureRunStatus)) {
				RaisePropertyChanged(nameof(IsEnabled));
			}
		}

		private void ApplicationServicePropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// The first ResumeCompleted triggers a one-time check. It shows the firmware upgrade
			// dialog if an upgrade is available and the user may update firmware. Later
			// ResumeCompleted notifications are ignored.
			if (propertyChangedEventArgs.PropertyName == nameof(_applicationService.ResumeCompleted)) {
				if (!_seenOnce) {
					_seenOnce = true;
					if (_applicationService.UpgradeIsAvailable && _applicationService.Guardian.CurrentUser.IsEnabled(SettingConstants.UpdateFirmwareSetting)) {
						_dialogService.Show("FirmwareUpgradeDialog", new DialogParameters($"title={Resources.FirmwareInstall}"), r => { });
					}
				}
			}

			// An upgrade-available notification has stricter conditions: it also needs no upgrade
			// in progress and updates not being ignored. The dialog is then queued through
			// Dispatcher.BeginInvoke instead of being shown inside the event handler.
			if (propertyChangedEventArgs.PropertyName == nameof(_applicationService.UpgradeIsAvailable)) {
				if (_applicationService.UpgradeIsAvailable && _applicationService.Upgrading == false) {
					if (_applicationService.Guardian.CurrentUser.IsEnabled(SettingConstants.UpdateFirmwareSetting) &&
					    _applicationService.IgnoreUpdates == false) {
						Dispatcher.BeginInvoke((MethodInvoker) (() => {
							_dialogService.Show("FirmwareUpgradeDialog", new DialogParameters($"title={Resources.FirmwareInstall}"), r => { });
						}));
					}
				}
			}
		}

		#region Methods for Buttons in the New/Edit Procedure panel

		private bool CanSaveProcedureCommand(object arg)
		{
			return Model.ApplicationService.Guardian.CurrentUser.IsEnabled(SettingConstants.Modify_SaveProceduresSettingGuid);
		}

		private void OnSaveProcedureCommand(object arg)
		{
			Microsoft.Win32.SaveFileDialog saveProcedureDialog = new Microsoft.Win32.SaveFileDialog();
			saveProcedureDialog.FileName = "Procedure";
			saveProcedureDialog.DefaultExt = ".tprc";
			saveProcedureDialog.Filter = "Procedure files (.tprc)|*.tprc";
			// Cancelling the dialog neither logs nor saves; the log entry is written only once a
			// file name is accepted.
			if (saveProcedureDialog.ShowDialog() == true) {
				_notificationService.LogDebugButtonPressMessage("Save Procedure button pressed from form view");
				Model.SaveProcedure(saveProcedureDialog.FileName);
			}
		}

		private bool CanLoadProcedureCommand(object arg)
		{
			return true;
		}

		private void OnLoadProcedureCommand(object arg)
		{
			// This is the Windows Forms dialog, so success is DialogResult.OK rather than the
			// nullable-bool result the WPF save dialog above returns.
			System.Windows.Forms.OpenFileDialog loadProcedureDialog = new System.Windows.Forms.OpenFileDialog();
			loadProcedureDialog.DefaultExt = ".tprc";
			loadProcedureDialog.Filter = "Procedure Files (.tprc)|*.tprc";
			if (loadProcedureDialog.ShowDialog() == DialogResult.OK) {
				_notificationService.LogDebugButtonPressMessage("Load Procedure button pressed from form view");
				Model.LoadProcedure(loadProcedureDialog.FileName);
			}
		}

		#endregion

		#region Methods for other buttons

		private void OnCreateNew(object arg)
		{
			_notificationService.LogDebugButtonPressMessage("Create new button pressed on the Form View");
			// The filter follows the connection state: a connected instrument gives Running,
			// otherwise Design. It is set before CreateClear so the selection loop below uses the
			// new filter.
			Model.FilterType = Model.InstrumentService.IsConnected ? FilterType.Running : FilterType.Design;

			Model.CreateClear(1);

			foreach (var test in Model.Tests) {
				// Tests whose status matches the filter are selected: Ready for Running, Design
				// otherwise. Tests that do not match keep their existing selection.
				if (test.Status == ((Model.FilterType == FilterType.Running) ? MercuryTestStatus.Ready : MercuryTestStatus.Design)) {
					test.IsSelected = true;
				}
			}
		}

		#endregion

		#region Title

		private string GetTitleString()
		{
			// If several runs report IsCurrent, the loop keeps the last one. The position shown is
			// one-based, so a current run at index 2 of the filtered list shows 3 in the formatted
			// text. With no current run, or a filter other than Design, Running or Incomplete, the
			// title is empty.
			var list = Model.GetListFilteredTests(Model.FilterType);
			ITest currentRun = null;

			foreach (var run in list.Where(run => run.IsCurrent)) {
				currentRun = run;
			}

			if (currentRun == null) {
				return "";
			}

			switch (Model.FilterType) {
				case FilterType.Design:
					return string.Format(Resources.RunInDesignQueue, list.IndexOf(currentRun) + 1);
				case FilterType.Running:
					return string.Format(Resources.RunInRunningQueue, list.IndexOf(currentRun) + 1);
				case FilterType.Incomplete:
					return string.Format(Resources.RunInIncompleteQueue, list.IndexOf(currentRun) + 1);
				default:
					return "";
			}
		}

		#endregion

		public override void Dispose()
		{
			// Base cleanup runs first. The application-service handlers are removed before that
			// field is set to null. The instrument and cortex handlers are removed before the
			// InstrumentService setter clears the field and raises its change.
			base.Dispose();
			if (_applicationService != null) {
				_applicationService.PropertyChanged -= ApplicationServicePropertyChanged;
				_applicationService.Guardian.CurrentUser.SettingChanged -= CurrentUser_SettingChanged;
				_applicationService = null;
			}
			
			if (InstrumentService != null) {
				_instrumentService.PropertyChanged -= InstrumentService_PropertyChanged;
				_instrumentService.Cortex.PropertyChanged -= CortexOnPropertyChanged;
				InstrumentService = null;
			}
		}

		private void CurrentUser_SettingChanged(object sender, ISettingChangedArgs args)
		{
			// Only the save-procedures setting matters here, since it controls editing segments,
			// signal selection and saving procedures.
			if (args.NewSetting.ItemId == SettingConstants.Modify_SaveProceduresSettingGuid) {
				AssertCanExecuteChanges();
			}
		}
	}
}
