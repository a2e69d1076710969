/*
 * Text box for Area values. Display and parsing use the same formatter and the same unit symbol
 * set, each falling back to its Default, so both directions agree on formatter and symbols.
 */
using System.Windows;
using Fusion.Formatting;

namespace Fusion.UI
{
	public class AreaTextBox : FormattedTextBox<Area, AreaFormatter>
	{
		static AreaTextBox()
		{
			DefaultStyleKeyProperty.OverrideMetadata( typeof( AreaTextBox ), new FrameworkPropertyMetadata( typeof( AreaTextBox ) ) );
		}

		protected override string ToString( object value )
		{
			return  ( Formatter ?? AreaFormatter.Default ).ToString( value, Symbols ?? UnitSymbols.Default);
		}

		protected override bool TryParse( string text, out object value )
		{
			return ( Formatter ?? AreaFormatter.Default ).TryParse( text, Symbols ?? UnitSymbols.Default, out value );
		}
	}
}
