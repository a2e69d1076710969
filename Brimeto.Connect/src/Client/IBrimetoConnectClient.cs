using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brimeto.Connect.Client
{
    /// <summary>
    /// A client of the Brimeto Connect service. The caller hands it in; <see cref="LoginExtensions"/> adds the profile-completion web flow to it.
    /// </summary>
    public interface IBrimetoConnectClient
    {
        /// <summary>
        /// The address of the Connect service.
        /// </summary>
        Uri ServiceUri { get; }

        /// <summary>
        /// Obsolete! Exchanges an id token to get a connect user.
        /// </summary>
        [Obsolete("Exchanging TID token to get connect access token is deprecated, please use TID access token.")]
        Task<BrimetoConnectUser> LoginAsync(string idToken, CancellationToken cancellationToken);

        /// <summary>
        /// Initializes a connect user from an id token and an access token.
        /// </summary>
        Task<BrimetoConnectUser> InitializeBrimetoConnectUserAsync(string idToken, string accessToken, CancellationToken cancellationToken);
    }
}
