/*
 * Ended-schedule page that shares its hosting window's DataContext. Unlike PageAll and
 * PageUpcoming, its list Loaded handler adds no grouping.
 */
using System.Windows.Controls;
using System.Windows;

namespace TalviTra.MainPages.WindowIndex.MyschedulePages
{
    /// <summary>
    /// PageEnded.xaml 的交互逻辑
    /// </summary>
    public partial class PageEnded : Page
    {
        public PageEnded()
        {
            this.InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // This relies on the page already being inside a window, since GetWindow returns null
            // otherwise.
            this.DataContext = Window.GetWindow(this).DataContext;
        }

        private void Lv_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
