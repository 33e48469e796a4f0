/*
 * Registers attached properties that XAML styles and templates can read on buttons, text boxes,
 * list box items and windows. Most are plain storage with a Get/Set pair and a default value; only
 * ClickAttatchment, IsExpanded and DefaultForeground have change callbacks. A ClickAttatchment
 * change on a Button hooks a Click handler that animates TimeElapsed from 60 down to 0 and holds
 * IsTimeElapsedProcessing true for 60 seconds. An IsExpanded change on a ListBoxItem copies the
 * value into a sibling item's AnotherIsExpanded. A DefaultForeground change on a text box swaps
 * its Foreground until the text changes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using TalviTra.Resources.Controls.StyleableWindow;

namespace TalviTra.Resources
{
    public static class PropertyManager
    {
        /// <summary>
        /// Defaults to a radius of 0 on every corner. Nothing in this class reacts to changes; it
        /// is only a value for bindings to read.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius",typeof(CornerRadius),typeof(PropertyManager),new PropertyMetadata(new CornerRadius(0)));
        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(CornerRadiusProperty, value);
        }

        //声明一个鼠标单击事件的附加属性
        public static readonly DependencyProperty ClickAttatchmentProperty =
            DependencyProperty.RegisterAttached("ClickAttatchment", typeof(bool), typeof(PropertyManager),
                new PropertyMetadata(true, onClickAttatchmentChanged));

        public static bool GetClickAttatchment(DependencyObject obj)
        {
            return (bool) obj.GetValue(ClickAttatchmentProperty);
        }

        public static void SetClickAttatchment(DependencyObject obj, bool value)
        {
            obj.SetValue(ClickAttatchmentProperty, value);
        }

        // 为button的click事件添加默认功能：获得验证码后倒计时，60秒之后恢复button状态
        private static void onClickAttatchmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback does not read e.NewValue, so any change on a Button attaches the Click
            // handler, whether the new value is true or false. Because the default is true,
            // setting true on a button that has no other value is not a change and does not run
            // this callback. Each later change attaches one more handler. Objects that are not
            // Buttons are ignored.
            if(d as Button != null)
            {
                var elm = d as Button;
                // Every click starts a new 60-second countdown, with its own animation and its own
                // background wait.
                elm.Click += (ss, ee) =>
                {
                    // The flag is raised before the animation starts, so anything bound to
                    // IsTimeElapsedProcessing switches state on the same click.
                    elm.SetValue(IsTimeElapsedProcessingProperty, true);
                    var timeElapsed = TimeSpan.FromSeconds(60);
                    // The Int32Animation moves TimeElapsed linearly from 60 to 0 over timeElapsed.
                    // For example, about 45 seconds after the click, GetTimeElapsed returns
                    // roughly 15.
                    var animation = new Int32Animation();
                    animation.SetValue(Storyboard.TargetProperty, null);
                    animation.From = 60;
                    animation.To = 0;
                    animation.Duration = timeElapsed;
                    elm.BeginAnimation(TimeElapsedProperty, animation);
                    // The reset waits on a worker thread for the same 60 seconds instead of
                    // listening for the animation's end. The button's properties may only be
                    // changed on its UI thread, so the reset is sent back through the button's
                    // Dispatcher.
                    Task.Factory.StartNew(() =>
                    {

                        System.Threading.Thread.Sleep(timeElapsed);
                        elm.Dispatcher.Invoke(new Action(() =>
                        {
                            // Passing null removes the countdown animation, so TimeElapsed falls
                            // back to its base value (0 unless a local value was set).
                            elm.BeginAnimation(TimeElapsedProperty, null);
                            // The button is re-enabled and its Content is replaced with a fixed
                            // caption string rather than restored. The processing flag is cleared
                            // last.
                            elm.IsEnabled = true;
                            elm.Content = "重新获取验证码";
                            elm.SetValue(IsTimeElapsedProcessingProperty, false);
                        }));
                    });
                };
            }
        }

        // 验证码验证
        public static readonly DependencyProperty VerifyBoxCommandProperty =
            DependencyProperty.RegisterAttached("VerifyBoxCommand",typeof(ICommand),typeof(PropertyManager),new PropertyMetadata(null));
        /// <summary>
        /// Stores an ICommand with a default of null. No callback is registered, so setting it does
        /// nothing in this class.
        /// </summary>
        public static ICommand GetVerifyBoxCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(VerifyBoxCommandProperty);
        }

        public static void SetVerifyBoxCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(VerifyBoxCommandProperty, value);
        }

        /// <summary>
        /// A flag with a default of false and no callback; this class only stores it.
        /// </summary>
        public static readonly DependencyProperty IsVerifyBoxCommandExcutedProperty =
            DependencyProperty.RegisterAttached("IsVerifyBoxCommandExcuted", typeof(bool), typeof(PropertyManager),
                new PropertyMetadata(false));

        public static bool GetIsVerifyBoxCommandExcuted(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsVerifyBoxCommandExcutedProperty);
        }

        public static void SetIsVerifyBoxCommandExcuted(DependencyObject obj, bool value)
        {
            obj.SetValue(IsVerifyBoxCommandExcutedProperty, value);
        }

        // 控件失效
        public static readonly DependencyProperty IsButtonEnabledProperty =
            DependencyProperty.RegisterAttached("IsButtonEnabled", typeof(bool), typeof(PropertyManager),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false. This class only stores the value and never sets IsEnabled from it.
        /// </summary>
        public static bool GetIsButtonEnabled(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsButtonEnabledProperty);
        }

        public static void SetIsButtonEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsButtonEnabledProperty, value);
        }


        // content
        public static readonly DependencyProperty OriginalContentProperty =
            DependencyProperty.RegisterAttached("OriginalContent", typeof(object), typeof(PropertyManager),
                new PropertyMetadata(null));

        /// <summary>
        /// Holds any object, with a default of null. Nothing in this class reads or writes it.
        /// </summary>
        public static object GetOriginalContent(DependencyObject obj)
        {
            return obj.GetValue(OriginalContentProperty);
        }

        public static void SetOriginalContent(DependencyObject obj, object value)
        {
            obj.SetValue(OriginalContentProperty, value);
        }

        // 倒计时
        public static readonly DependencyProperty TimeElapsedProperty =
            DependencyProperty.RegisterAttached("TimeElapsed", typeof(int), typeof(PropertyManager),
                new PropertyMetadata(0));

        /// <summary>
        /// Written by the click countdown animation. While that animation runs, GetTimeElapsed
        /// returns the animated value, not any local value set through SetTimeElapsed.
        /// </summary>
        public static int GetTimeElapsed(DependencyObject obj)
        {
            return (int) obj.GetValue(TimeElapsedProperty);
        }

        public static void SetTimeElapsed(DependencyObject obj, int value)
        {
            obj.SetValue(TimeElapsedProperty, value);
        }

        // 是否是倒计时状态
        public static readonly DependencyProperty IsTimeElapsedProcessingProperty =
            DependencyProperty.RegisterAttached("IsTimeElapsedProcessing", typeof(bool), typeof(PropertyManager),
                new PropertyMetadata(false));
        /// <summary>
        /// Set to true when the click handler runs and back to false on the UI thread after the
        /// 60-second wait.
        /// </summary>
        public static bool GetIsTimeElapsedProcessing(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsTimeElapsedProcessingProperty);
        }

        public static void SetIsTimeElapsedProcessing(DependencyObject obj, bool value)
        {
            obj.SetValue(IsTimeElapsedProcessingProperty, value);
        }

        // 触发事件的照片
        public static readonly DependencyProperty TriggerImageProperty =
            DependencyProperty.RegisterAttached("TriggerImage", typeof(BitmapImage), typeof(PropertyManager),
                new PropertyMetadata(null));

        /// <summary>
        /// Stores a BitmapImage with a default of null.
        /// </summary>
        public static BitmapImage GetTriggerImage(DependencyObject obj)
        {
            return (BitmapImage) obj.GetValue(TriggerImageProperty);
        }

        public static void SetTriggerImage(DependencyObject obj, BitmapImage value)
        {
            obj.SetValue(TriggerImageProperty, value);
        }

        // 背景色
        public static readonly DependencyProperty BackgroundHighlightProperty =
            DependencyProperty.RegisterAttached("BackgroundHighlight", typeof(Color), typeof(PropertyManager));

        /// <summary>
        /// No metadata is given, so the default is default(Color), with all four channels at 0.
        /// </summary>
        public static Color GetBackgroundHighlight(DependencyObject obj)
        {
            return (Color) obj.GetValue(BackgroundHighlightProperty);
        }

        public static void SetBackgroundHighlight(DependencyObject obj, Color value)
        {
            obj.SetValue(BackgroundHighlightProperty, value);
        }

        public static readonly DependencyProperty ForegroundHighlightProperty =
            DependencyProperty.RegisterAttached("ForegroundHighlight", typeof(Color), typeof(PropertyManager));

        /// <summary>
        /// Like BackgroundHighlight, this has no metadata, so its default Color has every channel
        /// at 0.
        /// </summary>
        public static Color GetForegroundHighlight(DependencyObject obj)
        {
            return (Color) obj.GetValue(ForegroundHighlightProperty);
        }

        public static void SetForegroundHighlight(DependencyObject obj, Color value)
        {
            obj.SetValue(ForegroundHighlightProperty, value);
        }



        // 窗口按钮显示状态
        public static readonly DependencyProperty IsShowMinButtonProperty =
            DependencyProperty.RegisterAttached("IsShowMinButton", typeof(bool), typeof(PropertyManager),
                new PropertyMetadata(true));

        /// <summary>
        /// The minimize and normal buttons default to true; the setting and back buttons below
        /// default to false. None of these flags has a callback.
        /// </summary>
        public static bool GetIsShowMinButton(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsShowMinButtonProperty);
        }

        public static void SetIsShowMinButton(DependencyObject obj, bool value)
        {
            obj.SetValue(IsShowMinButtonProperty, value);
        }

        public static readonly DependencyProperty IsShowNormalButtonProperty =
            DependencyProperty.RegisterAttached("IsShowNormalButton", typeof(bool), typeof(PropertyManager),
                new PropertyMetadata(true));

        /// <summary>
        /// Defaults to true, like IsShowMinButton.
        /// </summary>
        public static bool GetIsShowNormalButton(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsShowNormalButtonProperty);
        }

        public static void SetIsShowNormalButton(DependencyObject obj, bool value)
        {
            obj.SetValue(IsShowNormalButtonProperty, value);
        }

        public static readonly DependencyProperty IsShowSettingButtonProperty =
            DependencyProperty.RegisterAttached("IsShowSettingButton", typeof(bool), typeof(PropertyManager),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static bool GetIsShowSettingButton(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsShowSettingButtonProperty);
        }

        public static void SetIsShowSettingButton(DependencyObject obj, bool value)
        {
            obj.SetValue(IsShowSettingButtonProperty, value);
        }

        public static readonly DependencyProperty IsShowBackButtonProperty =
            DependencyProperty.RegisterAttached("IsShowBackButton", typeof(bool), typeof(PropertyManager),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static bool GetIsShowBackButton(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsShowBackButtonProperty);
        }

        public static void SetIsShowBackButton(DependencyObject obj, bool value)
        {
            obj.SetValue(IsShowBackButtonProperty, value);
        }

        // 窗口标题
        public static readonly DependencyProperty IsShowTitleProperty =
            DependencyProperty.RegisterAttached("IsShowTitle", typeof(bool), typeof(PropertyManager),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false and has no callback.
        /// </summary>
        public static bool GetIsShowTitle(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsShowTitleProperty);
        }

        public static void SetIsShowTitle(DependencyObject obj, bool value)
        {
            obj.SetValue(IsShowTitleProperty, value);
        }

        // 添加图片列
        public static readonly DependencyProperty ImageCollectionProperty =
            DependencyProperty.RegisterAttached("ImageCollection", typeof(BitmapImage[]), typeof(PropertyManager),
                new PropertyMetadata(new BitmapImage[0]));

        /// <summary>
        /// The default is a single empty array created at registration. It is shared by every
        /// object that has no local value and has a length of 0.
        /// </summary>
        public static BitmapImage[] GetImageCollection(DependencyObject obj)
        {
            return (BitmapImage[]) obj.GetValue(ImageCollectionProperty);
        }

        public static void SetImageCollection(DependencyObject obj, BitmapImage[] value)
        {
            obj.SetValue(ImageCollectionProperty, value);
        }

        // 为ListBox实现控件之间的互斥状态
        public static readonly DependencyProperty AnotherIsExpandedProperty =
            DependencyProperty.RegisterAttached("AnotherIsExpanded", typeof(bool?), typeof(PropertyManager),
                new PropertyMetadata(null));

        /// <summary>
        /// A nullable value with a default of null. Changing it on a ListBoxItem runs
        /// OnSetIsExpandedChanged, which writes AnotherIsExpanded on a sibling item.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.RegisterAttached("IsExpanded", typeof(bool?), typeof(PropertyManager),
                new PropertyMetadata(null, OnSetIsExpandedChanged));

        public static bool? GetIsExpanded(DependencyObject obj)
        {
            return (bool? ) obj.GetValue(IsExpandedProperty);
        }

        public static void SetIsExpanded(DependencyObject obj, bool? value)
        {
            obj.SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// Written mainly by OnSetIsExpandedChanged: it holds the IsExpanded value of the other
        /// item in the same ListBox.
        /// </summary>
        public static bool? GetAnotherIsExpanded(DependencyObject obj)
        {
            return (bool?) obj.GetValue(AnotherIsExpandedProperty);
        }

        public static void SetAnotherIsExpanded(DependencyObject obj, bool? value)
        {
            obj.SetValue(AnotherIsExpandedProperty, value);
        }

        /// <summary>
        /// Defaults to an empty string and has no callback.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.RegisterAttached("Title", typeof(string), typeof(PropertyManager),
                new PropertyMetadata(string.Empty));

        public static string GetTitle(DependencyObject obj)
        {
            return (string) obj.GetValue(TitleProperty);
        }

        public static void SetTitle(DependencyObject obj, string value)
        {
            obj.SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Any object other than a ListBoxItem causes an exception to be thrown. The method walks
        /// up to the enclosing ListBox and scans its Items for the first item that is a Control and
        /// is not the current item's DataContext. With three or more such items, only that first
        /// one is paired. If none is found, nothing changes.
        /// </summary>
        private static void OnSetIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ListBoxItem))
                throw new Exception("ListBoxItemAnotherIsExpandedConverter:the value is not ListBoxItem");

            var currentItem = d as ListBoxItem;
            var container = currentItem.GetVisualAncestor<ListBox>();
            FrameworkElement anotherItem = null;
            foreach (var item in container.Items)
            {
                if (typeof(Control).IsAssignableFrom(item.GetType()) && item != currentItem.DataContext)
                {
                    anotherItem = (Control)item;
                    break;
                }
            }
            if (anotherItem != null)
            {
                // The partner control's own ListBoxItem container is found by walking up from the
                // control. That container's AnotherIsExpanded receives this item's new IsExpanded
                // value.
                var anotherListBoxItem = anotherItem.GetVisualAncestor<ListBoxItem>();
                anotherListBoxItem.SetValue(AnotherIsExpandedProperty, currentItem.GetValue(IsExpandedProperty));
                // This item's AnotherIsExpanded is filled only while it is still null. Later
                // updates come from the partner's own callback. Example: A is set to true while
                // B's IsExpanded is null. B.AnotherIsExpanded becomes true, and
                // A.AnotherIsExpanded stays null because it copies B's null value.
                if (currentItem.GetValue(AnotherIsExpandedProperty) == null)
                {
                    currentItem.SetValue(AnotherIsExpandedProperty, anotherListBoxItem.GetValue(IsExpandedProperty));
                }
            }
        }

        // 为TextBox增加水印
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(PropertyManager),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to an empty string; this class only stores it.
        /// </summary>
        public static string GetWatermark(DependencyObject obj)
        {
            return (string) obj.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkProperty, value);
        }

        public static readonly DependencyProperty IconGeoProperty =
            DependencyProperty.RegisterAttached("IconGeo", typeof(PathGeometry), typeof(PropertyManager));

        /// <summary>
        /// The getter returns a PathGeometry, but the setter takes path markup as a string, such as
        /// "M0,0 L10,10". The setter parses the string with Geometry.Parse and converts the result
        /// to a PathGeometry. Text that is not valid path markup makes Geometry.Parse throw. With
        /// no metadata, the default is null.
        /// </summary>
        public static PathGeometry GetIconGeo(DependencyObject obj)
        {
            return (PathGeometry) obj.GetValue(IconGeoProperty);
        }

        public static void SetIconGeo(DependencyObject obj, string value)
        {
            obj.SetValue(IconGeoProperty, PathGeometry.CreateFromGeometry(Geometry.Parse(value)));
        }

        // 限制输入长度
        public static readonly DependencyProperty TextBoxMaxLengthProperty =
            DependencyProperty.RegisterAttached("TextBoxMaxLength", typeof(int), typeof(PropertyManager));

        /// <summary>
        /// Registered without metadata, so the default is 0. There is no callback, and this class
        /// does not enforce any length.
        /// </summary>
        public static int GetTextBoxMaxLength(DependencyObject obj)
        {
            return (int) obj.GetValue(TextBoxMaxLengthProperty);
        }

        public static void SetTextBoxMaxLength(DependencyObject obj, int value)
        {
            obj.SetValue(TextBoxMaxLengthProperty, value);
        }

        public static readonly DependencyProperty TextBoxMinLengthProperty =
            DependencyProperty.RegisterAttached("TextBoxMinLength", typeof(int), typeof(PropertyManager));

        /// <summary>
        /// Like TextBoxMaxLength, this defaults to 0 and only stores the value.
        /// </summary>
        public static int GetTextBoxMinLength(DependencyObject obj)
        {
            return (int) obj.GetValue(TextBoxMinLengthProperty);
        }

        public static void SetTextBoxMinLength(DependencyObject obj, int value)
        {
            obj.SetValue(TextBoxMinLengthProperty, value);
        }

        // 定义选中的页面
        public static readonly DependencyProperty SelectedPageProperty =
            DependencyProperty.RegisterAttached("SelectedPage", typeof(string), typeof(PropertyManager),
                new PropertyMetadata(""));

        /// <summary>
        /// Defaults to an empty string and has no callback.
        /// </summary>
        public static string GetSelectedPage(DependencyObject obj)
        {
            return (string) obj.GetValue(SelectedPageProperty);
        }

        public static void SetSelectedPage(DependencyObject obj, string value)
        {
            obj.SetValue(SelectedPageProperty, value);
        }

        // 修改textBox的默认字体颜色
        public static readonly DependencyProperty DefaultForegroundProperty =
            DependencyProperty.RegisterAttached("DefaultForeground", typeof(Brush), typeof(PropertyManager),
                new PropertyMetadata(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#9798A6")),OnDefaultForegroundChanged));

        /// <summary>
        /// The default brush is created once, from a hex colour string, and shared by every object.
        /// The callback runs only when the value changes, so a text box that never sets this
        /// property keeps its own Foreground untouched.
        /// </summary>
        public static Brush GetDefaultForeground(DependencyObject obj)
        {
            return (Brush) obj.GetValue(DefaultForegroundProperty);
        }

        public static void SetDefaultForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(DefaultForegroundProperty, value);
        }


        /// <summary>
        /// Filled by OnDefaultForegroundChanged with the Foreground the text box had before the
        /// default brush was applied. There is no metadata, so the value is null until then.
        /// </summary>
        public static readonly DependencyProperty OriginalForegroundProperty =
            DependencyProperty.RegisterAttached("OriginalForeground", typeof(Brush), typeof(PropertyManager));

        public static Brush GetOriginalForeground(DependencyObject obj)
        {
            return (Brush) obj.GetValue(OriginalForegroundProperty);
        }

        public static void SetOriginalForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(OriginalForegroundProperty, value);
        }

        /// <summary>
        /// Only TextBoxBase types, such as TextBox and RichTextBox, are handled; other objects are
        /// ignored. The current Foreground is saved before the new brush replaces it. If the
        /// property changes a second time, the brush saved is the one applied by the first change,
        /// not the text box's earlier Foreground.
        /// </summary>
        private static void OnDefaultForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (typeof (TextBoxBase).IsAssignableFrom(d.GetType()))
            {
                var textBox = d as TextBoxBase;
                SetOriginalForeground(textBox, textBox.Foreground);
                textBox.Foreground = e.NewValue as Brush;

                // The handler restores the saved brush on every text change, not only the first.
                // Each run of the callback adds another handler, and each one writes whatever
                // OriginalForeground holds at that moment.
                textBox.TextChanged += 
                    (ss, ee) => { (ss as TextBoxBase).Foreground = GetOriginalForeground(ss as DependencyObject); };
            }
        }

        
    }
}
