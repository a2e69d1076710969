/*
 * Multiplies the bound values, and any null makes the result null. An empty array throws, because
 * Aggregate needs a first element.
 */
using System;
using System.Linq;
using System.Windows;

namespace Fusion.UI
{
  public class ConvertDoublesToProduct : MultiValueConverter<double?, double?>
  {
    public override double? Convert(double?[] values, object parameter, System.Globalization.CultureInfo culture)
    {
      return values.Aggregate((a, b) => (a != null && b != null) ? a.Value * b.Value : default(double?));
    }
  }
}
