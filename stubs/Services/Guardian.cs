// Stand-in for the maker's user-rights ("guardian") interfaces and shared enums (outside code, not
// available): a small working replacement, called members only. The host or a test switches the
// current user's settings; a change raises SettingChanged.
using System;
using System.Collections.Generic;

namespace CalroVex.PublicInterfaces.Guardian
{
    /// <summary>Ids of the rights the module asks about.</summary>
    public static class SettingConstants
    {
        /// <summary>Right to modify and save procedures.</summary>
        public static readonly Guid Modify_SaveProceduresSettingGuid = new Guid("16c8a941-b3b6-4d9b-aa8b-97cc8e00f35f");

        /// <summary>Right to modify the running method.</summary>
        public static readonly Guid ModifyRunningMethodSettingGuid = new Guid("4a2b90fd-a208-48ac-87c8-2cf55017634d");

        /// <summary>Right to update the instrument firmware.</summary>
        public static readonly Guid UpdateFirmwareSetting = new Guid("b74574c9-c760-40f7-801c-0f635dbd0fe9");
    }

    /// <summary>One right of a user.</summary>
    public interface ISetting
    {
        Guid ItemId { get; }

        bool Enabled { get; }
    }

    /// <summary>Arguments of <see cref="IGuardianUser.SettingChanged"/>.</summary>
    public interface ISettingChangedArgs
    {
        ISetting NewSetting { get; }
    }

    /// <summary>The rights of one user.</summary>
    public interface IGuardianUser
    {
        event EventHandler<ISettingChangedArgs> SettingChanged;

        bool IsEnabled(Guid settingId);
    }

    /// <summary>Gives the rights of the logged-in user.</summary>
    public interface IGuardian
    {
        IGuardianUser CurrentUser { get; }
    }

    public class Setting : ISetting
    {
        public Setting(Guid itemId, bool enabled)
        {
            ItemId = itemId;
            Enabled = enabled;
        }

        public Guid ItemId { get; }

        public bool Enabled { get; }
    }

    public class SettingChangedArgs : EventArgs, ISettingChangedArgs
    {
        public SettingChangedArgs(ISetting newSetting)
        {
            NewSetting = newSetting;
        }

        public ISetting NewSetting { get; }
    }

    /// <summary>
    /// Rights of a user: settings switched with <see cref="SetEnabled"/>; a setting never switched
    /// is enabled.
    /// </summary>
    public class GuardianUser : IGuardianUser
    {
        private readonly Dictionary<Guid, bool> _settings = new Dictionary<Guid, bool>();

        public event EventHandler<ISettingChangedArgs> SettingChanged;

        public bool IsEnabled(Guid settingId)
        {
            return !_settings.TryGetValue(settingId, out var enabled) || enabled;
        }

        /// <summary>Switches a right; raises SettingChanged when its value changes.</summary>
        public void SetEnabled(Guid settingId, bool enabled)
        {
            var old = IsEnabled(settingId);
            _settings[settingId] = enabled;
            if (old != enabled)
            {
                SettingChanged?.Invoke(this, new SettingChangedArgs(new Setting(settingId, enabled)));
            }
        }
    }

    public class UserGuardian : IGuardian
    {
        IGuardianUser IGuardian.CurrentUser => CurrentUser;

        public GuardianUser CurrentUser { get; } = new GuardianUser();
    }
}

namespace CalroVex.PublicInterfaces.Utils.Enums
{
    /// <summary>Level of a notification message.</summary>
    public enum NotificationLevel
    {
        Debug,
        Info,
        Warning,
        Error,
    }
}
