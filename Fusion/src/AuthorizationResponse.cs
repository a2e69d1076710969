/*
 * Immutable outcome of an authorization request with its token and text; the two-argument
 * constructor uses result.ToString() as the response text.
 */
namespace Fusion {
public class AuthorizationResponse {

    public AuthorizationResult Result { get; private set; }

    public AuthorizationToken Token { get; private set; }

    public string ResponseText { get; private set; }

    public AuthorizationResponse(AuthorizationResult result, AuthorizationToken authorizationToken) : this(result, authorizationToken, result.ToString()) {}

    public AuthorizationResponse(AuthorizationResult result, AuthorizationToken authorizationToken, string responseText) {
        Result       = result;
        Token        = authorizationToken;
        ResponseText = responseText;
    }

}

}
