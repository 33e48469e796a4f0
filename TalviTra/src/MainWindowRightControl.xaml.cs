using System;
using System.Windows;
using System.Windows.Controls;
using TalviTra.Resources;

namespace TalviTra
{
    /// <summary>
    /// MainWindowRightControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowRightControl : UserControl
    {
        public MainWindowRightControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Pairs this item with the first other Control in the parent ListBox and copies each one's
        /// IsExpanded into the other's AnotherIsExpanded. A sender that is not a ListBoxItem
        /// throws.
        /// </summary>
        private void ListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is ListBoxItem))
            {
                throw new Exception("ListBoxItemAnotherIsExpandedConverter:the value is not ListBoxItem");
            }
            ListBoxItem item = sender as ListBoxItem;

            var li = item.GetVisualAncestor<ListBox>();
            FrameworkElement item1 = null;
            foreach (var vvv in li.Items)
            {
                // The entry held as this item's DataContext is skipped, so an item never pairs
                // with itself.
                if (typeof(Control).IsAssignableFrom(vvv.GetType()) && (object)(Control)vvv != item.DataContext)
                {
                    item1 = (Control)vvv;
                    break;
                }
            }
            if (item1 != null)
            {
                var recore = item1.GetVisualAncestor<ListBoxItem>();
                item.SetValue(PropertyManager.AnotherIsExpandedProperty, recore.GetValue(PropertyManager.IsExpandedProperty));
                recore.SetValue(PropertyManager.AnotherIsExpandedProperty, item.GetValue(PropertyManager.IsExpandedProperty));
            }
            else
            {
                // With no partner, the value is cleared to null.
                item.SetValue(PropertyManager.AnotherIsExpandedProperty, null);
            }
            this.UpdateLayout();
        }
        private void Storyboard_Completed(object sender, EventArgs e)
        {
        }

        private void Part_Min_Click(object sender, RoutedEventArgs e)
        {
            // Only a ListBoxItem passed as CommandParameter is toggled; anything else is ignored.
            ListBoxItem li = (sender as Button).CommandParameter as ListBoxItem;
            if (li == null)
            {
                return;
            }
            // An unset IsExpanded counts as expanded, so the first click sets it to false.
            li.SetValue(PropertyManager.IsExpandedProperty, !(((bool?)li.GetValue(PropertyManager.IsExpandedProperty)) ?? true));
        }

    }


}
