// Stand-in for the maker's test queue service (outside code, not available): a small working
// replacement, called members only. Holds the tests, filters them into queues, edits segment
// lists and saves/loads sequences and procedures in a plain text format of its own.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryCommonTestService.Enums;
using CalroVex.MercuryCommonTestService.Model;
using CalroVex.MercuryCommonTestService.Model.Enums;

namespace CalroVex.MercuryCommonTestService.Model
{
    /// <summary>The current test (the one the form shows).</summary>
    public interface ICurrenTestSupport
    {
        ITest Current { get; set; }

        /// <summary>Raises PropertyChanged for Current.</summary>
        void NotifyCurrent();
    }

    /// <summary>The running test and the edit of its segments.</summary>
    public interface IRunningTestSupport
    {
        /// <summary>The first test with Running status, or null.</summary>
        ITest Running { get; }

        /// <summary>The running test's segments; null when nothing runs.</summary>
        ObservableCollection<ISegment> RunningSegmentCollection { get; }

        bool IsEditingRunningSegments { get; }
    }

    /// <summary>Segments that can be added to a procedure.</summary>
    public interface ITestSupport
    {
        /// <summary>One template segment of each segment type.</summary>
        IEnumerable<ISegment> SegmentSource { get; }

        /// <summary>A new list of copies of SegmentSource, free to change.</summary>
        ObservableCollection<ISegment> ModifiedSegmentSource();

        /// <summary>Adds a copy of segment to the chosen list, before a closing End segment.</summary>
        void AddSegment(Segment segment, SegmentCollection collection);
    }
}

namespace CalroVex.MercuryCommonTestService
{
    public interface ITestService : INotifyPropertyChanged, ICurrenTestSupport, IRunningTestSupport, ITestSupport
    {
        IApplicationService ApplicationService { get; }
        IMercuryInstrument InstrumentService { get; }
        INotificationService NotificationService { get; }
        ITestPluginDelegate TriosPluginDelegate { get; }

        ObservableCollection<ITest> Tests { get; }

        /// <summary>The queue the user works on; create, count and delete act on it (Selected and All: the design queue).</summary>
        FilterType FilterType { get; set; }

        /// <summary>Change counters, raised by name when a test enters or leaves the queue.</summary>
        int DesignStatus { get; }
        int RunningStatus { get; }
        int IncompleteStatus { get; }

        int NumberOfTestsDesignQueue { get; }
        int NumberOfTestsRunningQueue { get; }
        bool HasDesigned { get; }
        bool HasScheduled { get; }

        bool IsEditingSegments { get; }

        List<IThermalPan> Tray { get; set; }

        List<ITest> GetListFilteredTests(FilterType filter);
        int CountAll();
        int CountAllExceptSelected();
        int CountAllExceptScheduled();
        void DeleteAll();
        void DeleteAllExceptSelected();
        void DeleteAllExceptScheduled();
        void CreateClear(uint count);
        void CreateAppend(uint count);
        void CreateInsert(uint count);
        void RemoveTest(IEnumerable<ITest> tests);
        void UnselectAll();

        void BeginEdit(SegmentCollection collection);
        void ApplyEdit(SegmentCollection collection);
        void CancelEdit(SegmentCollection collection);

        void SaveSequence(FilterType filter, string path);
        Task LoadSequenceAsync(MercuryTestStatus status, string path);
        void SaveProcedure(string path);
        void LoadProcedure(string path);
    }

    /// <summary>
    /// The test queue service. Queues are views of Tests by status: Design; Running (Ready,
    /// Queued, Running); Scheduled (Queued); Incomplete; Selected (IsSelected).
    /// </summary>
    public class TestService : ITestService
    {
        private readonly Dictionary<ITest, MercuryTestStatus> _tracked = new Dictionary<ITest, MercuryTestStatus>();
        private FilterType _filterType = FilterType.Design;
        private ITest _current;
        private ITest _running;
        private ITest _readEditTest;
        private List<ISegment> _readSnapshot;
        private List<ISegment> _runningSnapshot;
        private List<IThermalPan> _tray = new List<IThermalPan>();

