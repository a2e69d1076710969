/*
 * Access token tied to one action, with a renewal deadline; the inherited IsValidFor checks only
 * Expires, not RenewableUntil.
 */
using System;

namespace Fusion {
public abstract class AuthorizationToken : AccessControlToken {

    public DateTime? RenewableUntil { get; private set; }
    
    public string Action { get; private set; }

    public AuthorizationToken(string principal, DateTime? expires, DateTime? renewableUntil, string action) : base(principal, expires) {
        RenewableUntil = renewableUntil;
        Action         = action;
    }

}

}
