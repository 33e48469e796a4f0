/*
 * Collects a room id, nickname and password for joining a room, and offers saved login entries in
 * the room-id combo box. Picking a saved entry copies its room id and nickname into the
 * RoomInfoViewModel that is the control's DataContext. Losing focus on a field pushes its text
 * into the bound view model. The join button pushes all three fields and closes the hosting
 * window. It then runs the JoinRoom command against the login window's frame content and closes
 * the main pages container on a later dispatcher pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Windows.Interop;
using Newtonsoft.Json;

using TalviTra.Resources;
using System.Windows.Threading;
using TalviTra.Command;
using TalviTra.ViewModel;

namespace TalviTra.MainPages.WindowIndex
{
    /// <summary>
    /// UCJoinRoom.xaml 的交互逻辑
    /// </summary>
    public partial class UCJoinRoom : UserControl
    {
        /// <summary>
        /// Kept in the same order as the combo box items, so the combo's SelectedIndex indexes
        /// straight into this list.
        /// </summary>
        private List<LoginInfoConfigElement> history_roomids = new List<LoginInfoConfigElement>();

        public UCJoinRoom()
        {
            InitializeComponent();
            history_roomids = SettingManager.ReadLoginInfos();
            // The combo box shows only the room ids; the nicknames stay in history_roomids and are
            // looked up by index when an entry is picked.
            textRoomid.ItemsSource = history_roomids.Select(x => x.RoomId).ToList();
        }

        private void HistoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
          
            var context = this.DataContext as RoomInfoViewModel;

            // SelectedIndex is -1 when the selection is cleared, and the upper bound keeps the
            // index inside history_roomids.
            if(this.textRoomid.SelectedIndex >= 0 &&
                this.textRoomid.SelectedIndex < this.history_roomids.Count)
            {
                context.RoomId = this.history_roomids[this.textRoomid.SelectedIndex].RoomId;
                context.NickName = this.history_roomids[this.textRoomid.SelectedIndex].Nickname;
            }
           
        }

        private void PART_EditableTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Copies the typed text to the view model now instead of waiting for the binding's own
            // update trigger.
            textRoomid.GetBindingExpression(ComboBox.TextProperty).UpdateSource();


        }

        private void TextNickname_LostFocus(object sender, RoutedEventArgs e)
        {
            textNickname.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void TextPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            textPassword.GetBindingExpression(PasswordBoxAssistant.BoundPasswordProperty).UpdateSource();
        }

        /// <summary>
        /// Joins through the login window's join page, which shares this view model (see
        /// LoginWindow.Home_Click) and ends in the main window in the room.
        /// </summary>
        private void ButtonJoin_Click(object sender, RoutedEventArgs e)
        {
            // All three fields are pushed first, so the view model holds the latest text before
            // the join command reads it.
            textRoomid.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
            textPassword.GetBindingExpression(PasswordBoxAssistant.BoundPasswordProperty).UpdateSource();
            textNickname.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            var app = Application.Current as App;
            // The window closes before the command runs. The command's target is the login
            // window's frame content rather than this control, so it routes from there.
            Window.GetWindow(this).Close();
            MainWindowCommand.JoinRoom.Execute(null, app.loginWindow.loginFrame.Content as IInputElement);
            // BeginInvoke defers closing the container until this click handler and the work
            // already queued ahead of it have run.
            Dispatcher.BeginInvoke(new Action(() => app.mainPagesContainer?.Close()));
        }
    }
}
