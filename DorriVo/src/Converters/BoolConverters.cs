using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NORVITRO.Converters
{
    /// <summary>
    /// Negates a bool. Bound to a Visibility target it gives Collapsed for true and Visible for false.
    /// </summary>
    public class InverseBoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = !(value is bool flag && flag);
            if (targetType == typeof(Visibility))
            {
                return result ? Visibility.Visible : Visibility.Collapsed;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility ? visibility != Visibility.Visible : !(value is bool flag && flag);
        }
    }

    /// <summary>
    /// True when the bound enum value is the member the parameter names; checking sets the value
    /// to that member, unchecking leaves it to the member checked instead.
    /// </summary>
    public class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString() == parameter as string;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool flag && flag ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
