/*
 * Shows a composite format string in TextBlock.Text, filled from up to four values that are each
 * turned into text by a type-specific formatter. Text is bound one-way to Format on the control
 * itself, with the control as converter. Every registered property reports changes to
 * OnFormatChanged, which refreshes that binding so Convert runs again. Convert passes each value
 * through FormatValue and hands the results to string.Format. For each value the formatter is
 * taken from the slot's own formatter, then the control's formatter for that type, then the type's
 * static Default; lengths, areas, volumes and masses also receive Symbols.
 */
using System;
using System.Globalization;
using System.Windows;
using Fusion.Formatting;
using ContentPropertyAttribute = System.Windows.Markup.ContentPropertyAttribute;

namespace Fusion.UI
{
    /// <summary>
    /// Provides a multi-formatter 
    /// </summary>
	[ContentProperty]
	public class FormattedTextBlock : System.Windows.Controls.TextBlock, System.Windows.Data.IValueConverter
	{
		#region Format DependencyProperty
		/// <summary>
		/// Composite format string with items {0} to {3}. string.Format receives exactly four
		/// arguments, so an index of 4 or more throws a FormatException during conversion. Null
		/// leaves Text as it was.
		/// </summary>
		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register( "Format", typeof( string ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		/// <summary>
		/// Shared change callback for every property of this control. It does not compute text
		/// itself; it asks the Text binding to pull again, which calls Convert with the current
		/// values of all properties.
		/// </summary>
		static void OnFormatChanged( DependencyObject element, DependencyPropertyChangedEventArgs e )
		{
			( element as FormattedTextBlock ).GetBindingExpression( TextProperty ).UpdateTarget();
		}

		public string Format
		{
			get { return ( string )GetValue( FormatProperty ); }
			set { SetValue( FormatProperty, value ); }
		}
		#endregion
		#region Value0 DependencyProperty
		/// <summary>
		/// First value, shown by {0}. Null reaches string.Format unchanged and prints as empty
		/// text.
		/// </summary>
		public static readonly DependencyProperty Value0Property = DependencyProperty.Register( "Value0", typeof( object ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public object Value0
		{
			get { return GetValue( Value0Property ); }
			set { SetValue( Value0Property, value ); }
		} 
		#endregion
		#region Value1 DependencyProperty
		public static readonly DependencyProperty Value1Property = DependencyProperty.Register( "Value1", typeof( object ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public object Value1
		{
			get { return GetValue( Value1Property ); }
			set { SetValue( Value1Property, value ); }
		} 
		#endregion
		#region Value2 DependencyProperty
		public static readonly DependencyProperty Value2Property = DependencyProperty.Register( "Value2", typeof( object ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public object Value2
		{
			get { return GetValue( Value2Property ); }
			set { SetValue( Value2Property, value ); }
		} 
		#endregion
		#region Value3 DependencyProperty
		public static readonly DependencyProperty Value3Property = DependencyProperty.Register( "Value3", typeof( object ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public object Value3
		{
			get { return GetValue( Value3Property ); }
			set { SetValue( Value3Property, value ); }
		} 
		#endregion
		#region Value0Formatter DependencyProperty
		/// <summary>
		/// Per-slot override for Value0. It is typed as object so any formatter can be assigned,
		/// but FormatValue uses it only when it matches the value's runtime type; otherwise the
		/// chain behaves as if it were unset. Example: a DoubleFormatter here with an int in Value0
		/// is ignored, and the int chain is used.
		/// </summary>
		public static readonly DependencyProperty Value0FormatterProperty = DependencyProperty.Register( "Value0Formatter", typeof( object ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public object Value0Formatter
		{
			get { return GetValue( Value0FormatterProperty ); }
			set { SetValue( Value0FormatterProperty, value ); }
		} 
		#endregion
		#region Value1Formatter DependencyProperty
		public static readonly DependencyProperty Value1FormatterProperty = DependencyProperty.Register( "Value1Formatter", typeof( object ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public object Value1Formatter
		{
			get { return GetValue( Value1FormatterProperty ); }
			set { SetValue( Value1FormatterProperty, value ); }
		} 
		#endregion
		#region Value2Formatter DependencyProperty
		public static readonly DependencyProperty Value2FormatterProperty = DependencyProperty.Register( "Value2Formatter", typeof( object ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public object Value2Formatter
		{
			get { return GetValue( Value2FormatterProperty ); }
			set { SetValue( Value2FormatterProperty, value ); }
		} 
		#endregion
		#region Value3Formatter DependencyProperty
		public static readonly DependencyProperty Value3FormatterProperty = DependencyProperty.Register( "Value3Formatter", typeof( object ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public object Value3Formatter
		{
			get { return GetValue( Value3FormatterProperty ); }
			set { SetValue( Value3FormatterProperty, value ); }
		} 
		#endregion
		#region Int32Formatter DependencyProperty
		/// <summary>
		/// Control-wide formatter for int values in every slot, used between the slot overrides and
		/// Int32Formatter.Default. The constructor points it at a resource so a style or theme can
		/// swap it; the other type formatters below follow the same pattern.
		/// </summary>
		public static readonly DependencyProperty Int32FormatterProperty = DependencyProperty.Register( "Int32Formatter", typeof( Int32Formatter ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public Int32Formatter Int32Formatter
		{
			get { return ( Int32Formatter )GetValue( Int32FormatterProperty ); }
			set { SetValue( Int32FormatterProperty, value ); }
		} 
		#endregion
		#region DoubleFormatter DependencyProperty
		public static readonly DependencyProperty DoubleFormatterProperty = DependencyProperty.Register( "DoubleFormatter", typeof( DoubleFormatter ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public DoubleFormatter DoubleFormatter
		{
			get { return ( DoubleFormatter )GetValue( DoubleFormatterProperty ); }
			set { SetValue( DoubleFormatterProperty, value ); }
		} 
		#endregion
		#region DateTimeFormatter DependencyProperty
		public static readonly DependencyProperty DateTimeFormatterProperty = DependencyProperty.Register( "DateTimeFormatter", typeof( DateTimeFormatter ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );
		
		public DateTimeFormatter DateTimeFormatter
		{
			get { return ( DateTimeFormatter )GetValue( DateTimeFormatterProperty ); }
			set { SetValue( DateTimeFormatterProperty, value ); }
		} 
		#endregion
		#region TimeSpanFormatter DependencyProperty
		public static readonly DependencyProperty TimeSpanFormatterProperty = DependencyProperty.Register( "TimeSpanFormatter", typeof( TimeSpanFormatter ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public TimeSpanFormatter TimeSpanFormatter
		{
			get { return ( TimeSpanFormatter )GetValue( TimeSpanFormatterProperty ); }
			set { SetValue( TimeSpanFormatterProperty, value ); }
		} 
		#endregion
		#region AngleFormatter DependencyProperty
		public static readonly DependencyProperty AngleFormatterProperty = DependencyProperty.Register( "AngleFormatter", typeof( AngleFormatter ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public AngleFormatter AngleFormatter
		{
			get { return ( AngleFormatter )GetValue( AngleFormatterProperty ); }
			set { SetValue( AngleFormatterProperty, value ); }
		} 
		#endregion
		#region LengthFormatter DependencyProperty
		public static readonly DependencyProperty LengthFormatterProperty = DependencyProperty.Register( "LengthFormatter", typeof( LengthFormatter ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public LengthFormatter LengthFormatter
		{
			get { return ( LengthFormatter )GetValue( LengthFormatterProperty ); }
			set { SetValue( LengthFormatterProperty, value ); }
		} 
		#endregion
		#region AreaFormatter DependencyProperty
		public static readonly DependencyProperty AreaFormatterProperty = DependencyProperty.Register( "AreaFormatter", typeof( AreaFormatter ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public AreaFormatter AreaFormatter
		{
			get { return ( AreaFormatter )GetValue( AreaFormatterProperty ); }
			set { SetValue( AreaFormatterProperty, value ); }
		} 
		#endregion
		#region VolumeFormatter DependencyProperty
		public static readonly DependencyProperty VolumeFormatterProperty = DependencyProperty.Register( "VolumeFormatter", typeof( VolumeFormatter ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public VolumeFormatter VolumeFormatter
		{
			get { return ( VolumeFormatter )GetValue( VolumeFormatterProperty ); }
			set { SetValue( VolumeFormatterProperty, value ); }
		} 
		#endregion
		#region MassFormatter DependencyProperty
		public static readonly DependencyProperty MassFormatterProperty = DependencyProperty.Register( "MassFormatter", typeof( MassFormatter ), typeof( FormattedTextBlock ),
			new UIPropertyMetadata( null, OnFormatChanged ) );

		public MassFormatter MassFormatter
		{
			get { return ( MassFormatter )GetValue( MassFormatterProperty ); }
			set { SetValue( MassFormatterProperty, value ); }
		} 
		#endregion
		#region Symbols DependencyProperty
		/// <summary>
		/// Unit symbol set passed to the length, area, volume and mass formatters; other types
		/// ignore it. When it is null, UnitSymbols.Default is used.
		/// </summary>
		public static readonly DependencyProperty SymbolsProperty = DependencyProperty.Register( "Symbols", typeof( UnitSymbols ), typeof( FormattedTextBlock ),
			new PropertyMetadata( null, OnFormatChanged ) );

		public UnitSymbols Symbols
		{
			get { return ( UnitSymbols )GetValue( SymbolsProperty ); }
			set { SetValue( SymbolsProperty, value ); }
		}
		#endregion

		public FormattedTextBlock()
		{
			// The source is Format, but Convert reads all properties directly, so this binding
			// only triggers the recomputation of Text. It is created before the resource
			// references below because their change callback calls UpdateTarget on this binding's
			// expression.
			this.SetBinding( TextProperty, new System.Windows.Data.Binding()
			{
				Path = new PropertyPath( FormatProperty ),
				RelativeSource = System.Windows.Data.RelativeSource.Self,
				Mode = System.Windows.Data.BindingMode.OneWay,
				Converter = this
			} );

			// Dynamic resource references. If no resource with the key is found, the property
			// stays null and FormatValue falls back to the static Default. When a matching
			// resource appears or changes, OnFormatChanged refreshes the text.
			this.SetResourceReference( Int32FormatterProperty, "Int32Formatter.Default" );
			this.SetResourceReference( DoubleFormatterProperty, "DoubleFormatter.Default" );
			this.SetResourceReference( DateTimeFormatterProperty, "DateTimeFormatter.Default" );
			this.SetResourceReference( TimeSpanFormatterProperty, "TimeSpanFormatter.Default" );
			this.SetResourceReference( AngleFormatterProperty, "AngleFormatter.Default" );
			this.SetResourceReference( LengthFormatterProperty, "LengthFormatter.Default" );
			this.SetResourceReference( AreaFormatterProperty, "AreaFormatter.Default" );
			this.SetResourceReference( VolumeFormatterProperty, "VolumeFormatter.Default" );
			this.SetResourceReference( MassFormatterProperty, "MassFormatter.Default" );
			this.SetResourceReference( SymbolsProperty, "UnitSymbols.Default" );
		}

		/// <summary>
		/// Ignores the incoming value, which is the Format string, and reads Format and the four
		/// slots itself. Example: Format "{0} of {1}" with Value0 3 and Value1 5 gives the
		/// formatter's text for 3, then " of ", then the text for 5.
		/// </summary>
		object System.Windows.Data.IValueConverter.Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			if ( Format != null )
			{
				// Values already turned into strings by FormatValue no longer honour format
				// specifiers such as {0:N2}, because strings are not formattable; alignment such
				// as {0,8} still applies. Values passed through unchanged use the specifier with
				// the supplied culture.
				return string.Format( culture, Format,
					FormatValue( Value0, Value0Formatter ),
					FormatValue( Value1, Value1Formatter ),
					FormatValue( Value2, Value2Formatter ),
					FormatValue( Value3, Value3Formatter ) );
			}
			// DoNothing keeps the previous Text instead of clearing it.
			return System.Windows.Data.Binding.DoNothing;
		}

		/// <summary>
		/// Dispatches on the exact runtime type of the boxed value, checked in this order. An int
		/// is never treated as a double, and a long or a float matches nothing.
		/// </summary>
		private object FormatValue( object value, object formatter )
		{
			if ( value is int )
			{
				return ( formatter as Int32Formatter ?? Int32Formatter ?? Int32Formatter.Default ).ToString( ( int )value );
			}
			else if ( value is double )
			{
				return ( formatter as DoubleFormatter ?? DoubleFormatter ?? DoubleFormatter.Default ).ToString( ( double )value );
			}
			else if ( value is DateTime )
			{
				return ( formatter as DateTimeFormatter ?? DateTimeFormatter ?? DateTimeFormatter.Default ).ToString( ( DateTime )value );
			}
			else if ( value is TimeSpan )
			{
				return ( formatter as TimeSpanFormatter ?? TimeSpanFormatter ?? TimeSpanFormatter.Default ).ToString( ( TimeSpan )value );
			}
			else if ( value is Angle )
			{
				return ( formatter as AngleFormatter ?? AngleFormatter ?? AngleFormatter.Default ).ToString( ( Angle )value );
			}
			else if ( value is Length )
			{
				return ( formatter as LengthFormatter ?? LengthFormatter ?? LengthFormatter.Default ).ToString( ( Length )value, Symbols ?? UnitSymbols.Default );
			}
			else if ( value is Area )
			{
				return ( formatter as AreaFormatter ?? AreaFormatter ?? AreaFormatter.Default ).ToString( ( Area )value, Symbols ?? UnitSymbols.Default );
			}
			else if ( value is Volume )
			{
				return ( formatter as VolumeFormatter ?? VolumeFormatter ?? VolumeFormatter.Default ).ToString( ( Volume )value, Symbols ?? UnitSymbols.Default );
			}
			else if ( value is Mass )
			{
				return ( formatter as MassFormatter ?? MassFormatter ?? MassFormatter.Default ).ToString( ( Mass )value, Symbols ?? UnitSymbols.Default );
			}
			// Any other type, including null and strings, is returned unchanged and formatted by
			// string.Format itself.
			return value;
		}

		/// <summary>
		/// Get-only Text on this type: code holding a FormattedTextBlock can read the converted
		/// result but cannot assign it through this property.
		/// </summary>
		public string Text
		{
			get { return base.Text; }
		}

		/// <summary>
		/// The binding is one-way, so nothing is ever written back.
		/// </summary>
		object System.Windows.Data.IValueConverter.ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return System.Windows.Data.Binding.DoNothing;
		}
	}
}
