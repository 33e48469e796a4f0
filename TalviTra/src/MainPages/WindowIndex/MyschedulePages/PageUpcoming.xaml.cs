/*
 * Upcoming-schedule page that takes its hosting window's DataContext. When the list lvUpcoming
 * loads, it groups the list's default collection view by each item's GroupText property.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace TalviTra.MainPages.WindowIndex.MyschedulePages
{
    /// <summary>
    /// PageUpcoming.xaml 的交互逻辑
    /// </summary>
    public partial class PageUpcoming : Page
    {
        public PageUpcoming()
        {
            this.InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.DataContext = Window.GetWindow(this).DataContext;
        }

        private void Lv_Loaded(object sender, RoutedEventArgs e)
        {
            // GetDefaultView returns the view shared by every binding to the same source
            // collection, so grouping added here affects every control that shows that collection
            // through its default view.
            var view = (CollectionView)CollectionViewSource.GetDefaultView(lvUpcoming.ItemsSource);
            // The check keeps a repeated Loaded event from adding a duplicate grouping level.
            if (view.GroupDescriptions.Count == 0)
            {
                var groupDescription = new PropertyGroupDescription("GroupText");//需要分组的属性名
                view.GroupDescriptions.Add(groupDescription);
            }
        }
    }
}
