/*
 * Defines a Button subclass that also registers three attached properties: a normal icon, a
 * mouse-over icon and a normal text. Because they are registered as attached, any DependencyObject
 * can carry them, not only an ImageButton. Nothing in this class reads them, so their effect
 * depends on whatever style or template binds to them.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace TalviTra
{
    /// <summary>
    /// 自定义button
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// No default value is supplied, so the icon is null until it is set.
        /// </summary>
        public static readonly DependencyProperty IconNormalProperty = DependencyProperty.RegisterAttached(
            "IconNormal", typeof(ImageSource), typeof(ImageButton), new UIPropertyMetadata());

        public static ImageSource GetIconNormal(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(IconNormalProperty);
        }

        public static void SetIconNormal(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(IconNormalProperty, value);
        }


        /// <summary>
        /// Also null until set; the class does nothing to switch between this icon and IconNormal.
        /// </summary>
        public static readonly DependencyProperty IconMouseOverProperty = DependencyProperty.RegisterAttached(
           "IconMouseOver", typeof(ImageSource), typeof(ImageButton), new UIPropertyMetadata());

        public static ImageSource GetIconMouseOver(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(IconMouseOverProperty);
        }

        public static void SetIconMouseOver(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(IconMouseOverProperty, value);
        }
        /// <summary>
        /// Defaults to an empty string rather than null, so bindings to it get text even when it is
        /// unset.
        /// </summary>
        public static readonly DependencyProperty TextNormalProperty = DependencyProperty.RegisterAttached(
            "TextNormal", typeof(string), typeof(ImageButton), new UIPropertyMetadata(""));

        public static string GetTextNormal(DependencyObject obj)
        {
            return (string)obj.GetValue(TextNormalProperty);
        }

        public static void SetTextNormal(DependencyObject obj, string value)
        {
            obj.SetValue(TextNormalProperty, value);
        }
    }
}
