/*
 * Schedule list page that takes its hosting window's DataContext. When the list lvAll loads, it
 * groups the list's default collection view by each item's GroupText property.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace TalviTra.MainPages.WindowIndex.MyschedulePages
{
    /// <summary>
    /// PageAll.xaml 的交互逻辑
    /// </summary>
    public partial class PageAll : Page
    {
        public PageAll()
        {
            this.InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // GetWindow returns null if the page is not yet inside a window, so this line relies
            // on the page being hosted by the time its template is applied.
            this.DataContext = Window.GetWindow(this).DataContext;
        }

        private void Lv_Loaded(object sender, RoutedEventArgs e)
        {
            var view = (CollectionView)CollectionViewSource.GetDefaultView(lvAll.ItemsSource);
            // The Count check stops repeated Loaded events from adding a second, nested grouping
            // level.
            if (view.GroupDescriptions.Count == 0)
            {
                var groupDescription = new PropertyGroupDescription("GroupText");//需要分组的属性名
                view.GroupDescriptions.Add(groupDescription);
            }
        }
    }
}
