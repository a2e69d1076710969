/*
 * Wraps a plain delegate as a single-value converter, the twin of MultiValueConverter.Create: the
 * delegate is kept in a private sealed subclass whose Convert forwards the value to it. The
 * parameter and culture are ignored.
 */
namespace Fusion.UI
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Defines the method that creates value converters.
    /// </summary>
    public static class ValueConverter
    {
        /// <summary>
        /// Creates a value converter.
        /// </summary>
        /// <typeparam name="TSource">
        /// The type of the source value.
        /// </typeparam>
        /// <typeparam name="TTarget">
        /// The type of the target value.
        /// </typeparam>
        /// <param name="convert">
        /// The sub-converter.
        /// </param>
        /// <returns>
        /// A <see cref="ValueConverter{TSource,TTarget}"/> instance.
        /// </returns>
        public static ValueConverter<TSource, TTarget> Create<TSource, TTarget>(Func<TSource, TTarget> convert)
        {
            if (convert == null)
            {
                throw new ArgumentNullException("convert");
            }

            return new Converter<TSource, TTarget>(convert);
        }

        private sealed class Converter<TSource, TTarget> : ValueConverter<TSource, TTarget>
        {
            private readonly Func<TSource, TTarget> convert;

            public Converter(Func<TSource, TTarget> convert)
            {
                this.convert = convert;
            }

            public override TTarget Convert(TSource value, object parameter, CultureInfo culture)
            {
                return this.convert(value);
            }
        }
    }
}