        public TestService(IApplicationService applicationService, IMercuryInstrument instrumentService, INotificationService notificationService)
        {
            ApplicationService = applicationService;
            InstrumentService = instrumentService;
            NotificationService = notificationService;
            TriosPluginDelegate = new TestPluginDelegate(this);
            SegmentSource = Enum.GetValues(typeof(SegmentType)).Cast<SegmentType>()
                .Select(type => (ISegment)new Segment(type)).ToList().AsReadOnly();
            Tests.CollectionChanged += Tests_CollectionChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IApplicationService ApplicationService { get; }
        public IMercuryInstrument InstrumentService { get; }
        public INotificationService NotificationService { get; }
        public ITestPluginDelegate TriosPluginDelegate { get; }

        public ObservableCollection<ITest> Tests { get; } = new ObservableCollection<ITest>();

        public FilterType FilterType
        {
            get => _filterType;
            set
            {
                if (_filterType != value)
                {
                    _filterType = value;
                    RaisePropertyChanged(nameof(FilterType));
                }
            }
        }

        public int DesignStatus { get; private set; }
        public int RunningStatus { get; private set; }
        public int IncompleteStatus { get; private set; }

        public int NumberOfTestsDesignQueue => GetListFilteredTests(FilterType.Design).Count;
        public int NumberOfTestsRunningQueue => GetListFilteredTests(FilterType.Running).Count;
        public bool HasDesigned => Tests.Any(t => t.Status == MercuryTestStatus.Design);
        public bool HasScheduled => Tests.Any(t => t.Status == MercuryTestStatus.Queued);

        public ITest Current
        {
            get => _current;
            set
            {
                if (ReferenceEquals(_current, value))
                {
                    return;
                }

                if (_current is Test old)
                {
                    old.IsCurrent = false;
                }

                _current = value;
                if (_current is Test now)
                {
                    now.IsCurrent = true;
                }

                NotifyCurrent();
            }
        }

        public void NotifyCurrent() => RaisePropertyChanged(nameof(Current));

        public ITest Running => _running;

        public ObservableCollection<ISegment> RunningSegmentCollection => _running?.Procedure.Segments;

        public bool IsEditingSegments => _readSnapshot != null;

        public bool IsEditingRunningSegments => _runningSnapshot != null;

        public IEnumerable<ISegment> SegmentSource { get; }

        public List<IThermalPan> Tray
        {
            get => _tray;
            set
            {
                foreach (var pan in (_tray ?? new List<IThermalPan>()).OfType<INotifyPropertyChanged>())
                {
                    pan.PropertyChanged -= Pan_PropertyChanged;
                }

                _tray = value;
                foreach (var pan in (_tray ?? new List<IThermalPan>()).OfType<INotifyPropertyChanged>())
                {
                    pan.PropertyChanged += Pan_PropertyChanged;
                }

                RaisePropertyChanged(nameof(Tray));
                RaisePropertyChanged("TrayPanLocationChanged");
            }
        }

        #region Queues

        /// <summary>True when test belongs to the queue filter names.</summary>
        private static bool IsInQueue(ITest test, FilterType filter)
        {
            switch (filter)
            {
                case FilterType.Design:
                    return test.Status == MercuryTestStatus.Design;
                case FilterType.Running:
                    return test.Status == MercuryTestStatus.Ready || test.Status == MercuryTestStatus.Queued || test.Status == MercuryTestStatus.Running;
                case FilterType.Incomplete:
                    return test.Status == MercuryTestStatus.Incomplete;
                case FilterType.Selected:
                    return test.IsSelected;
                case FilterType.Scheduled:
                    return test.Status == MercuryTestStatus.Queued;
                default:
                    return true;
            }
        }

        public List<ITest> GetListFilteredTests(FilterType filter) => Tests.Where(t => IsInQueue(t, filter)).ToList();

        /// <summary>
        /// The queue create, count and delete work on: the FilterType queue for Running, Scheduled
        /// and Incomplete, otherwise (Design, Selected, All) the design queue.
        /// </summary>
        private FilterType WorkingQueue =>
            FilterType == FilterType.Running || FilterType == FilterType.Scheduled || FilterType == FilterType.Incomplete
                ? FilterType
                : FilterType.Design;

        /// <summary>Tests of the working queue that may be deleted (all but a running one).</summary>
        private List<ITest> Deletable() => GetListFilteredTests(WorkingQueue).Where(t => !t.IsRunning).ToList();

        public int CountAll() => Deletable().Count;

        public int CountAllExceptSelected() => Deletable().Count(t => !t.IsSelected);

        public int CountAllExceptScheduled() => Deletable().Count(t => t.Status != MercuryTestStatus.Queued);

        public void DeleteAll() => RemoveTest(Deletable());

        public void DeleteAllExceptSelected() => RemoveTest(Deletable().Where(t => !t.IsSelected));

        public void DeleteAllExceptScheduled() => RemoveTest(Deletable().Where(t => t.Status != MercuryTestStatus.Queued));

        public void RemoveTest(IEnumerable<ITest> tests)
        {
            foreach (var test in tests.ToList())
            {
                Tests.Remove(test);
            }
        }

        public void UnselectAll()
        {
            foreach (var test in Tests)
            {
                test.IsSelected = false;
            }
        }

        /// <summary>Empties the working queue (but a running test) and adds count new tests.</summary>
        public void CreateClear(uint count)
        {
            DeleteAll();
            Create(count, Tests.Count);
        }

        /// <summary>Adds count new tests at the end.</summary>
        public void CreateAppend(uint count) => Create(count, Tests.Count);

        /// <summary>Adds count new tests before the current test (at the end when there is none or it runs).</summary>
        public void CreateInsert(uint count)
        {
            int index = Current == null || Current.IsRunning ? -1 : Tests.IndexOf(Current);
            Create(count, index < 0 ? Tests.Count : index);
        }

        /// <summary>
        /// New tests get the status of the working queue (Running: Ready, Scheduled: Queued,
        /// otherwise Design), the next pan numbers and the default data folder; the first becomes
        /// Current.
        /// </summary>
        private void Create(uint count, int index)
        {
            var status = FilterType == FilterType.Running ? MercuryTestStatus.Ready
                : FilterType == FilterType.Scheduled ? MercuryTestStatus.Queued
                : MercuryTestStatus.Design;
            int maxPan = InstrumentService?.MaxPanNumber > 0 ? InstrumentService.MaxPanNumber : int.MaxValue;
            int inQueue = Tests.Take(index).Count(t => IsInQueue(t, WorkingQueue));
            ITest first = null;
            for (int i = 0; i < count; i++)
            {
                var test = new Test
                {
                    Status = status,
                    SamplePanNumber = (inQueue + i) % maxPan + 1,
                    FileDirectory = ApplicationService?.DefaultSavePath,
                };
                Tests.Insert(index + i, test);
                first = first ?? test;
            }

            if (first != null)
            {
                Current = first;
            }
        }

        #endregion

        #region Segment edits

        private Procedure EditTarget(SegmentCollection collection) =>
            collection == SegmentCollection.Running ? _running?.Procedure : (_readEditTest ?? Current)?.Procedure;

        /// <summary>Starts an edit of the chosen list: the segments are kept so CancelEdit can put them back.</summary>
        public void BeginEdit(SegmentCollection collection)
        {
            if (collection == SegmentCollection.Running)
            {
                if (_running == null || IsEditingRunningSegments)
                {
                    return;
                }

                _runningSnapshot = _running.Procedure.Segments.Select(Procedure.CopySegment).ToList();
                RaisePropertyChanged(nameof(IsEditingRunningSegments));
            }
            else
            {
                if (Current == null || IsEditingSegments)
                {
                    return;
                }

                _readEditTest = Current;
                _readSnapshot = Current.Procedure.Segments.Select(Procedure.CopySegment).ToList();
                RaisePropertyChanged(nameof(IsEditingSegments));
            }
        }

        /// <summary>Ends the edit keeping the changes; the edited test gets a new ProcedureId.</summary>
        public void ApplyEdit(SegmentCollection collection) => EndEdit(collection, false);

        /// <summary>Ends the edit putting back the segments kept by BeginEdit.</summary>
        public void CancelEdit(SegmentCollection collection) => EndEdit(collection, true);

        private void EndEdit(SegmentCollection collection, bool restore)
        {
            bool running = collection == SegmentCollection.Running;
            var snapshot = running ? _runningSnapshot : _readSnapshot;
            var test = running ? _running : _readEditTest;
            if (snapshot == null)
            {
                return;
            }

            if (test != null)
            {
                if (restore)
                {
                    test.Procedure.Segments.Clear();
                    foreach (var segment in snapshot)
                    {
                        test.Procedure.Segments.Add(segment);
                    }
                }
                else
                {
                    test.ProcedureId = Guid.NewGuid();
                }
            }

            if (running)
            {
                _runningSnapshot = null;
                RaisePropertyChanged(nameof(IsEditingRunningSegments));
            }
            else
            {
                _readSnapshot = null;
                _readEditTest = null;
                RaisePropertyChanged(nameof(IsEditingSegments));
            }
        }

        public ObservableCollection<ISegment> ModifiedSegmentSource() =>
            new ObservableCollection<ISegment>(SegmentSource.Select(Procedure.CopySegment));

        public void AddSegment(Segment segment, SegmentCollection collection)
        {
            var procedure = EditTarget(collection);
            if (procedure == null || segment == null)
            {
                return;
            }

            var copy = (ISegment)segment.Clone();
            var segments = procedure.Segments;
            bool endsWithEnd = segments.Count > 0 && segments[segments.Count - 1].Type == SegmentType.End;
            if (endsWithEnd && copy.Type != SegmentType.End)
            {
                segments.Insert(segments.Count - 1, copy);
            }
            else
            {
                segments.Add(copy);
            }
        }

        #endregion

        #region Files

        /// <summary>Writes the tests of the filter's queue to a sequence file (.tseq).</summary>
        public void SaveSequence(FilterType filter, string path)
        {
            File.WriteAllLines(path, TextFormat.WriteTests(GetListFilteredTests(filter)));
        }

        /// <summary>Reads a sequence file and appends its tests with the given status.</summary>
        public async Task LoadSequenceAsync(MercuryTestStatus status, string path)
        {
            var lines = await Task.Run(() => File.ReadAllLines(path));
            foreach (var test in TextFormat.ReadTests(lines))
            {
                test.Status = status;
                Tests.Add(test);
            }
        }

        /// <summary>Writes the current test's type, limits and procedure to a procedure file (.tprc).</summary>
        public void SaveProcedure(string path)
        {
            if (Current != null)
            {
                File.WriteAllLines(path, TextFormat.WriteProcedure(Current));
            }
        }

        /// <summary>Reads a procedure file into the current test.</summary>
        public void LoadProcedure(string path)
        {
            if (Current != null)
            {
                TextFormat.ReadProcedure(Current, File.ReadAllLines(path));
                NotifyCurrent();
            }
        }

        #endregion

        #region Notifications

        private void RaisePropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>Tells listeners that the queue holding tests of this status changed.</summary>
        private void QueueChanged(MercuryTestStatus status)
        {
            switch (status)
            {
                case MercuryTestStatus.Design:
                    DesignStatus++;
                    RaisePropertyChanged(nameof(DesignStatus));
                    RaisePropertyChanged(nameof(NumberOfTestsDesignQueue));
                    RaisePropertyChanged(nameof(HasDesigned));
                    break;
                case MercuryTestStatus.Ready:
                case MercuryTestStatus.Queued:
                case MercuryTestStatus.Running:
                    RunningStatus++;
                    RaisePropertyChanged(nameof(RunningStatus));
                    RaisePropertyChanged(nameof(NumberOfTestsRunningQueue));
                    RaisePropertyChanged(nameof(HasScheduled));
                    break;
                case MercuryTestStatus.Incomplete:
                    IncompleteStatus++;
                    RaisePropertyChanged(nameof(IncompleteStatus));
                    break;
            }
        }

        private void Tests_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var changed = new HashSet<MercuryTestStatus>();
            foreach (var gone in _tracked.Keys.Where(t => !Tests.Contains(t)).ToList())
            {
                gone.PropertyChanged -= Test_PropertyChanged;
                changed.Add(_tracked[gone]);
                _tracked.Remove(gone);
                if (ReferenceEquals(gone, _current))
                {
                    Current = null;
                }
            }

            foreach (var added in Tests.Where(t => !_tracked.ContainsKey(t)).ToList())
            {
                added.PropertyChanged += Test_PropertyChanged;
                if (added is Test test)
                {
                    test.TestService = this;
                }

                _tracked[added] = added.Status;
                changed.Add(added.Status);
            }

            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                changed.UnionWith(e.NewItems.Cast<ITest>().Select(t => t.Status));
            }

            RaisePropertyChanged(nameof(Tests));
            foreach (var status in changed)
            {
                QueueChanged(status);
            }

            UpdateRunning();
        }

        private void Test_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ITest.Status) && sender is ITest test && _tracked.TryGetValue(test, out var old) && old != test.Status)
            {
                _tracked[test] = test.Status;
                QueueChanged(old);
                QueueChanged(test.Status);
                UpdateRunning();
            }
        }

        /// <summary>Follows the running test; a running edit ends when its test stops running.</summary>
        private void UpdateRunning()
        {
            var running = Tests.FirstOrDefault(t => t.Status == MercuryTestStatus.Running);
            if (ReferenceEquals(running, _running))
            {
                return;
            }

            if (_runningSnapshot != null)
            {
                _runningSnapshot = null;
                RaisePropertyChanged(nameof(IsEditingRunningSegments));
            }

            _running = running;
            RaisePropertyChanged(nameof(Running));
            RaisePropertyChanged(nameof(RunningSegmentCollection));
        }

        private void Pan_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IThermalPan.SensorPosition))
            {
                RaisePropertyChanged("TrayPanLocationChanged");
            }
        }

        #endregion
    }
}
