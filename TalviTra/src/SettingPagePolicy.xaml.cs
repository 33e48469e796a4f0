/*
 * Fills the page's text block once, in the constructor, with a text file embedded in the assembly.
 */
using System;
using System.IO;
using Microsoft.Win32;
using GalviRiaCLI;
using System.Windows;
using System.Windows.Controls;

namespace TalviTra
{
    /// <summary>
    /// Interaction logic for SettingPagePolicy.xaml
    /// </summary>
    public partial class SettingPagePolicy : Page
    {
        string policyString = "";
        public SettingPagePolicy()
        {
            InitializeComponent();
            // The name must match the embedded resource exactly; if no resource is found, the
            // stream is null and the reader constructor throws.
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            string resourceName = "TalviTra.Resources.privatePolicy.txt";
            using (Stream stream = asm.GetManifestResourceStream(resourceName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    String result = reader.ReadToEnd();
                    this.textPolicy.Text = result;
                }
            }
        }
    }
}
