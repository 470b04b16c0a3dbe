using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace BriveTec.Tests
{
    /// <summary>
    /// Starts the agent's stand-in at GlobalConfig.ApiURL and puts stubs/ first on PATH, so that
    /// Helper.LaunchDefaultBrowser reaches stubs/cmd. A second one, seeded from the stand-in's own
    /// agent.json, has no tunnels and no overlay routes.
    /// </summary>
    public class AgentFixture : IDisposable
    {
        readonly Agent Agent;
        readonly Agent EmptyAgent;
        public readonly string EmptyAgentUrl;

        public AgentFixture()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string stubs = Path.GetFullPath(Path.Combine(baseDir, "..", "..", "..", "..", "..", "stubs"));
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Agent = new Agent(Path.Combine(baseDir, "seed.json"), "http://localhost:9091/");
            Agent.Start();

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            EmptyAgentUrl = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            EmptyAgent = new Agent(Path.Combine(baseDir, "agent.json"), EmptyAgentUrl + "/");
            EmptyAgent.Start();
        }

        public void Dispose()
        {
            Agent.Stop();
            EmptyAgent.Stop();
        }
    }

    [CollectionDefinition("Agent")]
    public class AgentCollection : ICollectionFixture<AgentFixture>
    {
    }
}
