namespace Fusion
{
    /// <summary>
    /// Enumerates units for density 
    /// </summary>
    public enum DensityUnit
    {
        KilogramsPerCubicMeter = 0,
        TonsPerCubicMeter = 1,
        NewtonsPerCubicMeter = 2,
        KilonewtonsPerCubicMeter = 3,
        PoundForcePerCubicFoot = 4
    }
}
