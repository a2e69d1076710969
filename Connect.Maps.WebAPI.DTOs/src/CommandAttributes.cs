/*
 * Declares two empty marker attributes allowed only on fields, so only their presence on a field
 * matters.
 */
using System;

namespace Connect.Maps.WebAPI.DTOs
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SortByAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class FilterAttribute : Attribute
    {
    }
}
