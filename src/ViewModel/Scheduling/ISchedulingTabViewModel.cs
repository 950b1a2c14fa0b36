namespace CalroVex.MercuryCommonViewModels.ViewModel.Scheduling
{
    #region Client Services
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Input;
    using CalroVex.MercuryCommonSchedulingService;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    /// <summary>
    /// Contract for the scheduling tab. SelectedItem is settable so it can bind to the grid
    /// selection. RemoveCommand acts on the scheduled items.
    /// </summary>
    public interface ISchedulingTabViewModel : IViewModel<ISchedulingService>, INotifyPropertyChanged, IDisposable
    { 
        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>
        /// The selected item.
        /// </value>
        ScheduleItem SelectedItem { get; set; }

        /// <summary>
        /// Gets the remove command.
        /// </summary>
        /// <value>
        /// The remove command.
        /// </value>
        ICommand RemoveCommand { get; }

        /// <summary>
        /// The scheduled queue is exposed as a List of strings, so the view is not notified when
        /// its contents change.
        /// </summary>
        List<string> ScheduledQueue { get; }
    }
}
