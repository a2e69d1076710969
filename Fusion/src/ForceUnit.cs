namespace Fusion
{
    /// <summary>
    /// Enumerates units for force 
    /// </summary>
    public enum ForceUnit
    {
        /// <summary>
        /// Newton [N]
        /// </summary>
        Newton = 0,
        /// <summary>
        /// Pound-force [lbf]
        /// </summary>
        PoundForce = 1,
        /// <summary>
        /// Kilo-pound-force [klbf]
        /// </summary>
        KiloPound = 2,
        /// <summary>
        /// Kilogram [kgf] (equivalent in gravitational field)
        /// </summary>
        KilogramForce = 3,
        /// <summary>
        /// Tonne-force [tf] (equivalent in gravitational field)
        /// </summary>
        TonneForce = 4,
        Kilonewton = 6,
        Decanewton = 7,
    }
}
