namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Linear units of measure
    /// </summary>
    public enum LinearUnit
    {
        /// <summary>
        /// Linear unit for millimetres.
        /// </summary>
        Millimetre = 1025,

        /// <summary>
        /// Linear unit for centimetres.
        /// </summary>
        Centimetre = 1033,

        /// <summary>
        /// Linear unit for metres.
        /// </summary>
        Metre = 9001,

        /// <summary>
        /// Linear unit for kilometres.
        /// </summary>
        Kilometre = 9036,

        /// <summary>
        /// Linear unit for British chains.
        /// </summary>
        BritishChain = 9042,

        /// <summary>
        /// Linear unit for British feet.
        /// </summary>
        BritishFoot = 9041,

        /// <summary>
        /// Linear unit for British links.
        /// </summary>
        BritishLink = 9043,

        /// <summary>
        /// Linear unit for British yards.
        /// </summary>
        BritishYard = 9040,

        /// <summary>
        /// Linear unit for international chains.
        /// </summary>
        InternationalChain = 9097,

        /// <summary>
        /// Linear unit for international feet.
        /// </summary>
        InternationalFoot = 9002,

        /// <summary>
        /// Linear unit for international links.
        /// </summary>
        InternationalLink = 9098,

        /// <summary>
        /// Linear unit for international yards.
        /// </summary>
        InternationalYard = 9096,

        /// <summary>
        /// Linear unit for statute miles.
        /// </summary>
        StatuteMile = 9093,

        /// <summary>
        /// Linear unit for nautical miles.
        /// </summary>
        NauticalMile = 9030,

        /// <summary>
        /// Linear unit for US survey chains.
        /// </summary>
        USSurveyChain = 9033,

        /// <summary>
        /// Linear unit for US survey feet.
        /// </summary>
        USSurveyFoot = 9003,

        /// <summary>
        /// Linear unit for US survey links.
        /// </summary>
        USSurveyLink = 9034,

        /// <summary>
        /// Linear unit for US survey miles.
        /// </summary>
        USSurveyMile = 9035,

        /// <summary>
        /// Linear unit for German legal metres.
        /// </summary>
        GermanLegalMetre = 9031,

    }
}
