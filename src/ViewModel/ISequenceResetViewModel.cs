namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using System.Windows.Input;
    using CalroVex.InstrumentSupport;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    /// <summary>
    /// Contract for the sequence reset dialog. The Checked flags are settable so they can bind to
    /// option controls. EnableOk and EnableSubCommands are read-only and are derived by the
    /// implementation. NumberToCreate is a uint, so a negative count cannot be entered.
    /// </summary>
    public interface ISequenceResetViewModel : IViewModel<ITestService>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the ok command.
        /// </summary>
        /// <value>
        /// The ok command.
        /// </value>
        ICommand OkCommand { get;}

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        ICommand CancelCommand { get;}

        /// <summary>
        /// Gets the main selction command.
        /// </summary>
        /// <value>
        /// The main selction command.
        /// </value>
        ICommand MainSelctionCommand { get;}

        /// <summary>
        /// Gets the sub selction command.
        /// </summary>
        /// <value>
        /// The sub selction command.
        /// </value>
        ICommand SubSelctionCommand { get;}

        /// <summary>
        /// Gets a value indicating whether [enable sub commands].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable sub commands]; otherwise, <c>false</c>.
        /// </value>
        bool EnableSubCommands { get;}

        /// <summary>
        /// Gets a value indicating whether [enable ok].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable ok]; otherwise, <c>false</c>.
        /// </value>
        bool EnableOk { get;}

        /// <summary>
        /// Gets or sets the number to create.
        /// </summary>
        /// <value>
        /// The number to create.
        /// </value>
        uint NumberToCreate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [delete all checked].
        /// </summary>
        /// <value>
        /// <c>true</c> if [delete all checked]; otherwise, <c>false</c>.
        /// </value>
        bool DeleteAllChecked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [delete all except selected checked].
        /// </summary>
        /// <value>
        /// <c>true</c> if [delete all except selected checked]; otherwise, <c>false</c>.
        /// </value>
        bool DeleteAllExceptSelectedChecked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [delete all except scheduled checked].
        /// </summary>
        /// <value>
        /// <c>true</c> if [delete all except scheduled checked]; otherwise, <c>false</c>.
        /// </value>
        bool DeleteAllExceptScheduledChecked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [create checked].
        /// </summary>
        /// <value>
        /// <c>true</c> if [create checked]; otherwise, <c>false</c>.
        /// </value>
        bool CreateChecked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [clear checked].
        /// </summary>
        /// <value>
        /// <c>true</c> if [clear checked]; otherwise, <c>false</c>.
        /// </value>
        bool ClearChecked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [append checked].
        /// </summary>
        /// <value>
        /// <c>true</c> if [append checked]; otherwise, <c>false</c>.
        /// </value>
        bool AppendChecked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [insert checked].
        /// </summary>
        /// <value>
        /// <c>true</c> if [insert checked]; otherwise, <c>false</c>.
        /// </value>
        bool InsertChecked { get; set; }
    }
}
