/*
 * Runs a dialog that upgrades instrument firmware one component at a time. OnDialogOpened builds
 * UpgradeItems from the keys of ItemsToUpgrade and checks protocol compatibility and the busy
 * state. OnBeginUpgrade asks for confirmation before a downgrade, or resets the items on Retry,
 * then loads the binaries and calls PerformUpgrade. PerformUpgrade starts the item at
 * _upgradeIndex and passes OnCompletion as the callback. OnCompletion records the status, then
 * either stops on a failure or advances _upgradeIndex and calls PerformUpgrade again. The button
 * texts double as state: OnBeginUpgrade and OnClosePressed branch on InstallButtonText and
 * CloseButtonText.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Prism;
using Prism.Services.Dialogs;
using CalroVex.InstrumentMercury;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryCommonTestService;
using CalroVex.PrismUtility;
using CalroVex.PublicInterfaces.Utils.Enums;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    /// <summary>
    /// Reaches the instrument in two ways: through InstrumentService, resolved in the constructor,
    /// and through Model.InstrumentService from the base class. Nearly every step also casts
    /// ApplicationService to IUpgradeFirmware.
    /// </summary>
    public class FirmwareUpgradeViewModel : DialogAwareViewModel<ITestService>, IFirmwareUpgradeViewModel
    {
        private readonly INotificationService _notificationService;
        private bool _showUpgradeButton = true;
        private bool _enableCloseButton = true;
        private ObservableCollection<IUpgradeItem> _upgradeItems;
        /// <summary>
        /// Cancel is the starting text; while it is still Cancel, pressing Close sets IgnoreUpdates
        /// on the application service.
        /// </summary>
        private string _closeButtonText = Resources.Cancel;
        private bool _hasErrors;
        private IMercuryInstrument _instrumentService;
        private bool _incompatible;
        /// <summary>
        /// Index into UpgradeItems of the item being installed. OnCompletion advances it only on
        /// InstallComplete, so after a failure Retry resumes at the failed item. It is reset to 0
        /// only in OnDialogClosed.
        /// </summary>
        private int _upgradeIndex;
        /// <summary>
        /// Holds either Install or Retry; OnBeginUpgrade picks its branch by comparing this text
        /// with those resources.
        /// </summary>
        private string _installButtonText;
        private bool _isDowngrade;

        /// <summary>
        /// Application service used for the upgrade
        /// </summary>
        public IApplicationService ApplicationService { get; }

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="appService"></param>
        public FirmwareUpgradeViewModel(IApplicationService appService)
        {
            BeginUpgradeCommand = new StrongDelegateCommand<object>(OnBeginUpgrade);
            CloseButtonPress = new StrongDelegateCommand<object>(OnClosePressed);
            // The service must implement IUpgradeFirmware, or the casts in the other methods throw
            // InvalidCastException.
            ApplicationService = appService;
            _notificationService = Resolve<INotificationService>();
            // Must be set before the subscription below and before OnDialogOpened, which reads
            // _instrumentService and its Cortex.
            InstrumentService = Resolve<IMercuryInstrument>();
            // Starting with Install makes the first press take the new-install path, which
            // includes the downgrade prompt.
            InstallButtonText = Resources.Install;
            // The handler subscribed here is empty; Dispose removes the subscription.
            InstrumentService.Cortex.PropertyChanged += CortexOnPropertyChanged;
        }

        private void CortexOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
        }

        /// <summary>
        /// Contents of Install button
        /// </summary>
        public string InstallButtonText
        {
            get
            {
                return _installButtonText;
            }
            set
            {
                // Setting Retry here, as OnCompletion does on failure, changes what the next
                // BeginUpgradeCommand does.
                _installButtonText = value;
                RaisePropertyChanged(nameof(InstallButtonText));
            }
        }

        /// <summary>
        /// Command for when user Presses Install
        /// </summary>
        public ICommand BeginUpgradeCommand { get; private set; }
        /// <summary>
        /// Command for when Close button pressed
        /// </summary>
        public ICommand CloseButtonPress { get; private set; }
        /// <summary>
        /// Determines whether to show Upgrade Button
        /// Hidden when already started upgrade
        /// </summary>
        public bool ShowUpgradeButton
        {
            get
            {
                return _showUpgradeButton;
            }
            set
            {
                // Hidden while an install runs; OnCompletion shows it again only on failure.
                _showUpgradeButton = value;
                RaisePropertyChanged(nameof(ShowUpgradeButton));
            }
        }
        /// <summary>
        /// Determies whether the Close button is enabled
        /// </summary>
        public bool EnableCloseButton
        {
            get
            {
                return _enableCloseButton;
            }
            set
            {
                _enableCloseButton = value;
                RaisePropertyChanged(nameof(EnableCloseButton));
            }
        }
        /// <summary>
        /// Indicates if the install files are older than the versions on the instrument
        /// </summary>
        public bool IsDowngrade
        {
            get
            {
                return _isDowngrade;
            }
            set
            {
                // Read only by OnBeginUpgrade, which asks for confirmation on the first Install
                // when this is true.
                _isDowngrade = value;
                RaisePropertyChanged(nameof(IsDowngrade));
            }
        }
        /// <summary>
        /// Indicates if at least one upgrade module failed
        /// </summary>
        public bool HasErrors
        {
            get
            {
                return _hasErrors;
            }
            set
            {
                _hasErrors = value;
                RaisePropertyChanged(nameof(HasErrors));
            }
        }
        /// <summary>
        /// Instrument object for Firmware Upgrade method
        /// </summary>
        public IMercuryInstrument InstrumentService
        {
            get
            {
                return _instrumentService;
            }
            set
            {
                _instrumentService = value;
                RaisePropertyChanged(nameof(InstrumentService));
            }
        }
        /// <summary>
        /// Protocols are too hgih
        /// </summary>
        public bool Incompatible
        {
            get
            {
                return _incompatible;
            }
            set
            {
                // Set by OnDialogOpened when either protocol version of the instrument exceeds
                // what the application supports.
                _incompatible = value;
                RaisePropertyChanged(nameof(Incompatible));
            }
        }
        /// <summary>
        /// Text for Close button
        /// </summary>
        public string CloseButtonText
        {
            get { return _closeButtonText; }
            set
            {
                _closeButtonText = value;
                RaisePropertyChanged(nameof(CloseButtonText));
            }
        }

        /// <summary>
        /// Gets and Sets the collection of items bound to the Upgrade status DataGrid
        /// </summary>
        public ObservableCollection<IUpgradeItem> UpgradeItems
        {
            get
            {
                return _upgradeItems;
            }
            set
            {
                _upgradeItems = value;
                RaisePropertyChanged(nameof(UpgradeItems));
            }
        }

        /// <summary>
        /// Starts the beginning of the Upgrade
        /// Disables several controls while in progress
        /// </summary>
        /// <param name="o"></param>
        private void OnBeginUpgrade(object o)
        {
            //New Install, let user know they are downgrading
            if (InstallButtonText == Resources.Install && IsDowngrade)
            {
                // Declining returns before any button state changes, so the dialog stays ready for
                // Install or Cancel.
                if(!ApplicationService.PostTAYesNOMessageBox(Resources.Warning, Resources.SomeVersionsOnInstrumentAreNewerThanFilesOnDisk, ""))
                    return;
            }
            //Retry clicked, let's set all the fail values to reloading
            if (InstallButtonText == Resources.Retry)
            {
                // Retry is only offered after OnCompletion reports a failure, so UpgradeItems is
                // already filled here.
                HasErrors = false;
                foreach(var item in UpgradeItems)
                {
                    // Every item is reset, including those that already completed. Installing
                    // still resumes at _upgradeIndex, the failed item, so earlier items keep the
                    // reset status.
                    item.Status = MercuryNodeUpgradeStatus.Indeterminate;
                    // Indeterminate has no case in GetLocalizedStatus, so each item shows the
                    // Resources.UnknownError text until PerformUpgrade reaches it.
                    item.LocalizedStatus = GetLocalizedStatus(item.Status);
                }

                RaisePropertyChanged(nameof(UpgradeItems));
                // Blocks the calling thread for 100 ms after raising the change, before the
                // install starts.
                Thread.Sleep(100);
            }
            //Hide upgrade button, disable close button
            ShowUpgradeButton = false;
            // Close stays disabled until OnCompletion re-enables it, either on a failure or after
            // the last item.
            EnableCloseButton = false;

            //We need to deserialize those object now :)
            _notificationService.LogDebugMessage("Loading in Binary Bin files from disk for upgrade", false, null);
            ((IUpgradeFirmware)ApplicationService).Manifest.LoadBinBinaryFiles();

            //We need to deserialize those object now :)
            _notificationService.LogDebugMessage("Loading in Binary Other files from disk for upgrade", false, null);
            ((IUpgradeFirmware)ApplicationService).Manifest.LoadOtherBinaryFiles();

            //Let's start Upgrading
            InstrumentService.UpgradeStarted();
            // Starts the chain at the current _upgradeIndex; each completed item triggers the next
            // one through OnCompletion.
            PerformUpgrade();
        }
        /// <summary>
        /// On close pressed
        /// </summary>
        /// <param name="obj"></param>
        private void OnClosePressed(object obj)
        {
            //Show close button as cancel while we are cancelling
            if (CloseButtonText == Resources.Cancel)
            {
                //Let model know cancelled
                ((IUpgradeFirmware)Model.ApplicationService).IgnoreUpdates = true;
            }

            //If this is pressed when string is close trios, then they were beat by incompatible, close trios
            if (CloseButtonText == Resources.CloseTrios)
            {
                // CloseTrios is set either by OnDialogOpened when the instrument is incompatible,
                // or by OnCompletion after a failed install. In both cases this branch closes the
                // whole application.
                ApplicationService.CloseApp();
            }
            else
            {
                //Need to unload all binary files that we dont need anymore;
                Model.NotificationService.LogDebugMessage("Removing Binary Bin files from memory on upgrade Success", false, null);
                ((IUpgradeFirmware)Model.ApplicationService).Manifest.UnloadBinBinaryFiles();

                // Reached for the Cancel, Close and Ok texts; the Other files are unloaded the
                // same way as the Bin files.
                Model.NotificationService.LogDebugMessage("Removing Binary Other files from memory on upgrade Success", false, null);
                ((IUpgradeFirmware)Model.ApplicationService).Manifest.UnloadOtherFiles();
            }

            // Every branch ends by asking the dialog to close.
            RaiseRequestClose(null);
        }
        /// <summary>
        /// On Upgrade Completion
        /// </summary>
        /// <param name="node"></param>
        /// <param name="status"></param>
        private void OnCompletion(IMercuryNode node, MercuryNodeUpgradeStatus status)
        {
            //Set status text
            UpgradeItems[_upgradeIndex].LocalizedStatus = GetLocalizedStatus(status);
            // Records the status of the item at _upgradeIndex before deciding whether to go on.
            UpgradeItems[_upgradeIndex].Status = status;
            //Install failed
            if (status != MercuryNodeUpgradeStatus.InstallComplete)
            {
                //Log error
                _notificationService.LogErrorMessage(2013, string.Format(Resources.InstallModuleFailed, UpgradeItems[_upgradeIndex].LocalizedName), false, null);
                // Failure branch: _upgradeIndex is not advanced, so a later Retry starts again at
                // this item.
                _notificationService.LogDebugMessage(UpgradeItems[_upgradeIndex].LocalizedName + ": Failure Status = " + status, false, null);
                HasErrors = true;
                EnableCloseButton = true;
                // With CloseTrios shown, pressing Close will call CloseApp instead of just closing
                // the dialog.
                CloseButtonText = Resources.CloseTrios;
                ShowUpgradeButton = true;
                InstallButtonText = Resources.Retry;
                // Pairs with the UpgradeStarted call in OnBeginUpgrade; the chain stops here.
                InstrumentService.UpgradeFinished();

                //Reboot required?
                if (((IUpgradeFirmware)ApplicationService).Manifest.InstrumentRebootRequired)
                {
                    // The reboot warning is raised on both the failure path and the all-complete
                    // path.
                    _notificationService.LogMessage(NotificationLevel.Warning, 2047, Resources.InstrumentRebootRequired, true, null);
                }
            }
            else
            {
                _notificationService.LogInfoMessage(2014, string.Format(Resources.CompletedUpgrade, UpgradeItems[_upgradeIndex].LocalizedName), false, null);
                _notificationService.LogDebugMessage(UpgradeItems[_upgradeIndex].InstrumentItemName + " upgrade status = " + status, false, null);
                // Finish test example: with 3 items, finishing index 1 gives 2, and 2+1 > 3 is
                // false, so the item at index 2 installs next. Finishing index 2 gives 3, and 3+1
                // > 3 is true, so the upgrade ends.
                _upgradeIndex = _upgradeIndex + 1;
                //All Upgrades are complete, let user close
                if (_upgradeIndex + 1 > UpgradeItems.Count)
                {
                    EnableCloseButton = true;
                    // Close text means OnClosePressed neither sets IgnoreUpdates nor calls
                    // CloseApp; it only unloads the files and closes. The install button stays
                    // hidden.
                    CloseButtonText = Resources.Close;
                    InstrumentService.UpgradeFinished();

                    //Reboot required?
                    if (((IUpgradeFirmware)ApplicationService).Manifest.InstrumentRebootRequired)
                    {
                        _notificationService.LogMessage(NotificationLevel.Warning, 2047, Resources.InstrumentRebootRequired, true, null);
                    }

                    // Returning here ends the chain without another PerformUpgrade call.
                    return;
                }
                //Go to next upgrade
                PerformUpgrade();
            }
        }
        /// <summary>
        /// Performs the actual. Looks at current status's node and does the task of upgrading
        /// </summary>
        private void PerformUpgrade()
        {
            // Every branch below either starts an upgrade that reports through OnCompletion, or
            // calls OnCompletion itself.
            UpgradeItems[_upgradeIndex].LocalizedStatus = Resources.Installing;
            UpgradeItems[_upgradeIndex].Status = MercuryNodeUpgradeStatus.InstallInProgress;
            //IE not driver or touchscreen, so is a module
            if (Enum.TryParse(UpgradeItems[_upgradeIndex].InstrumentItemName, out MercuryNodeRole nodeRole))
            {
                // Takes the first node whose Role matches the role parsed from the item name.
                var node = Model.InstrumentService.Nodes.ToList().Find(n => n.Role == nodeRole) as IMercuryNode;
                _notificationService.LogDebugMessage("Installing " + nodeRole.ToString() + " arm from version " + node.Version + " to version " + ((IUpgradeFirmware)ApplicationService).Manifest.Versions[nodeRole], false, null);
                //Upgrade the arm
                if (((IUpgradeFirmware)ApplicationService).Manifest.BinaryFiles != null)
                {
                    // Passes the file and target version stored for this role; OnCompletion is the
                    // callback that moves on to the next item.
                    node.Upgrade(((IUpgradeFirmware)ApplicationService).Manifest.BinaryFiles[nodeRole], ((IUpgradeFirmware)ApplicationService).Manifest.Versions[nodeRole], OnCompletion);
                }
                else
                {
                    _notificationService.LogDebugMessage("BinaryFiles object NULL!", false, null);
                    // A missing BinaryFiles set goes through the normal failure path in
                    // OnCompletion with MissingFile.
                    OnCompletion(node, MercuryNodeUpgradeStatus.MissingFile);
                }
            }
            else
            {
                //Not binary files, shouldnt be null
                if (((IUpgradeFirmware)ApplicationService).Manifest.OtherFiles == null)
                {
                    _notificationService.LogDebugMessage("OtherFiles object NULL!", false, null);
                    // Reports through the Node stored on the item, which is null for every kind of
                    // item except bootloaders.
                    OnCompletion(UpgradeItems[_upgradeIndex].Node, MercuryNodeUpgradeStatus.MissingFile);
                    return;
                }
                //Let's check if we're installing a bootloader
                if (UpgradeItems[_upgradeIndex].InstrumentItemName.Contains("bootloader"))
                {
                    // Bootloader items carry their node from OnDialogOpened, so the node is taken
                    // from the item, not looked up by role.
                    _notificationService.LogDebugMessage("Installing " + nodeRole + " bootloader from version " + UpgradeItems[_upgradeIndex].Node.BootloaderVersion + " to version " + ((IUpgradeFirmware)ApplicationService).Manifest.OtherVersions["bootloader"], false, null);
                    // All bootloader items share the single "bootloader" entry for both the file
                    // and the target version.
                    UpgradeItems[_upgradeIndex].Node.Upgrade(((IUpgradeFirmware)ApplicationService).Manifest.OtherFilesBinary["bootloader"], ((IUpgradeFirmware)ApplicationService).Manifest.OtherVersions["bootloader"],OnCompletion);
                }

                //Let's check if we're installing a driver
                if (UpgradeItems[_upgradeIndex].InstrumentItemName == "driver")
                {
                    // The item status set at the top of this method is set again here.
                    UpgradeItems[_upgradeIndex].LocalizedStatus = Resources.Installing;
                    UpgradeItems[_upgradeIndex].Status = MercuryNodeUpgradeStatus.InstallInProgress;
                    _notificationService.LogDebugMessage("Installing Driver from version " + Model.InstrumentService.Cortex.BootloaderVersion + " to version " + ((IUpgradeFirmware)ApplicationService).Manifest.OtherVersions["driver"], false, null);
                    // The driver upgrade runs on Cortex itself instead of on a role node.
                    Model.InstrumentService.Cortex.Upgrade(((IUpgradeFirmware)ApplicationService).Manifest.OtherFilesBinary["driver"], ((IUpgradeFirmware)ApplicationService).Manifest.OtherVersions["driver"], OnCompletion);
                }

                //Let's check if we're installing a touchscreen version
                if (UpgradeItems[_upgradeIndex].InstrumentItemName == "touchscreen")
                {
                    UpgradeItems[_upgradeIndex].LocalizedStatus = Resources.Installing;
                    UpgradeItems[_upgradeIndex].Status = MercuryNodeUpgradeStatus.InstallInProgress;
                    _notificationService.LogDebugMessage("Installing touchscreen from version " + Model.InstrumentService.Cortex.TouchscreenVersion + " to version " + ((IUpgradeFirmware)ApplicationService).Manifest.OtherVersions["touchscreen"], false, null);
                    // OnDialogOpened only adds role, bootloader, driver and touchscreen items, so
                    // each item matches one of these paths.
                    Model.InstrumentService.Cortex.Upgrade(((IUpgradeFirmware)ApplicationService).Manifest.OtherFilesBinary["touchscreen"], ((IUpgradeFirmware)ApplicationService).Manifest.OtherVersions["touchscreen"], OnCompletion);
                }
            }
        }
        /// <summary>
        /// Determines whether to enable certain controls
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Each opening resets the button states and rebuilds the item list.
            base.OnDialogOpened(parameters);
            //Set initial button text states
            ShowUpgradeButton = true;
            CloseButtonText = Resources.Cancel;
            // Copied once per opening; OnBeginUpgrade uses it to decide whether to prompt.
            IsDowngrade = ApplicationService.InstallFilesAreDowngrade;
            _notificationService.LogDebugMessage("Firmware Upgrade window is visible", false, null);
            //Check if current firmware protocols are too high
            if(_instrumentService.InstrumentProtocolVersion > ApplicationService.ApplicationInstrumentProtocolVersion ||
                _instrumentService.Cortex.CommonIDDVersion > ApplicationService.ApplicationCommonInstrumentProtocolVersion)
            {
                // Incompatible when either the instrument protocol version or the Cortex
                // CommonIDDVersion is above the value the application supports.
                Incompatible = true;
                // This text makes Close call CloseApp. The busy check below can still replace it
                // with Ok.
                CloseButtonText = Resources.CloseTrios;
                // When both versions are too high, only the instrument protocol message is logged.
                if (_instrumentService.InstrumentProtocolVersion > ApplicationService.ApplicationInstrumentProtocolVersion)
                    _notificationService.LogDebugMessage("Current Firmware Protocol " + _instrumentService.InstrumentProtocolVersion + " incompatible with current TRIOS protocol " + ApplicationService.ApplicationInstrumentProtocolVersion + " firmware must be installed or different TRIOS installed", false, null);
                else
                    _notificationService.LogDebugMessage("Current Common Firmware Protocol " + _instrumentService.Cortex.CommonIDDVersion + " incompatible with current TRIOS Common protocol " + ApplicationService.ApplicationCommonInstrumentProtocolVersion + " firmware must be installed or different TRIOS installed", false, null);
            }
            //Let application service know we're upgrading
            ((IUpgradeFirmware)ApplicationService).Upgrading = true;
            // A new collection each time, so items from an earlier opening are dropped.
            UpgradeItems = new ObservableCollection<IUpgradeItem>();
            // Keys are either role names, names containing "bootloader", "driver" or
            // "touchscreen"; any other key adds no item.
            foreach (var item in ((IUpgradeFirmware)ApplicationService).ItemsToUpgrade.Keys)
            {
                //IE not driver or touchscreen, so is a module
                if (Enum.TryParse(item, out MercuryNodeRole nodeRole))
                {
                    var node = Model.InstrumentService.Nodes.ToList().Find(n => n.Role == nodeRole) as IMercuryNode;
                    // For a role item, the current version comes from the node and the target
                    // version from Manifest.Versions. No node is stored, because PerformUpgrade
                    // looks it up again.
                    UpgradeItems.Add(new UpgradeItem(node.LocalizedName, Resources.InstallAvailable, node.Version, ((IUpgradeFirmware)ApplicationService).Manifest.Versions[nodeRole], item, null));
                }
                else
                {
                    if (item.Contains("bootloader"))
                    {
                        // For a key such as "<role>.bootloader", the text before the first dot is
                        // parsed as the role.
                        Enum.TryParse(item.Split('.')[0], out nodeRole);
                        var node = Model.InstrumentService.Nodes.ToList().Find(n => n.Role == nodeRole) as IMercuryNode;
                        // The current version for this item is the value stored under the key in
                        // ItemsToUpgrade. The node is stored on the item for PerformUpgrade to
                        // use.
                        UpgradeItems.Add(new UpgradeItem(node.LocalizedName + " bootloader", Resources.InstallAvailable, ((IUpgradeFirmware)ApplicationService).ItemsToUpgrade[item], ((IUpgradeFirmware)ApplicationService).Manifest.OtherVersions["bootloader"], item, node));
                    }

                    if (item == "driver")
                    {
                        // For the driver and touchscreen items, the current version also comes
                        // from ItemsToUpgrade.
                        UpgradeItems.Add(new UpgradeItem(Resources.Driver, Resources.InstallAvailable, ((IUpgradeFirmware)ApplicationService).ItemsToUpgrade["driver"], ((IUpgradeFirmware)ApplicationService).Manifest.OtherVersions["driver"], item, null));
                    }

                    if (item == "touchscreen")
                    {
                        UpgradeItems.Add(new UpgradeItem(Resources.TouchscreenSoftware, Resources.InstallAvailable, ((IUpgradeFirmware)ApplicationService).ItemsToUpgrade["touchscreen"], ((IUpgradeFirmware)ApplicationService).Manifest.OtherVersions["touchscreen"], item, null));
                    }
                }
            }

            //Instrument is busy check if Test is currently running
            if(InstrumentService.Cortex.InstrumentIsBusy)
            {
                // While a test is running, the install button is hidden and Close shows Ok. Ok
                // overrides CloseTrios, so closing then only unloads the files.
                ShowUpgradeButton = false;
                CloseButtonText = Resources.Ok;
            }
        }

        /// <summary>
        /// Setting flags back to false when dialog is closed
        /// </summary>
        public override void OnDialogClosed()
        {
            // Clears the host's Upgrading flag that OnDialogOpened set.
            base.OnDialogClosed();
            _notificationService.LogDebugMessage("Firmware Upgrade window is closed", false, null);

            //Setting Flag for host
            ((IUpgradeFirmware)ApplicationService).Upgrading = false;

            //Setting Upgrade index back to zero
            _upgradeIndex = 0;
        }

        /// <summary>
        /// Localized upgradestatus
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private string GetLocalizedStatus(MercuryNodeUpgradeStatus status)
        {
            // Maps a completion status to display text; any value without a case, such as
            // Indeterminate, falls to UnknownError.
            switch (status)
            {
                case MercuryNodeUpgradeStatus.InstallComplete:
                    return Resources.InstallComplete;
                case MercuryNodeUpgradeStatus.MissingFile:
                    return Resources.MissingFile;
                case MercuryNodeUpgradeStatus.IncorrectFile:
                    return Resources.IncorrectFile;
                case MercuryNodeUpgradeStatus.VersionMismatch:
                    return Resources.VersionMismatch;
                case MercuryNodeUpgradeStatus.InstallFailed:
                    return Resources.InstallFailed;
                case MercuryNodeUpgradeStatus.CorruptFile:
                    return Resources.CorruptFile;
                case MercuryNodeUpgradeStatus.VersionNotFound:
                    return Resources.VersionNotFound;
                case MercuryNodeUpgradeStatus.InstallInProgress:
                    // PerformUpgrade writes Resources.Installing directly, so this text appears
                    // only when a callback reports InstallInProgress.
                    return Resources.AlreadyInProgress;
                case MercuryNodeUpgradeStatus.UnknownType:
                    return Resources.UnknownType;
                case MercuryNodeUpgradeStatus.Offline:
                    return Resources.FailInstallOffline;
                default:
                    return Resources.UnknownError;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Removes the handler added in the constructor; InstrumentService and its Cortex must
            // still be set here.
            InstrumentService.Cortex.PropertyChanged -= CortexOnPropertyChanged;
        }
    }
}
