// Stand-in for the instrument's node library (outside code, not available): a plain stand-in for
// the instrument's modules (nodes). Versions are state the host sets; an upgrade sends nothing
// anywhere and changes no version, it answers from its input and the state the host set.
using System;
using System.Threading.Tasks;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercury
{
    /// <summary>Role of a module (node) inside the instrument.</summary>
    public enum MercuryNodeRole
    {
        Cortex,
        Furnace,
    }

    /// <summary>Result of a node upgrade, passed to the upgrade callback.</summary>
    public enum MercuryNodeUpgradeStatus
    {
        Indeterminate,
        InstallInProgress,
        InstallComplete,
        MissingFile,
        IncorrectFile,
        VersionMismatch,
        InstallFailed,
        CorruptFile,
        VersionNotFound,
        UnknownType,
        Offline,
    }

    /// <summary>A module of the instrument that carries firmware and can be upgraded.</summary>
    public interface IMercuryNode : System.ComponentModel.INotifyPropertyChanged
    {
        MercuryNodeRole Role { get; }

        string LocalizedName { get; }

        string Version { get; }

        string BootloaderVersion { get; }

        bool IsOnline { get; }

        /// <summary>
        /// Installs <paramref name="file"/> of <paramref name="version"/> and answers
        /// <paramref name="callback"/> with this node and the resulting status.
        /// </summary>
        void Upgrade(byte[] file, string version, Action<IMercuryNode, MercuryNodeUpgradeStatus> callback);
    }
}

namespace CalroVex.InstrumentMercury.Nodes
{
    /// <summary>Plain node stand-in: role, name, versions and online state set by the host.</summary>
    public class MercuryNode : DevicePart, IMercuryNode
    {
        private string _localizedName;
        private string _version;
        private string _bootloaderVersion;
        private bool _isOnline = true;

        public MercuryNode(MercuryNodeRole role, string version = "", string bootloaderVersion = "")
        {
            Role = role;
            _localizedName = role.ToString();
            _version = version;
            _bootloaderVersion = bootloaderVersion;
        }

        public MercuryNodeRole Role { get; }

        public string LocalizedName
        {
            get => _localizedName;
            set => Set(ref _localizedName, value);
        }

        public string Version
        {
            get => _version;
            set => Set(ref _version, value);
        }

        public string BootloaderVersion
        {
            get => _bootloaderVersion;
            set => Set(ref _bootloaderVersion, value);
        }

        public bool IsOnline
        {
            get => _isOnline;
            set => Set(ref _isOnline, value);
        }

        /// <summary>
        /// No file (null or empty) gives MissingFile, no version gives VersionNotFound, an offline
        /// node gives Offline; otherwise InstallComplete is answered. No version changes: the host
        /// sets versions. As from a device, the answer comes later, on another thread.
        /// </summary>
        public void Upgrade(byte[] file, string version, Action<IMercuryNode, MercuryNodeUpgradeStatus> callback)
        {
            MercuryNodeUpgradeStatus status;
            if (file == null || file.Length == 0)
            {
                status = MercuryNodeUpgradeStatus.MissingFile;
            }
            else if (string.IsNullOrEmpty(version))
            {
                status = MercuryNodeUpgradeStatus.VersionNotFound;
            }
            else if (!IsOnline)
            {
                status = MercuryNodeUpgradeStatus.Offline;
            }
            else
            {
                status = MercuryNodeUpgradeStatus.InstallComplete;
            }

            Task.Run(() => callback?.Invoke(this, status));
        }
    }
}
