/*
 * Conflict error with a settable ETag and only the default constructor.
 */
using System;

namespace Connect.Maps.WebAPI.DTOs.Exceptions
{
    public class GeoConflictException : Exception
    {
        public string ETag { get; set; }
    }
}
