/*
 * Bindable schedule entry. Each setter raises PropertyChanged only when its value actually
 * changes. GroupText is a date label built from StartTime and cached in groupText; setting
 * StartTime clears the cache, so the next read rebuilds the label.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TalviTra.MainPages
{
    public class ScheduleItem : System.ComponentModel.INotifyPropertyChanged
    {
        private String name;
        private String roomId;
        private DateTime starttime;
        private DateTime endtime;
        public string groupText = "";

        public String RoomName {
            get { return name; }
            set
            {
                UpdateProper(ref name, value);
            }
        }

        public String RoomID
        {
            get { return roomId; }
            set
            {
                UpdateProper(ref roomId, value);
            }
        }

        public DateTime StartTime
        {
            get { return starttime; }
            set
            {
                // The cache is cleared and GroupText announced on every set, even when StartTime
                // is unchanged and UpdateProper raised nothing.
                UpdateProper(ref starttime, value);
                groupText = "";
                this.OnPropertyChanged("GroupText");
            }
        }

        public DateTime EndTime
        {
            get { return endtime; }
            set
            {
                UpdateProper(ref endtime, value);
            }

        }

        public string GroupText
        {
            get
            {
                // An empty string means "not built yet". The pattern holds only year, month and
                // day fields, so items starting on the same day at different hours get equal text.
                if (string.IsNullOrEmpty(groupText))
                {
                    groupText = StartTime.ToString("yy年M月d日");
                   
                }
                return groupText;
            }


        }


        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            this.PropertyChanged?.Invoke(
               this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Object.Equals compares strings and DateTimes by value, so setting an equal value raises
        /// no notification.
        /// </summary>
        protected void UpdateProper<T>(ref T properValue, T newValue, [CallerMemberName]string properName = "")
        {
            if (Object.Equals(properValue, newValue))
            {
                return;
            }
            properValue = newValue;
            OnPropertyChanged(properName);
        }
    }
}
