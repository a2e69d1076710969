/*
 * Signs a user in through the client and, when the service refuses with the
 * "API_UNAUTHORIZED_ACCESS" error code and options were given, shows a web UI flow and then
 * retries the sign-in once. Both public methods follow the same path: first call, pick a start
 * URL, open the web UI from the start URL until the end URL, then call again. BuildStartUrl adds
 * the end URL as redirectUri, plus an optional lang, to the start URL. The caller's options object
 * can be changed, because a found start URL is written back into ProfileCompletionUri.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Auth;
using Brimeto.WebUI;

namespace Brimeto.Connect.Client
{
    public static class LoginExtensions
    {
        #region [Fields(s)]

        /// <summary>
        /// End URL for the obsolete flow when the options give no ProfileCompletedUri; it is also
        /// sent as the redirectUri value.
        /// </summary>
        private static readonly Uri DefaultEndUrl = new Uri("tcps://callback");

        #endregion

        /// <summary>
        /// Obsolete! 
        /// Exchanging an id token to get a connect access token is deprecated.
        /// </summary>
        [Obsolete("Exchanging TID token to get connect access token is deprecated, please use TID access token.")]
        public static async Task<BrimetoConnectUser> LoginAsync(this IBrimetoConnectClient client, string idToken, LoginOptions options, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));
            #pragma warning disable CS0618
            BrimetoConnectUser result;
            try
            {
                result = await client.LoginAsync(idToken, cancellationToken);
                return result;
            }
            catch (InvalidServiceOperationException ex)
            {
                // Any other error, or null options, goes up unchanged, so no web flow can start
                // without options.
                if (ex.ErrorCode != "API_UNAUTHORIZED_ACCESS" || options == null) throw;
                if (options.ProfileCompletionUri == null)
                {
                    // A start URL set by the caller wins; only when it is missing is the server's
                    // "complianceUrl" entry read from the exception data.
                    var urlStr = ex.Data["complianceUrl"] as string;
                    if (string.IsNullOrEmpty(urlStr))
                    {
                        throw new Exception("The url to start a web flow cannot be discovered from server response. Please provide a ProfileCompletionUri in options parameter.", ex);
                    }
                    try
                    {
                        options.ProfileCompletionUri = urlStr.StartsWith("http", StringComparison.Ordinal) ? new Uri(urlStr) : new Uri(client.ServiceUri, urlStr);
                    }
                    catch (Exception ex1)
                    {
                        throw new Exception("Cannot parse the url to start the web flow from the server response.", ex1);
                    }
                }
            }
            var endUrl = options.ProfileCompletedUri ?? DefaultEndUrl;
            var startUrl = BuildStartUrl(options.ProfileCompletionUri, endUrl, options.Language);
            // Waits for the web UI to reach the end URL before retrying; errors from the retry are
            // not caught, so the web flow runs at most once per call.
            await WebUIFactory.Create(options.Configuration).ExecuteAsync(startUrl, endUrl).ConfigureAwait(false);
            // now that profile completion screens are done, try to get provisioning again
            result = await client.LoginAsync(idToken, cancellationToken).ConfigureAwait(false);
#pragma warning restore CS0618
            return result;
        }

        public static async Task<BrimetoConnectUser> InitializeBrimetoConnectUserAsync(this IBrimetoConnectClient client, string idToken, string accessToken, LoginOptions options = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            BrimetoConnectUser result;
            try
            {
                result = await client.InitializeBrimetoConnectUserAsync(idToken, accessToken, cancellationToken);
                return result;
            }
            catch (InvalidServiceOperationException ex)
            {
                if (ex.ErrorCode != "API_UNAUTHORIZED_ACCESS" || options == null) throw;
                if (options.ProfileCompletionUri == null)
                {
                    // The start URL comes from the service host and port, always with https,
                    // whatever scheme ServiceUri uses.
                    var urlStr = $"https://{client.ServiceUri.Authority}/tc/app/"  ;
                    options.ProfileCompletionUri = new Uri(urlStr);
                }
            }
            // When no end URL is given, it defaults to the root of the same authority.
            var endUrl = options.ProfileCompletedUri ?? new Uri($"https://{client.ServiceUri.Authority}/");
            var startUrl = BuildStartUrl(options.ProfileCompletionUri, endUrl, options.Language);
            await WebUIFactory.Create(options.Configuration).ExecuteAsync(startUrl, endUrl).ConfigureAwait(false);
            // now that profile completion screens are done, try to get provisioning again
            result = await client.InitializeBrimetoConnectUserAsync(idToken, accessToken, cancellationToken).ConfigureAwait(false);

            return result;
        }

        internal static Uri BuildStartUrl(Uri baseUri, Uri endUri, string lang)
        {
            if (baseUri == null)
                throw new ArgumentNullException(nameof(baseUri));

            if (endUri == null)
                throw new ArgumentNullException(nameof(endUri));

            var str = $"redirectUri={Uri.EscapeDataString(endUri.OriginalString)}";

            if (lang != null)
            {
                str = $"lang={Uri.EscapeDataString(lang)}&{str}";
            }

            // The leading '#' and '?' are cut off so that the UriBuilder's own separators are not
            // doubled.
            var fragment = baseUri.Fragment;

            if (!string.IsNullOrEmpty(fragment))
                fragment = fragment.Remove(0, 1);

            var qstr = baseUri.Query;

            if (!string.IsNullOrEmpty(qstr))
                qstr = qstr.Remove(0, 1);

            if (!string.IsNullOrEmpty(fragment))
            {
                // A fragment that already has a query-like part gets the new parameters after '&'.
                if (fragment.IndexOf('?') != -1)
                    fragment = $"{fragment}&{str}";
                else
                    fragment = $"{fragment}?{str}";
            }
            else if (string.IsNullOrEmpty(qstr))
            {
                qstr = str;
            }
            else
            {
                if (qstr.EndsWith("?"))
                    qstr = $"{qstr}{str}";
                else
                    qstr = $"{qstr}&{str}";
            }

            // When the fragment takes the parameters, the original query is kept as it was.
            return new UriBuilder(baseUri.Scheme, baseUri.Host, baseUri.Port, baseUri.AbsolutePath) { Query = qstr, Fragment = fragment }.Uri;
        }
    }
}
