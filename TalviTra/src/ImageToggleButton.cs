/*
 * Defines a ToggleButton subclass with four attached properties that pair an icon and a text for
 * the normal state with an icon and a text for the checked state. Because they are attached, they
 * can be set on any DependencyObject. The class itself neither reads them nor reacts to IsChecked,
 * so switching between the pairs is left to whatever binds to them.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace TalviTra
{

    /// <summary>
    /// 正常/选中 状态做监听和切换
    /// </summary>
    public class ImageToggleButton : ToggleButton
    {
        /// <summary>
        /// The owner is ImageToggleButton, so this is a different property from ImageButton's
        /// IconNormal despite the same name, and setting one does not affect the other.
        /// </summary>
        public static readonly DependencyProperty IconNormalProperty = DependencyProperty.RegisterAttached(
            "IconNormal", typeof(ImageSource), typeof(ImageToggleButton), new UIPropertyMetadata());

        public static ImageSource GetIconNormal(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(IconNormalProperty);
        }

        public static void SetIconNormal(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(IconNormalProperty, value);
        }


        /// <summary>
        /// Null until set, as no default value is supplied.
        /// </summary>
        public static readonly DependencyProperty IconCheckedProperty = DependencyProperty.RegisterAttached(
           "IconChecked", typeof(ImageSource), typeof(ImageToggleButton), new UIPropertyMetadata());

        public static ImageSource GetIconChecked(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(IconCheckedProperty);
        }

        public static void SetIconChecked(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(IconCheckedProperty, value);
        }


        /// <summary>
        /// Defaults to an empty string; like the icon properties, it is only stored here and never
        /// read.
        /// </summary>
        public static readonly DependencyProperty TextNormalProperty = DependencyProperty.RegisterAttached(
            "TextNormal", typeof(string), typeof(ImageToggleButton), new UIPropertyMetadata(""));

        public static string GetTextNormal(DependencyObject obj)
        {
            return (string)obj.GetValue(TextNormalProperty);
        }

        public static void SetTextNormal(DependencyObject obj, string value)
        {
            obj.SetValue(TextNormalProperty, value);
        }



        /// <summary>
        /// Also defaults to an empty string; it is separate from TextNormal, so both can hold
        /// different text at once.
        /// </summary>
        public static readonly DependencyProperty TextCheckedProperty = DependencyProperty.RegisterAttached(
            "TextChecked", typeof(string), typeof(ImageToggleButton), new UIPropertyMetadata(""));

        public static string GetTextChecked(DependencyObject obj)
        {
            return (string)obj.GetValue(TextCheckedProperty);
        }

        public static void SetTextChecked(DependencyObject obj, string value)
        {
            obj.SetValue(TextCheckedProperty, value);
        }

    }
}
