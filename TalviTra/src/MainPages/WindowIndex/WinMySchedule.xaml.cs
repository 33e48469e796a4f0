/*
 * Backs a schedule window with three tab buttons, each with its own item collection and selected
 * item. These are notifying properties on the window, which is its own DataContext. The
 * constructor fills all three collections with the same sample items and registers a GoToPage
 * command that navigates the inner frame to a relative URI given as the parameter. Clicking a tab
 * button slides a highlight rectangle under it and stores the button's content in an attached
 * property on the frame. It also recolours the three buttons so that only the clicked one uses the
 * highlight brush.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

namespace TalviTra.MainPages.WindowIndex
{
    /// <summary>
    /// WinMySchedule.xaml 的交互逻辑
    /// </summary>
    public partial class WinMySchedule : Window, INotifyPropertyChanged
    {


        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Stores and notifies only on a real change, so setting a selected item to the one already
        /// selected raises no PropertyChanged.
        /// </summary>
        protected void UpdateProper<T>(ref T properValue, T newValue, [CallerMemberName] string properName = "")
        {
            if (object.Equals(properValue, newValue))
            {
                return;
            }

            properValue = newValue;

            OnPropertyChanged(properName);
        }

        //第一个按钮对应的数据源
        private ObservableCollection<ScheduleItem> upcomingItems = new ObservableCollection<ScheduleItem>();
        /// <summary>
        /// Replacing any of the three collections through its setter notifies bindings; adding to
        /// or removing from the existing instance is reported by the collection itself.
        /// </summary>
        public ObservableCollection<ScheduleItem> UpcomingItems
        {
            get { return upcomingItems; }
            set { UpdateProper(ref upcomingItems, value); }
        }
        //第二个按钮对应的数据源
        private ObservableCollection<ScheduleItem> endedItems = new ObservableCollection<ScheduleItem>();
        public ObservableCollection<ScheduleItem> EndedItems
        {
            get { return endedItems; }
            set { UpdateProper(ref endedItems, value); }
        }
        //第三个按钮对应的数据源
        private ObservableCollection<ScheduleItem> allItems = new ObservableCollection<ScheduleItem>();
        public ObservableCollection<ScheduleItem> AllItems
        {
            get { return allItems; }
            set { UpdateProper(ref allItems, value); }
        }

        //选中的项
        private ScheduleItem upcomingSelectedItem;
        public ScheduleItem UpcomingSelectedItem
        {
            get { return upcomingSelectedItem; }
            set { UpdateProper(ref upcomingSelectedItem, value); }
        }

        private ScheduleItem endedSelectedItem;
        public ScheduleItem EndedSelectedItem
        {
            get { return endedSelectedItem; }
            set { UpdateProper(ref endedSelectedItem, value); }
        }

        private ScheduleItem allSelectedItem;
        public ScheduleItem AllSelectedItem
        {
            get { return allSelectedItem; }
            set { UpdateProper(ref allSelectedItem, value); }
        }

        public WinMySchedule()
        {
            InitializeComponent();

            // The window is its own binding source for UpcomingItems, EndedItems, AllItems and
            // the selected items.
            this.DataContext = this;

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

            // The same item instances go into all three collections, so the lists share objects,
            // but adding or removing in one collection leaves the other two unchanged.
            foreach (var item in dataLst)
            {
                this.UpcomingItems.Add(item);
                this.EndedItems.Add(item);
                this.AllItems.Add(item);
            }

            #region 通过命令 绑定 相应的Page

            // ee.Parameter must be a non-null relative URI string such as a page path, since
            // ToString is called on it directly; the frame loads the page asynchronously.
            this.CommandBindings.Add(new CommandBinding(Command.IndexCommands.GoToPage,
              async (ss, ee) =>
              {
                  this.mainFrame.Navigate(new Uri(ee.Parameter.ToString(), UriKind.Relative));
              }));

            #endregion

        }

        private void Lv_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Column of the most recently clicked tab button, 0 until the first click.
        /// </summary>
        int columnIndex;
        /// <summary>
        /// Both brushes are created on the first click and reused afterwards: brush 0 marks the
        /// selected button, brush 1 the others.
        /// </summary>
        SolidColorBrush brushButtonForeground0;
        SolidColorBrush brushButtonForeground1;
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            columnIndex = (int)((sender as Button).GetValue(Grid.ColumnProperty));

            DoubleAnimation ani = new DoubleAnimation();
            // With c0 100 pixels wide, the second button (column 1) sends the rectangle to a Left
            // of 100, and the first button sends it back to 0.
            ani.To = columnIndex * this.c0.ActualWidth;
            ani.Duration = TimeSpan.FromSeconds(0.3);
            this.rect.BeginAnimation(Canvas.LeftProperty, ani);

            // The clicked button's Content is set on the frame through an attached property, so
            // anything reading that property on mainFrame sees which tab was chosen.
            this.mainFrame.SetValue(TalviTra.Resources.PropertyManager.SelectedPageProperty, (sender as Button).Content);

            // default(SolidColorBrush) is null, so this test means the brush has not been created
            // yet.
            if (brushButtonForeground0 == default(SolidColorBrush))
            {
                brushButtonForeground0 = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#1082FE")));
            }

            if(brushButtonForeground1 == default(SolidColorBrush))
            {
                brushButtonForeground1 = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#39394F")));
            }

            // Only columns 0 to 2 recolour the buttons. A button in any other column still moves
            // the rectangle and updates the frame's property, but the colours stay as they were.
            if (columnIndex == 0)
            {
                this.btnNav01.Foreground = brushButtonForeground0;
                this.btnNav02.Foreground = brushButtonForeground1;
                this.btnNav03.Foreground = brushButtonForeground1;
            }
            else if(columnIndex == 1)
            {
                this.btnNav01.Foreground = brushButtonForeground1;
                this.btnNav02.Foreground = brushButtonForeground0;
                this.btnNav03.Foreground = brushButtonForeground1;
            }
            else if (columnIndex == 2)
            {
                this.btnNav01.Foreground =  brushButtonForeground1;
                this.btnNav02.Foreground = brushButtonForeground1;
                this.btnNav03.Foreground = brushButtonForeground0;
            }
        }
    }
}
