namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using System.Windows.Input;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    /// <summary>
    /// Contract for the view of the method that is running. IsRunning and AllowEdit are read-only
    /// so the view can enable or disable the edit, skip, cancel and popup commands without being
    /// able to change that state.
    /// </summary>
    public interface IRunningMethodCustomViewModel : IViewModel<ITestService>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the edit command.
        /// </summary>
        /// <value>
        /// The edit command.
        /// </value>
        ICommand EditCommand { get; }

        /// <summary>
        /// Gets the skip command.
        /// </summary>
        /// <value>
        /// The skip command.
        /// </value>
        ICommand SkipCommand { get; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        ICommand CancelCommand { get; }

        /// <summary>
        /// Gets the show procedure command.
        /// </summary>
        /// <value>
        /// The show procedure command.
        /// </value>
        ICommand ShowProcedureCommand { get;  }

        /// <summary>
        /// Gets the popup segments command.
        /// </summary>
        /// <value>The popup segments command.</value>
        ICommand PopupSegmentsCommand { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
        bool IsRunning { get; }

        /// <summary>
        /// Gets a value indicating whether [allow edit].
        /// </summary>
        /// <value><c>true</c> if [allow edit]; otherwise, <c>false</c>.</value>
        bool AllowEdit { get; }
    }
}
