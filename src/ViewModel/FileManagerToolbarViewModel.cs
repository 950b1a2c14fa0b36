/*
 * Backs the file-manager toolbar with two commands: Reset opens the sequence reset dialog, and
 * Save Sequence writes the sequence for the current filter type to a .tseq file the user picks.
 * Whether Reset is available depends on the model's filter type and queue contents, so changes to
 * the queue counts, filter type or tests make ResetCommand re-check. Whether Save is available
 * depends only on the current user's save-procedures setting, so a change to that setting makes
 * SaveSequenceCommand re-check. Both re-checks go through the Dispatcher.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using Prism.Commands;
using Prism.Services.Dialogs;

using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonExecutionService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonTestService.Model.Enums;
using CalroVex.PrismUtility;
using CalroVex.PublicInterfaces.Guardian;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
	public class FileManagerToolbarViewModel : ViewModel<ITestService>, IFileManagerToolbarViewModel
	{
		#region Construction/Destruction

		/// <summary>
		/// All four services are required, and a null argument throws before any command is built
		/// or any event is subscribed.
		/// </summary>
		public FileManagerToolbarViewModel(IApplicationService applicationService, IExecutionService executionService,
			INotificationService notificationService, IDialogService dialogService)
		{
			ApplicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
			ExecutionService = executionService ?? throw new ArgumentNullException(nameof(executionService));
			NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
			DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

			ResetCommand = new StrongDelegateCommand<object>(OnReset, CanReset);
			// A plain Prism DelegateCommand is used here; it is re-queried when the save right changes.
			SaveSequenceCommand = new DelegateCommand<object>(OnSaveSequenceCommand, CanSaveSequenceCommand);

			// Model property changes and changes to the user's settings are the only events here
			// that refresh the commands' enabled state.
			Model.PropertyChanged += ModelOnPropertyChanged;
			Model.ApplicationService.Guardian.CurrentUser.SettingChanged += CurrentUser_SettingChanged;
		}

		private void CurrentUser_SettingChanged(object sender, ISettingChangedArgs args)
		{
			// Other settings are ignored, because CanSaveSequenceCommand reads only the
			// save-procedures setting.
			if (args.NewSetting.ItemId == SettingConstants.Modify_SaveProceduresSettingGuid)
				SaveSequenceCommand.ReEvaluateCanExecutCommand(Dispatcher);
		}

		private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// Each of these four properties can change which queue is filtered or whether it holds
			// any tests, and those are what CanReset reads. Other property names leave the command
			// state as it is.
			if (propertyChangedEventArgs.PropertyName == nameof(Model.NumberOfTestsRunningQueue))
				AssertCanExecuteChanges();
			if (propertyChangedEventArgs.PropertyName == nameof(Model.NumberOfTestsDesignQueue))
				AssertCanExecuteChanges();
			if (propertyChangedEventArgs.PropertyName == nameof(Model.FilterType))
				AssertCanExecuteChanges();
			if (propertyChangedEventArgs.PropertyName == nameof(Model.Tests))
				AssertCanExecuteChanges();
		}

		#endregion

		#region Properties

		protected IDialogService DialogService { get; }
		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
		// bound property
		public IExecutionService ExecutionService { get; protected set; }
		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
		// bound property
		public INotificationService NotificationService { get; protected set; }
		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
		// bound property
		public IApplicationService ApplicationService { get; protected set; }
		public ICommand ResetCommand { get; private set; }
		public ICommand SaveSequenceCommand { get; private set; }
		public ICommand ViewLoaded { get; protected set; }

		#endregion

		#region Methods

		#region methods for the buttons in the toolbar

		// these are command delegates for the buttons

		private void OnReset(object arg)
		{
			NotificationService.LogDebugButtonPressMessage("Reset sequence pressed from file manager toolbar");
			// The callback is empty, so nothing in this class reacts to the dialog's result.
			DialogService.ShowDialog("SequenceResetDialog",
				new DialogParameters($"title={Resources.ResetSequenceOptions}"),
				r => { });
		}

		/// <summary>
		/// Reset is offered only for the Running and Design filters, and only when that filter's
		/// list holds at least one test. For example, FilterType Design with zero design tests
		/// gives false, and so does any other filter type, such as Incomplete.
		/// </summary>
		private bool CanReset(object arg)
		{
			switch (Model.FilterType) {
				case FilterType.Running:
					if (Model.GetListFilteredTests(FilterType.Running).Count > 0)
						return true;
					break;
				case FilterType.Design:
					if (Model.GetListFilteredTests(FilterType.Design).Count > 0)
						return true;
					break;
			}

			return false;
		}

		private void OnSaveSequenceCommand(object arg)
		{
			NotificationService.LogDebugButtonPressMessage("Save Sequence pressed from file manager toolbar");
			Microsoft.Win32.SaveFileDialog saveSequenceDialog = new Microsoft.Win32.SaveFileDialog {
				FileName = "Sequence",
				DefaultExt = ".tseq",
				Filter = "Sequence files (.tseq)|*.tseq"
			};
			// ShowDialog returns a nullable bool, so comparing with true treats both cancel
			// (false) and null as "do not save".
			if (saveSequenceDialog.ShowDialog() == true) {
				NotificationService.LogDebugButtonPressMessage(Model.FilterType + " Sequence saved to " + saveSequenceDialog.FileName +
				                                               " from the File manager. File: " + saveSequenceDialog.FileName);
				// The filter type at the moment of saving picks which sequence is written, so the
				// log line and the saved file name the same queue.
				Model.SaveSequence(Model.FilterType, saveSequenceDialog.FileName);
			}
		}

		private bool CanSaveSequenceCommand(object arg)
		{
			return Model.ApplicationService.Guardian.CurrentUser.IsEnabled(SettingConstants.Modify_SaveProceduresSettingGuid);
		}

		#endregion

		/// <summary>
		/// Only ResetCommand is refreshed here; CurrentUser_SettingChanged refreshes
		/// SaveSequenceCommand instead.
		/// </summary>
		private void AssertCanExecuteChanges()
		{
			ResetCommand.ReEvaluateCanExecutCommand(Dispatcher);
		}

		#endregion
	}
}
