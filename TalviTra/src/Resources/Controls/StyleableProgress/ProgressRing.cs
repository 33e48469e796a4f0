using System.Windows;
using System.Windows.Controls;

namespace TalviTra.Resources.Controls.StyleableProgress
{
    /// <summary>
    /// A busy spinner; it turns while IsActive is true. Its look is the ProgressRing style in
    /// Resources/ControlsResource.xaml.
    /// </summary>
    public class ProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing), new PropertyMetadata(true));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }
}
