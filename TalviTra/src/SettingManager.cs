/*
 * Reads and writes the application's own executable config file. Typed lookups in appSettings fall
 * back to a caller default when a key is missing, unreadable or unparsable. Writes open the config
 * file, change it, save it and refresh the cached section so later reads see the new value. Login
 * entries live in a custom "LoginInfo" section keyed by room id, with the latest saved entry
 * first, and that section is encrypted before it is saved. The user id is generated on its first
 * read and persisted through the same appSettings write path.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace TalviTra
{
    class SettingManager
    {
        /// <summary>
        /// Key names for appSettings entries, used as keys by these methods and by ReadUserUUID.
        /// </summary>
        public const string KeyCameraName = "CameraName";
        public const string KeyResolutionWidth = "ResolutionWidth";
        public const string KeyResolutionHeight = "ResolutionHeight";
        public const string KeyAudioInputIndex = "AudioInputIndex";
        public const string KeyAudioInputVolume = "AudioInputVolume";
        public const string KeyAudioOutIndex = "AudioOutIndex";
        public const string KeyAudioOutVolumue = "AudioOutVolumue";
        public const string KeyIsAudioEnabled = "IsAudioEnabled";
        public const string KeyIsVedioEnabled = "IsVedioEnabled";
        public const string KeyHardwareAccelerate = "HardwareAccelerate";
        public const string KeyUserUUID = "UserUUID";

        /// <summary>
        /// Returns the raw value, or an empty string when the key is missing or reading the config
        /// throws.
        /// </summary>
        public static String ReadSetting(string key)
        {
            try
            {
                var v = ConfigurationManager.AppSettings[key];
                return v ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// A missing key becomes "", which fails TryParse, so the default is returned. For example,
        /// "42" gives 42, while "abc" or an absent key gives defaultValue.
        /// </summary>
        public static int ReadSetting(string key, int defaultValue)
        {
            try
            {
                var v = ConfigurationManager.AppSettings[key];
                v = v ?? "";
                int d = 0;
                if (int.TryParse(v, out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// double.TryParse without a format provider uses the current culture, so the decimal
        /// separator in the stored text must match that culture.
        /// </summary>
        public static double ReadSetting(string key, double defaultValue)
        {
            try
            {
                var v = ConfigurationManager.AppSettings[key];
                v = v ?? "";
                double d = 0.0;
                if (double.TryParse(v, out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// bool.TryParse accepts "True" or "false" in any letter case. Other text, such as "1",
        /// falls back to defaultValue.
        /// </summary>
        public static bool ReadSetting(string key, bool defaultValue)
        {
            try
            {
                var v = ConfigurationManager.AppSettings[key];
                v = v ?? "";
                bool d = false;
                if (bool.TryParse(v, out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// ConfigurationUserLevel.None opens the application-wide .exe.config rather than a
        /// per-user file. Errors are only written to the console, so callers are not told about a
        /// failed write.
        /// </summary>
        public static void AddUpdateAppSettings(string key, string value)
        {
            try
            {
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = configFile.AppSettings.Settings;
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }
                // Modified mode writes only the changed settings.
                configFile.Save(ConfigurationSaveMode.Modified);
                // ConfigurationManager.AppSettings is cached, so without this refresh a following
                // ReadSetting would still return the old value.
                ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException)
            {
                Console.WriteLine("Error writing app settings");
            }
        }

        /// <summary>
        /// Returns a new list that may be empty; a missing section or a config error both give an
        /// empty list.
        /// </summary>
        public static List<LoginInfoConfigElement> ReadLoginInfos()
        {
            List<LoginInfoConfigElement> loginInfos = new List<LoginInfoConfigElement>();
            try
            {
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var loginInfoSection = (LoginInfoSection)config.Sections["LoginInfo"];
                if (loginInfoSection != null)
                {
                    // Cast copies the untyped collection into a typed list in stored order, with
                    // the most recently saved entry first.
                    loginInfos = loginInfoSection.LoginInfo.Cast<LoginInfoConfigElement>().ToList();
                }
                return loginInfos;
            }
            catch (ConfigurationErrorsException)
            {
                return loginInfos;
            }
        }

        /// <summary>
        /// Keeps one entry per room id and moves the saved entry to the front. For example, [A, B,
        /// C] saving B gives [B, A, C], and saving a new D gives [D, A, B, C].
        /// </summary>
        public static void AddUpdateLoginInfo(LoginInfoConfigElement loginInfo)
        {
            try
            {
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var loginInfoSection = (LoginInfoSection)configFile.Sections["LoginInfo"];
                if (loginInfoSection == null)
                {
                    loginInfoSection = new LoginInfoSection();
                    loginInfoSection.LoginInfo.Add(loginInfo);
                    configFile.Sections.Add("LoginInfo", loginInfoSection);
                }
                else if (loginInfoSection.LoginInfo.Count == 0)
                {
                    loginInfoSection.LoginInfo.Add(loginInfo);
                }
                else
                {
                    foreach (LoginInfoConfigElement configElement in loginInfoSection.LoginInfo)
                    {
                        // The match is on RoomId only, so a changed password or nickname for the
                        // same room replaces the old entry.
                        if (configElement.RoomId.Equals(loginInfo.RoomId))
                        {
                            loginInfoSection.LoginInfo.Remove(configElement);
                            // Leaves the loop right after the removal, so enumeration does not go
                            // on over the collection it just changed.
                            break;
                        }
                    }
                    loginInfoSection.LoginInfo.Insert(0, loginInfo);
                }
                // Encrypts the section with the Windows DPAPI provider so the stored passwords are
                // not written as plain text.
                if (!loginInfoSection.SectionInformation.IsProtected)
                {
                    loginInfoSection.SectionInformation.ProtectSection("DataProtectionConfigurationProvider");
                }
                // Forces the section to be written even when the config system does not see it as
                // modified, for example right after protection is applied.
                loginInfoSection.SectionInformation.ForceSave = true;
                configFile.Save(ConfigurationSaveMode.Modified);
            }
            catch (ConfigurationErrorsException)
            {
                Console.WriteLine("Error writing app settings");
            }
        }

        /// <summary>
        /// On first use, when the key is empty or absent, this generates a 32-hex-digit GUID with
        /// no hyphens and persists it. Later calls then return the same value.
        /// </summary>
        public static String ReadUserUUID()
        {
            var uuid = ConfigurationManager.AppSettings[KeyUserUUID] ?? "";
            if(uuid.Length == 0)
            {
                uuid = Guid.NewGuid().ToString("N");
                AddUpdateAppSettings(KeyUserUUID, uuid);
            }
            return uuid;
        }
    }

    /// <summary>
    /// Maps the "loginInfos" element under the LoginInfo section to the typed collection, using
    /// add/clear/remove child tags.
    /// </summary>
    public class LoginInfoSection : ConfigurationSection
    {
        [ConfigurationProperty("loginInfos", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(LoginInfoCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
        public LoginInfoCollection LoginInfo
        {
            get
            {
                return (LoginInfoCollection)base["loginInfos"];
            }
            set { }
        }
    }

    /// <summary>
    /// Collection of login entries keyed by RoomId. The AddRemoveClearMap type matches the
    /// add/remove/clear tags declared on the section.
    /// </summary>
    public class LoginInfoCollection : ConfigurationElementCollection
    {
        public LoginInfoCollection()
        {
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.AddRemoveClearMap;
            }
        }

        /// <summary>
        /// Used by the config system to create an element for each stored "add" entry when loading.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new LoginInfoConfigElement();
        }

        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((LoginInfoConfigElement)element).RoomId;
        }

        /// <summary>
        /// The setter replaces the element at index by removing any existing one there and adding
        /// the new one at the same position.
        /// </summary>
        public LoginInfoConfigElement this[int index]
        {
            get
            {
                return (LoginInfoConfigElement)BaseGet(index);
            }
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        new public LoginInfoConfigElement this[string Name]
        {
            get
            {
                return (LoginInfoConfigElement)BaseGet(Name);
            }
        }

        public int IndexOf(LoginInfoConfigElement loginInfo)
        {
            return BaseIndexOf(loginInfo);
        }

        public void Add(LoginInfoConfigElement loginInfo)
        {
            BaseAdd(loginInfo);
        }

        /// <summary>
        /// Passes false as the throw-if-exists flag, so Add does not raise an exception when the
        /// key is already present.
        /// </summary>
        protected override void BaseAdd(ConfigurationElement element)
        {
            BaseAdd(element, false);
        }

        /// <summary>
        /// Insert at index 0 is what puts the latest login first in AddUpdateLoginInfo.
        /// </summary>
        public void Insert(int index, LoginInfoConfigElement loginInfo)
        {
            BaseAdd(index, loginInfo);
        }

        /// <summary>
        /// Removes by RoomId key, and only when this element is found in the collection; otherwise
        /// it does nothing.
        /// </summary>
        public void Remove(LoginInfoConfigElement loginInfo)
        {
            if (BaseIndexOf(loginInfo) >= 0)
                BaseRemove(loginInfo.RoomId);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        new public void Remove(String name)
        {
            BaseRemove(name);
        }

        new public void Clear()
        {
            base.BaseClear();
        }
    }

    /// <summary>
    /// A parameterless constructor is required so that CreateNewElement and the config loader can
    /// build instances.
    /// </summary>
    public class LoginInfoConfigElement : ConfigurationElement
    {
        public LoginInfoConfigElement(string roomid, string password, string nickname)
        {
            RoomId = roomid;
            Password = password;
            Nickname = nickname;
        }

        public LoginInfoConfigElement()
        {
        }

        /// <summary>
        /// RoomId is the collection key, so two entries cannot share a room id in the map.
        /// </summary>
        [ConfigurationProperty("roomid", DefaultValue = "", IsKey = true, IsRequired = true)]
        public string RoomId
        {
            get
            {
                return (string)base["roomid"];
            }
            set
            {
                base["roomid"] = value;
            }
        }

        [ConfigurationProperty("password", DefaultValue = "", IsKey = false, IsRequired = true)]
        public string Password
        {
            get
            {
                return (string)base["password"];
            }
            set
            {
                base["password"] = value;
            }
        }

        [ConfigurationProperty("nickname", DefaultValue = "", IsKey = false, IsRequired = true)]
        public string Nickname
        {
            get
            {
                return (string)base["nickname"];
            }
            set
            {
                base["nickname"] = value;
            }
        }
    }
}
