/*
 * Access token for authentication; adds nothing to principal and expiry.
 */
using System;

namespace Fusion {
public abstract class AuthenticationToken : AccessControlToken {

    public AuthenticationToken(string principal, DateTime? expires) : base(principal, expires) {}
    
}

}
