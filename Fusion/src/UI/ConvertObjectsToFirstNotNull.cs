/*
 * Returns the first non-null bound value, or the converter parameter as a fallback when every
 * value is null.
 */
using System;
using System.Linq;
using System.Windows;

namespace Fusion.UI
{
  public class ConvertObjectsToFirstNotNull : MultiValueConverter<object, object>
  {
    public override object Convert(object[] values, object parameter, System.Globalization.CultureInfo culture)
    {
      return values.FirstOrDefault(i => (i != null)) ?? parameter;
    }
  }
}
