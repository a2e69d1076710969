/*
 * Units counted up from Meters at 1, so Feet is 2 and SquareFeet is 17; area units share this
 * list.
 */
namespace Connect.Maps.WebAPI.DTOs.Template
{
    public enum DistanceUnit
    {
        Meters = 1,
        Feet,
        Inches,
        Yards,
        Kilometers,
        Miles,
        NauticalMiles,
        USSurveyFeet,
        Millimeters,
        NamibianMeters,
        Chains,
        Links,
        Centimeters,
        Acres,
        SquareMeters,
        SquareKilometers,
        SquareFeet
    }
}
