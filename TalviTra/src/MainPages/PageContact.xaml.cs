/*
 * Contacts page that is its own binding source for two lists: Contacts, grouped by each entry's
 * FirstChar, and NewFriendData. The constructor fills both with fixed sample entries and sorts the
 * contacts by FirstChar. When each list loads, its border's height is bound through
 * MultiplyConverter to the list's desired height and the border's Tag. The context-menu and
 * selection handlers reuse one menu resource. They also mark the list used last by setting the
 * Watermark attached property to "1" on it and "0" on the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TalviTra.Resources.Converter;

namespace TalviTra.MainPages
{
    /// <summary>
    /// Contact entry whose FirstChar is computed once from Name by SideUserList.GetCodeChar and
    /// then cached.
    /// </summary>
    public class UserModel {
        private char firstChar;
        

        public String Name { get; set; }
        public Int32 Age { get; set; }
        public String Email { get; set; }

        public Char FirstChar {
            get {

                // '\0' marks "not computed yet". If GetCodeChar returns '\0', it runs again on
                // every read, and a Name changed after the first read doesn't change FirstChar.
                if (firstChar.Equals('\0'))
                {
                    firstChar = SideUserList.GetCodeChar(Name);
                }

                return firstChar;
            }
        }
    }
    /// <summary>
    /// PageContact.xaml 的交互逻辑
    /// </summary>
    public partial class PageContact : Page, INotifyPropertyChanged
    {
        private double Border_NewMember_ActualHeight;
        /// <summary>
        /// Backing fields are created here so that the constructor can add items through the
        /// getters before any setter runs.
        /// </summary>
        private ObservableCollection<UserModel> contacts = new ObservableCollection<UserModel>();
        private ObservableCollection<UserModel> newFriendData = new ObservableCollection<UserModel>();

        public PageContact()
	    {
		    InitializeComponent();

            // The page is its own binding source for Contacts and NewFriendData.
            base.DataContext = this;
            List<UserModel> model = new List<UserModel> {
               new UserModel{ Name="aTom Reed", Age=33, Email="t.reed@mail.example" },
               new UserModel{ Name="bLee Hart", Age=22, Email="l.hart@mail.example" },
               new UserModel{ Name="cMax Cole", Age=35, Email="m.cole@mail.example" },
               new UserModel{ Name="AKim Lowe", Age=33, Email="k.lowe@mail.example" },
               new UserModel{ Name="BSam Ford", Age=39, Email="s.ford@mail.example" },
               new UserModel{ Name="CJoe Dunn", Age=43, Email="j.dunn@mail.example" },
               new UserModel{ Name="Hugo Grant", Age=25, Email="h.grant@mail.example" },
               new UserModel{ Name="Jack Moss", Age=32, Email="j.moss@mail.example" },
               new UserModel{ Name="Gary Wells", Age=41, Email="g.wells@mail.example" }
            };

            // OrderBy is stable, so entries with the same FirstChar keep their listed order. The
            // sort also fixes the group order Lv_Loaded gets, because the view creates groups in
            // the order it meets items.
            model = model.OrderBy(x=> x.FirstChar).ToList();
                
            foreach (var contact in model)
            {
                // Items go into the existing collection, so no PropertyChanged for Contacts is
                // raised; the collection's own change events update the bound list.
                Contacts.Add(contact);
            }

            NewFriendData.Add(new UserModel { Name = "AAA", Age = 33, Email = "t.reed@mail.example" });

            NewFriendData.Add(new UserModel { Name = "bbb", Age = 33, Email = "t.reed@mail.example" });

            NewFriendData.Add(new UserModel { Name = "王王", Age = 33, Email = "t.reed@mail.example" });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a setter can call this without
        /// passing one.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            this.PropertyChanged?.Invoke(
               this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Uses Object.Equals, which for these collections compares references: assigning the same
        /// instance raises nothing. Any other value is stored, then announced under the setter's
        /// name.
        /// </summary>
        protected void UpdateProper<T>(ref T properValue, T newValue, [CallerMemberName]string properName = "")
        {
            if (Object.Equals(properValue, newValue))
            {
                return;
            }
            properValue = newValue;
            OnPropertyChanged(properName);
        }

        public ObservableCollection<UserModel> Contacts
        {
            get
            {
                return contacts;
            }
            set
            {
                UpdateProper(ref contacts, value);
            }
        }

        public ObservableCollection<UserModel> NewFriendData
        {
            get { return newFriendData; }
            set
            {
                UpdateProper(ref newFriendData, value);
            }
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void ToggleBtn01_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void ListboxNewFriends_Loaded(object sender, RoutedEventArgs e)
        {
            // Border_NewMember's height comes from listboxNewFriends's desired height and the border's
            // Tag, combined by MultiplyConverter.
            MultiBinding mb = new MultiBinding();

            // The first value is DesiredSize.Height of the element named listboxNewFriends, and
            // the second is Border_NewMember's Tag, passed to the converter in that order.
            Binding heightBinding = new Binding("DesiredSize.Height");
            heightBinding.ElementName = "listboxNewFriends";

            Binding tagBinding = new Binding("Tag");
           tagBinding.Source = this.Border_NewMember;

            mb.Bindings.Add(heightBinding);
            mb.Bindings.Add(tagBinding);

            mb.Converter = new MultiplyConverter();
            
            // SetBinding replaces any earlier binding on Height, so another Loaded just rebuilds
            // the same binding.
            this.Border_NewMember.SetBinding(FrameworkElement.HeightProperty, mb);


        }

        /// <summary>
        /// Groups the contacts list by first character and binds Border_Contacts' height to Lv in
        /// the same way as the new-friends list.
        /// </summary>
        private void Lv_Loaded(object sender, RoutedEventArgs e)
        {
            ListView lv = sender as ListView;

             // Grouping is applied to the collection's default view, so every control that shows
             // Contacts through its default view is grouped the same way.
             CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lv.ItemsSource);
            

            // Groups by UserModel.FirstChar. No sort is added to the view, so the constructor's
            // ordering decides the group order.
            PropertyGroupDescription groupDescription = new PropertyGroupDescription("FirstChar");
            view.GroupDescriptions.Add(groupDescription);

            // Same height binding as in ListboxNewFriends_Loaded, for Lv and Border_Contacts.
            MultiBinding mb = new MultiBinding();

            Binding heightBinding = new Binding("DesiredSize.Height");
            heightBinding.ElementName = "Lv";

            Binding tagBinding = new Binding("Tag");
            tagBinding.Source = this.Border_Contacts;

            mb.Bindings.Add(heightBinding);
            mb.Bindings.Add(tagBinding);

            mb.Converter = new MultiplyConverter();

            this.Border_Contacts.SetBinding(FrameworkElement.HeightProperty, mb);
        }

        /// <summary>
        /// Handled stops the default menu from opening, and one shared menu from MainGrid's
        /// resources is used for every item.
        /// </summary>
        private void ListBoxItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            
            
            e.Handled = true;

            var cm = this.MainGrid.Resources["btnContextMenu"] as ContextMenu;

            var frameworkElement = sender as FrameworkElement;
            // Giving the menu the item's DataContext makes its bindings act on the entry that was
            // right-clicked.
            cm.DataContext = frameworkElement.DataContext;
            cm.PlacementTarget = frameworkElement;
            cm.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;

            // The menu is attached to this item only while open; ListBoxItem_ContextMenuClosing
            // detaches it again.
            frameworkElement.ContextMenu = cm;
            frameworkElement.ContextMenu.IsOpen = true;


            // A ListViewItem belongs to Lv, so Lv is marked "1" and listboxNewFriends "0", as
            // Lv_SelectionChanged does.
            if (sender is ListViewItem) {
                this.Lv.SetValue(TalviTra.Resources.PropertyManager.WatermarkProperty, "1");
                this.listboxNewFriends.SetValue(TalviTra.Resources.PropertyManager.WatermarkProperty, "0");
            }
            else
            {
                this.Lv.SetValue(TalviTra.Resources.PropertyManager.WatermarkProperty, "0");
                this.listboxNewFriends.SetValue(TalviTra.Resources.PropertyManager.WatermarkProperty, "1");
            }

        }

        /// <summary>
        /// Closes and detaches the shared menu; the next opening attaches it to whichever item is
        /// clicked.
        /// </summary>
        private void ListBoxItem_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
           e.Handled = true;

           var frameworkElement = sender as FrameworkElement;
             frameworkElement.ContextMenu.IsOpen = false;
           frameworkElement.ContextMenu = null;
        }

        private void Lv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A ListView sender marks Lv with "1". Any other sender marks listboxNewFriends.
            if (sender is ListView)
            {
                this.Lv.SetValue(TalviTra.Resources.PropertyManager.WatermarkProperty, "1");
                this.listboxNewFriends.SetValue(TalviTra.Resources.PropertyManager.WatermarkProperty, "0");
            }
            else
            {
                this.Lv.SetValue(TalviTra.Resources.PropertyManager.WatermarkProperty, "0");
                this.listboxNewFriends.SetValue(TalviTra.Resources.PropertyManager.WatermarkProperty, "1");
            }
        }
	}

   
}
