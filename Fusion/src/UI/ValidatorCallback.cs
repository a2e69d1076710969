/*
 * Callback that checks a value under a given CultureInfo, returning a Boolean.
 */
using System;
using System.Globalization;

namespace Fusion.UI {
    public delegate Boolean ValidatorCallback( System.Object value, CultureInfo cultureInfo);
}
