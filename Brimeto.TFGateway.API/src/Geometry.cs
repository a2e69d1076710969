/*
 * Abstract geometry whose concrete class fixes Type, with a factory that maps Point, Line and Area
 * to their classes.
 */
namespace Brimeto.TFGateway.API
{
    [Newtonsoft.Json.JsonConverter(typeof(GeometryConverter))]
    public abstract class Geometry
    {
        public abstract GeometryType Type
        {
            get;
        }

        public static Geometry Create(GeometryType type)
        {
            switch (type)
            {
                case GeometryType.Point: return new Point();
                case GeometryType.Line: return new Line();
                case GeometryType.Area: return new Area();
                // Any other GeometryType value throws a plain System.Exception.
                default: throw new System.Exception("Unsupported geometry type");
            }
        }
    }
}
