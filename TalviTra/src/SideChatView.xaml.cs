/*
 * A docked chat panel whose messageList shows an observable list of text lines filled from the
 * VenueIM singleton. EnterRoom clears the list, subscribes three handlers, logs in and joins with
 * the identifiers GalviRia.Instance gives, then asks for the last 20 messages. LeaveRoom removes
 * the same three handlers before leaving, so each EnterRoom should be paired with a LeaveRoom or
 * every line would arrive once per subscription. Each IM handler changes the bound collection only
 * inside Dispatcher.InvokeAsync, on the control's own thread.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalviRiaCLI;

namespace TalviTra
{
    /// <summary>
    /// The room's chat, carried by the engine's IM.
    /// </summary>
    public partial class SideChatView : UserControl, IDockControl
    {
        private readonly ObservableCollection<string> messages = new ObservableCollection<string>();

        public SideChatView()
        {
            InitializeComponent();
            messageList.ItemsSource = messages;
        }

        public string ClassName { get { return "SideChatView"; } }

        public bool IsDocked { get; set; } = true;

        /// <summary>
        /// Logs the user in to the room's chat and loads its recent messages.
        /// </summary>
        public void EnterRoom()
        {
            messages.Clear();
            VenueIM im = VenueIM.Instance;
            im.InitSDK();
            im.onReceiveMessage += OnReceiveMessage;
            im.onMemberJoin += OnMemberJoin;
            im.onGetRoomMessages += OnGetRoomMessages;
            im.Login(GalviRia.Instance.getUserId(), GalviRia.Instance.getNickName());
            im.JoinRoom(GalviRia.Instance.getRoomId());
            im.GetRoomMessages(20);
        }

        public void LeaveRoom()
        {
            VenueIM im = VenueIM.Instance;
            im.onReceiveMessage -= OnReceiveMessage;
            im.onMemberJoin -= OnMemberJoin;
            im.onGetRoomMessages -= OnGetRoomMessages;
            im.LeaveRoom();
        }

        private void OnGetRoomMessages(List<string> msgList)
        {
            // The history goes before the lines already shown, such as the join of this user.
            Dispatcher.InvokeAsync(() =>
            {
                // Inserting at i rather than at 0 keeps the history in its order ahead of existing
                // lines: history A, B over an existing line J gives A, J, then A, B, J.
                for (int i = 0; i < msgList.Count; i++)
                {
                    messages.Insert(i, msgList[i]);
                }
            });
        }

        private void OnMemberJoin(string nickname)
        {
            Dispatcher.InvokeAsync(() => messages.Add(nickname + " 加入了会议"));
        }

        /// <summary>
        /// While the panel is closed, each message counts as unread on the chat button.
        /// </summary>
        private void OnReceiveMessage(string message)
        {
            Dispatcher.InvokeAsync(() =>
            {
                messages.Add(message);
                messageList.ScrollIntoView(message);
                var vm = DataContext as MainWindowViewModel;
                // The unread count grows only while ToggleChatState holds exactly this string. A
                // null ChatNoticeCount counts as 0, so the first such message sets it to 1.
                if (vm != null && vm.ToggleChatState == "打开聊天消息")
                {
                    vm.IsChatNotice = true;
                    vm.ChatNoticeCount = (vm.ChatNoticeCount ?? 0) + 1;
                }
            });
        }

        private void Send_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(textMessage.Text))
            {
                return;
            }
            // The box is cleared only when SendTextMessage reports success, so failed text stays
            // for another try; blank or whitespace-only text is never sent.
            if (VenueIM.Instance.SendTextMessage(textMessage.Text, true))
            {
                textMessage.Clear();
            }
        }

        private void TextMessage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter reuses the button handler, passing the KeyEventArgs as the RoutedEventArgs
                // it derives from.
                Send_Click(sender, e);
            }
        }
    }
}
