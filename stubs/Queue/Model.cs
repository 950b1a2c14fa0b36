// Stand-in for the maker's test queue service (outside code, not available): the test, procedure
// and segment model, a small working replacement, called members only.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using CalroVex.MercuryCommonExecutionService;
using CalroVex.MercuryCommonTestService.Enums;

namespace CalroVex.MercuryCommonTestService
{
    /// <summary>One test (run) in the queues.</summary>
    public interface ITest : INotifyPropertyChanged
    {
        MercuryTestStatus Status { get; set; }
        bool IsSelected { get; set; }
        /// <summary>True for the service's Current test.</summary>
        bool IsCurrent { get; }
        /// <summary>True while Status is Running.</summary>
        bool IsRunning { get; }
        int SamplePanNumber { get; set; }
        MercuryProcedureType TestType { get; set; }
        string SampleName { get; set; }
        string FileDirectory { get; set; }
        string AbsoluteFilePath { get; set; }
        string Tokens { get; set; }
        double UpperLimit { get; set; }
        double LowerLimit { get; set; }
        Guid ProcedureId { get; set; }
        /// <summary>While set, changing SampleName or FileDirectory does not recalculate AbsoluteFilePath.</summary>
        bool IsBeingReadFromDisk { get; set; }
        Model.Procedure Procedure { get; }
        /// <summary>The service whose list holds the test (null before it is added).</summary>
        ITestService TestService { get; }
        /// <summary>Checks pan number, limits and procedure; true when all are valid.</summary>
        bool ValidateTest();
    }
}

