/*
 * Start page whose button sends the user to the login page by asking the page's navigation host to
 * navigate to the relative Login.xaml URI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace TalviTra.IndexPages
{
    /// <summary>
    /// Default.xaml 的交互逻辑
    /// </summary>
    public partial class Default : Page
    {
        public Default()
        {
            this.InitializeComponent();
        }
       
        /// <summary>
        /// 点击开启
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            NavigationService ns = NavigationService.GetNavigationService(this);
            // GetNavigationService returns null when the page is not hosted in a navigation
            // container, and in that case the click does nothing.
            if (ns != null)
            { ns.Navigate(new Uri("/IndexPages/Login.xaml", UriKind.Relative)); ; }
                
        }

    }

}
