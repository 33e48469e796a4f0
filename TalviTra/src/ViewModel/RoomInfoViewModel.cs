/*
 * Holds the join page's room id, password and nickname, plus two inverted media flags stored in
 * app settings through SettingManager. The flag getters read the setting again on every access, so
 * the stored setting decides the value, not the field.
 */
using System;

namespace TalviTra.ViewModel
{
    public class RoomInfoViewModel : NotifyPropertyChangedImp
    {
        private string roomid = "";
        private String nickName = "";
        private string roomPassword = "";

        private bool isNotAudioEnabled = false;
        private bool isNotVedioEnabled = false;

        public string RoomId
        {
            get
            {
                return roomid;
            }

            set
            {
                UpdateProper(ref roomid, value);
            }
        }

        public string RoomPassword
        {
            get
            {
                return roomPassword;
            }

            set
            {
                UpdateProper(ref roomPassword, value);
            }
        }

        public string NickName
        {
            get
            {
                return nickName;
            }

            set
            {
                UpdateProper(ref nickName, value);
            }
        }

        public bool IsNotVedioEnabled
        {
            get
            {
                string vedioEnable = SettingManager.ReadSetting("IsVedioEnabled");
                // A missing or empty setting counts as enabled: the field becomes false and "True"
                // is written back. Otherwise bool.Parse, which ignores case, turns "False" into
                // true here. A value that is not a boolean makes bool.Parse throw FormatException.
                if (String.IsNullOrEmpty(vedioEnable != null ? vedioEnable.ToLower() : null))
                {
                    isNotVedioEnabled = false;
                    SettingManager.AddUpdateAppSettings("IsVedioEnabled", true.ToString());
                }
                else
                {
                    isNotVedioEnabled = !bool.Parse(vedioEnable);
                }
                return isNotVedioEnabled;
            }

            set
            {
                // The setting is written on every set, even when UpdateProper finds no change.
                // Setting true stores "False".
                UpdateProper(ref isNotVedioEnabled, value);
                SettingManager.AddUpdateAppSettings("IsVedioEnabled", (!value).ToString());
            }
        }

        public bool IsNotAudioEnabled
        {
            get
            {
                string audioEnable = SettingManager.ReadSetting("IsAudioEnabled");
                if (String.IsNullOrEmpty(audioEnable != null ? audioEnable.ToLower() : null))
                {
                    isNotAudioEnabled = false;
                    SettingManager.AddUpdateAppSettings("IsAudioEnabled", true.ToString());
                }
                else
                {
                    isNotAudioEnabled = !bool.Parse(audioEnable);
                }
                return isNotAudioEnabled;
            }

            set
            {
                UpdateProper(ref isNotAudioEnabled, value);
                SettingManager.AddUpdateAppSettings("IsAudioEnabled", (!value).ToString());
            }
        }
    }
}
