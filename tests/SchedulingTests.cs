/*
 * Drives the scheduling tab and the add-schedule dialog through services resolved from the host
 * container. The first test fills the concrete scheduling service's items before resolving the
 * tab, then checks the queue text the tab builds and how remove reacts to the message box answer.
 * The second opens the dialog through the dialog service and counts close callbacks.
 */
using System;
using System.IO;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonSchedulingService;
using CalroVex.MercuryCommonViewModels.ViewModel.Scheduling;
using CalroVex.SystemWindowsForms;
using Prism.Services.Dialogs;
using Xunit;

namespace Tests
{
    public class SchedulingTests : HostTest
    {
        /// <summary>
        /// A fixed time keeps the queue order and the expected line text independent of the clock.
        /// </summary>
        private static readonly DateTime Nine = new DateTime(2030, 1, 2, 9, 0, 0);

        /// <summary>
        /// Cast to the concrete service to reach ScheduledItems, which the interface does not
        /// expose here.
        /// </summary>
        private SchedulingService Schedule => (SchedulingService)Resolve<ISchedulingService>();

        [Fact]
        public void QueueListsEnabledItemsByTimeAndRemoveDeletesTheConfirmedItem()
        {
            var file = Path.Combine(Folder, "late.seq");
            File.WriteAllText(file, "sequence");
            Schedule.ScheduledItems.Add(new ScheduleItem("Late", Nine.AddHours(1), true, file));
            Schedule.ScheduledItems.Add(new ScheduleItem("Early", Nine, true, ""));
            Schedule.ScheduledItems.Add(new ScheduleItem("Off", Nine, false, ""));
            var tab = Resolve<ISchedulingTabViewModel>();
            // The disabled "Off" item is left out, and "Early" at nine comes before "Late" an hour
            // later even though Late was added first.
            Assert.Equal(new[] { Line("Early", Nine), Line("Late", Nine.AddHours(1)) }, tab.ScheduledQueue);

            // The hook reads answer each time it is called, so reassigning answer later changes
            // the reply without installing a new hook.
            var answer = DialogResult.No;
            ((ApplicationService)Resolve<IApplicationService>()).MessageBoxAnswer = (caption, text, buttons, icon) => answer;
            // Index 0 is "Late", the only item with a real file, so the file's presence shows
            // whether the remove went through.
            tab.SelectedItem = Schedule.ScheduledItems[0];
            tab.RemoveCommand.Execute(null);
            Assert.True(File.Exists(file));
            // With Yes, the item's file is deleted and the item drops out of the queue, leaving
            // only Early.
            answer = DialogResult.Yes;
            tab.RemoveCommand.Execute(null);
            Assert.False(File.Exists(file));
            Assert.Equal(new[] { Line("Early", Nine) }, tab.ScheduledQueue);
        }

        [Fact]
        public void AddScheduleDialogClosesOnRequest()
        {
            var closed = 0;
            Resolve<IDialogService>().ShowDialog("ScheduleAddDialog", new DialogParameters("title=Schedule"), result => closed++);
            var dialog = Resolve<ISchedulingAddViewModel>();
            Assert.Equal("Schedule", ((IDialogAware)dialog).Title);
            // Asking to close must fire the callback given to ShowDialog exactly once.
            dialog.RequestCloseDialog();
            Assert.Equal(1, closed);
        }

        /// <summary>
        /// Builds the queue line the same way on both sides, so DateTime formatting by the current
        /// culture matches.
        /// </summary>
        private static string Line(string name, DateTime time) => $"Load and start {name} at {time}";
    }
}
