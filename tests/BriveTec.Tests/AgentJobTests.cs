/*
 * Runs the window's agent jobs end to end through RestApiClient, against an agent at
 * localhost:9091 and a second, empty agent whose address comes from AgentFixture. All tests share
 * the "Agent" collection, so xUnit runs them one after another against the same agent. Several
 * tests change that agent's state: they save preferences, flip the sign-in state and clear
 * messages. The expected literals must match the agent's seed data.
 */
using BriveTec.Api;
using BriveTec.Models;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace BriveTec.Tests
{
    /// <summary>
    /// The window's jobs, through RestApiClient made as ECCWindow makes it.
    /// </summary>
    [Collection("Agent")]
    public class AgentJobTests
    {
        /// <summary>
        /// Both clients are built with an empty second argument, as the window builds them, so
        /// these tests use the same client setup as the window.
        /// </summary>
        readonly RestApiClient Client = new RestApiClient("http://localhost:9091", "");
        /// <summary>
        /// The fixture's second agent has no tunnels and no overlay routes, which lets the tests
        /// check that an empty list still counts as success.
        /// </summary>
        readonly RestApiClient EmptyClient;

        public AgentJobTests(AgentFixture fixture)
        {
            EmptyClient = new RestApiClient(fixture.EmptyAgentUrl, "");
        }

        [Fact]
        public async Task StatusComesFromTheAgent()
        {
            Status status = await Client.GetStatus();
            Assert.True(status.Success);
            Assert.Equal("203.0.113.5", status.PublicIp);
        }

        [Fact]
        public async Task ConnectAddressIsSavedInPreferences()
        {
            Preference preference = await Client.GetPreferences();
            Assert.True(preference.Success);
            // The list is compared verbatim, including the empty entry between the two commas, so
            // the seed must hold exactly this string.
            Assert.Equal("https://a.example,,https://b.example", preference.LoginUrlList);

            preference.LoginBaseUrl = "https://b.example";
            OperationResult saved = await Client.SavePreferences(preference);
            Assert.True(saved.Success);
            // SavePreferences is declared to return OperationResult, but here it must return a
            // Preference; otherwise the cast throws InvalidCastException and the test fails.
            Assert.Equal("https://b.example", ((Preference)saved).LoginBaseUrl);
            // Reading the preferences again shows the agent kept the value, not just that the save
            // echoed it back.
            Assert.Equal("https://b.example", (await Client.GetPreferences()).LoginBaseUrl);
        }

        [Fact]
        public async Task LoginAndLogoutGoThroughTheBrowser()
        {
            // Login reports success before the state changes, because the agent only records the
            // sign-in once the sign-in completes, so the state is polled rather than read once.
            Assert.True((await Client.Login()).Success);
            Status status = await WaitForLoginState("Login");
            Assert.Equal("Login", status.LoginState);
            Assert.False(string.IsNullOrEmpty(status.LoginEventTime));

            Assert.True((await Client.Logout()).Success);
            Assert.Equal("Logout", (await WaitForLoginState("Logout")).LoginState);
        }

        [Fact]
        public async Task TunnelsCarryTheirCounters()
        {
            TunnelCollection tunnels = await Client.GetTunnels();
            Assert.True(tunnels.Success);
            Tunnel tunnel = Assert.Single(tunnels.Tunnels);
            Assert.Equal("t1", tunnel.TunnelName);
            // The transmitted byte count is read as a string and the other counters as numbers, so
            // the seed's values must fit both readings.
            Assert.Equal("2048", tunnel.TransmitedBytesRaw);
            Assert.Equal(4, tunnel.TransmitedPackets);
            Assert.Equal(1024, tunnel.ReceivedBytes);
            Assert.Equal(2, tunnel.ReceivedPackets);

            tunnels = await EmptyClient.GetTunnels();
            Assert.True(tunnels.Success);
            // An agent with no tunnels gives Success true and Count 0, not a failure.
            Assert.Equal(0, tunnels.Count);
        }

        [Fact]
        public async Task MessagesAreSplitAndCleared()
        {
            MessageCollection messages = await Client.GetMessages();
            Assert.True(messages.Success);
            // The seed message is stored as "Tunnel up|2019-09-19T08:28:44.519509-0700". Splitting
            // at the bar gives the text and the time, and the time keeps the agent's offset
            // without a colon.
            Assert.Contains(messages.Messages, m => m.Text == "Tunnel up" && m.Time == "2019-09-19T08:28:44.519509-0700");

            // Clearing empties the shared agent's message list, so the seed message is gone for
            // any later test in this run.
            Assert.True((await Client.ClearMessages()).Success);
            messages = await Client.GetMessages();
            Assert.True(messages.Success);
            Assert.Equal(0, messages.Count);
        }

        [Fact]
        public async Task OverlayRoutesReadAsCidrViaEndPoint()
        {
            OverlayRouteCollection routes = await Client.GetOverlayRoutes();
            Assert.True(routes.Success);
            Assert.Equal("198.51.100.0/24 via 192.0.2.1", Assert.Single(routes.OverlayRoutes).Data);

            routes = await EmptyClient.GetOverlayRoutes();
            Assert.True(routes.Success);
            Assert.Equal(0, routes.Count);
        }

        [Fact]
        public async Task VersionAndCopyright()
        {
            VersionInfo version = await Client.GetVersion();
            Assert.True(version.Success);
            Assert.Equal("2.1.0", version.Version);
            Assert.Equal("BriveTec", version.Copyright);

            // The extra "/none" path makes every request miss the agent's routes, so the version
            // request gets a 404 and the result carries the status name.
            version = await new RestApiClient("http://localhost:9091/none", "").GetVersion();
            Assert.False(version.Success);
            Assert.StartsWith("Error: NotFound", version.Message);
        }

        [Fact]
        public async Task RawJsonIsPostedAsTheObject()
        {
            // The JSON is posted as-is, without going through a Preference object, so only the two
            // named fields change and the other preferences keep their values.
            string reply = await HttpClientWrapper.ExecuteRequest("http://localhost:9091" + ApiEndpoints.Preferences, "", "{\"logLevel\":3,\"logoutUrl\":\"https://c.example/logout\"}", HttpMethod.Post);
            Assert.DoesNotContain("Error", reply);
            Preference preference = await Client.GetPreferences();
            Assert.Equal(3, preference.LogLevel);
            Assert.Equal("https://c.example/logout", preference.LogoutUrl);
        }

        [Fact]
        public async Task FailuresComeBackAsErrorText()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once, so nothing
            // answers there and the request fails to connect.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Status status = await new RestApiClient("http://localhost:" + port + "/", "").GetStatus();
            Assert.False(status.Success);
            Assert.StartsWith("Error: ", status.Message);

            // The raw wrapper returns failures as text instead of throwing, so an unknown path
            // gives a string that starts with "Error: NotFound".
            string reply = await HttpClientWrapper.ExecuteGetRequest("http://localhost:9091/oper/query/unknown", "");
            Assert.StartsWith("Error: NotFound", reply);
        }

        // As ECCWindow does after Login() and Logout(), with a bounded number of tries.
        async Task<Status> WaitForLoginState(string state)
        {
            Status status = await Client.GetStatus();
            // Up to 50 further reads, 200 ms apart, so about 10 seconds plus request time. If the
            // state never arrives, the last status is returned and the caller's assertion fails
            // instead of waiting forever.
            for (int attempts = 0; attempts < 50 && status.LoginState != state; attempts++)
            {
                Thread.Sleep(200);
                status = await Client.GetStatus();
            }
            return status;
        }
    }
}
