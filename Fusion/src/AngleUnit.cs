namespace Fusion
{
    /// <summary>
    /// Enumerates units for angle 
    /// </summary>
    public enum AngleUnit 
    {
        Degrees = 1,
        Radians = 2
    }
}
