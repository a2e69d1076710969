/*
 * Requests and renews authorization tokens asynchronously, each call taking an AuthenticationToken
 * and, except the availability check, a TimeSpan duration. Single and batch forms pair up:
 * RequestToken with RequestTokens taking a params array of actions, RequestRenew with
 * RequestRenewTokens taking a list of AuthorizationTokens.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Fusion {
    public interface IUserAuthorization {
        Task<AuthorizationResponse>                 RequestToken( AuthenticationToken authenticationToken, TimeSpan duration, String action);
        Task<IReadOnlyList<AuthorizationResponse>>  RequestTokens( AuthenticationToken authenticationToken, TimeSpan duration, params String[] actions);
        Task<AuthorizationResponse>                 RequestRenew( AuthorizationToken authorizationToken, TimeSpan duration, AuthenticationToken authenticationToken);
        Task<IReadOnlyList<AuthorizationResponse>>  RequestRenewTokens( IReadOnlyList<AuthorizationToken> authorizationTokens, TimeSpan duration, AuthenticationToken authenticationToken);
        Task<IReadOnlyList<AuthorizationAvailableResponse>> IsAuthorizationAvailable( AuthenticationToken authenticationToken, params String[] actions);
    }
}
