/*
 * Enum helpers that the filters, sort fields and excludes use: FilterByAttribute picks the members
 * whose field carries an attribute, and ToEnum parses a member's exact name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Connect.Maps.Utilities.Extensions
{
    public static class EnumX
    {
        /// <summary>
        /// The members of TEnum, in declared order, whose field carries TAttr.
        /// </summary>
        public static IEnumerable<TEnum> FilterByAttribute<TEnum, TAttr>()
            where TEnum : struct
            where TAttr : Attribute
        {
            return typeof(TEnum)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.IsDefined(typeof(TAttr), false))
                .Select(f => (TEnum)f.GetValue(null));
        }

        /// <summary>
        /// Parses the exact (case-sensitive) name of a member of T.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value, false);
        }
    }
}
