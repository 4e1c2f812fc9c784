/*
 * Each test works inside a HostSample so its simulated host state is disposed at the end, and
 * drives the console through FailoverTests.Run. It checks the returned text, and sometimes
 * sample.State through the ClusterHost and HostState helpers, to see what configure, view and
 * remove leave in the AG1 cluster group, its agent resource and the backup server's clients.
 * AlwaysOnErrorTests checks that a bad group, a missing argument or a var dir already holding
 * cid.bin is refused, and that no agent resource is then created.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RENRILIO.FENDABEX.ClusterConfig.Console;
using WindowsHost;
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// Configure and remove SQL AlwaysOn and SharePoint AlwaysOn clients in an availability group's cluster group.
    /// </summary>
    public class AlwaysOnTests
    {
        /// <summary>
        /// A UNC share, so cid.bin and the per-node directory such as NODE2 land in one place that
        /// the assertions can read directly.
        /// </summary>
        private const string ShareVarDir = @"\\fileserver\garladex\ag1\var";

        private static XElement AgentResource(XDocument state)
        {
            // FindResource gives null once the resource is gone, which the removal and refusal
            // tests assert.
            return ClusterHost.FindResource(ClusterHost.Namespace(state), "RENRILIO Garladex Backup Agent resource for AG1");
        }

        [Fact]
        public void ConfigureSqlAlwaysOn_BindsTheAgentToTheListener()
        {
            using (HostSample sample = new HostSample())
            {
                Assert.Contains("Configuration completed successfully", FailoverTests.Run(1, "--plugin=sqlalwayson", "--operation=configure",
                    "--mcsaddr=mcs.corp.example", "--vardir=" + ShareVarDir, "--aongrpname=AG1"));

                XElement ns = ClusterHost.Namespace(sample.State);
                XElement agent = AgentResource(sample.State);
                Assert.Equal("AG1", HostState.Text(ClusterHost.GroupOf(ns, agent), "Name"));
                // Single() fails unless exactly one resource is associated in the Dependent role,
                // so the agent must be bound to the listener alone.
                Assert.Equal("AG1_AGLISTENER", HostState.Text(Cim.Associators(ns, agent, "MSCluster_Resource", "Dependent", null).Single(), "Name"));
                Assert.True(File.Exists(ShareVarDir + @"\cid.bin"));
                Assert.True(Directory.Exists(ShareVarDir + @"\NODE2"));
                // The view output is matched with \s+ between fields, so the test does not depend
                // on the exact spacing or line breaks of the layout.
                Assert.Matches(@"Availability group name:\s+AG1\s+Backup agent:\s+RENRILIO Garladex Backup Agent for AG1\s+Garladex server:\s+mcs.corp.example",
                    FailoverTests.Run(1, "--plugin=sqlalwayson", "--operation=view"));
            }
        }

        [Fact]
        public void ConfigureSharePointAlwaysOn_TakesTheSysDir()
        {
            using (HostSample sample = new HostSample())
            {
                Assert.Contains("Configuration completed successfully", FailoverTests.Run(1, "--plugin=sharepointalwayson", "--operation=configure",
                    "--mcsaddr=mcs.corp.example", "--vardir=" + ShareVarDir, @"--sysdir=\\fileserver\garladex\ag1\etc", "--aongrpname=AG1"));
                // The agent's startup parameters are read back from the cluster resource's private
                // properties, where configure stores the command line the agent starts with.
                string parameters = HostState.Text(ClusterHost.PrivateProperties(AgentResource(sample.State)), "StartupParameters");
                Assert.Contains(@"--sysdir=""\\fileserver\garladex\ag1\etc""", parameters);
                // The SharePoint agent gets three pin files in this order, unlike the SQL plug-in.
                Assert.Contains("--pin_include=avmossvss.pin,sql.pin,windows.pin", parameters);
            }
        }

        [Fact]
        public void Remove_DeregistersTheAvailabilityGroupClient()
        {
            using (HostSample sample = new HostSample())
            {
                // The group must be configured first so that removal has an agent resource and a
                // registered client to delete.
                FailoverTests.Run(1, "--plugin=sqlalwayson", "--operation=configure", "--mcsaddr=mcs.corp.example", "--vardir=" + ShareVarDir, "--aongrpname=AG1");
                Assert.Contains("Removal completed successfully", FailoverTests.Run(1, "--plugin=sqlalwayson", "--operation=remove", "--aongrpname=AG1"));

                Assert.Null(AgentResource(sample.State));
                // Deregistration is seen as no Client element left under BackupServer in the host
                // state.
                Assert.Empty(sample.State.Root.Element("BackupServer").Elements("Client"));
                Assert.Matches(@"AG1\s+Backup agent:\s+<not installed>", FailoverTests.Run(1, "--plugin=sqlalwayson", "--operation=view"));
            }
        }

        /// <summary>
        /// Copies the owner's cid.bin into the local var dirs of the other nodes.
        /// </summary>
        private class PopulatingWorkFlow : WorkFlowSQL
        {
            /// <summary>
            /// An empty argument list is enough, since only PopulateNode is exercised.
            /// </summary>
            internal PopulatingWorkFlow() : base(new string[0]) { }

            internal bool Populate(string source, List<string> destinations)
            {
                return PopulateNode(source, destinations);
            }
        }

        [Fact]
        public void PopulateNode_CopiesTheOwnersCidAndAcceptsNodesThatHaveOne()
        {
            using (new HostSample())
            {
                ConsoleRunner.Run(out _, "--version");
                // NODE1 is the owner with cid "owner", NODE10 already has its own cid "own", and
                // NODE2 has none; the source path is also in the destination list.
                List<string> cids = new[] { "NODE1", "NODE10", "NODE2" }.Select(n => @"\\" + n + @"\C$\garladex\var\cid.bin").ToList();
                File.WriteAllText(cids[0], "owner");
                File.WriteAllText(cids[1], "own");

                // Populate returns true even though one destination already holds a cid and
                // another is the source itself.
                Assert.True(new PopulatingWorkFlow().Populate(cids[0], cids));
                Assert.Equal("owner", File.ReadAllText(cids[2]));
                // The existing cid on NODE10 is kept, not overwritten by the owner's.
                Assert.Equal("own", File.ReadAllText(cids[1]));
            }
        }
    }

    /// <summary>
    /// The checks of an AlwaysOn configuration.
    /// </summary>
    public class AlwaysOnErrorTests
    {
        /// <summary>
        /// Each row gives the expected fragment of the output, the plug-in, the var dir argument
        /// and the group argument: AGX does not exist, AG2 exists but another node owns it, and
        /// SharePoint lacks --sysdir.
        /// </summary>
        [Theory]
        [InlineData("availability group was not found", "sqlalwayson", @"--vardir=\\fs\g\var", "--aongrpname=AGX")]
        [InlineData("not owned by this node", "sqlalwayson", @"--vardir=\\fs\g\var", "--aongrpname=AG2")]
        [InlineData("missing: --sysdir", "sharepointalwayson", @"--vardir=\\fs\g\var", "--aongrpname=AG1")]
        public void BadGroupOrArguments_AreRefused(string reason, string plugin, string varDir, string group)
        {
            using (new HostSample())
            {
                Assert.Contains(reason, FailoverTests.Run(0, "--plugin=" + plugin, "--operation=configure", "--mcsaddr=mcs.corp.example", varDir, group));
            }
        }

        [Fact]
        public void LocalVarDirHoldingACid_IsRefused()
        {
            using (HostSample sample = new HostSample())
            {
                // A local var dir C:\garladex\ag1\var maps to this admin share path on NODE2, so
                // planting cid.bin there makes that node look already registered.
                Directory.CreateDirectory(@"\\NODE2\C$\garladex\ag1\var");
                File.WriteAllText(@"\\NODE2\C$\garladex\ag1\var\cid.bin", "registered");
                string output = FailoverTests.Run(0, "--plugin=sqlalwayson", "--operation=configure", "--mcsaddr=mcs.corp.example", @"--vardir=C:\garladex\ag1\var", "--aongrpname=AG1");
                Assert.Contains(@"'\\NODE2\C$\garladex\ag1\var' already contains the file(s): cid.bin", output);
                // The refusal happens before any cluster resource is created.
                Assert.Null(ClusterHost.FindResource(ClusterHost.Namespace(sample.State), "RENRILIO Garladex Backup Agent resource for AG1"));
            }
        }
    }
}
