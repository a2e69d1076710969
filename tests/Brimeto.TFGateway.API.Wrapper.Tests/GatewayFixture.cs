using System;
using System.Net;
using System.Net.Sockets;
using TFGatewayServer;
using Xunit;

namespace Brimeto.TFGateway.API.Wrapper.Tests
{
    using System.Threading.Tasks;

    // The stand-in gateway on a free loopback port, with a sessions folder of its own, shared by the
    // tests of a class; each test signs in as a user of its own.
    public class GatewayFixture : IDisposable
    {
        private readonly GatewayServer server;
        private int users;

        public GatewayFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            SessionsFolder = System.IO.Directory.CreateTempSubdirectory("gateway-sessions").FullName;
            server = new GatewayServer(port, SessionsFolder);
            server.Start();
        }

        public Uri BaseAddress
        {
            get { return server.BaseAddress; }
        }

        public string NewEmail()
        {
            return "user" + System.Threading.Interlocked.Increment(ref users) + "@example.com";
        }

        public async Task<TFGatewayApiWrapper> SignedIn()
        {
            var wrapper = new TFGatewayApiWrapper(BaseAddress);
            await wrapper.PostLogin(NewEmail(), "secret");
            return wrapper;
        }

        public string SessionsFolder
        {
            get;
        }

        // The call fails with the status, and the gateway tells why.
        public static async Task<TFGatewayApiException> Fails(Func<Task> call, HttpStatusCode status)
        {
            var e = await Assert.ThrowsAsync<TFGatewayApiException>(call);
            Assert.Equal(status, e.StatusCode);
            Assert.NotNull(e.ApiErrorResponse.Description);
            return e;
        }

        public void Dispose()
        {
            server.Dispose();
            System.IO.Directory.Delete(SessionsFolder, true);
        }
    }
}
