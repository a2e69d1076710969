namespace Fusion
{
    /// <summary>
    /// Enumerates units for area 
    /// </summary>
    public enum AreaUnit
    {
        SquareMillimeter = 0,
        SquareCentimeter = 1,
        SquareMeter = 2,
        SquareInch = 3,
        SquareFoot = 4,
        SquareYard = 5
    }
}
