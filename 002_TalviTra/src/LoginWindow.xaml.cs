using System.Windows;

namespace TalviTra
{
    /// <summary>
    /// The join dialog that the program starts with: it hosts LoginPageJoin, which answers true
    /// once the room is joined.
    /// </summary>
    public partial class LoginWindow : Window
    {
        public bool IsClosed { get; private set; }

        public LoginWindow()
        {
            InitializeComponent();
            Closed += (s, e) => IsClosed = true;
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            new SettingWindow { Owner = this }.ShowDialog();
        }
    }
}
