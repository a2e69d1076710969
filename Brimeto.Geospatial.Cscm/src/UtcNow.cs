/*
 * Supplies the current time as UTC through the IDateTimeNow abstraction.
 */
using System;

namespace Brimeto.Geospatial.Cscm
{
    public class UtcNow : IDateTimeNow
    {
        public DateTime Now => DateTime.UtcNow;
    }
}
