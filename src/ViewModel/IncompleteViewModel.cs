/*
 * Lists the tests whose status is Incomplete and lets the user remove them all. The reset command
 * logs an info message, asks the model for the incomplete-filtered tests and passes that list to
 * RemoveTest. When the model reports an IncompleteStatus change, the view is refreshed so the
 * filter runs again and tests whose status changed enter or leave the list.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonTestService.Model.Enums;
using CalroVex.PrismUtility;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    internal class IncompleteViewModel : BaseTestViewModel, IIncompleteViewModel
    {
        public IncompleteViewModel(IMercuryInstrument instrumentService, INotificationService notificationService)
        {
            this.InstrumentService = instrumentService ?? throw new ArgumentNullException(nameof(instrumentService));
            this.NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            this.ResetCommand = new StrongDelegateCommand<object>(this.OnResetCommand);
        }

        protected override bool OnFilter(ITest test) => test.Status == MercuryTestStatus.Incomplete;

        protected void OnResetCommand(object obj)
        {
            this.NotificationService.LogInfoMessage(2027, $"{Resources.ResetSequence} {Resources.ButtonPressed} {Resources.OnThe} {Resources.IncompleteQueue}");
            var selected = this.Model.GetListFilteredTests(FilterType.Incomplete);
            this.Model.RemoveTest(selected);
        }

        public IMercuryInstrument InstrumentService { get; protected set; }

        public INotificationService NotificationService { get; protected set; }

        public ICommand ResetCommand { get; set; }

        protected override void Model_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(this.Model.IncompleteStatus):
                    // Property changes can arrive off the UI thread; Refresh touches the view, so
                    // it goes through a synchronous Dispatcher.Invoke when the calling thread
                    // lacks access.
                    if (!this.Dispatcher.CheckAccess())
                    {
                        this.Dispatcher.Invoke(() => { this.Tests.View.Refresh(); });
                    }
                    else
                    {
                        this.Tests.View.Refresh();
                    }

                    break;
            }

            // The base handler still runs for every property, including IncompleteStatus.
            base.Model_OnPropertyChanged(sender, e);
        }
    }
}
