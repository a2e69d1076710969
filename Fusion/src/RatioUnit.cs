/*
 * Three ratio units; None is zero and the default value.
 */
namespace Fusion {
    public enum RatioUnit {
        None,
        Percent,
        Permille,
    }
}
