/*
 * Three item stretch modes; None is zero and the default value.
 */
namespace Fusion.UI {
    public enum ItemStretch {
        None,
        Uniform,
        UniformStretchToFit,
    }
}
