/*
 * Empty marker attribute that may be applied only to fields.
 */
using System;

namespace Connect.Maps.WebAPI.DTOs
{
    [AttributeUsage(AttributeTargets.Field)]
    public class IdAttribute : Attribute
    {
    }
}
