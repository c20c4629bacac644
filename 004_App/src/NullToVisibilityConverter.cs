using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

/// <summary>
/// Converter from a value to Visibility: visible when the value is null, collapsed otherwise
/// </summary>
public sealed class NullToVisibilityConverter : System.Windows.Data.IValueConverter
{
  public NullToVisibilityConverter() { }
  /// <summary>
  /// Visible only for null; any other value, even a boxed 0, gives Collapsed.
  /// </summary>
  public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) => value == null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
  /// <summary>
  /// One-way bindings only; writing back throws.
  /// </summary>
  public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) => throw new NotSupportedException();
}
