/*
 * Holds the main window's bindable state: toggle-button captions, session details, counts, flags
 * and drop-down item collections. Most setters go through UpdateProper, which skips unchanged
 * values and then calls OnPropertyChanged. That method always raises PropertyChanged with an empty
 * name, which WPF reads as every property having changed, so any single change refreshes all
 * bindings on this object. The constructor builds the two side panels with this object as their
 * DataContext, and Dispose detaches that DataContext from the panels and from the audio and camera
 * drop-down items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;

namespace TalviTra
{
    public class MainWindowViewModel : INotifyPropertyChanged, IDisposable
    {
        public AppCommands Commands { get; } = new AppCommands();
        /// <summary>
        /// Created stopped; nothing in this class starts or reads it.
        /// </summary>
        Stopwatch theStopwatch = new Stopwatch();
        #region 字段
        System.WeakReference wr_this;
        private FrameworkElement selectedLayoutItem;
        private System.Collections.ObjectModel.ObservableCollection<System.Windows.FrameworkElement> layoutDropDownItems = new System.Collections.ObjectModel.ObservableCollection<System.Windows.FrameworkElement>();
        private TimeSpan timeElapsed;
        /// <summary>
        /// Initial caption for the full-screen toggle ("full screen").
        /// </summary>
        private string fullScreenState = "全屏";
        private string userRole;
        private string sessionId;
        private bool isFloatMidCenter;
        private int userCount;
        private bool isAudioActive;
        private bool isVedioActive;
        private string roomNumber;
        /// <summary>
        /// Starts true, unlike the other flags, which start false.
        /// </summary>
        private bool isRenderingImage = true;

        /// <summary>
        /// Keyed by panel name; the constructor fills the SideChatView and SideUserList entries.
        /// </summary>
        private Dictionary<string, FrameworkElement> panelItems = new Dictionary<string, FrameworkElement>();
        ObservableCollection<Object> floatData = new ObservableCollection<object>();
        private string popupUserState;
        private string popupChatState;
        private bool isChatNotice;
        /// <summary>
        /// Nullable so the count can be cleared; ToggleChatState sets it to null when it receives
        /// the close-chat caption.
        /// </summary>
        private int? chatNoticeCount;
        private ObservableCollection<FrameworkElement> audioDropDownItems = new ObservableCollection<FrameworkElement>();
        private ObservableCollection<FrameworkElement> camDropDownItems = new ObservableCollection<FrameworkElement>();
        private string toggleAudioState;
        private string toggleVedioState;
        private string toggleShareBarState;
        private string toggleLiveChatState;
        private string toggleShareScreenState;
        private bool isToggleUserEnabled = true;
        private bool isToggleChatEnabled = true;
        private string toggleFloatWindowState;
        /// <summary>
        /// Default width is 1280; see WindowWidth for when changes are announced.
        /// </summary>
        private double windowWidth = 1280;
        private bool isWindowAnimating;
        private Visibility mainWindowVisibility;
        #endregion
        ObservableCollection<object> audioOptions = new ObservableCollection<object>();
        public MainWindowViewModel()
        {

            // Each side panel binds to this view model, so it sees every notification raised here;
            // Dispose later sets these DataContexts back to null.
            panelItems["SideChatView"] = new TalviTra.SideChatView() { DataContext = this };
            panelItems["SideUserList"] = new TalviTra.SideUserList() { DataContext = this };
            // Starting captions of the toggle buttons; ToggleShareBarState gets none and stays
            // null until set.
            toggleAudioState = "静音";
            toggleVedioState = "禁用视频";
            toggleShareScreenState = "打开共享桌面";
            popupUserState = "打开用户列表";
            popupChatState = "打开聊天消息";
            toggleLiveChatState = "开始直播";
            toggleFloatWindowState = "隐藏浮窗";
        }
        public Stopwatch TheStopwatch
        {
            get { return theStopwatch; }
            set { UpdateProper(ref theStopwatch, value, "FloatData"); }
        }
        public Dictionary<string, FrameworkElement> PanelItems
        {
            get { return panelItems; }
            // Replacing the dictionary raises no notification; bindings pick up the new one only
            // at the next notification, since every notification covers all properties.
            set
            {
                panelItems = value;
            }
        }
        public ObservableCollection<object> FloatData
        {
            get { return floatData; }
            set { UpdateProper(ref floatData, value, "FloatData"); }
        }
        public ObservableCollection<FrameworkElement> AudioDropDownItems
        {
            get { return audioDropDownItems; }
            // The collection setters notify without an equality check, so assigning the same
            // instance still refreshes bindings.
            set { audioDropDownItems = value; OnPropertyChanged(); }
        }

        public ObservableCollection<FrameworkElement> CamDropDownItems
        {
            get { return camDropDownItems; }
            set { camDropDownItems = value; OnPropertyChanged(); }
        }
        public ObservableCollection<FrameworkElement> LayoutDropDownItems
        {
            get { return layoutDropDownItems; }
            set { layoutDropDownItems = value; OnPropertyChanged(); }
        }
        public FrameworkElement SelectedLayoutItem
        {
            get { return selectedLayoutItem; }
            set { selectedLayoutItem = value; OnPropertyChanged(); }
        }
        public TimeSpan TimeElapsed
        {
            get { return timeElapsed; }
            set { UpdateProper(ref timeElapsed, value); }
        }
        public string FullScreenState
        {
            get { return fullScreenState; }
            set { UpdateProper(ref fullScreenState, value); }
        }
        public string RoomNumber
        {
            get { return roomNumber; }
            set { UpdateProper(ref roomNumber, value); }
        }
        public string UserRole
        {
            get { return userRole; }
            set { UpdateProper(ref userRole, value); }
        }
        public string SessionId
        {
            get { return sessionId; }
            set { UpdateProper(ref sessionId, value); }
        }

        public bool IsRenderingImage
        {
            get { return isRenderingImage; }
            set { UpdateProper(ref isRenderingImage, value); }
        }

        public int UserCount
        {
            get { return userCount; }
            set { UpdateProper(ref userCount, value); }
        }
        public bool IsAudioActive
        {
            get { return isAudioActive; }
            set { UpdateProper(ref isAudioActive, value); }
        }
        public bool IsVedioActive
        {
            get { return isVedioActive; }
            set { UpdateProper(ref isVedioActive, value); }
        }
        public bool IsFloatMidCenter
        {
            get { return isFloatMidCenter; }
            set { UpdateProper(ref isFloatMidCenter, value); }
        }

        /// <summary>
        /// Breaks the links from panel and drop-down elements back to this view model by clearing
        /// their DataContext. The null checks matter because the public setters can replace these
        /// collections with null.
        /// </summary>
        public void Dispose()
        {
            if (panelItems != null)
            {
                foreach (var item in panelItems)
                {
                    item.Value.DataContext = null;
                }
            }
            if (audioDropDownItems != null)
            {
                foreach (var item in audioDropDownItems)
                {
                    item.DataContext = null;
                }
            }
            if (camDropDownItems != null)
            {
                foreach (var item in camDropDownItems)
                {
                    item.DataContext = null;
                }
            }
        }

        public string ToggleUserState
        {
            // Backed by the popupUserState field, which the constructor sets to the open-user-list
            // caption.
            get { return popupUserState; }
            set { UpdateProper(ref popupUserState, value); }
        }
        public bool IsToggleUserEnabled
        {
            get { return isToggleUserEnabled; }
            set
            {
                UpdateProper(ref isToggleUserEnabled, value);
            }
        }

        public string ToggleChatState
        {
            get { return popupChatState; }
            // The clearing check runs after UpdateProper returns, even when the value was
            // unchanged. Setting the close-chat caption again still resets IsChatNotice to false
            // and ChatNoticeCount to null.
            set { UpdateProper(ref popupChatState, value); if (popupChatState == "关闭聊天消息") { IsChatNotice = false; ChatNoticeCount = null; } }
        }
        public bool IsChatNotice
        {
            get { return isChatNotice; }
            set { UpdateProper(ref isChatNotice, value); }
        }
        public int? ChatNoticeCount
        {
            get { return chatNoticeCount; }
            set { UpdateProper(ref chatNoticeCount, value); }
        }
        public bool IsToggleChatEnabled
        {
            get { return isToggleChatEnabled; }
            set
            {
                UpdateProper(ref isToggleChatEnabled, value);
            }
        }

        public string ToggleAudioState
        {
            get { return toggleAudioState; }
            set { UpdateProper(ref toggleAudioState, value); }
        }
        public string ToggleVedioState
        {
            get { return toggleVedioState; }
            set { UpdateProper(ref toggleVedioState, value); }
        }
        public string ToggleShareBarState
        {
            get { return toggleShareBarState; }
            set { UpdateProper(ref toggleShareBarState, value); }
        }
        public string ToggleLiveChatState
        {
            get { return toggleLiveChatState; }
            set { UpdateProper(ref toggleLiveChatState, value); }
        }

        public string ToggleShareScreenState
        {
            get { return toggleShareScreenState; }
            set { UpdateProper(ref toggleShareScreenState, value); }
        }
        public string ToggleFloatWindowState
        {
            get { return toggleFloatWindowState; }
            set { UpdateProper(ref toggleFloatWindowState, value); }
        }

        public bool IsWindowAnimating
        {
            get { return isWindowAnimating; }
            set
            {
                UpdateProper(ref isWindowAnimating, value);
            }
        }

        public double WindowWidth
        {
            get { return windowWidth; }
            set
            {
                // Width changes are stored but not announced while IsWindowAnimating is true.
                // Because every notification refreshes all properties, the stored width reaches
                // bindings at the next notification. For example, if the width is set to 900
                // during an animation and IsWindowAnimating is then set to false, bindings read
                // 900.
                if (Object.Equals(windowWidth, value))
                {
                    return;
                }
                windowWidth = value;
                if (!IsWindowAnimating)
                {
                    OnPropertyChanged();
                }
            }
        }
        public Visibility MainWindowVisibility
        {
            get { return mainWindowVisibility; }
            set
            {
                // Unlike the UpdateProper setters, this one notifies even when the value is
                // unchanged.
                mainWindowVisibility = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<object> AudioOptions
        {
            get { return audioOptions; }
            // Replacing the collection raises no notification.
            set { audioOptions = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The propertyName argument is not used. The event always carries an empty name, which
            // WPF treats as all properties changed, so each call refreshes every binding on this
            // object.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(""));
        }
        protected void UpdateProper<T>(ref T properValue, T newValue, [CallerMemberName] string properName = "")
        {
            // Object.Equals compares value types by value after boxing and returns true when both
            // sides are null, so equal values and null-to-null return early without notifying.
            if (Object.Equals(properValue, newValue))
            {
                return;
            }
            properValue = newValue;
            // properName reaches OnPropertyChanged but is not put into the event.
            OnPropertyChanged(properName);
        }
        public void test()
        {
        }
    }
}
