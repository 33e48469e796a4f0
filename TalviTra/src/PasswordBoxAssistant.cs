/*
 * Attached properties that make a PasswordBox's Password bindable through BoundPassword, with
 * PasswordLength mirroring its length. Setting BindPassword subscribes the box's PasswordChanged
 * to a shared handler, which pushes the password into BoundPassword. Changes coming from the
 * binding are written into the box. UpdatingPassword marks pushes from the handler so they are not
 * written straight back. A TextBox with IsNotifyPassword set routes its TextChanged into the same
 * handler, which copies its text into the PasswordBox found among its visual ancestors.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalviTra
{
    /// <summary>
    /// Tip: Prevent the circular looping of the source updates...
    /// http://stackoverflow.com/questions/5875402/didnt-see-the-obvious-two-way-binding-problem
    ///...in which Case you can have a look at this thread where they explain attaching behavior to WPF PasswordBox...
    /// http://stackoverflow.com/questions/3192827/how-to-bind-to-a-passwordbox-in-mvvm
    /// </summary>
    public static class PasswordBoxAssistant
    {
        public static readonly DependencyProperty BoundPasswordProperty =
       DependencyProperty.RegisterAttached("BoundPassword",
       typeof(string), typeof(PasswordBoxAssistant),
       new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

        public static readonly DependencyProperty BindPassword = DependencyProperty.RegisterAttached(
           "BindPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false, OnBindPasswordChanged));

        /// <summary>
        /// Private per-box flag, true only while the handler is pushing the box's own value into
        /// BoundPassword.
        /// </summary>
        private static readonly DependencyProperty UpdatingPassword =
           DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false));

        /// <summary>
        /// Runs on any change of IsNotifyPassword. Removing before adding keeps exactly one
        /// TextChanged subscription on the TextBox.
        /// </summary>
        private static void OnIsNotifyPasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TextBox).TextChanged -= new TextChangedEventHandler(HandlePasswordChanged);
            (d as TextBox).TextChanged += new TextChangedEventHandler(HandlePasswordChanged);
        }

        private static void OnBoundPasswordChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;
            // only handle this event when the property is attached to a PasswordBox
            // and when the BindPassword attached property has been set to true
            if (d == null || !GetBindPassword(d)){return;}

            // avoid recursive updating by disabling bi-directional bindingd
            box.PasswordChanged -= HandlePasswordChanged;
            // Removing then adding guarantees a single PasswordChanged subscription, however often
            // the binding changes.
            box.PasswordChanged += HandlePasswordChanged;

            string newPassword = (string)e.NewValue;

            // When the change came from the handler, the box already holds this value, so it is
            // not assigned back.
            if (!GetUpdatingPassword(box)){box.Password = newPassword;}
        }

        private static void OnBindPasswordChanged(DependencyObject dp,
                                                  DependencyPropertyChangedEventArgs e)
        {
            var box = dp as PasswordBox;

            // only handle this event when the property is attached to a PasswordBox
            if (box == null){return;}
            bool wasBound = (bool)e.OldValue;
            bool needToBind = (bool)e.NewValue;
            // avoid recursive updating by disabling bi-directional bindingd
            if (wasBound)
            {
                // Unsubscribing on the old value and subscribing on the new one keeps toggling
                // from stacking handlers.
                box.PasswordChanged -= HandlePasswordChanged;
            }
            if (needToBind)
            {
                box.PasswordChanged += HandlePasswordChanged;
            }
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox)
            {
                var box = sender as PasswordBox;
                // set a flag to indicate that we're updating the password
                SetUpdatingPassword(box, true);
                // push the new password into the BoundPassword property
                SetBoundPassword(box, box.Password);
                // A null Password is treated as length 0.
                SetPasswordLength(box, box.Password == null ? 0 : box.Password.Length);
                SetUpdatingPassword(box, false);
            }
            else if (sender is TextBox)
            {
                var box = sender as TextBox;
                //前台逻辑没问题，但是发现当界面上点击显示密码（设为IsPasswordShow为true）后，切换显示明文和密文，如果之后输入密码，就不会触发前面两个输入的处理方法。
                //这里做了特殊处理，为了让输入时，一定会触发PasswordBox的值被修改，从而调用绑定的IsRequestEditPassword属性。
                //PasswordBox敏感度很低，文章：https://stackoverflow.com/questions/3371387/wpf-passwordbox-and-binding
                //因为TextBox和PasswordBox实例公用一个地方，所以拿到箱真正的PasswordBox实例。
                var passwordBox = ((sender as Visual)).GetVisualAncestor<PasswordBox>();
                var passwordTextBox = (sender as TextBox);
                //此处判断不止是为了节省资源，而是因为非常重要的逻辑：如果强制改变PasswordBox数据源,触发代码如下，为了导致IsRequestPassword为true；会触发刷新，进而决定是PasswordBox内容为bound的数据源(当为true时)或者用户输入(用户输入前true，用户输入后为false)。
                if (passwordBox.Password != (sender as TextBox).Text)
                {
                    passwordBox.Password = (sender as TextBox).Text;
                }

                // BoundPassword and PasswordLength are set on the ancestor PasswordBox, not the
                // TextBox, so bindings on the PasswordBox see text typed in plain view.
                SetUpdatingPassword(passwordBox, true);
                SetBoundPassword(passwordBox, box.Text);
                SetPasswordLength(passwordBox, box.Text == null ? 0 : box.Text.Length);
                SetUpdatingPassword(passwordBox, false);
            }
        }

        public static void SetBindPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(BindPassword, value);
        }

        public static bool GetBindPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(BindPassword);
        }


        public static string GetBoundPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject dp, string value)
        {
            dp.SetValue(BoundPasswordProperty, value);
        }

        private static bool GetUpdatingPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(UpdatingPassword, value);
        }

        public static readonly DependencyProperty PasswordLengthProperty = DependencyProperty.RegisterAttached("PasswordLength", typeof(Int32), typeof(PasswordBoxAssistant), new UIPropertyMetadata(0));
        public static Int32 GetPasswordLength(DependencyObject obj)
        {
            return (Int32)obj.GetValue(PasswordLengthProperty);
        }

        public static void SetPasswordLength(DependencyObject obj, Int32 value)
        {
            obj.SetValue(PasswordLengthProperty, value);
        }

        /// <summary>
        /// Stored only. Nothing in this class reads it, and it does not drive the binding logic.
        /// </summary>
        public static readonly DependencyProperty IsPasswordShowProperty = DependencyProperty.RegisterAttached("IsPasswordShow", typeof(bool), typeof(PasswordBoxAssistant), new UIPropertyMetadata(false));
        public static bool GetIsPasswordShow(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPasswordShowProperty);
        }

        public static void SetIsPasswordShow(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPasswordShowProperty, value);
        }

        public static readonly DependencyProperty IsNotifyPasswordProperty = DependencyProperty.RegisterAttached("IsNotifyPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false, OnIsNotifyPasswordPropertyChanged));
        public static bool GetIsNotifyPassword(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNotifyPasswordProperty);
        }

        public static void SetIsNotifyPassword(DependencyObject obj, bool value)
        {
            obj.SetValue(IsNotifyPasswordProperty, value);
        }

        
    }
}
