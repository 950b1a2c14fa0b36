// Stand-in for the maker's execution service (outside code, not available): a small working
// replacement, called members only. It walks the segments of the running test: the host starts a
// test; Skip ends the current segment.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonTestService.Model;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonExecutionService
{
    /// <summary>A segment that can wait paused (for instance for user input).</summary>
    public interface IPausableSegment
    {
        bool IsPaused { get; }
    }

    /// <summary>What is running on the instrument.</summary>
    public interface IExecutionService : INotifyPropertyChanged
    {
        ITest CurrentTest { get; }

        ISegment CurrentSegment { get; }

        /// <summary>True while the instrument reads signals without running a test.</summary>
        bool IsReading { get; }

        MercuryProcedureRunStatus ProcedureRunStatus { get; }

        /// <summary>Ends the current segment; the next one (if any) becomes current.</summary>
        ICommand Skip { get; }
    }

    /// <summary>
    /// The execution service. <see cref="Start"/> makes a test's first segment current and the run
    /// status Running; Skip moves to the next segment, and after the last one the status becomes
    /// Complete.
    /// </summary>
    public class ExecutionService : IExecutionService
    {
        private ITest _currentTest;
        private ISegment _currentSegment;
        private bool _isReading;
        private MercuryProcedureRunStatus _procedureRunStatus = MercuryProcedureRunStatus.Idle;
        private List<ISegment> _segments = new List<ISegment>();

        public ExecutionService()
        {
            Skip = new StrongDelegateCommand<object>(_ => EndCurrentSegment(), _ => CurrentSegment != null);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ITest CurrentTest
        {
            get => _currentTest;
            private set => Set(ref _currentTest, value);
        }

        public ISegment CurrentSegment
        {
            get => _currentSegment;
            private set
            {
                Set(ref _currentSegment, value);
                Skip.ReEvaluateCanExecutCommand(null);
            }
        }

        public bool IsReading
        {
            get => _isReading;
            set => Set(ref _isReading, value);
        }

        public MercuryProcedureRunStatus ProcedureRunStatus
        {
            get => _procedureRunStatus;
            set => Set(ref _procedureRunStatus, value);
        }

        public ICommand Skip { get; }

        /// <summary>Starts running a test from its first segment.</summary>
        public void Start(ITest test)
        {
            if (test == null)
            {
                throw new ArgumentNullException(nameof(test));
            }

            _segments = test.Procedure.Segments.ToList();
            CurrentTest = test;
            CurrentSegment = _segments.FirstOrDefault();
            ProcedureRunStatus = CurrentSegment == null ? MercuryProcedureRunStatus.Complete : MercuryProcedureRunStatus.Running;
        }

        /// <summary>Ends the current segment and makes the next one current.</summary>
        private void EndCurrentSegment()
        {
            var ended = CurrentSegment;
            if (ended == null)
            {
                return;
            }

            var next = _segments.IndexOf(ended) + 1;
            CurrentSegment = next < _segments.Count ? _segments[next] : null;
            if (CurrentSegment == null)
            {
                ProcedureRunStatus = MercuryProcedureRunStatus.Complete;
            }
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
