/*
 * Wraps plain delegates as multi-value converters. Each Create overload stores the delegate in a
 * private sealed subclass whose Convert override forwards the source array to it, in the second
 * form together with the cast converter parameter. The culture is ignored in both forms.
 */
namespace Fusion.UI
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Defines the method that create multi-value converters.
    /// </summary>
    public static class MultiValueConverter
    {
        /// <summary>
        /// Creates a multi-value converter.
        /// </summary>
        /// <typeparam name="TSource">
        /// The type of the source values.
        /// </typeparam>
        /// <typeparam name="TTarget">
        /// The type of the target value.
        /// </typeparam>
        /// <param name="convert">
        /// The sub-converter.
        /// </param>
        /// <returns>
        /// A multi-value <see cref="MultiValueConverter{TSource,TTarget}"/> instance.
        /// </returns>
        public static MultiValueConverter<TSource, TTarget> Create<TSource, TTarget>(Func<TSource[], TTarget> convert)
        {
            // The two-type form suits conversions that need no parameter; the parameter and
            // culture passed to Convert are discarded.
            return new Converter<TSource, TTarget>(convert);
        }

        /// <summary>
        /// Creates a multi-value converter.
        /// </summary>
        /// <typeparam name="TSource">
        /// The type of the source values.
        /// </typeparam>
        /// <typeparam name="TParameter">
        /// The type of the converter parameter.
        /// </typeparam>
        /// <typeparam name="TTarget">
        /// The type of the target value.
        /// </typeparam>
        /// <param name="convert">
        /// The sub-converter.
        /// </param>
        /// <returns>
        /// A multi-value <see cref="MultiValueConverter{TSource,TTarget}"/> instance.
        /// </returns>
        public static MultiValueConverter<TSource, TTarget> Create<TSource, TParameter, TTarget>(Func<TSource[], TParameter, TTarget> convert)
        {
            return new Converter<TSource, TParameter, TTarget>(convert);
        }

        private sealed class Converter<TSource, TTarget> : MultiValueConverter<TSource, TTarget>
        {
            private readonly Func<TSource[], TTarget> convert;

            public Converter(Func<TSource[], TTarget> convert)
            {
                this.convert = convert;
            }

            /// <summary>
            /// The delegate receives the value array as passed in, so a null or short array reaches
            /// it as is.
            /// </summary>
            public override TTarget Convert(TSource[] value, object parameter, CultureInfo culture)
            {
                return this.convert(value);
            }
        }

        private sealed class Converter<TSource, TParameter, TTarget> : MultiValueConverter<TSource, TTarget>
        {
            private readonly Func<TSource[], TParameter, TTarget> convert;

            public Converter(Func<TSource[], TParameter, TTarget> convert)
            {
                this.convert = convert;
            }

            public override TTarget Convert(TSource[] value, object parameter, CultureInfo culture)
            {
                // The parameter is cast to TParameter, so a parameter of another type throws
                // InvalidCastException, and a null parameter throws when TParameter is a
                // non-nullable value type.
                return this.convert(value, (TParameter)parameter);
            }
        }
    }
}
