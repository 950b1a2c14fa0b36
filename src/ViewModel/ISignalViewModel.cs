namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System.Windows.Input;
    using CalroVex.MercuryCommonViewModels.Shared;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    /// <summary>
    /// Signal grid contract. Unlike its neighbours it does not extend IViewModel,
    /// INotifyPropertyChanged or IDisposable, so bindings to it get no change notification from
    /// this contract. It provides the commands for select, show all, clear, toggle and restore,
    /// plus the display flags for the grid columns.
    /// </summary>
    public interface ISignalViewModel
    {
        /// <summary>
        /// Gets the signals.
        /// </summary>
        /// <value>
        /// The signals.
        /// </value>
        System.Collections.ObjectModel.ObservableCollection<ISignal> Signals { get; }

        /// <summary>
        /// Gets the select signal command.
        /// </summary>
        /// <value>
        /// The select signal command.
        /// </value>
        ICommand SelectSignalCommand { get; }

        /// <summary>
        /// Gets the show all command.
        /// </summary>
        /// <value>
        /// The show all command.
        /// </value>
        ICommand ShowAllCommand { get; }

        /// <summary>
        /// Gets the show signals command.
        /// </summary>
        /// <value>
        /// The show signals command.
        /// </value>
        ICommand ShowSignalsCommand { get; }

        /// <summary>
        /// Gets the clear all command.
        /// </summary>
        /// <value>
        /// The clear all command.
        /// </value>
        ICommand ClearAllCommand { get; }

        /// <summary>
        /// Gets the toggle selections command.
        /// </summary>
        /// <value>
        /// The toggle selections command.
        /// </value>
        ICommand ToggleSelectionsCommand { get; }

        /// <summary>
        /// Gets the restore selections command.
        /// </summary>
        /// <value>
        /// The restore selections command.
        /// </value>
        ICommand RestoreSelectionsCommand { get; }

        /// <summary>
        /// Gets the grid label.
        /// </summary>
        /// <value>
        /// The grid label.
        /// </value>
        string GridLabel { get; }

        /// <summary>
        /// Gets a value indicating whether [display check box column].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [display check box column]; otherwise, <c>false</c>.
        /// </value>
        bool DisplayCheckBoxColumn { get; }

        /// <summary>
        /// Gets a value indicating whether [display instrument name].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [display instrument name]; otherwise, <c>false</c>.
        /// </value>
        bool DisplayInstrumentName { get; }
    }
}
