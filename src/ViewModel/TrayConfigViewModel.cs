/*
 * View model for viewing, saving and loading the sample tray: it exposes the model's pans split
 * into reference and sample lists. Save writes the current tray to a user-chosen .thermaltray file
 * through the model's plugin delegate. Load replaces the tray from such a file and restores a copy
 * of the previous tray if the load reports failure. The pan lists are re-raised when the model
 * reports a pan location change, and Close returns to the previous application context.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryCommonTestService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public class TrayConfigViewModel : ViewModel<ITestService>, ITrayConfigViewModel
    {
        public ICommand SaveToDisk { get; protected set; }
        public ICommand LoadFromDisk { get; protected set; }
        public ICommand CloseView { get; protected set; }

        /// <summary>
        /// A new filtered list is built on every read; an unset tray yields an empty list rather
        /// than null.
        /// </summary>
        public List<IThermalPan> ReferencePans
        {
            get
            {
                if (Model.Tray == null)
                {
                    return new List<IThermalPan>();
                }

                return Model.Tray.Where(pan => pan.SensorPosition == MercurySensorLocation.Reference).ToList();
            }
        }

        public List<IThermalPan> SamplePans
        {
            get
            {
                if (Model.Tray == null)
                {
                    return new List<IThermalPan>();
                }

                return Model.Tray.Where(pan => pan.SensorPosition == MercurySensorLocation.Sample).ToList();
            }
        }

        private INotificationService _notificationService;
        private IApplicationService _applicationService;

        public TrayConfigViewModel()
        {
            _notificationService = Resolve<INotificationService>();
            _applicationService = Resolve<IApplicationService>();
            SaveToDisk = new StrongDelegateCommand<object>(OnSaveToDisk);
            LoadFromDisk = new StrongDelegateCommand<object>(OnLoadFromDisk);
            CloseView = new StrongDelegateCommand<object>(OnCloseView);
            // Only the "TrayPanLocationChanged" notification refreshes the pan lists; other model
            // property changes are ignored.
            Model.PropertyChanged += OnPropertyChange;
        }

        private void OnSaveToDisk(object arg)
        {
            var saveDialog = new System.Windows.Forms.SaveFileDialog
            {
                FileName = "Tray",
                DefaultExt = ".thermaltray",
                Filter = "Tray files (.thermaltray)|*.thermaltray"
            };
            // Cancelling the dialog writes nothing and logs nothing.
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                _notificationService.LogDebugMessage("Tray file saved to disk: " + saveDialog.FileName);
                Model.TriosPluginDelegate.SaveTray(Model.Tray, saveDialog.FileName);
            }
        }

        private void OnLoadFromDisk(object arg)
        {
            var openDialog = new Microsoft.Win32.OpenFileDialog();
            openDialog.Filter = "Tray files (.thermaltray)|*.thermaltray";
            var result = openDialog.ShowDialog();
            var origTray = new List<IThermalPan>();
            // The WPF dialog returns a nullable bool, so both cancel (false) and no result (null)
            // skip loading.
            if (result == true)
            {
                // Every pan must implement ICloneable, or this cast throws. The copies keep the
                // old tray intact in case LoadTray fails partway.
                if (Model.Tray != null)
                    origTray.AddRange(Model.Tray.Select(pan => (IThermalPan)((ICloneable)pan).Clone()));
                _notificationService.LogDebugMessage("Loading Tray File from disk: " + openDialog.FileName);
                List<IThermalPan> customTray;
                if (Model.TriosPluginDelegate.LoadTray(out customTray, openDialog.FileName) == false)
                {
                    // If the tray was unset before loading, a failed load leaves it as an empty
                    // list rather than null.
                    Model.Tray = origTray;
                    _notificationService.LogDebugMessage("Failed Loading Tray File from disk, reloading instrument tray");
                }
                else
                {
                    Model.Tray = customTray;
                }
            }
        }

        private void OnCloseView(object arg)
        {
            _applicationService.ReturnToContext();
        }

        private void OnPropertyChange(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "TrayPanLocationChanged")
            {
                RaisePropertyChanged(nameof(ReferencePans));
                RaisePropertyChanged(nameof(SamplePans));
            }
        }
    }
}
