/*
 * Immutable answer for one action name with its authorization result and text, which defaults to
 * result.ToString() when the two-argument constructor is used.
 */
using System;

namespace Fusion {
public class AuthorizationAvailableResponse {

    public string Action { get; private set; }
    public AuthorizationResult Result { get; private set; }

    public string ResponseText { get; private set; }

    public AuthorizationAvailableResponse(string action, AuthorizationResult result) : this(action, result, result.ToString()) {}

    public AuthorizationAvailableResponse(string action, AuthorizationResult result, string responseText) {
        Action       = action;
        Result       = result;
        ResponseText = responseText;
    }
}

}
