using System;

namespace Brimeto.Geospatial.Cscm
{
    /// <summary>
    /// Abstraction of a method to retrieve the current system time.
    /// </summary>
    public interface IDateTimeNow
    {
        /// <summary>
        /// Gets the current system time.
        /// </summary>
        DateTime Now { get; }
    }
}
