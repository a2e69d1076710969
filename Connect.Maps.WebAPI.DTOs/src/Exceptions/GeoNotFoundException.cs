/*
 * Not-found error whose only constructor passes its message to Exception.
 */
using System;

namespace Connect.Maps.WebAPI.DTOs.Exceptions
{
    public class GeoNotFoundException : Exception
    {
        public GeoNotFoundException(string msg) : base(msg)
        {
        }
    }
}
