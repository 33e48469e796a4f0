/*
 * Code-behind for a settings page that does nothing beyond loading its XAML-defined layout.
 */
using Microsoft.Win32;
using GalviRiaCLI;
using System.Windows;
using System.Windows.Controls;

namespace TalviTra
{
    /// <summary>
    /// Interaction logic for SettingPageFeedback.xaml
    /// </summary>
    public partial class SettingPageFeedback : Page
    {
        public SettingPageFeedback()
        {
            InitializeComponent();
        }
    }
}
