/*
 * WPF binding converter that turns a null source value into DependencyProperty.UnsetValue, so the
 * binding acts as if unset; other values pass through, and converting back throws.
 */
using System;
using System.Windows.Data;

public sealed class NullToUnsetConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }

        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
