/*
 * Drives a status display that shows an idle or running image, a status line, the current segment,
 * a unit-converted temperature reading and a remaining-time string with a progress bar. The
 * constructor subscribes to the instrument Cortex's real-time signal status event. Each event
 * queues UpdateUponSignalStatusChange onto the Dispatcher, so every property change happens on
 * that thread. The update refreshes the temperature, re-raises RemainingTime (whose getter also
 * moves the progress bar) and picks the image and texts from the busy state, progress mode and run
 * status. Dispose removes the subscription.
 */
using CalroVex.CommonComponents.Variables;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentMercuryTypes.Statuses;
using CalroVex.MercuryCommonExecutionService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonUnitsService;
using CalroVex.MercuryCommonViewModels.ViewService;
using CalroVex.MercuryCommonViewModels.WinFormControlsFromDiscovery;
using CalroVex.PrismUtility;
using CalroVex.ThermalResources.Properties;
using System;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public class StatusViewModel : ViewModel<IMercuryInstrument>, IStatusViewModel
    {
        private readonly IVariableDisplay _temperatureVariable;
        private IUnitsService _unitsService;
        /// <summary>
        /// Starts at 0; its Value is later written as a side effect of reading RemainingTime, not
        /// through the Progress setter.
        /// </summary>
        private FancyProgressBar _progress = 
            new FancyProgressBar() { Value = 0 };
        private string _temperatureReading;
        private IExecutionService _executionService;
        private MercuryProcedureRunStatus _procStatus;
        private BitmapImage _statusImage;
        private string _statusText;
        private string _segmentText;

        public StatusViewModel(IUnitsService unitsService, IExecutionService executionService)
        {
            // Null services fail construction here with a plain Exception rather than failing
            // later on first use.
            _unitsService = unitsService ?? throw new Exception("argument unitsService cannot be null");
            _executionService = executionService ?? throw new Exception("argument executionService cannot be null");
            //Initialize Status Properties
            var uri = new Uri("/MercuryCommonViews;component/Resources/StatusIdle.png",
                    UriKind.RelativeOrAbsolute);
            // UriSource only takes effect when set between BeginInit and EndInit; the idle image
            // is shown until the first signal event arrives.
            var bitimg = new BitmapImage();
            bitimg.BeginInit();
            bitimg.UriSource = uri;
            bitimg.EndInit();
            this.StatusImage = bitimg;
            this.StatusText = Resources.Idle;
            this.SegmentText = Resources.NoSegment;
            // Looked up once and reused for both the value conversion and the unit label in
            // UpdateReadings.
            _temperatureVariable = AppVariablesHelper.VariablesHandler.GetVariable(VariableConstants.Temperature);

            // The Cortex holds a reference to this handler, so Dispose must remove it for this
            // view model to be released.
            Model.Cortex.RealTimeSignalStatusChanged += CortexOnRealTimeSignalStatusChanged;
        }

        private void CortexOnRealTimeSignalStatusChanged(object sender, EventArgs eventArgs)
        {
            // Handing off to a task and then to BeginInvoke means the event raiser never waits for
            // the update. The update still runs on the dispatcher thread that owns the bound
            // properties.
            Task.Factory.StartNew(() =>
            {
                this.Dispatcher.BeginInvoke(new Action(UpdateUponSignalStatusChange));
            });
        }

        private void UpdateUponSignalStatusChange()
        {
            // UpdateReadings casts this status object, so it is only called once a status exists.
            if (Model.Cortex.RealTimeSignalsStatus != null)
            {
                this.UpdateReadings();
            }

            // The view re-reads the RemainingTime getter, which is also what updates
            // Progress.Value.
            RaisePropertyChanged(nameof(RemainingTime));
            Uri uri;
            if (Model.Cortex.InstrumentIsBusy)
            {
                uri = new Uri("/MercuryCommonViews;component/Resources/StatusRunning.png",
                    UriKind.RelativeOrAbsolute);
                // Only while RunInProgress is set do the texts follow the run status. A status not
                // listed in the switch leaves StatusText and SegmentText unchanged.
                if (Model.Cortex.ProgressMode.isSet(MercuryProgressModeEnum.RunInProgress))
                {
                    switch (Model.Cortex.ProcedureRunStatus)
                    {
                        case MercuryProcedureRunStatus.Complete:
                            {
                                SegmentText = Resources.NoSegment;
                                StatusText = _executionService.IsReading ? Resources.IdleReading : Resources.Idle;
                                break;
                            }
                        case MercuryProcedureRunStatus.InProgress:
                            {
                                StatusText = Resources.Running;
                                // A null segment keeps whatever segment text was shown before.
                                if (ExecutionService.CurrentSegment != null)
                                {
                                    SegmentText = ExecutionService.CurrentSegment.ToString();
                                }
                                break;
                            }
                        case MercuryProcedureRunStatus.PreTest:
                            {
                                SegmentText = Resources.NoSegment;
                                StatusText = Resources.PreTest;
                                break;
                            }
                        case MercuryProcedureRunStatus.PostTest:
                            {
                                SegmentText = Resources.NoSegment;
                                StatusText = Resources.PostTest;
                                break;
                            }
                    }
                }
                else
                {
                    // Busy without a running procedure: the progress mode itself is shown as the
                    // status.
                    StatusText = Model.Cortex.ProgressMode.ToStringSingleValue();
                    SegmentText = Resources.NoSegment;
                }
            }
            else
            {
                uri = new Uri("/MercuryCommonViews;component/Resources/StatusIdle.png",
                    UriKind.RelativeOrAbsolute);
                SegmentText = Resources.NoSegment;
                StatusText = _executionService.IsReading ? Resources.IdleReading : Resources.Idle;
            }
            // A new BitmapImage is built on every update from whichever URI the branches above
            // chose.
            var bitimg = new BitmapImage();
            bitimg.BeginInit();
            bitimg.UriSource = uri;
            bitimg.EndInit();
            this.StatusImage = bitimg;
        }
        /// <summary>
        /// The temperature enum is treated as a one-based position in SignalList, so an enum value
        /// of 3 reads SignalList[2]. The result is the converted value, a space, then the display
        /// units. Being virtual lets derived view models change what is read.
        /// </summary>
        protected virtual void UpdateReadings()
        {
            this.TemperatureReading =
                    _unitsService.ConvertToDisplay(_temperatureVariable,
                        ((MercuryRealTimeSignalsStatus)Model.Cortex.RealTimeSignalsStatus).SignalList[Model.GetTemperatureEnum() - 1])
                    + " " + _unitsService.GetDisplayUnits(_temperatureVariable);
        }

        public IUnitsService UnitsService
        {
            get => _unitsService;
            protected set => this.RaisePropertyChanged(value, ref _unitsService, () => this.UnitsService);
        }

        public FancyProgressBar Progress
        {
            get => _progress;
            protected set => this.RaisePropertyChanged(value, ref _progress, () => this.Progress);
        }

        /// <summary>
        /// Returns the procedure's remaining time as hh:mm:ss. It is zero unless a test is in
        /// progress, and it is replaced by a waiting message when a user-input segment is paused.
        /// Negative times are clamped to zero.
        /// </summary>
        public string RemainingTime
        {
            get
            {
                var time = new TimeSpan(0);
                if (Model.Cortex.ProcedureRunStatus == MercuryProcedureRunStatus.InProgress && ExecutionService.CurrentTest != null)
                {
                    if (ExecutionService.CurrentTest.Procedure != null && ExecutionService.CurrentSegment != null)
                    {
                        // A UserInput segment is cast to IPausableSegment, so such segments must
                        // implement it.
                        if (ExecutionService.CurrentSegment.Type == MercuryCommonTestService.Enums.SegmentType.UserInput &&
                        ((IPausableSegment)ExecutionService.CurrentSegment).IsPaused)
                        {
                            return Resources.WaitingForUser;
                        }
                        time =  ExecutionService.CurrentTest.Procedure.RemainingTime;
                    }

                    if (time.Ticks < 0)
                    {
                        time = new TimeSpan(0);
                    }
                }
                // Progress changes only while time is nonzero, so once the countdown reaches zero
                // the bar keeps its last value.
                if (time != new TimeSpan(0))
                {
                    var totalElapsed = DateTime.Now.Subtract(ExecutionService.CurrentTest.Procedure.StartTime).TotalMinutes;
                    var remaining = time.TotalMinutes;
                    var totalDuration = totalElapsed + remaining;

                    if (Model.Cortex.ProcedureRunStatus != MercuryProcedureRunStatus.InProgress)
                    {
                        Progress.Value = 0;
                    }
                    else if (remaining < 0)
                    {
                        Progress.Value = 100;
                    }
                    else
                    {
                        // Example: 30 minutes elapsed and 10 remaining give a 40-minute total, so
                        // (1 - 10/40) * 100 = 75.
                        Progress.Value = Convert.ToInt32((1 - (remaining / totalDuration)) * 100);
                    }
                }
                // Uses the Hours component, which excludes whole days. For example, 1 h 5 min 9 s
                // gives "01:05:09".
                return $"{time.Hours:#00}:{time.Minutes:#00}:{time.Seconds:#00}";
            }
        }

        public IExecutionService ExecutionService
        {
            get => _executionService;
            protected set => this.RaisePropertyChanged(value, ref _executionService,
                                               () => this.ExecutionService);
        }

        public MercuryProcedureRunStatus ProcedureStatus
        {
            get => _procStatus;
            protected set => this.RaisePropertyChanged(value, ref _procStatus,
                                               () => this.ProcedureStatus);
        }

        public BitmapImage StatusImage
        {
            get => _statusImage;
            protected set
            {
                // Skips notification when the same image object is assigned again.
                if (_statusImage != null && _statusImage.Equals(value))
                {
                    return;
                }
                this.RaisePropertyChanged(value, ref _statusImage,
                                          () => this.StatusImage);
            }
        }

        public string StatusText
        {
            get => _statusText;
            protected set
            {
                // Repeated updates with identical text (ordinal comparison) raise no change
                // notification.
                if (_statusText == value)
                {
                    return;
                }
                this.RaisePropertyChanged(value, ref _statusText,
                                          () => this.StatusText);
            }
        }

        public string SegmentText
        {
            get => _segmentText;
            protected set
            {
                if (_segmentText == value)
                {
                    return;
                }
                this.RaisePropertyChanged(value, ref _segmentText,
                                          () => this.SegmentText);
            }
        }

        public string TemperatureReading
        {
            get => _temperatureReading;
            protected set
            {
                if (_temperatureReading == value)
                {
                    return;
                }
                this.RaisePropertyChanged(value, ref _temperatureReading,
                                          () => this.TemperatureReading);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Guards the unsubscribe in case Model is not available when disposing.
            if (Model != null)
            {
                Model.Cortex.RealTimeSignalStatusChanged -= CortexOnRealTimeSignalStatusChanged;
            }
        }
    }
}
