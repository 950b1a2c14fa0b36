/*
 * Dialog view model that turns the calibrations currently selected in the calibration service
 * model into a new user calibration set and saves it under a name the user enters. Opening the
 * dialog builds a fresh CalSet that maps each selected calibration's type to its GUID. It then
 * watches that set's property changes so the Save command is re-checked as the name is edited.
 * Saving adds the set to the model and closes the dialog; cancelling only closes it.
 */
using Prism.Services.Dialogs;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.MercuryCommonCalibrationService.Enums;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.PrismUtility;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public class CalSetAddViewModel : DialogAwareViewModel<ICalibrationService>, ICalSetAddViewModel
    {
        /// <summary>
        /// Placeholder with an empty name and no calibration map; OnDialogOpened replaces it before
        /// the user can edit it.
        /// </summary>
        private ICalSet _calSet = new CalSet(CalSetType.User, "", null);
        private INotificationService _notificationService;
        private readonly IApplicationService _applicationService;
        private IMercuryInstrument _instrumentService;
        public CalSetAddViewModel(IApplicationService appService)
        {
            this.SaveSet = new StrongDelegateCommand<object>(OnSave, CanSave);
            this.Cancel = new StrongDelegateCommand<object>(OnCancel);
            this._applicationService = appService;
            _notificationService = Resolve<INotificationService>();
            InstrumentService = Resolve<IMercuryInstrument>();
        }
        public ICommand SaveSet { get; private set; }
        public ICommand Cancel { get; private set; }
        public ICalSet CalSetToSave
        {
            get { return _calSet; }
            private set
            {
                _calSet = value;
                RaisePropertyChanged(nameof(CalSetToSave));
            }
        }
        /// <summary>
        /// Rebuilt on every read, one entry per selected calibration: the localized type name, a
        /// space, then the date. Users at or below Advanced see every calibration; higher levels
        /// don't see Component or Instrument calibrations.
        /// </summary>
        public List<string> Descriptions
        {
            get
            {
                var list = new List<string>();
                foreach (var cal in Model.SelectedCalibrations)
                {
                    if (this._applicationService.UserLevel <= UserLevel.Advanced
                        || (cal.InstrumentResponse.CalibrationType != CalibrationTypes.Component && cal.InstrumentResponse.CalibrationType != CalibrationTypes.Instrument))
                    {
                        list.Add($"{CalibrationTypesClass.GetCalibrationTypeLocalizedString(cal.InstrumentResponse.CalibrationType)} {cal.Date}");
                    }
                }
                return list;
            }
        }
        public IMercuryInstrument InstrumentService
        {
            get { return _instrumentService; }
            set
            {
                _instrumentService = value;
                RaisePropertyChanged(nameof(InstrumentService));
            }
        }
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            // Each selected calibration needs a distinct CalibrationType, because ToDictionary
            // throws on a repeated key.
            CalSetToSave = new CalSet(CalSetType.User, "", Model.SelectedCalibrations.ToDictionary(cal => cal.InstrumentResponse.CalibrationType, cal => cal.InstrumentResponse.GUID));
            // Re-raising CalSetToSave and re-evaluating SaveSet on the Dispatcher lets edits to
            // the set's name enable or disable Save while the user types.
            CalSetToSave.PropertyChanged += (sender, args) =>
            {
                RaisePropertyChanged(nameof(CalSetToSave));
                StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(this.SaveSet, Dispatcher);
            };
            // Descriptions is computed on read, so it must be raised here for the view to pick up
            // the new selection.
            RaisePropertyChanged(nameof(Descriptions));
        }
        public override void OnDialogClosed()
        {
            base.OnDialogClosed();
        }
        private void OnCancel(object obj)
        {
            this.RaiseRequestClose(null);
        }
        private void OnSave(object obj)
        {
            Model.AddCalibrationSet(CalSetToSave);
            this.RaiseRequestClose(null);
        }
        private bool CanSave(object arg)
        {
            // Save is allowed only when no existing user set already has this name, compared
            // case-sensitively: with "Run A" saved, "Run A" disables Save but "run a" allows it.
            return Model.UserCalibrationSets.All(x => x.Name != CalSetToSave.Name);
        }
    }
}
