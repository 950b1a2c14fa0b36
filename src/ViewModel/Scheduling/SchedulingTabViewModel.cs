/*
 * Presents the scheduling service's items as a removable list plus a time-ordered text queue of
 * enabled items. The constructor subscribes to the model's property changes, asks the model to
 * load its schedule list, then builds the queue text once. Later notifications rebuild the queue,
 * and the item-list notification also rechecks whether removal can run. Removing asks for
 * confirmation, deletes the item's file if it exists, then drops the item from the model's
 * collection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonSchedulingService;
using CalroVex.PrismUtility;
using CalroVex.SystemWindowsForms;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.ViewModel.Scheduling;

public class SchedulingTabViewModel : ViewModel<ISchedulingService>, ISchedulingTabViewModel, IViewModel
{
    // Fields...
    private readonly IApplicationService _applicationService;
    private ScheduleItem _selectedItem;
    private List<string>? _scheduledQueue;

    public SchedulingTabViewModel()
    {
        _applicationService = Resolve<IApplicationService>();
        // CanRemove checks only that the model has items; a missing or stale selection is filtered
        // out inside OnRemovePressed.
        RemoveCommand = new StrongDelegateCommand<object>(OnRemovePressed, CanRemove);
        // Subscribing before the load lets any change notification raised during loading reach
        // this view model.
        Model.PropertyChanged += SchedulingServiceOnPropertyChanged;
        Model.LoadInScheduleListToService();
        UpdateScheduledQueueText();
    }

    #region Command Handling
    private void SchedulingServiceOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
        if (propertyChangedEventArgs.PropertyName == SchedulingService.ScheduleItemsNotification)
        {
            UpdateScheduledQueueText();
            // Only this notification refreshes the command's enabled state; "ScheduledItemChanged"
            // rebuilds the text alone.
            AssertCanExecuteChanges();
        }
        if (propertyChangedEventArgs.PropertyName == "ScheduledItemChanged")
        {
            UpdateScheduledQueueText();
        }
    }

    private void OnRemovePressed(object obj)
    {
        // Returns early when nothing is selected or the selection is no longer in the model.
        if (SelectedItem == null || !Model.ScheduledItems.Contains(SelectedItem))
        {
            return;
        }
        if (_applicationService.PostTAMessageBox(
                Resources.StringWarning_, Resources.AreYouSureDeleteSchedSequence, MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning, "") == DialogResult.Yes)
        {
            if (System.IO.File.Exists(SelectedItem.FilePath))
            {
                System.IO.File.Delete(SelectedItem.FilePath);
            }
            Model.ScheduledItems.Remove(SelectedItem);
        }
    }

    private bool CanRemove(object arg)
    {
        return Model.ScheduledItems.Count > 0;
    }
    #endregion

    #region Properties
    public ScheduleItem SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            RaisePropertyChanged(nameof(SelectedItem));
        }
    }
    #endregion

    #region Commands
    public ICommand RemoveCommand { get; private set; }
    #endregion

    #region Header Items

    public List<string>? ScheduledQueue
    {
        get => _scheduledQueue;
        private set
        {
            _scheduledQueue = value;
            RaisePropertyChanged(nameof(ScheduledQueue));
        }
    }
    #endregion Header Items

    private void AssertCanExecuteChanges()
    {
        StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(RemoveCommand, Dispatcher);
    }

    private void UpdateScheduledQueueText()
    {
        var sortedList =
            new List<IScheduleItem>(Model.ScheduledItems.Where(x => x.Enabled));
        // Ascending by time: items at 09:00 and 08:00 list the 08:00 entry first.
        sortedList.Sort((x, y) => x.ScheduledDateTime.CompareTo(y.ScheduledDateTime));
        var newScheduledQueue =
            sortedList
                .Select(item => string.Format(Resources.LoadAndStartSequenceFormat, item.Name, item.ScheduledDateTime))
                .ToList();
        // Assigning a whole new list raises one change notification for ScheduledQueue.
        ScheduledQueue = newScheduledQueue;
    }
}
