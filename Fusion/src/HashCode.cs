/*
 * Combines hash codes, for GetHashCode overrides that hash several fields. The combination depends
 * on the order of the values, and a null object hashes as 0.
 */
namespace Fusion {

public static class HashCode {

    public static int GetHashCode(params int[] hashCodes) {
        unchecked {
            int hash = 17;
            foreach (int hashCode in hashCodes) {
                hash = hash * 31 + hashCode;
            }
            return hash;
        }
    }

    public static int GetHashCode(object value) {
        return value == null ? 0 : value.GetHashCode();
    }

}

}
