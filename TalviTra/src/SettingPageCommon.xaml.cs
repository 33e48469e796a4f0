/*
 * Code-behind for a settings page whose constructor only loads the content declared in its XAML.
 */
using Microsoft.Win32;
using GalviRiaCLI;
using System.Windows;
using System.Windows.Controls;

namespace TalviTra
{
    /// <summary>
    /// Interaction logic for SettingPageCommon.xaml
    /// </summary>
    public partial class SettingPageCommon : Page
    {
        public SettingPageCommon()
        {
            InitializeComponent();
        }
    }
}
