namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public enum GeoSymbolType
    {
        Point = 1,
        Line = 2
    }
}
