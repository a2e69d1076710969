/*
 * Returns true for any non-null value, including false, zero or an empty string, and ignores the
 * parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Fusion.UI
{
  [ValueConversion(typeof(object), typeof(bool))]
  public class ConvertObjectIsNotNullToBoolean : ValueConverter<object, bool>
  {
    public override bool Convert(object value, object parameter, System.Globalization.CultureInfo culture)
    {
      return (value != null);
    }
  }
}
