namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using CalroVex.InstrumentSupport;
    using CalroVex.MercuryCommonCalibrationService;
    using CalroVex.MercuryCommonTestService.Model;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    /// <summary>
    /// Class FormViewModel.
    /// </summary>
    public interface IFormViewModel : IViewModel<ITestService>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the instrument service.
        /// </summary>
        /// <value>
        ///  The instrument service.
        /// </value>
        IMercuryInstrument InstrumentService { get; }

        /// <summary>
        /// Gets the calibration service.
        /// </summary>
        /// <value>Calibration Service</value>
        ICalibrationService CalibrationService { get; }

        /// <summary>
        /// Gets the test mode list.
        /// </summary>
        /// <value>
        /// The test mode list.
        /// </value>
        List<KeyValuePair<MercuryTestMode, string>> TestModeList { get;  }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets the edit segments command.
        /// </summary>
        /// <value>
        /// The edit segments command.
        /// </value>
        ICommand EditSegmentsCommand { get; }

        /// <summary>
        /// Gets the cancel edit segments command.
        /// </summary>
        /// <value>
        /// The cancel edit segments command.
        /// </value>
        ICommand CancelEditSegmentsCommand { get; }

        /// <summary>
        /// Gets the token selection command.
        /// </summary>
        /// <value>
        /// The token selection command.
        /// </value>
        ICommand TokenSelectionCommand { get; }

        /// <summary>
        /// Gets the signal selection command.
        /// </summary>
        /// <value>
        /// The signal selection command.
        /// </value>
        ICommand SignalSelectionCommand { get; }

        /// <summary>
        /// Gets the default file path command.
        /// </summary>
        /// <value>
        /// The default file path command.
        /// </value>
        ICommand DefaultFilePathCommand { get; }

        /// <summary>
        /// Gets the select file path command.
        /// </summary>
        /// <value>
        /// The select file path command.
        /// </value>
        ICommand SelectFilePathCommand { get; }

        /// <summary>
        /// Gets the create new command.
        /// </summary>
        /// <value>
        /// The create new command.
        /// </value>
        ICommand CreateNewCommand { get; }

        /// <summary>
        /// Gets or sets the height of the row.
        /// </summary>
        /// <value>
        /// The height of the standard row.
        /// </value>
        GridLength StandardRowHeight { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string Title { get; set; }

        /// <summary>
        /// Gets the save procedure command.
        /// </summary>
        /// <value>
        /// The save procedure command.
        /// </value>
        ICommand SaveProcedureCommand { get; }

        /// <summary>
        /// Gets the load procedure command.
        /// </summary>
        /// <value>
        /// The load procedure command.
        /// </value>
        ICommand LoadProcedureCommand { get; }
    }
}
