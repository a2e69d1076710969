/*
 * Error for a gone resource; the message passes straight to Exception.
 */
using System;

namespace Connect.Maps.WebAPI.DTOs.Exceptions
{
    public class GeoGoneException : Exception
    {
        public GeoGoneException(string msg) : base(msg)
        {
        }
    }
}
