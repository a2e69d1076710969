/*
 * Three rounding directions; Nearest is zero and the default value.
 */
namespace Fusion {
    public enum RoundingMode {
        Nearest,
        Up,
        Down
    }
}
