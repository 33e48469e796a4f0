/*
 * A radio button type that defines two attached ImageSource properties, IconSource and
 * IconChecked, with static get and set accessors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalviTra
{
    class SettingRadioButton : System.Windows.Controls.RadioButton
    {
        /// <summary>
        /// Registered as attached properties, so they can be set on any DependencyObject, not only
        /// on this button; both default to null.
        /// </summary>
        public static readonly DependencyProperty IconSourceProperty =
            DependencyProperty.RegisterAttached("IconSource", typeof(ImageSource), typeof(SettingRadioButton), 
            new UIPropertyMetadata(null, OnIconChanged));
        public static readonly DependencyProperty IconCheckedProperty =
            DependencyProperty.RegisterAttached("IconChecked", typeof(ImageSource), typeof(SettingRadioButton),
            new UIPropertyMetadata(null, OnIconChanged));

        /// <summary>
        /// Static accessors follow the attached-property pattern, which lets XAML set
        /// SettingRadioButton.IconSource on an element.
        /// </summary>
        public static ImageSource GetIconSource(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(IconSourceProperty);
        }
        public static void SetIconSource(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(IconSourceProperty, value);
        }

        public static ImageSource GetIconChecked(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(IconCheckedProperty);
        }
        public static void SetIconChecked(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(IconCheckedProperty, value);
        }

        private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
