/*
 * Window that only loads its XAML layout; MainPagesContainer.ShowDialog fills its contentControl,
 * sizes it, titles it and owns it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace TalviTra.MainPages
{
    /// <summary>
    /// DialogWindow
    /// </summary>
    public partial class DialogWindow : System.Windows.Window
    {
        public DialogWindow()
        {
            InitializeComponent();
        }
    }
}
