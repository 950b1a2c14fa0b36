namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Input;
    using CalroVex.InstrumentSupport;
    using CalroVex.InstrumentMercury;
    using CalroVex.MercuryCommonApplicationService;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    /// <summary>
    /// Contract for the firmware upgrade dialog, bound to an ITestService. It raises
    /// PropertyChanged so the view can refresh its buttons and text, and it is IDisposable, so
    /// whoever creates it must dispose it. InstrumentService and Incompatible are settable so the
    /// host can supply them after construction.
    /// </summary>
    public interface IFirmwareUpgradeViewModel : IViewModel<ITestService>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the upgrade items.
        /// </summary>
        /// <value>
        /// The upgrade items.
        /// </value>
        ObservableCollection<IUpgradeItem> UpgradeItems { get; }

        /// <summary>
        /// Gets a value indicating whether [show upgrade button].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show upgrade button]; otherwise, <c>false</c>.
        /// </value>
        bool ShowUpgradeButton { get; }

        /// <summary>
        /// Gets a value indicating whether [enable close button].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable close button]; otherwise, <c>false</c>.
        /// </value>
        bool EnableCloseButton { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is downgrade.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is downgrade; otherwise, <c>false</c>.
        /// </value>
        bool IsDowngrade { get; }

        /// <summary>
        /// Gets the close button text.
        /// </summary>
        /// <value>
        /// The close button text.
        /// </value>
        string CloseButtonText { get; }

        /// <summary>
        /// Gets the install button text.
        /// </summary>
        /// <value>
        /// The install button text.
        /// </value>
        string InstallButtonText { get; }

        /// <summary>
        /// Gets the begin upgrade command.
        /// </summary>
        /// <value>
        /// The begin upgrade command.
        /// </value>
        ICommand BeginUpgradeCommand { get; }

        /// <summary>
        /// Gets the close button press.
        /// </summary>
        /// <value>
        /// The close button press.
        /// </value>
        ICommand CloseButtonPress { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has errors.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </value>
        bool HasErrors { get; }

        /// <summary>
        /// Gets or sets the instrument service.
        /// </summary>
        /// <value>
        /// The instrument service.
        /// </value>
        IMercuryInstrument InstrumentService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [incompatible].
        /// </summary>
        /// <value>
        /// <c>true</c> if [incompatible]; otherwise, <c>false</c>.
        /// </value>
        bool Incompatible { get; set; }

        /// <summary>
        /// Gets the application service.
        /// </summary>
        /// <value>
        /// The application service.
        /// </value>
        IApplicationService ApplicationService { get; }
    }
}
