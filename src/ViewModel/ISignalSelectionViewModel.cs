namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Data;
    using System.Windows.Input;
    using CalroVex.MercuryCommonApplicationService;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    /// <summary>
    /// Contract for signal selection. It splits signals into a default ObservableCollection and an
    /// extra list held as a CollectionViewSource, so the extra list can be filtered or sorted
    /// without changing its source. ExtraSignalCount is reported separately from that view.
    /// </summary>
    public interface ISignalSelectionViewModel : IViewModel<ITestService>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the extra signal list.
        /// </summary>
        /// <value>
        /// The extra signal list.
        /// </value>
        CollectionViewSource ExtraSignalList { get; }

        /// <summary>
        /// Gets the default signal list.
        /// </summary>
        /// <value>
        /// The default signal list.
        /// </value>
        ObservableCollection<IUiSignal> DefaultSignalList { get; }

        /// <summary>
        /// Gets a value indicating whether [basic visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [basic visible]; otherwise, <c>false</c>.
        /// </value>
        bool BasicVisible { get; }

        /// <summary>
        /// Gets the list select button text.
        /// </summary>
        /// <value>
        /// The list select button text.
        /// </value>
        string ListSelectButtonText { get; }

        /// <summary>
        /// Gets a value indicating whether [list select button visibility].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [list select button visibility]; otherwise, <c>false</c>.
        /// </value>
        bool ListSelectButtonVisibility { get; }

        /// <summary>
        /// Gets the extra signal count.
        /// </summary>
        /// <value>
        /// The extra signal count.
        /// </value>
        int ExtraSignalCount { get; }

        /// <summary>
        /// Gets the list select button.
        /// </summary>
        /// <value>
        /// The list select button.
        /// </value>
        ICommand ListSelectButton { get; }

        /// <summary>
        /// Gets the show selected only button.
        /// </summary>
        /// <value>
        /// The show selected only button.
        /// </value>
        ICommand ShowSelectedOnlyButton { get; }

        /// <summary>
        /// Gets the toggle selections.
        /// </summary>
        /// <value>
        /// The toggle selections.
        /// </value>
        ICommand ToggleSelections { get; }

        /// <summary>
        /// Gets the application service.
        /// </summary>
        /// <value>
        /// The application service.
        /// </value>
        IApplicationService ApplicationService { get; }
    }
}
