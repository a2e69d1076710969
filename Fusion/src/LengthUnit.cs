/*
 * Twelve length units, metric, imperial and US survey; Millimeter is zero and default.
 */
namespace Fusion {
    public enum LengthUnit {
        Millimeter,
        Centimeter,
        Meter,
        Inch,
        Foot,
        Yard,
        Kilometer,
        Mile,
        USSurveyFoot,
        USSurveyInch,
        USSurveyYard,
        USSurveyMile,
    }
}
