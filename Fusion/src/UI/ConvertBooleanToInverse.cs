/*
 * Negates a nullable flag in both directions, so a two-way binding through it stays consistent.
 * Null passes through as null rather than being treated as false, and the parameter and culture
 * are ignored.
 */
namespace Fusion.UI
{
  using System;
  using System.Windows;
  using System.Windows.Data;

  [ValueConversion(typeof(bool), typeof(bool))]
  [ValueConversion(typeof(bool?), typeof(bool))]
  [ValueConversion(typeof(bool), typeof(bool?))]
  [ValueConversion(typeof(bool?), typeof(bool?))]
  public class ConvertBooleanToInverse : TwoWayValueConverter<bool?, bool?>
  {
    public override bool? Convert(bool? value, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null) return null;
      return !value.Value;
    }

    public override bool? ConvertBack(bool? value, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null) return null;
      return !value.Value;
    }
  }
}
