using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Elrofen.Layouts.UI
{
    /// <summary>
    /// Convert ignores the input value and returns the same white brush every time.
    /// </summary>
    [ValueConversion(typeof(Colors), typeof(Brush))]
    public class EnumToWhiteBrushConverter : IValueConverter
    {
        public object Convert(object value, Type
            targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return Brushes.White;
        }
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding back from brush to value is not supported, so only one-way bindings can use
            // this converter.
            throw new NotSupportedException();
        }
    }
}
