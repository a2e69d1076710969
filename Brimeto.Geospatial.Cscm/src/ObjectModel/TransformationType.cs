namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Enumerates the transformation types that are supported.
    /// </summary>
    public enum TransformationType
    {
        /// <summary>
        /// Molodensky datum transformation. Parameters are 3-element translation vector (deltaX, deltaY, deltaZ),
        /// 3-element rotation vector (theta1, theta2, theta3), and scale.
        /// </summary>
        Molodensky = 0,

        /// <summary>
        /// Seven parameter datum transformation. Parameters are 3-element translation vector (deltaX, deltaY, deltaZ),
        /// 3-element rotation vector (theta1, theta2, theta3), and scale.
        /// </summary>
        SevenParameter = 1,

        /// <summary>
        /// Multiple regression datum transformation. Parameters are 60-element coefficient vector.
        /// </summary>
        MultipleRegression = 2,

        /// <summary>
        /// Grid based datum transformation.
        /// </summary>
        GridDatum = 3,

        /// <summary>
        /// Differential GPS datum transformation.
        /// </summary>
        RtcmDatum = 4,

        /// <summary>
        /// Time dependant transformation.
        /// </summary>
        TimeDependent = 5
    }
}
