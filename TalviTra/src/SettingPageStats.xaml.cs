/*
 * Code-behind for a settings page whose only work is loading the content declared in XAML.
 */
using Microsoft.Win32;
using GalviRiaCLI;
using System.Windows;
using System.Windows.Controls;

namespace TalviTra
{
    /// <summary>
    /// Interaction logic for SettingPageStats.xaml
    /// </summary>
    public partial class SettingPageStats : Page
    {
        public SettingPageStats()
        {
            InitializeComponent();
        }
    }
}
