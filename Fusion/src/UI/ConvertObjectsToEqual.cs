/*
 * Returns true when every bound value equals the first, e.g. a button's name and the name of the
 * default button.
 */
using System;
using System.Linq;
using System.Windows;

namespace Fusion.UI
{
  public class ConvertObjectsToEqual : MultiValueConverter<object, bool>
  {
    public override bool Convert(object[] values, object parameter, System.Globalization.CultureInfo culture)
    {
      return values.All(i => Equals(i, values[0]));
    }
  }
}
