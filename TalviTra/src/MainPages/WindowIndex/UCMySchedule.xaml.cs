/*
 * Shows a grouped list of schedule items bound to the control's own Meetings collection, and
 * slides a highlight rectangle under whichever tab button was clicked. The constructor makes the
 * control its own DataContext and fills Meetings with sample items. When the list view loads, its
 * default collection view is grouped by each item's GroupText. UpdateProper is the shared setter
 * helper: it stores a new value and raises PropertyChanged only when the value differs, so
 * bindings refresh only on a real change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;

namespace TalviTra.MainPages.WindowIndex
{
    /// <summary>
    /// UCMySchedule.xaml 的交互逻辑
    /// </summary>
    public partial class UCMySchedule : UserControl ,INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so property setters can call this
        /// without passing one.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected void UpdateProper<T>(ref T properValue, T newValue, [CallerMemberName]string properName = "")
        {
            // object.Equals copes with null on either side. For a type with no Equals override it
            // compares references, so assigning a different collection instance raises the event
            // even when the contents match.
            if (object.Equals(properValue, newValue))
            {
                return;
            }

            properValue = newValue;

            OnPropertyChanged(properName);
        }

        /// <summary>
        /// Items added to this collection appear in the bound list as they are added; replacing the
        /// whole collection goes through the setter, which notifies the bindings.
        /// </summary>
        private ObservableCollection<ScheduleItem> meetings = new ObservableCollection<ScheduleItem>();
        public ObservableCollection<ScheduleItem> Meetings
        {
            get { return meetings; }
            set { UpdateProper(ref meetings, value); }
        }

        public UCMySchedule()
        {
            InitializeComponent();

            // The control is its own binding source, so XAML paths such as Meetings resolve
            // against this class.
            this.DataContext = this;


            // Sample items: several share the same times, and all share one room id.
            var dataLst = new List<ScheduleItem> {
            new ScheduleItem(){
                RoomName=$"示例会议1", StartTime=DateTime.Parse("2019-10-11 15:30:30"), EndTime=DateTime.Parse("2019-10-11 16:30:30"),
                RoomID="5566"
            },
             new ScheduleItem(){
                RoomName="示例会议2", StartTime=DateTime.Parse("2019-10-11 15:30:30"), EndTime=DateTime.Parse("2019-10-11 16:30:30"),
                RoomID="5566"
            },
             new ScheduleItem(){
                RoomName="示例会议3", StartTime=DateTime.Parse("2019-10-11 15:30:30"), EndTime=DateTime.Parse("2019-10-11 16:30:30"),
                RoomID="5566"
            },
              new ScheduleItem(){
                RoomName="示例会议4", StartTime=DateTime.Parse("2019-12-11 15:30:30"), EndTime=DateTime.Parse("2019-12-11 16:30:30"),
                RoomID="5566"
            },
                new ScheduleItem(){
                RoomName="示例会议5", StartTime=DateTime.Parse("2019-12-11 15:30:30"), EndTime=DateTime.Parse("2019-12-11 16:30:30"),
                RoomID="5566"
            },
                  new ScheduleItem(){
                RoomName="示例会议6", StartTime=DateTime.Parse("2019-12-11 15:30:30"), EndTime=DateTime.Parse("2019-12-11 16:30:30"),
                RoomID="5566"
            },
                   new ScheduleItem(){
                RoomName="示例会议7", StartTime=DateTime.Parse("2019-10-11 15:30:30"), EndTime=DateTime.Parse("2019-10-11 16:30:30"),
                RoomID="5566"
            },
                    new ScheduleItem(){
                RoomName="示例会议8", StartTime=DateTime.Parse("2019-06-11 15:30:30"), EndTime=DateTime.Parse("2019-06-11 16:30:30"),
                RoomID="5566"
            },
                    new ScheduleItem(){
                RoomName="示例会议9", StartTime=DateTime.Parse("2019-10-11 15:30:30"), EndTime=DateTime.Parse("2019-10-11 16:30:30"),
                RoomID="5566"
            },
         };

            dataLst.OrderBy(x => x.GroupText).ToList();

            // Each Add raises a collection change, so the bound list picks up every item as it is
            // added.
            foreach (var item in dataLst)
            {
                this.Meetings.Add(item);
            }
        }

        /// <summary>
        /// GetDefaultView returns the view shared by every control bound to this same collection,
        /// so the GroupText grouping shows in all of them.
        /// </summary>
        private void Lv_Loaded(object sender, RoutedEventArgs e)
        {
            //添加分组
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(Lv.ItemsSource);
            PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupText");
            // Loaded again after an unload, the view is already grouped.
            if (view.GroupDescriptions.Count == 0)
                view.GroupDescriptions.Add(groupDescription);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Grid.Column selects the tab; sender must be a Button, or the
            // cast yields null and reading the value throws.
            var colIdx = (int)((sender as Button).GetValue(Grid.ColumnProperty));


            DoubleAnimation ani = new DoubleAnimation();
            // The target left offset is the column index times the width of column c0. With c0 120
            // pixels wide, the third button (column 2) moves the rectangle to 240, which matches
            // only while the columns are equal in width.
            ani.To = colIdx * this.c0.ActualWidth;
            ani.Duration = TimeSpan.FromSeconds(0.3);
            // BeginAnimation replaces any running animation on Canvas.Left, and with no From set,
            // a quick second click starts from wherever the rectangle currently is.
            this.rect.BeginAnimation(Canvas.LeftProperty, ani);
        }
    }
}
