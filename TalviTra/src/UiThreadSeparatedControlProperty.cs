/*
 * Declares a static holder of attached properties that keep view state on any DependencyObject.
 * They cover the visibility of a function panel canvas, a nickname panel and a logo-and-loading
 * area, two progress bar type strings, and an image frame width and height. Each registration is
 * paired with a static Get and Set accessor, the pattern WPF expects for attached properties used
 * from XAML. Reads and writes go through GetValue and SetValue, which require the caller to be on
 * the thread that owns the object.
 */
using System.Windows;
using System.Windows.Threading;

namespace TalviTra
{
    public static class UiThreadSeparatedControlProperty
    {
        /// <summary>
        /// Starts as Collapsed, so the panel is hidden and takes no layout space until something
        /// sets it to Visible.
        /// </summary>
        public static readonly DependencyProperty FunctionPanel_canvase_VisibilityProperty =
        DependencyProperty.RegisterAttached("FunctionPanel_canvase_Visibility",
        typeof(Visibility),
        typeof(UiThreadSeparatedControlProperty),
        new PropertyMetadata(Visibility.Collapsed));
        public static Visibility GetFunctionPanel_canvase_Visibility(DependencyObject obj)
        {
            // The cast holds because the property only accepts Visibility values, and an unset
            // object returns the Collapsed default.
            return (Visibility)obj.GetValue(FunctionPanel_canvase_VisibilityProperty);
        }
        public static void SetFunctionPanel_canvase_Visibility(DependencyObject obj, Visibility value)
        {
            obj.SetValue(FunctionPanel_canvase_VisibilityProperty, value);
        }

        /// <summary>
        /// Also starts as Collapsed, like the function panel.
        /// </summary>
        public static readonly DependencyProperty NickNamePanel_VisibilityProperty =
        DependencyProperty.RegisterAttached("NickNamePanel_Visibility",
        typeof(Visibility),
        typeof(UiThreadSeparatedControlProperty),
        new PropertyMetadata(Visibility.Collapsed));
        public static Visibility GetNickNamePanel_Visibility(DependencyObject obj)
        {
            return (Visibility)obj.GetValue(NickNamePanel_VisibilityProperty);
        }

        public static void SetNickNamePanel_Visibility(DependencyObject obj, Visibility value)
        {
            obj.SetValue(NickNamePanel_VisibilityProperty, value);
        }


        /// <summary>
        /// Unlike the two panels above, this one starts as Visible, so the logo and loading area
        /// shows before any value is set.
        /// </summary>
        public static readonly DependencyProperty LogoAndLoading_VisibilityProperty =
       DependencyProperty.RegisterAttached("LogoAndLoading_Visibility",
       typeof(Visibility),
       typeof(UiThreadSeparatedControlProperty),
       new PropertyMetadata(Visibility.Visible));

        public static Visibility GetLogoAndLoading_Visibility(DependencyObject obj)
        {
            return (Visibility)obj.GetValue(LogoAndLoading_VisibilityProperty);
        }

        public static void SetLogoAndLoading_Visibility(DependencyObject obj, Visibility value)
        {
            obj.SetValue(LogoAndLoading_VisibilityProperty, value);
        }

        /// <summary>
        /// Starts as the string PTypeInput. Any string is accepted, since no validation callback is
        /// registered.
        /// </summary>
        public static readonly DependencyProperty ProgresBarTypeProperty =
       DependencyProperty.RegisterAttached("ProgresBarType",
       typeof(string),
       typeof(UiThreadSeparatedControlProperty),
       new PropertyMetadata("PTypeInput"));

        public static string GetProgresBarType(DependencyObject obj)
        {
            return (string)obj.GetValue(ProgresBarTypeProperty);
        }

        public static void SetProgresBarType(DependencyObject obj, string value)
        {
            obj.SetValue(ProgresBarTypeProperty, value);
        }



        /// <summary>
        /// Has the same default as ProgresBarType but is a separate property, so setting one leaves
        /// the other unchanged.
        /// </summary>
        public static readonly DependencyProperty ProgresBarSelectedTypeProperty =
       DependencyProperty.RegisterAttached("ProgresBarSelectedType",
       typeof(string),
       typeof(UiThreadSeparatedControlProperty),
       new PropertyMetadata("PTypeInput"));


        public static string GetProgresBarSelectedType(DependencyObject obj)
        {
            return (string)obj.GetValue(ProgresBarSelectedTypeProperty);
        }

        public static void SetProgresBarSelectedType(DependencyObject obj, string value)
        {
            obj.SetValue(ProgresBarSelectedTypeProperty, value);
        }

        /// <summary>
        /// The default is cast to double because WPF requires the default value to match the
        /// registered type exactly; a plain int 0 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty ImageFrameWidthProperty =
        DependencyProperty.RegisterAttached("ImageFrameWidth",
        typeof(double),
        typeof(UiThreadSeparatedControlProperty),
        new PropertyMetadata((double)0));


        public static double GetImageFrameWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(ImageFrameWidthProperty);
        }

        public static void SetImageFrameWidth(DependencyObject obj, double value)
        {
            obj.SetValue(ImageFrameWidthProperty, value);
        }


        /// <summary>
        /// Uses the same zero default and double cast as ImageFrameWidth. No coercion keeps either
        /// value non-negative.
        /// </summary>
        public static readonly DependencyProperty ImageFrameHeightProperty =
       DependencyProperty.RegisterAttached("ImageFrameHeight",
       typeof(double),
       typeof(UiThreadSeparatedControlProperty),
       new PropertyMetadata((double)0));


        public static double GetImageFrameHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(ImageFrameHeightProperty);
        }

        public static void SetImageFrameHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ImageFrameHeightProperty, value);
        }




    }


}
