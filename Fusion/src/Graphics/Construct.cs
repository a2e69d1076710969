/*
 * Three construct kinds, Points, Lines and Triangles; Points is zero and default.
 */
namespace Fusion.Graphics {
    public enum Construct {
        Points,
        Lines,
        Triangles
    }
}
