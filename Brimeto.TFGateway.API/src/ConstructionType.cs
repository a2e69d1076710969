/*
 * The kind of a construction; Construction.Create picks GNSSConstruction for Gnss and Control and
 * CompoundConstruction for the geometric kinds.
 */
namespace Brimeto.TFGateway.API
{
    public enum ConstructionType
    {
        Gnss,
        Control,
        Point,
        Line,
        Arc,
        Offset,
        Plane,
        Sphere,
        Cylinder,
        Cone
    }
}
