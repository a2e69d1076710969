/*
 * Tests the LoginOptions overloads of the client's login calls. When the client throws an
 * unauthorized-access error, these overloads write a web-flow start URL to standard output and
 * then call the client again. A fake client fails once with a chosen error and afterwards returns
 * a user whose Id echoes the call's arguments. StartUrl captures the console so each test can read
 * the URL back. The cases cover the retry, default and relative compliance URLs, errors that are
 * passed on, and where the parameters go in the start URL.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Auth;
using Brimeto.Connect.Client;
using Xunit;

#pragma warning disable CS0618

namespace Brimeto.Connect.Tests
{
    // The stand-in web UI writes the start URL to standard output; the tests of this one class run one at a time.
    public class LoginExtensionsTests
    {
        // A client as a caller hands it in: it answers with the given error on the first call, then with a user.
        class Client : IBrimetoConnectClient
        {
            /// <summary>
            /// Set by Unauthorized or by a test; when it is null, every call succeeds.
            /// </summary>
            public InvalidServiceOperationException FirstError;
            /// <summary>
            /// Counts calls to either method; after one failure and a retry the tests expect 2.
            /// </summary>
            public int Calls;

            public Uri ServiceUri { get; set; } = new Uri("https://connect.test/api/v1/");

            public Task<BrimetoConnectUser> LoginAsync(string idToken, CancellationToken cancellationToken)
            {
                return Answer(idToken);
            }

            public Task<BrimetoConnectUser> InitializeBrimetoConnectUserAsync(string idToken, string accessToken, CancellationToken cancellationToken)
            {
                return Answer(idToken + "/" + accessToken);
            }

            /// <summary>
            /// Post-increment means only the very first call sees 0 and throws FirstError. The
            /// user's Id is the argument text, so a test can tell which call the retry made and
            /// with what, e.g. "id/access" from InitializeBrimetoConnectUserAsync.
            /// </summary>
            Task<BrimetoConnectUser> Answer(string id)
            {
                if (Calls++ == 0 && FirstError != null)
                    throw FirstError;
                return Task.FromResult(new BrimetoConnectUser { Id = id });
            }
        }

        /// <summary>
        /// An unauthorized-access error as the service reports it, with the compliance URL put in
        /// the exception's Data only when one is given.
        /// </summary>
        static Client Unauthorized(string complianceUrl = null)
        {
            var error = new InvalidServiceOperationException("API_UNAUTHORIZED_ACCESS", "profile incomplete");
            if (complianceUrl != null)
                error.Data["complianceUrl"] = complianceUrl;
            return new Client { FirstError = error };
        }

        // Runs the call and returns the start URL that the web UI was given, or null when it was not run.
        static async Task<string> StartUrl(Func<Task<BrimetoConnectUser>> call)
        {
            // Console.Out is swapped for a writer and restored in finally, so a call that throws
            // still gives the console back before the exception reaches the test.
            var old = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                await call();
            }
            finally
            {
                Console.SetOut(old);
            }
            var text = output.ToString().Trim();
            // The URL is the last space-separated word of the trimmed output; empty output means
            // no web flow ran.
            return text.Length == 0 ? null : text.Substring(text.LastIndexOf(' ') + 1);
        }

        [Fact]
        public async Task LoginRunsTheWebFlowAtTheComplianceUrlThenLogsInAgain()
        {
            var client = Unauthorized("https://portal.test/complete");
            BrimetoConnectUser user = null;

            var start = await StartUrl(async () => user = await client.LoginAsync("id", new LoginOptions()));

            Assert.Equal("https://portal.test/complete?redirectUri=tcps%3A%2F%2Fcallback", start);
            Assert.Equal("id", user.Id);
            Assert.Equal(2, client.Calls);
        }

        [Fact]
        public async Task InitializeUserRunsTheWebFlowWithTheServiceDefaults()
        {
            var client = Unauthorized();
            BrimetoConnectUser user = null;

            var start = await StartUrl(async () => user = await client.InitializeBrimetoConnectUserAsync("id", "access", new LoginOptions()));

            // With no compliance URL in the error, the start page is built on the host of
            // ServiceUri, with its api/v1/ path dropped, and the redirect is that host's root.
            Assert.Equal("https://connect.test/tc/app/?redirectUri=https%3A%2F%2Fconnect.test%2F", start);
            Assert.Equal("id/access", user.Id);
            Assert.Equal(2, client.Calls);
        }

        [Fact]
        public async Task AnotherErrorOrNoOptionsIsThrownOn()
        {
            var other = new Client { FirstError = new InvalidServiceOperationException("API_NOT_FOUND", "no") };
            // Only the unauthorized code starts the web flow; another code reaches the caller
            // unchanged.
            var ex = await Assert.ThrowsAsync<InvalidServiceOperationException>(() => other.LoginAsync("id", new LoginOptions()));
            Assert.Equal("API_NOT_FOUND", ex.ErrorCode);

            // Null options give the unauthorized error back, even when it carries a compliance
            // URL.
            await Assert.ThrowsAsync<InvalidServiceOperationException>(() => Unauthorized("https://portal.test/").InitializeBrimetoConnectUserAsync("id", "access", null));
        }

        [Fact]
        public async Task NoComplianceUrlInTheErrorFailsWithTheErrorInside()
        {
            // ThrowsAsync matches exactly Exception, not a subclass; the original service error is
            // kept as its inner exception.
            var ex = await Assert.ThrowsAsync<Exception>(() => Unauthorized().LoginAsync("id", new LoginOptions()));

            Assert.IsType<InvalidServiceOperationException>(ex.InnerException);
        }

        [Fact]
        public async Task RelativeComplianceUrlIsTakenFromTheServiceUri()
        {
            var options = new LoginOptions();

            var start = await StartUrl(() => Unauthorized("profile/complete").LoginAsync("id", options));

            // The relative URL is resolved against ServiceUri and written back into the options
            // object the caller passed.
            Assert.Equal(new Uri("https://connect.test/api/v1/profile/complete"), options.ProfileCompletionUri);
            Assert.Equal("https://connect.test/api/v1/profile/complete?redirectUri=tcps%3A%2F%2Fcallback", start);
        }

        /// <summary>
        /// Worked cases: after a fragment, the parameters follow it, starting with '?' or with
        /// '&amp;' when the fragment already has a query. A base with only a query gets them
        /// appended to that query. When given, lang comes before redirectUri.
        /// </summary>
        [Theory]
        [InlineData("https://portal.test/app#/complete", null, "https://portal.test/app#/complete?redirectUri=https%3A%2F%2Fend.test%2F")]
        [InlineData("https://portal.test/app#/complete?step=2", "de", "https://portal.test/app#/complete?step=2&lang=de&redirectUri=https%3A%2F%2Fend.test%2F")]
        [InlineData("https://portal.test/app?tenant=7", "de", "https://portal.test/app?tenant=7&lang=de&redirectUri=https%3A%2F%2Fend.test%2F")]
        public async Task StartUrlCarriesTheRedirectInTheFragmentElseInTheQuery(string baseUrl, string lang, string expected)
        {
            var options = new LoginOptions(new Uri(baseUrl), new Uri("https://end.test/")) { Language = lang };

            var start = await StartUrl(() => Unauthorized().InitializeBrimetoConnectUserAsync("id", "access", options));

            Assert.Equal(expected, start);
        }
    }
}
