/*
 * Checks how ClusterDataProvider reads the host's cluster state after a test edits it through
 * HostState.Update. It covers which Generic Service resources count as configured agents, when a
 * DAG counts as IP-less, how group owner, type and network address lists are read, and how a view
 * stops when a plug-in is missing on one node. Each test opens a HostSample first, so its edits
 * land in that test's own copy of the state and are deleted on dispose.
 */
using System.Linq;
using System.Xml.Linq;
using RENRILIO.FENDABEX.WMI.MSCluster;
using WindowsHost;
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// The cluster rules the jobs rest on: which resources are configured agents, an IP-less DAG,
    /// and the plug-in that every node must have.
    /// </summary>
    public class ClusterRulesTests
    {
        private const string SqlGroup = "SQL Server (MSSQLSERVER)";

        [Fact]
        public void AgentDetection_NeedsThePinFileAndReadsTheFlags()
        {
            using (HostSample sample = new HostSample())
            {
                // The first resource lists windows.pin in --pin_include and the second lists only
                // avexvss.pin, so which resource is found depends only on the pin file set on
                // AvAgentInfo.
                sample.AddAgentResource(SqlGroup, "RENRILIO Garladex Backup Agent resource for " + SqlGroup,
                    "--service --mcsaddr=mcs1.corp.example --mcsport=28101 --dpndomain=/clients/sql --vardir=\"E:\\var\" --sysdir=\"E:\\etc\" --pin_include=sql.pin,windows.pin");
                sample.AddAgentResource("AG1", "Some other service", "--service --vardir=\"G:\\var\" --pin_include=avexvss.pin");

                ClusterDataProvider provider = new ClusterDataProvider();
                provider.AvAgentInfo = new GarladexAgentFlags("windows.pin");
                // With windows.pin only the first resource matches, so Single both checks that
                // count and fetches it. Its startup flags fill server name, port, domain and var
                // dir, and the quotes around the var dir are stripped, as the E:\var assert shows.
                provider.QueryClusterGroupAgent();

                MSClusterGroupAgent agent = provider.WmiClusterGroupAgents.Single();
                Assert.Equal(SqlGroup, agent.ClusterGroup);
                Assert.Equal("mcs1.corp.example", agent.GarladexServerName);
                Assert.Equal("28101", agent.GarladexServerPortNumber);
                Assert.Equal("/clients/sql", agent.GarladexBackupDomain);
                Assert.Equal("E:\\var", agent.GarladexClusterVarDir);
                // BackupAgentName comes out equal to the group name, not to the resource's name.
                Assert.Equal("SQL Server (MSSQLSERVER)", agent.BackupAgentName);

                // Switching the pin file to avexvss.pin moves the match to the second resource,
                // whose name does not follow the agent naming at all, so the match rests on the
                // pin list.
                provider.AvAgentInfo = new GarladexAgentFlags("avexvss.pin");
                provider.QueryClusterGroupAgent();
                Assert.Equal("AG1", provider.WmiClusterGroupAgents.Single().ClusterGroup);
            }
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("1", false)]
        [InlineData("0", true)]
        public void IpLessDag_WhenTheClusterHasNoAdministrativeAccessPoint(string adminAccessPoint, bool ipLess)
        {
            using (HostSample sample = new HostSample())
            {
                // A null row leaves the sample's cluster instance as shipped, which reads as not
                // IP-less just like an access point of 1; only 0 gives an IP-less DAG.
                if (adminAccessPoint != null)
                {
                    // Writes AdminAccessPoint as uint32 text on the single MSCluster_Cluster
                    // instance before the provider is created and queried, so QueryClusterList
                    // sees the edited value.
                    HostState.Update(doc => HostState.SetText(HostState.Instances(sample.ClusterNamespace(doc), "MSCluster_Cluster").Single(), "AdminAccessPoint", "uint32", adminAccessPoint));
                }
                ClusterDataProvider provider = new ClusterDataProvider();
                provider.QueryClusterList();
                Assert.Equal(ipLess, provider.IsIPLessDag());
            }
        }

        [Fact]
        public void GroupQueries_ReadOwnerAndTypeOnWindowsServer2016()
        {
            using (new HostSample())
            {
                // Sets the local machine's Win32_OperatingSystem Version to the Windows Server
                // 2016 build, so the group query runs against a host reporting that release.
                HostState.Update(doc => HostState.SetText(HostState.FindMachine(doc, HostState.LocalName).Descendants("Instance").Single(i => (string)i.Attribute("Class") == "Win32_OperatingSystem"), "Version", "string", "10.0.14393"));
                ClusterDataProvider provider = new ClusterDataProvider();
                provider.QueryClusterGroupServices();

                MSClusterGroupService ag = provider.WmiClusterGroupServices.Single(g => g.Name == "AG2");
                // Type and owner come from the sample's AG2 group; GetFileServers then returns the
                // local node's two SQL groups in this order.
                Assert.Equal(9999UL, ag.GroupType);
                Assert.Equal("NODE2", ag.OwnerNode);
                Assert.Equal(new[] { SqlGroup, "SQL Server (SHAREPOINT)" }, provider.GetFileServers(HostState.LocalName).Select(f => f.Name));
            }
        }

        [Fact]
        public void NetworkWithoutIPv6Addresses_IsRead()
        {
            using (HostSample sample = new HostSample())
            {
                HostState.Update(doc =>
                {
                    XElement ns = sample.ClusterNamespace(doc);
                    // Declares IPv6Addresses as a string[] property of the network class, then
                    // removes the value from the only network instance, leaving a declared but
                    // absent property.
                    ns.Elements("Class").Single(c => (string)c.Attribute("Name") == "MSCluster_Network").Add(new XElement("P", new XAttribute("Name", "IPv6Addresses"), new XAttribute("Type", "string[]")));
                    HostState.Property(HostState.Instances(ns, "MSCluster_Network").Single(), "IPv6Addresses").Remove();
                });
                ClusterDataProvider provider = new ClusterDataProvider();
                provider.QueryClusterNetwork();
                Assert.Equal(new[] { "198.51.100.0" }, provider.WmiClusterNetworkList.Single().Ipv4Addresses);
                // The absent value reads as an empty list, not null or an exception, while the
                // IPv4 list is still read.
                Assert.Empty(provider.WmiClusterNetworkList.Single().Ipv6Addresses);
            }
        }

        [Fact]
        public void PlugInMissingOnANode_StopsTheJob()
        {
            using (new HostSample())
            {
                HostState.Update(doc =>
                {
                    // Deletes the entry holding the SharePoint plug-in's value from NODE2's
                    // machine state, so that node no longer shows the plug-in as installed.
                    XElement entry = HostState.FindMachine(doc, "NODE2").Descendants("Value").Single(v => v.Value == "RENRILIO Garladex Backup Plug-in for SharePoint");
                    entry.Parent.Remove();
                });
                string output;
                // The sql view still succeeds with 1, so only the plug-in whose entry was removed
                // is blocked; the sharepoint view exits with 0 and says why.
                Assert.Equal(1, ConsoleRunner.Run(out output, "--plugin=sql", "--operation=view"));
                Assert.Equal(0, ConsoleRunner.Run(out output, "--plugin=sharepoint", "--operation=view"));
                Assert.Contains("Plug-in for SharePoint is not installed on all nodes", output);
            }
        }
    }
}
