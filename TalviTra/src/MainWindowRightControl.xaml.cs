/*
 * Code-behind for a user control whose list items each learn the expanded state of another item in
 * the same ListBox. When an item loads, it pairs with the first other Control among the ListBox
 * items and swaps expanded states with it; a button click flips an item's IsExpanded.
 */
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
        private void ListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is ListBoxItem))
            {
                throw new Exception("ListBoxItemAnotherIsExpandedConverter:the value is not ListBoxItem");
            }
            ListBoxItem item = sender as ListBoxItem;

            var listBox = item.GetVisualAncestor<ListBox>();
            FrameworkElement partner = null;
            foreach (var entry in listBox.Items)
            {
                // Only entries that are Controls count, and the item's own DataContext is skipped
                // by reference, so the first other Control becomes the partner.
                if (typeof(Control).IsAssignableFrom(entry.GetType()) && entry != item.DataContext)
                {
                    partner = (Control)entry;
                    break;
                }
            }
            if (partner != null)
            {
                var partnerItem = partner.GetVisualAncestor<ListBoxItem>();
                // These are one-time copies, not bindings: each item gets the other's current
                // IsExpanded value.
                item.SetValue(PropertyManager.AnotherIsExpandedProperty, partnerItem.GetValue(PropertyManager.IsExpandedProperty));
                partnerItem.SetValue(PropertyManager.AnotherIsExpandedProperty, item.GetValue(PropertyManager.IsExpandedProperty));

            }
            else
            {
                // With no partner in the list, the value is cleared to null.
                item.SetValue(PropertyManager.AnotherIsExpandedProperty, null);
            }
            this.UpdateLayout();
        }
        private void Storyboard_Completed(object sender, EventArgs e)
        {
        }

        private void Part_Min_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem li = (sender as Button).CommandParameter as ListBoxItem;
            if (li == null)
            {
                return;
            }
            // An unset value counts as true, so the first click sets it to false; after that, true
            // becomes false and false becomes true.
            li.SetValue(PropertyManager.IsExpandedProperty, !(((bool?)li.GetValue(PropertyManager.IsExpandedProperty)) ?? true));
        }

    }


}
