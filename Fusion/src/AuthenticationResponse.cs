/*
 * Immutable outcome of an authentication attempt with its token and text; the two-argument
 * constructor uses result.ToString() as the response text.
 */
namespace Fusion {
public class AuthenticationResponse {

    public AuthenticationResult Result { get; private set; }

    public AuthenticationToken Token { get; private set; }

    public string ResponseText { get; private set; }

    public AuthenticationResponse(AuthenticationResult result, AuthenticationToken authenticationToken) : this(result, authenticationToken, result.ToString()) {}

    public AuthenticationResponse(AuthenticationResult result, AuthenticationToken authenticationToken, string responseText) {
        Result       = result;
        Token        = authenticationToken;
        ResponseText = responseText;
    }

}

}
