/*
 * Page with no logic beyond loading its XAML-defined content.
 */
using System.Windows.Controls;

namespace TalviTra.IndexPages
{
    /// <summary>
    /// PageSuccess.xaml 的交互逻辑
    /// </summary>
    public partial class PageSuccess : Page
    {
        public PageSuccess()
        {
            this.InitializeComponent();
        }
    }
}
