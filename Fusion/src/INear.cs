using System;

namespace Fusion {
    public interface INear<T> {
        /// <summary>
        /// Test whether this and another instance are near each other.
        /// </summary>
        /// <param name="allowedErrorInUnitsInLastPlace">
        /// The test target instance will be converted to the same binary representation as this instance, and then
        /// the binary values will be compared by calculating the absolute difference between them. The Near(...) method
        /// returns <c>true</c> if the difference is less than or equal to this argument.
        /// </param>
        Boolean Near( T other, Int32 allowedErrorInUnitsInLastPlace = 10);
    }
}
