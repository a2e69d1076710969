/*
 * Two fallbacks after a failed parse; UseZero is zero and the default.
 */
namespace Fusion.UI {
    public enum OnParseFailure {
        UseZero,
        UsePreviousValue,
    }
}
