/*
 * Converters and markup-extension bases used from XAML bindings. MultiplyConverter multiplies the
 * double values of a multi-binding, remembering the first value it sees at index zero.
 * ListBoxItemAnotherIsExpandedConverter reads an expansion flag from a different item of the same
 * ListBox. MarkupConverter and MarkupMultiConverter let a converter be written inline in XAML by
 * returning themselves from ProvideValue. NullToUnsetValueConverter builds on MarkupConverter to
 * turn null into DependencyProperty.UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace TalviTra.Resources.Converter
{
    public class MultiplyConverter : IMultiValueConverter
    {
        /// <summary>
        /// Cached first value. Once set from a double at index 0, it is kept for the life of this
        /// converter instance and shared by every binding that uses the instance.
        /// </summary>
        double? listheight = null;
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starts at 1 so that entries that are not doubles are skipped without changing the
            // product, and an empty array gives 1.
            double result = 1;
            for (int i = 0; i < values.Length; i++)
            {
                //此处强烈注意i是从0到n，而values[]是由参数MultiBindding时的顺序来决定i的大小，若不按照一致的顺序那么或许绑定失败甚至卡死等问题

                if (values[i] is double)
                {
                    // The first call whose values[0] is a double fixes listheight, and later calls
                    // use that cached number instead of the current values[0]. Example: [200.0,
                    // 0.5] gives 100, and a later [300.0, 0.5] still gives 100.
                    if (i == 0 && listheight == null)
                    { //为避免可能listbox这一高度属性的损坏
                        listheight = (double?)values[i];
                    }
                    if (listheight != null && i == 0)
                    {
                        result *= (double)listheight;
                    }
                    else
                    {
                        result *= (double)values[i];
                    }
                }
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always throws, so this converter suits one-way bindings only.
            throw new Exception("Not implemented");
        }
    }
    /// <summary>
    /// 用于查找ListBox内的ListBoxItem的其他Item的IsExpandedProperty属性（目前只用于PageMainBase）
    /// GalviRia~PageMain.xaml
    /// </summary>
    public class ListBoxItemAnotherIsExpandedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a ListBoxItem throws, including null, which the is test
            // rejects.
            if (!(value is ListBoxItem))
                throw new Exception("ListBoxItemAnotherIsExpandedConverter:the value is not ListBoxItem");
            ListBoxItem _item = value as ListBoxItem;
            ListBox _listBox = _item.GetVisualAncestor<ListBox>();

            FrameworkElement _anotherItem = null;
            // Only entries of Items that are ListBoxItem objects themselves are checked. For a
            // ListBox filled from data items with generated containers, nothing matches and the
            // result is null.
            foreach (var item in _listBox.Items)
            {
                if (item is ListBoxItem)
                {
                    // Takes the first item whose DataContext is a different reference from the
                    // given item's; items sharing the same DataContext are skipped.
                    if (((ListBoxItem)item).DataContext != _item.DataContext)
                    {
                        _anotherItem = (ListBoxItem)item;
                        break;
                    }
                }
            }

            // Returns the other item's PropertyManager.IsExpandedProperty value, or null when
            // there is no other item.
            if (_anotherItem != null)
                return _anotherItem.GetValue(PropertyManager.IsExpandedProperty);

            return null;
        }
        /// <summary>
        /// 未实现
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("未实现该方法");
        }
    }
    /// <summary>
    /// Abstract base for converters that serve both single and multi bindings and can be written
    /// inline in XAML; ProvideValue hands back the instance itself as the converter.
    /// </summary>
    [MarkupExtensionReturnType(typeof(MarkupMultiConverter))]
    public abstract class MarkupMultiConverter : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        public abstract object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        public abstract object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        public abstract object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture);
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    /// <summary>
    /// A value converter that XAML can use inline as a markup extension.
    /// </summary>
    [MarkupExtensionReturnType(typeof(MarkupConverter))]
    public abstract class MarkupConverter : MarkupExtension, IValueConverter
    {
        protected abstract object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        protected abstract object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        /// <summary>
        /// The explicit interface members forward to the protected abstract methods. Bindings reach
        /// the conversion through IValueConverter, while derived classes keep it off their public
        /// surface.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ConvertBack(value, targetType, parameter, culture);
        }
    }

    /// <summary>
    /// Null To UnsetValue
    /// </summary>
    public class NullToUnsetValueConverter : MarkupConverter
    {
        /// <summary>
        /// One shared instance serves every XAML use. ProvideValue creates it lazily on first use
        /// and returns it after that, with no locking around the creation.
        /// </summary>
        private static NullToUnsetValueConverter _instance;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new NullToUnsetValueConverter());
        }
        protected override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null becomes UnsetValue, which makes the binding use its FallbackValue or the target
            // property's default instead of null.
            return value ?? DependencyProperty.UnsetValue;
        }

        protected override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always UnsetValue, so no value is written back to the source.
            return DependencyProperty.UnsetValue;
        }
    }
}
