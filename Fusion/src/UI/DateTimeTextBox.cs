/*
 * Text box that shows and parses DateTime values with the control's Formatter. Both directions
 * fall back to DateTimeFormatter.Default, so display and parsing always use the same formatter.
 */
using System.Windows;
using Fusion.Formatting;

namespace Fusion.UI
{
	public class DateTimeTextBox : FormattedTextBox<System.DateTime, DateTimeFormatter>
	{
		static DateTimeTextBox()
		{
			DefaultStyleKeyProperty.OverrideMetadata( typeof( DateTimeTextBox ), new FrameworkPropertyMetadata( typeof( DateTimeTextBox ) ) );
		}

		protected override string ToString( object value )
		{
			return ( Formatter ?? DateTimeFormatter.Default ).ToString( value );
		}

		protected override bool TryParse( string text, out object value )
		{
			return ( Formatter ?? DateTimeFormatter.Default ).TryParse( text, out value );
		}
	}
}
