/*
 * Base for typed multi-binding converters that can be written directly as XAML markup extensions.
 * Subclasses implement the typed Convert, and the interface method adapts object arrays to it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Fusion.UI
{
	[MarkupExtensionReturnType( typeof( IMultiValueConverter ) )]
	[Localizability( LocalizationCategory.Ignore, Readability = Readability.Unreadable, Modifiability = Modifiability.Unmodifiable )]
	public abstract class MultiValueConverter<TSource, TTarget> : MarkupExtension, IMultiValueConverter
	{
		public abstract TTarget Convert( TSource[] values, object parameter, CultureInfo culture );

		public override sealed object ProvideValue( IServiceProvider serviceProvider )
		{
			return this;
		}

		object IMultiValueConverter.Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
		{
			try
			{
				// Cast throws if any value is not a TSource, such as DependencyProperty.UnsetValue
				// before a binding resolves. The catch logs the exception, and DoNothing leaves
				// the target unchanged.
				return Convert( values.Cast<TSource>().ToArray(), parameter, culture );
			}
			catch ( Exception ex )
			{
				Trace.TraceWarning( "[{0}] Invalid multi value conversion from {1} to {2}. Exception: {3}", GetType(), typeof( TSource ), typeof( TTarget ), ex );
				return Binding.DoNothing;
			}
		}

		object[] IMultiValueConverter.ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
		{
			throw new NotSupportedException();
		}
	}
}
