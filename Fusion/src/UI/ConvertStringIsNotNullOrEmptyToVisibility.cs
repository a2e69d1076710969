/*
 * Shows an element only while a bound string has content.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Fusion.UI
{
  /// <summary>
  /// Type: string
  /// Return: Visible if string length is greater than 0
  /// Parameter: an optional System.Windows.Visibility to be used in place of Visibility.Collapsed
  /// </summary>
  [ValueConversion(typeof(string), typeof(Visibility))]
  public class ConvertStringIsNotNullOrEmptyToVisibility : ValueConverter<string, Visibility>
  {
    public override Visibility Convert(string value, object parameter, System.Globalization.CultureInfo culture)
    {
      // IsNullOrEmpty does not trim, so a string of spaces counts as content and shows. A
      // parameter written as plain text in XAML arrives as a string, not a Visibility, so it is
      // ignored.
      return (!string.IsNullOrEmpty(value)) ? Visibility.Visible : ((parameter is Visibility) ? (Visibility)parameter : Visibility.Collapsed);
    }
  }
}
