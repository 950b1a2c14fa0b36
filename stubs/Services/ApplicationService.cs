// Stand-in for the maker's application service (outside code, not available): a small working
// replacement, called members only. The host sets the data folder, the user level, the protocol
// versions and the firmware manifest; message boxes are real Windows Forms boxes unless a test
// sets MessageBoxAnswer.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using CalroVex.CommonComponents.Variables;
using CalroVex.PublicInterfaces.Guardian;
using CalroVex.SystemWindowsForms;
using CalroVex.Utils.MainApp;
using WinForms = System.Windows.Forms;

namespace CalroVex.MercuryCommonApplicationService
{
    /// <summary>The application's user level; a lower value has more privileges.</summary>
    public enum UserLevel
    {
        ServiceEngineer,
        Advanced,
        Supervisor,
        Operator,
    }

    /// <summary>The application as the modules see it.</summary>
    public interface IApplicationService : INotifyPropertyChanged
    {
        UserLevel UserLevel { get; }

        /// <summary>Folder of the current user's settings, ending with a directory separator.</summary>
        string UserSettingsPath { get; }

        /// <summary>Folder shared by all users for the instrument (sequences, calibrations).</summary>
        string AllUsersInstrumentPath { get; }

        /// <summary>Folder where results and procedures are saved by default.</summary>
        string DefaultSavePath { get; }

        IVariablesHandler VariablesHandler { get; }

        IGuardian Guardian { get; }

        IPluginDelegate PluginDelegate { get; }

        bool ApplicationInitialized { get; }

        bool ResumeCompleted { get; }

        bool UpgradeIsAvailable { get; }

        bool Upgrading { get; set; }

        bool IgnoreUpdates { get; set; }

        bool InstallFilesAreDowngrade { get; }

        /// <summary>Instrument protocol version the application understands.</summary>
        int ApplicationInstrumentProtocolVersion { get; }

        /// <summary>Common instrument protocol version the application understands.</summary>
        int ApplicationCommonInstrumentProtocolVersion { get; }

        DialogResult PostTAMessageBox(string caption, string text, MessageBoxButtons buttons, MessageBoxIcon icon, string helpTopic = "");

        /// <summary>Asks a yes/no question; true when the answer is Yes.</summary>
        bool PostTAYesNOMessageBox(string caption, string text, string helpTopic);

        void CloseApp();

        void SetTriosViewContext(string context);

        void ReturnToContext();
    }

    /// <summary>Application side of a firmware upgrade.</summary>
    public interface IUpgradeFirmware
    {
        /// <summary>Item name (node role, "Role.bootloader", "driver", "touchscreen") to its current version.</summary>
        Dictionary<string, string> ItemsToUpgrade { get; }

        FirmwareManifest Manifest { get; }

        bool Upgrading { get; set; }

        bool IgnoreUpdates { get; set; }
    }

    /// <summary>
    /// The application service. The host sets <see cref="DataFolder"/> (all paths are under it), the
    /// user level, the view context and the firmware manifest; the host's application start sets
    /// <see cref="ApplicationInitialized"/> and <see cref="ResumeCompleted"/>.
    /// </summary>
    public class ApplicationService : IApplicationService, IUpgradeFirmware
    {
        private readonly Stack<string> _previousContexts = new Stack<string>();
        private string _dataFolder;
        private UserLevel _userLevel = UserLevel.Operator;
        private bool _applicationInitialized;
        private bool _resumeCompleted;
        private bool _upgrading;
        private bool _ignoreUpdates;
        private string _viewContext = "";
        private bool _closeRequested;
        private FirmwareManifest _manifest;
        private Dictionary<string, string> _itemsToUpgrade = new Dictionary<string, string>();
        private bool _installFilesAreDowngrade;
        private IVariablesHandler _variablesHandler;

        public ApplicationService()
        {
            DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "InstrumentApplication");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Root folder of every path the service hands out; created when set.</summary>
        public string DataFolder
        {
            get => _dataFolder;
            set
            {
                _dataFolder = Path.GetFullPath(value);
                Directory.CreateDirectory(UserSettingsPath);
                Directory.CreateDirectory(AllUsersInstrumentPath);
                Directory.CreateDirectory(DefaultSavePath);
                OnPropertyChanged();
                OnPropertyChanged(nameof(UserSettingsPath));
                OnPropertyChanged(nameof(AllUsersInstrumentPath));
                OnPropertyChanged(nameof(DefaultSavePath));
            }
        }

        public string UserSettingsPath => Path.Combine(_dataFolder, "UserSettings") + Path.DirectorySeparatorChar;

        public string AllUsersInstrumentPath => Path.Combine(_dataFolder, "Instrument");

        public string DefaultSavePath => Path.Combine(_dataFolder, "Data");

        public UserLevel UserLevel
        {
            get => _userLevel;
            set => Set(ref _userLevel, value);
        }

