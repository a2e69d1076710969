/*
 * Supplies the current time in the machine's local zone through IDateTimeNow.
 */
using System;

namespace Brimeto.Geospatial.Cscm
{
    public class LocalNow : IDateTimeNow
    {
        public DateTime Now => DateTime.Now;
    }
}
