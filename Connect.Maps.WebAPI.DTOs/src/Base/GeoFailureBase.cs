/*
 * Empty abstract base for failure types; it declares no members.
 */
namespace Connect.Maps.WebAPI.DTOs.Base
{
    public abstract class GeoFailureBase
    {

    }
}
