/*
 * Three-way marker whose default value 0 is None, else From or To.
 */
namespace Brimeto.Geospatial.Cscm.Serializers
{
    internal enum DisplacementModelPosition
    {
        None,
        From,
        To
    }
}
