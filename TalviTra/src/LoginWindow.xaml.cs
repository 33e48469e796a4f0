using System.Windows;
using TalviTra.MainPages;
using TalviTra.ViewModel;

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

        /// <summary>
        /// The home window; its join dialog joins through this window's join page, so both share
        /// the page's room view model.
        /// </summary>
        private void Home_Click(object sender, RoutedEventArgs e)
        {
            var app = Application.Current as App;
            app.mainPagesContainer = new MainPagesContainer { DataContext = new PermisViewModel { RoomInfo = (loginFrame.Content as FrameworkElement).DataContext as RoomInfoViewModel } };
            app.mainPagesContainer.Show();
        }

        /// <summary>
        /// The account window: signing in there leads to its own join page and the main window it
        /// shows.
        /// </summary>
        private void Account_Click(object sender, RoutedEventArgs e)
        {
            var app = Application.Current as App;
            app.mainwindow = app.mainwindow ?? new MainWindow();
            app.indexWindow = new Index { DataContext = new PermisViewModel() };
            app.indexWindow.Show();
        }
    }
}
