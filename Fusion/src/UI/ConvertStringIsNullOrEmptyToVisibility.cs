/*
 * Works the opposite way: shows an element only while a bound string is null or empty.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Fusion.UI
{
  /// <summary>
  /// Type: string
  /// Return: Visible if string is null or empty
  /// Parameter: an optional System.Windows.Visibility to be used in place of Visibility.Collapsed
  /// </summary>
  [ValueConversion(typeof(string), typeof(Visibility))]
  public class ConvertStringIsNullOrEmptyToVisibility : ValueConverter<string, Visibility>
  {
    public override Visibility Convert(string value, object parameter, System.Globalization.CultureInfo culture)
    {
      // A whitespace-only string counts as content and hides. A parameter given as plain text in
      // XAML is a string, not a Visibility, so the hidden state falls back to Collapsed.
      return !string.IsNullOrEmpty(value) ? ((parameter is Visibility) ? (Visibility)parameter : Visibility.Collapsed) : Visibility.Visible;
    }
  }
}
