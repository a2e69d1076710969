/*
 * Splits text into a leading decimal number and trailing unit text.
 */
using System.Text.RegularExpressions;

namespace Fusion.Formatting {
    static class Regexes {

        public static readonly Regex DecimalFormat = new Regex(@"^([-+]?\d*[.,]?\d+([eE][-+]?\d+)?)\s*(.*)$");

    }
}
