using System;
using System.IO;
using Xunit;

namespace BriveTec.Tests
{
    /// <summary>
    /// Starts the agent's stand-in at GlobalConfig.ApiURL and puts stubs/ first on PATH, so that
    /// Helper.LaunchDefaultBrowser reaches stubs/cmd.
    /// </summary>
    public class AgentFixture : IDisposable
    {
        readonly Agent Agent;

        public AgentFixture()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string stubs = Path.GetFullPath(Path.Combine(baseDir, "..", "..", "..", "..", "..", "stubs"));
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Agent = new Agent(Path.Combine(baseDir, "seed.json"), "http://localhost:9091/");
            Agent.Start();
        }

        public void Dispose()
        {
            Agent.Stop();
        }
    }

    [CollectionDefinition("Agent")]
    public class AgentCollection : ICollectionFixture<AgentFixture>
    {
    }
}
