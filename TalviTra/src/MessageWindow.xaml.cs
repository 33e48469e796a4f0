using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TalviTra
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            InitializeComponent();
        }
        public MessageWindow(string message) : this()
        {
            this.tblk_msg.Text = message;
        }

        /// <summary>
        /// Three seconds after the text loads, the window starts a one-second fade to transparent,
        /// which itself waits one more second before running; the window closes once it has faded.
        /// </summary>
        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Delay(3000).ContinueWith(t =>
            {
                // Continuations run off the UI thread, so window work goes through the Dispatcher.
                Dispatcher.Invoke(() =>
                {
                    DoubleAnimation doubleAnimation = new DoubleAnimation();
                    doubleAnimation.From = 1;
                    doubleAnimation.To = 0;
                    doubleAnimation.BeginTime = TimeSpan.FromSeconds(1);
                    doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));
                    // Clears any running opacity animation before the new one starts.
                    BeginAnimation(OpacityProperty, null);
                    BeginAnimation(OpacityProperty, doubleAnimation);
                });
            }).ContinueWith(t => Task.Delay(2000)).Unwrap().ContinueWith(t =>
            {
                Dispatcher.Invoke(() =>
                {
                    BeginAnimation(OpacityProperty, null);
                    this.Close();
                });
            });
        }
    }
}
