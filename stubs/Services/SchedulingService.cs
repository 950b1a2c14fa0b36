// Stand-in for the maker's scheduling service (outside code, not available): a small working
// replacement, called members only. The schedule list is the plain file "ScheduleList.txt" in the
// user settings folder: one item a line, tab separated: enabled (True/False), date and time
// (round-trip format), name, sequence file path.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using CalroVex.MercuryCommonApplicationService;

namespace CalroVex.MercuryCommonSchedulingService
{
    /// <summary>A sequence file to load and start at a set time.</summary>
    public interface IScheduleItem : INotifyPropertyChanged
    {
        string Name { get; set; }

        DateTime ScheduledDateTime { get; set; }

        bool Enabled { get; set; }

        string FilePath { get; set; }
    }

    public class ScheduleItem : IScheduleItem
    {
        private string _name;
        private DateTime _scheduledDateTime;
        private bool _enabled;
        private string _filePath;

        public ScheduleItem(string name, DateTime scheduledDateTime, bool enabled, string filePath)
        {
            _name = name;
            _scheduledDateTime = scheduledDateTime;
            _enabled = enabled;
            _filePath = filePath;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public DateTime ScheduledDateTime
        {
            get => _scheduledDateTime;
            set => Set(ref _scheduledDateTime, value);
        }

        public bool Enabled
        {
            get => _enabled;
            set => Set(ref _enabled, value);
        }

        public string FilePath
        {
            get => _filePath;
            set => Set(ref _filePath, value);
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>The schedule of sequences.</summary>
    public interface ISchedulingService : INotifyPropertyChanged
    {
        ObservableCollection<ScheduleItem> ScheduledItems { get; }

        /// <summary>Reads the schedule list from the settings folder into <see cref="ScheduledItems"/>.</summary>
        void LoadInScheduleListToService();
    }

    /// <summary>
    /// The scheduling service. A change of the list raises <see cref="ScheduleItemsNotification"/>,
    /// a change of an item raises "ScheduledItemChanged"; both save the list.
    /// </summary>
    public class SchedulingService : ISchedulingService
    {
        /// <summary>Property name raised when items are added or removed.</summary>
        public const string ScheduleItemsNotification = "ScheduledItems";

        /// <summary>Property name raised to ask the host to show the add-schedule dialog.</summary>
        public const string PopUpAddScheduleNotification = "PopUpAddSchedule";

        private const string ScheduleFileName = "ScheduleList.txt";

        private readonly IApplicationService _applicationService;
        private bool _loading;

        public SchedulingService(IApplicationService applicationService)
        {
            _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
            ScheduledItems.CollectionChanged += OnItemsChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ScheduleItem> ScheduledItems { get; } = new ObservableCollection<ScheduleItem>();

        /// <summary>Full path of the schedule list file.</summary>
        private string ScheduleFilePath => Path.Combine(_applicationService.UserSettingsPath, ScheduleFileName);

        public void LoadInScheduleListToService()
        {
            _loading = true;
            try
            {
                // Clear reports no old items, so the item handlers are removed first.
                foreach (var item in ScheduledItems)
                {
                    item.PropertyChanged -= OnItemChanged;
                }

                ScheduledItems.Clear();
                if (File.Exists(ScheduleFilePath))
                {
                    foreach (var line in File.ReadAllLines(ScheduleFilePath).Where(l => l.Length > 0))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length != 4)
                        {
                            throw new FormatException($"Bad schedule line in {ScheduleFilePath}: {line}");
                        }

                        ScheduledItems.Add(new ScheduleItem(
                            parts[2],
                            DateTime.Parse(parts[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                            bool.Parse(parts[0]),
                            parts[3]));
                    }
                }
            }
            finally
            {
                _loading = false;
            }

            OnPropertyChanged(ScheduleItemsNotification);
        }

        /// <summary>Asks the views to show the add-schedule dialog.</summary>
        public void RequestAddSchedule()
        {
            OnPropertyChanged(PopUpAddScheduleNotification);
        }

        /// <summary>Writes <see cref="ScheduledItems"/> to the schedule list file.</summary>
        private void SaveScheduleList()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ScheduleFilePath));
            File.WriteAllLines(ScheduleFilePath, ScheduledItems.Select(item => string.Join("\t",
                item.Enabled.ToString(CultureInfo.InvariantCulture),
                item.ScheduledDateTime.ToString("o", CultureInfo.InvariantCulture),
                item.Name,
                item.FilePath)));
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ScheduleItem item in e.OldItems ?? new ScheduleItem[0])
            {
                item.PropertyChanged -= OnItemChanged;
            }

            foreach (ScheduleItem item in e.NewItems ?? new ScheduleItem[0])
            {
                item.PropertyChanged += OnItemChanged;
            }

            if (_loading)
            {
                return;
            }

            SaveScheduleList();
            OnPropertyChanged(ScheduleItemsNotification);
        }

        private void OnItemChanged(object sender, PropertyChangedEventArgs e)
        {
            SaveScheduleList();
            OnPropertyChanged("ScheduledItemChanged");
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
