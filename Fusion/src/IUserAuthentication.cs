/*
 * Exposes a settable AuthenticationToken with a TokenChanged event, and asynchronously requests
 * tokens, renews them or builds redirect links; credentials default to null on both request
 * methods.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace Fusion {
    public interface IUserAuthentication {
        AuthenticationToken Token { get; set; }
        event EventHandler TokenChanged;

        Task<AuthenticationResponse> RequestToken( ICredentials credentials = null);
        Task<AuthenticationResponse> RequestRenew( AuthenticationToken authenticationToken, ICredentials credentials = null);
        Task<Uri> GetRedirectLink( AuthenticationToken authenticationToken, String targetUrl);
    }
}
