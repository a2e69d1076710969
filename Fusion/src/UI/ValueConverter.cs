/*
 * Bases for typed single-value converters that can be written directly as XAML markup extensions,
 * the single-value twins of MultiValueConverter. Subclasses implement the typed Convert, and
 * TwoWayValueConverter subclasses also the typed ConvertBack; the interface methods adapt objects
 * to them.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Fusion.UI
{
	[MarkupExtensionReturnType( typeof( IValueConverter ) )]
	[Localizability( LocalizationCategory.Ignore, Readability = Readability.Unreadable, Modifiability = Modifiability.Unmodifiable )]
	public abstract class ValueConverter<TSource, TTarget> : MarkupExtension, IValueConverter
	{
		public abstract TTarget Convert( TSource value, object parameter, CultureInfo culture );

		public override sealed object ProvideValue( IServiceProvider serviceProvider )
		{
			return this;
		}

		object IValueConverter.Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			try
			{
				// The cast throws if the value is not a TSource, such as DependencyProperty.UnsetValue
				// before a binding resolves; DoNothing then leaves the target unchanged.
				return Convert( ( TSource )value, parameter, culture );
			}
			catch ( Exception ex )
			{
				Trace.TraceWarning( "[{0}] Invalid value conversion from {1} to {2}. Exception: {3}", GetType(), typeof( TSource ), typeof( TTarget ), ex );
				return Binding.DoNothing;
			}
		}

		object IValueConverter.ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return ConvertBackValue( value, parameter, culture );
		}

		/// <summary>
		/// One-way converters convert nothing back.
		/// </summary>
		internal virtual object ConvertBackValue( object value, object parameter, CultureInfo culture )
		{
			throw new NotSupportedException();
		}
	}

	public abstract class TwoWayValueConverter<TSource, TTarget> : ValueConverter<TSource, TTarget>
	{
		public abstract TSource ConvertBack( TTarget value, object parameter, CultureInfo culture );

		internal override sealed object ConvertBackValue( object value, object parameter, CultureInfo culture )
		{
			try
			{
				return ConvertBack( ( TTarget )value, parameter, culture );
			}
			catch ( Exception ex )
			{
				Trace.TraceWarning( "[{0}] Invalid value conversion from {1} to {2}. Exception: {3}", GetType(), typeof( TTarget ), typeof( TSource ), ex );
				return Binding.DoNothing;
			}
		}
	}
}
