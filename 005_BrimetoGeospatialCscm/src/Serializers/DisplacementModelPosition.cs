namespace Brimeto.Geospatial.Cscm.Serializers
{
    internal enum DisplacementModelPosition
    {
        unknown,
        first,
        end
    }
}
