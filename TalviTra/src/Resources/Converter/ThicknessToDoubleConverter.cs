/*
 * Value converter that turns a Thickness into one of its sides as a double, for one-way bindings.
 * The side comes from a ThicknessSideType converter parameter, or else from TakeThicknessSide. Any
 * other input gives 0.0.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TalviTra.Resources.Converter
{
    [ValueConversion(typeof(Thickness), typeof(Double), ParameterType = typeof(TalviTra.Resources.Converter.ThicknessSideType))]
    public class ThicknessToDoubleConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Default side, used when a binding passes no ThicknessSideType parameter.
        /// </summary>
        public ThicknessSideType TakeThicknessSide { get; set; }
       
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Thickness)
            {
                // A ThicknessSideType parameter chooses the side for this call only; calls that
                // pass no parameter use TakeThicknessSide.
                ThicknessSideType side = this.TakeThicknessSide;
                // A ConverterParameter written as plain text in XAML arrives as a string rather
                // than a ThicknessSideType, so such calls fall back to TakeThicknessSide.
                if (parameter is ThicknessSideType)
                {
                    side = (ThicknessSideType)parameter;
                }
                // Example: Thickness(1, 2, 3, 4) with side Top returns 2.0.
                Thickness t = (Thickness)value;
                switch (side)
                {
                    case ThicknessSideType.Left:
                        return t.Left;
                    case ThicknessSideType.Top:
                        return t.Top;
                    case ThicknessSideType.Right:
                        return t.Right;
                    case ThicknessSideType.Bottom:
                        return t.Bottom;
                    // A side value outside the four named ones gives 0.0, as does a non-Thickness
                    // input below.
                    default:
                        return 0.0;
                }

            }
            return 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue tells the binding that nothing converts back, so edits on the target
            // never reach the source.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
