/*
 * Base for access tokens carrying a principal and an optional expiry; a null Expires means
 * IsValidFor is always true.
 */
using System;

namespace Fusion {
public abstract class AccessControlToken : IDisposable {

    public string Principal { get; private set; }

    public DateTime? Expires { get; private set; }

    public AccessControlToken(string principal, DateTime? expires) {
        Principal = principal;
        Expires   = expires;
    }

    public virtual void Dispose() {}

    public virtual bool IsValidFor(TimeSpan duration) {
        if (Expires != null) {
            // Strict comparison against UTC now: a token expiring in 10 minutes passes for 5
            // minutes but fails for 10.
            return DateTime.UtcNow + duration < Expires.Value;
        } else {
            return true;
        }
    }

    public abstract override string ToString();
    

}

}
