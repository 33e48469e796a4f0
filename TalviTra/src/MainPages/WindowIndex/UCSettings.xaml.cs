/*
 * Code-behind for a settings control that only loads its XAML layout and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviTra.MainPages.WindowIndex
{
    /// <summary>
    /// UCSettings.xaml 的交互逻辑
    /// </summary>
    public partial class UCSettings : UserControl
    {
        public UCSettings()
        {
            InitializeComponent();
        }
    }
}
