// Stand-in for the maker's firmware-upgrade types of the application service (outside code, not
// available): a small working replacement, called members only. The manifest is read from a folder
// holding "manifest.txt" (plain format described on FirmwareManifest) and the firmware files.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using CalroVex.InstrumentMercury;

namespace CalroVex.MercuryCommonApplicationService
{
    /// <summary>One row of the firmware upgrade list.</summary>
    public interface IUpgradeItem : INotifyPropertyChanged
    {
        string LocalizedName { get; }

        string LocalizedStatus { get; set; }

        /// <summary>Item name as in ItemsToUpgrade (node role, "Role.bootloader", "driver", "touchscreen").</summary>
        string InstrumentItemName { get; }

        /// <summary>Node a bootloader is installed through; null for other items.</summary>
        IMercuryNode Node { get; }

        MercuryNodeUpgradeStatus Status { get; set; }
    }

    /// <summary>A row; the current and new versions it is made with are for the host's view and are not kept here.</summary>
    public class UpgradeItem : IUpgradeItem
    {
        private string _localizedStatus;
        private MercuryNodeUpgradeStatus _status = MercuryNodeUpgradeStatus.Indeterminate;

        public UpgradeItem(string localizedName, string localizedStatus, string currentVersion, string newVersion, string instrumentItemName, IMercuryNode node)
        {
            LocalizedName = localizedName;
            _localizedStatus = localizedStatus;
            InstrumentItemName = instrumentItemName;
            Node = node;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string LocalizedName { get; }

        public string LocalizedStatus
        {
            get => _localizedStatus;
            set
            {
                _localizedStatus = value;
                OnPropertyChanged();
            }
        }

        public string InstrumentItemName { get; }

        public IMercuryNode Node { get; }

        public MercuryNodeUpgradeStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged();
            }
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Firmware shipped with the application. "manifest.txt" in the folder has one entry a line
    /// (blank lines and lines starting with '#' are skipped):
    /// <code>
    /// node &lt;MercuryNodeRole&gt; &lt;version&gt; &lt;file&gt;
    /// other &lt;name: bootloader | driver | touchscreen&gt; &lt;version&gt; &lt;file&gt;
    /// reboot &lt;true | false&gt;
    /// </code>
    /// File names are relative to the folder and may contain spaces.
    /// </summary>
    public class FirmwareManifest
    {
        public const string FileName = "manifest.txt";

        private readonly Dictionary<MercuryNodeRole, string> _binFileNames = new Dictionary<MercuryNodeRole, string>();

        private FirmwareManifest(string folder)
        {
            Folder = folder;
        }

        private string Folder { get; }

        /// <summary>Node role to the firmware version in the manifest.</summary>
        public Dictionary<MercuryNodeRole, string> Versions { get; } = new Dictionary<MercuryNodeRole, string>();

        /// <summary>Other item (bootloader, driver, touchscreen) to its version in the manifest.</summary>
        public Dictionary<string, string> OtherVersions { get; } = new Dictionary<string, string>();

        /// <summary>Other item to its file name; null when the manifest lists no other items.</summary>
        public Dictionary<string, string> OtherFiles { get; private set; }

        /// <summary>Node firmware contents; null until loaded, or when a node file is missing.</summary>
        public Dictionary<MercuryNodeRole, byte[]> BinaryFiles { get; private set; }

        /// <summary>Other items' contents (the files found); null until loaded.</summary>
        public Dictionary<string, byte[]> OtherFilesBinary { get; private set; }

        public bool InstrumentRebootRequired { get; private set; }

        /// <summary>Reads the manifest of a firmware folder.</summary>
        public static FirmwareManifest Load(string folder)
        {
            var manifest = new FirmwareManifest(folder);
            foreach (var rawLine in File.ReadAllLines(Path.Combine(folder, FileName)))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                var parts = line.Split(new[] { ' ', '\t' }, 4, StringSplitOptions.RemoveEmptyEntries);
                switch (parts[0].ToLowerInvariant())
                {
                    case "node" when parts.Length == 4:
                        var role = (MercuryNodeRole)Enum.Parse(typeof(MercuryNodeRole), parts[1], true);
                        manifest.Versions[role] = parts[2];
                        manifest._binFileNames[role] = parts[3].Trim();
                        break;
                    case "other" when parts.Length == 4:
                        manifest.OtherVersions[parts[1]] = parts[2];
                        manifest.OtherFiles = manifest.OtherFiles ?? new Dictionary<string, string>();
                        manifest.OtherFiles[parts[1]] = parts[3].Trim();
                        break;
                    case "reboot" when parts.Length == 2:
                        manifest.InstrumentRebootRequired = bool.Parse(parts[1]);
                        break;
                    default:
                        throw new FormatException($"Bad line in {FileName}: {rawLine}");
                }
            }

            return manifest;
        }

        /// <summary>Version the manifest has for an item name as used in ItemsToUpgrade; null if none.</summary>
        public string GetVersion(string itemName)
        {
            if (Enum.TryParse(itemName, out MercuryNodeRole role) && Versions.TryGetValue(role, out var nodeVersion))
            {
                return nodeVersion;
            }

            var key = itemName.Contains("bootloader") ? "bootloader" : itemName;
            return OtherVersions.TryGetValue(key, out var version) ? version : null;
        }

        /// <summary>Compares dotted versions number by number (text parts ordinally).</summary>
        public static int CompareVersions(string a, string b)
        {
            var left = (a ?? "").Split('.');
            var right = (b ?? "").Split('.');
            for (var i = 0; i < Math.Max(left.Length, right.Length); i++)
            {
                var x = i < left.Length ? left[i] : "0";
                var y = i < right.Length ? right[i] : "0";
                var result = long.TryParse(x, NumberStyles.None, CultureInfo.InvariantCulture, out var nx)
                             && long.TryParse(y, NumberStyles.None, CultureInfo.InvariantCulture, out var ny)
                    ? nx.CompareTo(ny)
                    : string.CompareOrdinal(x, y);
                if (result != 0)
                {
                    return result;
                }
            }

            return 0;
        }

        /// <summary>Reads the node firmware files; leaves BinaryFiles null if one is missing.</summary>
        public void LoadBinBinaryFiles()
        {
            var paths = _binFileNames.ToDictionary(pair => pair.Key, pair => Path.Combine(Folder, pair.Value));
            BinaryFiles = paths.Values.All(File.Exists)
                ? paths.ToDictionary(pair => pair.Key, pair => File.ReadAllBytes(pair.Value))
                : null;
        }

        /// <summary>Reads the other items' files that exist.</summary>
        public void LoadOtherBinaryFiles()
        {
            OtherFilesBinary = (OtherFiles ?? new Dictionary<string, string>())
                .Select(pair => new { pair.Key, Path = Path.Combine(Folder, pair.Value) })
                .Where(item => File.Exists(item.Path))
                .ToDictionary(item => item.Key, item => File.ReadAllBytes(item.Path));
        }

        public void UnloadBinBinaryFiles()
        {
            BinaryFiles = null;
        }

        public void UnloadOtherFiles()
        {
            OtherFilesBinary = null;
        }
    }
}
