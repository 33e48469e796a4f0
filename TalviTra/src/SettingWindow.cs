/*
 * Shows a settings window whose radio-button tabs each map to one page shown in the contentPanel
 * frame. The constructor checks the starting tab, and TypeRadio_Checked reads which tab is checked
 * and shows the matching page. Each page is created on first use and cached in tabPages, so later
 * switches reuse the same instance.
 */
using NLog;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalviTra
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window
    {
        public enum PageType
        {
            PageAudio,
            PageVideo
        }

        /// <summary>
        /// One slot per tab: common, audio, video, stats, feedback, policy.
        /// </summary>
        private Page[] tabPages = new Page[6];

        public SettingWindow() : this(PageType.PageAudio)
        {
        }

        public SettingWindow(PageType startPage)
        {
            InitializeComponent();

            BorderThickness = new Thickness(1);
            BorderBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom("#DDDDDD"));

            // Only audio and video can be the starting tab; the other tabs are shown only when the
            // user checks them.
            switch (startPage)
            {
                case PageType.PageAudio:
                    tabAudio.IsChecked = true;
                    break;

                case PageType.PageVideo:
                    tabVideo.IsChecked = true;
                    break;
            }

            //forbide user navigate web page
            contentPanel.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;

            try
            {
                // Reading GalviRia.Instance here means any exception it throws is logged and
                // swallowed, so the window still opens.
                var engine = GalviRiaCLI.GalviRia.Instance;    //先了解一下情况
            }
            catch (Exception ex)
            {
                App.LogError(ex, null);
            }
        }

        private void SysClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TypeRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (tabAudio.IsChecked == true)
            {
                // The audio and video pages take this window as an argument and are re-enabled on
                // every show, unlike the pages built through ShowPage.
                if (tabPages[1] == null)
                {
                    tabPages[1] = new SettingPageAudio(this);
                }
                tabPages[1].IsEnabled = true;
                contentPanel.Content = tabPages[1];
            }
            else if (tabVideo.IsChecked == true)
            {
                if (tabPages[2] == null)
                {
                    tabPages[2] = new SettingPageVideo(this);
                }
                tabPages[2].IsEnabled = true;
                contentPanel.Content = tabPages[2];
            }
            else if (tabCommon.IsChecked == true)
            {
                ShowPage(0, () => new SettingPageCommon());
            }
            else if (tabStats.IsChecked == true)
            {
                ShowPage(3, () => new SettingPageStats());
            }
            else if (tabFeedback.IsChecked == true)
            {
                ShowPage(4, () => new SettingPageFeedback());
            }
            else if (tabPolicy.IsChecked == true)
            {
                ShowPage(5, () => new SettingPagePolicy());
            }
        }

        /// <summary>
        /// Fills the given tabPages slot with create's result on first use and then shows it. For
        /// example, the first Stats click stores a new SettingPageStats at index 3, and later
        /// clicks show that same object, keeping its state.
        /// </summary>
        private void ShowPage(int index, Func<Page> create)
        {
            if (tabPages[index] == null)
            {
                tabPages[index] = create();
            }
            contentPanel.Content = tabPages[index];
        }

    }
}
