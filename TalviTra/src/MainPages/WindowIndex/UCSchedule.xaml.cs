/*
 * Code-behind for a schedule control that only loads its XAML; the text-changed handler is empty,
 * so typing in that box runs no code here.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviTra.MainPages.WindowIndex
{
    /// <summary>
    /// UCSchedule.xaml 的交互逻辑
    /// </summary>
    public partial class UCSchedule : UserControl
    {
        public UCSchedule()
        {
            InitializeComponent();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