namespace CalroVex.MercuryCommonTestService.Model
{
    /// <summary>Property-changed plumbing shared by the model classes.</summary>
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(name);
            return true;
        }
    }

    /// <summary>Copies the state of another object of the same kind into this one.</summary>
    public interface IDeepCopyableFrom
    {
        void CopyFrom(object source);
    }

    public interface ISegment : INotifyPropertyChanged
    {
        SegmentType Type { get; }
        /// <summary>Duration less the time already run.</summary>
        TimeSpan RemainingTime { get; }
        bool HasErrors { get; }
        /// <summary>The segment as the instrument knows it: its type name.</summary>
        object InstrumentItemSegment { get; }
    }

    /// <summary>One step of a procedure: a type, a duration and a set value.</summary>
    public class Segment : ModelBase, ISegment, ICloneable, IPausableSegment
    {
        private SegmentType _type;
        private bool _isPaused;
        private TimeSpan _duration;
        private TimeSpan _elapsed;
        private double _value;

        public Segment()
        {
        }

        public Segment(SegmentType type, TimeSpan duration = default(TimeSpan), double value = 0)
        {
            _type = type;
            _duration = duration;
            _value = value;
        }

        public SegmentType Type
        {
            get => _type;
            set => Set(ref _type, value);
        }

        /// <summary>Whether the segment waits (a user-input segment waits for the user).</summary>
        public bool IsPaused
        {
            get => _isPaused;
            set => Set(ref _isPaused, value);
        }

        public TimeSpan Duration
        {
            get => _duration;
            set
            {
                if (Set(ref _duration, value))
                {
                    RaisePropertyChanged(nameof(RemainingTime));
                    RaisePropertyChanged(nameof(HasErrors));
                }
            }
        }

        /// <summary>Time already run; the executing side sets it.</summary>
        public TimeSpan Elapsed
        {
            get => _elapsed;
            set
            {
                if (Set(ref _elapsed, value))
                {
                    RaisePropertyChanged(nameof(RemainingTime));
                }
            }
        }

        /// <summary>Set value of the step (temperature, rate, ...).</summary>
        public double Value
        {
            get => _value;
            set
            {
                if (Set(ref _value, value))
                {
                    RaisePropertyChanged(nameof(HasErrors));
                }
            }
        }

        public TimeSpan RemainingTime => Duration - Elapsed;

        public bool HasErrors => Duration < TimeSpan.Zero || double.IsNaN(Value) || double.IsInfinity(Value);

        public object InstrumentItemSegment => Type.ToString();

        public object Clone() => new Segment(Type, Duration, Value) { Elapsed = Elapsed };

        public override string ToString() => Type.ToString();
    }

    /// <summary>The segments and recorded signals of a test.</summary>
    public class Procedure : ModelBase, IDeepCopyableFrom
    {
        private KeyValuePair<int, string>[] _signals = new KeyValuePair<int, string>[0];
        private DateTime _startTime;
        private bool _isValid;

        public ObservableCollection<ISegment> Segments { get; } = new ObservableCollection<ISegment>();

        /// <summary>Recorded signals as id/name pairs.</summary>
        public KeyValuePair<int, string>[] Signals
        {
            get => _signals;
            set => Set(ref _signals, value ?? new KeyValuePair<int, string>[0]);
        }

        /// <summary>When the run of the procedure started; the executing side sets it.</summary>
        public DateTime StartTime
        {
            get => _startTime;
            set => Set(ref _startTime, value);
        }

        /// <summary>Sum of the segments' remaining times.</summary>
        public TimeSpan RemainingTime => new TimeSpan(Segments.Sum(s => s.RemainingTime.Ticks));

        /// <summary>Result of the last Validate.</summary>
        public bool IsValid
        {
            get => _isValid;
            private set => Set(ref _isValid, value);
        }

        /// <summary>
        /// Valid when no segment has errors, an End segment comes only last, and (unless
        /// allowEmpty) there is at least one segment.
        /// </summary>
        public bool Validate(bool allowEmpty)
        {
            var segments = Segments.ToList();
            IsValid = (allowEmpty || segments.Count > 0)
                      && !segments.Any(s => s.HasErrors)
                      && !segments.Take(segments.Count - 1).Any(s => s.Type == SegmentType.End);
            return IsValid;
        }

        public void ClearSegments()
        {
            Segments.Clear();
        }

        /// <summary>Replaces segments (as copies) and signals with those of source.</summary>
        public void CopyFrom(Procedure source)
        {
            if (source == null || ReferenceEquals(source, this))
            {
                return;
            }

            var copies = source.Segments.Select(CopySegment).ToList();
            Segments.Clear();
            foreach (var segment in copies)
            {
                Segments.Add(segment);
            }

            Signals = source.Signals.ToArray();
        }

        void IDeepCopyableFrom.CopyFrom(object source) => CopyFrom((Procedure)source);

        internal static ISegment CopySegment(ISegment segment) =>
            segment is ICloneable cloneable ? (ISegment)cloneable.Clone() : segment;
    }

    /// <summary>A test: sample, file, pan, limits and procedure, and its place in the queues.</summary>
    public class Test : ModelBase, ITest
    {
        private MercuryTestStatus _status;
        private bool _isSelected;
        private bool _isCurrent;
        private int _samplePanNumber = 1;
        private MercuryProcedureType _testType;
        private string _sampleName;
        private string _fileDirectory;
        private string _absoluteFilePath;
        private string _tokens = "";
        private double _upperLimit;
        private double _lowerLimit;
        private Guid _procedureId = Guid.NewGuid();

        public MercuryTestStatus Status
        {
            get => _status;
            set
            {
                if (Set(ref _status, value))
                {
                    RaisePropertyChanged(nameof(IsRunning));
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }

        public bool IsCurrent
        {
            get => _isCurrent;
            internal set => Set(ref _isCurrent, value);
        }

        public bool IsRunning => Status == MercuryTestStatus.Running;

        public int SamplePanNumber
        {
            get => _samplePanNumber;
            set => Set(ref _samplePanNumber, value);
        }

        public MercuryProcedureType TestType
        {
            get => _testType;
            set => Set(ref _testType, value);
        }

        public string SampleName
        {
            get => _sampleName;
            set
            {
                if (Set(ref _sampleName, value))
                {
                    UpdateFilePath();
                }
            }
        }

        public string FileDirectory
        {
            get => _fileDirectory;
            set
            {
                if (Set(ref _fileDirectory, value))
                {
                    UpdateFilePath();
                }
            }
        }

        public string AbsoluteFilePath
        {
            get => _absoluteFilePath;
            set => Set(ref _absoluteFilePath, value);
        }

        public string Tokens
        {
            get => _tokens;
            set => Set(ref _tokens, value);
        }

        public double UpperLimit
        {
            get => _upperLimit;
            set => Set(ref _upperLimit, value);
        }

        public double LowerLimit
        {
            get => _lowerLimit;
            set => Set(ref _lowerLimit, value);
        }

        public Guid ProcedureId
        {
            get => _procedureId;
            set => Set(ref _procedureId, value);
        }

        public bool IsBeingReadFromDisk { get; set; }

        public Procedure Procedure { get; } = new Procedure();

        public ITestService TestService { get; internal set; }

        public bool ValidateTest()
        {
            int maxPan = TestService?.InstrumentService?.MaxPanNumber ?? 0;
            if (maxPan <= 0)
            {
                maxPan = int.MaxValue;
            }

            bool procedureValid = Procedure.Validate(false);
            return SamplePanNumber >= 1 && SamplePanNumber <= maxPan && LowerLimit <= UpperLimit && procedureValid;
        }

        /// <summary>Reads the property named field of test.</summary>
        public object GetObject(ITest test, string field)
        {
            var property = test.GetType().GetProperty(field);
            if (property == null || !property.CanRead)
            {
                throw new ArgumentException($"No readable property {field}", nameof(field));
            }

            return property.GetValue(test);
        }

        /// <summary>Writes value, converted to the property's type, to the property named field of test.</summary>
        public void SetObject(ITest test, string field, object value)
        {
            var property = test.GetType().GetProperty(field);
            if (property == null || property.GetSetMethod() == null)
            {
                throw new ArgumentException($"No writable property {field}", nameof(field));
            }

            property.SetValue(test, ConvertTo(value, property.PropertyType));
        }

        /// <summary>Converts value (a value or its invariant text) to type.</summary>
        internal static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            if (value is string text)
            {
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            }

            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }

            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Keeps the data file path in step with directory and sample name, except while reading from disk.</summary>
        private void UpdateFilePath()
        {
            if (!IsBeingReadFromDisk && FileDirectory != null && SampleName != null)
            {
                AbsoluteFilePath = Path.Combine(FileDirectory, SampleName + ".tri");
            }
        }
    }
}
