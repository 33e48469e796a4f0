/*
 * Converts a Thickness into a copy with one side set to zero, leaving the other sides as they
 * were. The side comes from the binding's converter parameter when that is a ThicknessSideType,
 * and otherwise from the IgnoreThicknessSide property set on the converter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace TalviTra.Resources.Converter
{ 
    public class ThicknessBindingConverter : IValueConverter
    {
        /// <summary>
        /// Side to zero when the binding gives no typed parameter. A parameter written as plain
        /// text in XAML arrives as a string, fails the type test below and falls back to this
        /// value.
        /// </summary>
        public ThicknessSideType IgnoreThicknessSide { get; set; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is System.Windows.Thickness)
            {
                // A side passed as the parameter applies to this call only; without one the
                // configured IgnoreThicknessSide is used, so bindings sharing the converter keep
                // their own sides.
                ThicknessSideType side = IgnoreThicknessSide;
                if (parameter is ThicknessSideType)
                    side = (ThicknessSideType)parameter;
                System.Windows.Thickness thickness = (System.Windows.Thickness)value;
                // Example: Thickness(4,8,4,8) with side Top gives (4,0,4,8).
                switch (side)
                {
                    case ThicknessSideType.Left:
                        return new System.Windows.Thickness(0, thickness.Top, thickness.Right, thickness.Bottom);
                    case ThicknessSideType.Top:
                        return new System.Windows.Thickness(thickness.Left, 0, thickness.Right, thickness.Bottom);
                    case ThicknessSideType.Right:
                        return new System.Windows.Thickness(thickness.Left, thickness.Top, 0, thickness.Bottom);
                    case ThicknessSideType.Bottom:
                        return new System.Windows.Thickness(thickness.Left, thickness.Top, thickness.Right, 0);
                    // Any other side value returns the thickness unchanged.
                    default:
                        return thickness;
                }
            }
            // A value that is not a Thickness, null included, gives a Thickness of zero on all
            // four sides.
            return default(System.Windows.Thickness);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns UnsetValue so nothing is written back to the source.
            return DependencyProperty.UnsetValue;
        }
    }
}
