namespace Connect.Maps.WebAPI.DTOs.Template
{
    public enum GeoGeometryType
    {
        Point = 1,
        Line = 2,
        Area = 3
    }
}