        /// <summary>The variables handler; the application's shared one unless the host sets another.</summary>
        public IVariablesHandler VariablesHandler
        {
            get => _variablesHandler ?? MainApp.VariablesHandler;
            set => _variablesHandler = value;
        }

        IGuardian IApplicationService.Guardian => Guardian;

        /// <summary>Rights of the current user; the host or a test switches settings on it.</summary>
        public UserGuardian Guardian { get; } = new UserGuardian();

        /// <summary>The instrument plug-in; set by the host.</summary>
        public IPluginDelegate PluginDelegate { get; set; }

        public bool ApplicationInitialized
        {
            get => _applicationInitialized;
            set => Set(ref _applicationInitialized, value);
        }

        public bool ResumeCompleted
        {
            get => _resumeCompleted;
            set
            {
                _resumeCompleted = value;
                // Raised on every resume, even when the value does not change.
                OnPropertyChanged();
            }
        }

        /// <summary>True when <see cref="ItemsToUpgrade"/> has entries.</summary>
        public bool UpgradeIsAvailable => _itemsToUpgrade.Count > 0;

        public bool Upgrading
        {
            get => _upgrading;
            set => Set(ref _upgrading, value);
        }

        public bool IgnoreUpdates
        {
            get => _ignoreUpdates;
            set => Set(ref _ignoreUpdates, value);
        }

        /// <summary>True when an instrument item is newer than the manifest's version of it.</summary>
        public bool InstallFilesAreDowngrade => _installFilesAreDowngrade;

        public int ApplicationInstrumentProtocolVersion { get; set; } = 1;

        public int ApplicationCommonInstrumentProtocolVersion { get; set; } = 1;

        public Dictionary<string, string> ItemsToUpgrade => _itemsToUpgrade;

        public FirmwareManifest Manifest => _manifest;

        /// <summary>Current view context of the host (set by <see cref="SetTriosViewContext"/>).</summary>
        public string ViewContext
        {
            get => _viewContext;
            private set => Set(ref _viewContext, value);
        }

        /// <summary>True once <see cref="CloseApp"/> has been called.</summary>
        public bool IsCloseRequested
        {
            get => _closeRequested;
            private set => Set(ref _closeRequested, value);
        }

        /// <summary>
        /// When set, answers message boxes instead of showing them: (caption, text, buttons, icon) to result.
        /// </summary>
        public Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult> MessageBoxAnswer { get; set; }

        public DialogResult PostTAMessageBox(string caption, string text, MessageBoxButtons buttons, MessageBoxIcon icon, string helpTopic = "")
        {
            if (MessageBoxAnswer != null)
            {
                return MessageBoxAnswer(caption, text, buttons, icon);
            }

            return (DialogResult)(int)WinForms.MessageBox.Show(text, caption, (WinForms.MessageBoxButtons)(int)buttons, (WinForms.MessageBoxIcon)(int)icon);
        }

        public bool PostTAYesNOMessageBox(string caption, string text, string helpTopic)
        {
            return PostTAMessageBox(caption, text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, helpTopic) == DialogResult.Yes;
        }

        public void CloseApp()
        {
            IsCloseRequested = true;
        }

        public void SetTriosViewContext(string context)
        {
            _previousContexts.Push(ViewContext);
            ViewContext = context;
        }

        /// <summary>Goes back to the context shown before the last <see cref="SetTriosViewContext"/>.</summary>
        public void ReturnToContext()
        {
            if (_previousContexts.Count > 0)
            {
                ViewContext = _previousContexts.Pop();
            }
        }

        /// <summary>
        /// Takes a firmware manifest and the versions now on the instrument (item name as in
        /// <see cref="IUpgradeFirmware.ItemsToUpgrade"/> to version); every item whose version
        /// differs from the manifest's becomes an item to upgrade.
        /// </summary>
        public void SetFirmware(FirmwareManifest manifest, IDictionary<string, string> instrumentVersions)
        {
            _manifest = manifest;
            var items = new Dictionary<string, string>();
            var downgrade = false;
            foreach (var pair in instrumentVersions)
            {
                var newVersion = manifest?.GetVersion(pair.Key);
                if (newVersion == null || newVersion == pair.Value)
                {
                    continue;
                }

                items.Add(pair.Key, pair.Value);
                if (FirmwareManifest.CompareVersions(pair.Value, newVersion) > 0)
                {
                    downgrade = true;
                }
            }

            _itemsToUpgrade = items;
            _installFilesAreDowngrade = downgrade;
            OnPropertyChanged(nameof(Manifest));
            OnPropertyChanged(nameof(ItemsToUpgrade));
            OnPropertyChanged(nameof(InstallFilesAreDowngrade));
            OnPropertyChanged(nameof(UpgradeIsAvailable));
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            OnPropertyChanged(name);
        }
    }
}
