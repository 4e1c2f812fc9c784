/*
 * Configures and removes sql and sharepoint failover clients through the console, then reads the
 * changed host state, the var dir files and the view output; FailoverErrorTests covers the
 * refusals. Run wraps ConsoleRunner with an exit code assert and returns the output. ConfigureSql
 * builds the usual configure command for a group, and the DAG and module tests reuse both helpers.
 * Each test opens a HostSample, whose state the asserts read back through sample.State.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WindowsHost;
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// Configure and remove a SQL and a SharePoint failover client on the stand-in cluster.
    /// </summary>
    public class FailoverTests
    {
        internal const string SqlGroup = "SQL Server (MSSQLSERVER)";
        internal const string SharePointGroup = "SQL Server (SHAREPOINT)";
        /// <summary>
        /// The var dir that sql configure derives for the group when no --vardir is given; the
        /// asserts look for cid.bin and avagent.log under it.
        /// </summary>
        internal const string SqlVarDir = @"E:\Program Files\Backup Agents for Cluster Groups\SQL Server (MSSQLSERVER)\var";

        /// <summary>
        /// Asserts the exit code before returning the output, so an unexpected code fails the test
        /// right at this call.
        /// </summary>
        internal static string Run(int expected, params string[] args)
        {
            string output;
            Assert.Equal(expected, ConsoleRunner.Run(out output, args));
            return output;
        }

        /// <summary>
        /// group defaults to the SQL group, extra flags follow the fixed set, and success (exit
        /// code 1) is asserted.
        /// </summary>
        internal static string ConfigureSql(string group = SqlGroup, params string[] more)
        {
            return Run(1, new[] { "--plugin=sql", "--operation=configure", "--mcsaddr=mcs.corp.example", @"--sysdir=E:\etc", "--clusterservice=" + group }.Concat(more).ToArray());
        }

        private static XElement Agent(XDocument state, string group)
        {
            // SingleOrDefault yields null when the group has no agent resource, which the removal
            // asserts rely on, and throws if there are two.
            return HostState.Instances(ClusterHost.Namespace(state), "MSCluster_Resource").SingleOrDefault(r => HostState.Text(r, "Name") == "RENRILIO Garladex Backup Agent resource for " + group);
        }

        [Fact]
        public void ConfigureSql_InstallsRegistersAndShows()
        {
            using (HostSample sample = new HostSample())
            {
                Assert.Contains("Configuration completed successfully", ConfigureSql());

                XElement agent = Agent(sample.State, SqlGroup);
                Assert.Equal("2", HostState.Text(agent, "State"));
                string parameters = HostState.Text(ClusterHost.PrivateProperties(agent), "StartupParameters");
                // Without --mcsport the startup parameters carry port 28001, and the var dir
                // appears inside quotes.
                Assert.Contains("--mcsaddr=mcs.corp.example --mcsport=28001", parameters);
                Assert.Contains("--vardir=\"" + SqlVarDir + "\"", parameters);
                // The agent service must exist on both nodes and is named after the client network
                // name, not the group.
                foreach (string node in new[] { HostState.LocalName, "NODE2" })
                {
                    Assert.NotNull(Services.Find(sample.State, node, "Garladex Backup Agent for SQL Network Name (SQLVS1)"));
                }
                Assert.True(File.Exists(SqlVarDir + @"\cid.bin"));
                // The agent log under the derived var dir records the registration of SQLVS1.
                Assert.Contains("registered client SQLVS1", File.ReadAllText(SqlVarDir + @"\avagent.log"));

                Assert.Matches(@"SQL Server \(MSSQLSERVER\)\s+Backup agent:\s+RENRILIO Garladex Backup Agent for SQL Server \(MSSQLSERVER\)\s+Client network name:\s+SQL Network Name \(SQLVS1\)\s+Garladex server:\s+mcs.corp.example",
                    Run(1, "--plugin=sql", "--operation=view"));
            }
        }

        [Fact]
        public void ConfigureSharePoint_OnAShareAndWithItsOwnPort()
        {
            using (HostSample sample = new HostSample())
            {
                // Moves the sample backup server to the same port later given by --mcsport, so
                // registration on that port can succeed.
                sample.SetBackupServerPort("28101");
                // The server is given by address, and the sys dir as a UNC path.
                Assert.Contains("Configuration completed successfully", Run(1, "--plugin=sharepoint", "--operation=configure", "--mcsaddr=198.51.100.5", "--mcsport=28101",
                    @"--sysdir=\\fileserver\garladex\etc", "--clusterservice=" + SharePointGroup));

                string parameters = HostState.Text(ClusterHost.PrivateProperties(Agent(sample.State, SharePointGroup)), "StartupParameters");
                // The sharepoint agent's pin list holds avmossvss.pin, sql.pin and windows.pin,
                // followed by --disablegui=false.
                Assert.Contains("--pin_include=avmossvss.pin,sql.pin,windows.pin --disablegui=false", parameters);
                Assert.Matches(@"SQL Server \(SHAREPOINT\)\s+Backup agent:\s+RENRILIO Garladex Backup Agent for SQL Server \(SHAREPOINT\)[\s\S]*Garladex server port:\s+28101",
                    Run(1, "--plugin=sharepoint", "--operation=view"));
            }
        }

        [Fact]
        public void Remove_DeregistersAndDeletesTheAgent()
        {
            using (HostSample sample = new HostSample())
            {
                ConfigureSql();
                // Removal is then checked on the resource, the service on NODE2, the server's
                // client list and cid.bin, and view shows the group with no agent.
                Assert.Contains("Removal completed successfully", Run(1, "--plugin=sql", "--operation=remove"));

                Assert.Null(Agent(sample.State, SqlGroup));
                Assert.Null(Services.Find(sample.State, "NODE2", "Garladex Backup Agent for SQL Network Name (SQLVS1)"));
                Assert.Empty(sample.State.Root.Element("BackupServer").Elements("Client"));
                Assert.False(File.Exists(SqlVarDir + @"\cid.bin"));
                Assert.Matches(@"SQL Server \(MSSQLSERVER\)\s+Backup agent:\s+<not installed>", Run(1, "--plugin=sql", "--operation=view"));
            }
        }
    }

    /// <summary>
    /// The checks of a failover configuration: each leaves the cluster as it was.
    /// </summary>
    public class FailoverErrorTests
    {
        [Fact]
        public void GroupAlreadyConfigured_IsRefused()
        {
            using (new HostSample())
            {
                // The first configure must succeed; the second, for the same group, must be
                // refused with exit code 0.
                FailoverTests.ConfigureSql();
                Assert.Contains("already configured for the cluster service 'SQL Server (MSSQLSERVER)'", FailoverTests.Run(0, "--plugin=sql", "--operation=configure",
                    "--mcsaddr=mcs.corp.example", @"--sysdir=E:\etc", "--clusterservice=" + FailoverTests.SqlGroup));
            }
        }

        /// <summary>
        /// Each row gives the reason, the --clusterservice flag and one more flag: port 80 for a
        /// known group, and an unknown group.
        /// </summary>
        [Theory]
        [InlineData("port number '80' is not valid", "--clusterservice=SQL Server (MSSQLSERVER)", "--mcsport=80")]
        [InlineData("cluster service 'Nope' was not found", "--clusterservice=Nope", "--bringonline=true")]
        public void BadArgument_StopsBeforeAnyChange(string reason, string group, string more)
        {
            using (HostSample sample = new HostSample())
            {
                // Comparing the whole state file text before and after shows the refused job wrote
                // nothing to the host state.
                string before = File.ReadAllText(sample.FilePath);
                Assert.Contains(reason, FailoverTests.Run(0, "--plugin=sql", "--operation=configure", "--mcsaddr=mcs.corp.example", @"--sysdir=E:\etc", group, more));
                Assert.Equal(before, File.ReadAllText(sample.FilePath));
            }
        }

        [Fact]
        public void UnknownServer_FailsRegistrationAndCleansUp()
        {
            using (HostSample sample = new HostSample())
            {
                // A server name the sample backup server does not answer to makes registration
                // fail. The job must exit 0, leave no Generic Service resource, and keep the
                // contact error on port 28001 in the agent log.
                string output = FailoverTests.Run(0, "--plugin=sql", "--operation=configure", "--mcsaddr=other.corp.example", @"--sysdir=E:\etc", "--clusterservice=" + FailoverTests.SqlGroup);
                Assert.Contains("Unable to register the client with the Garladex server 'other.corp.example'", output);
                Assert.Contains("Configuration failed", output);
                Assert.DoesNotContain(HostState.Instances(ClusterHost.Namespace(sample.State), "MSCluster_Resource"), r => HostState.Text(r, "Type") == "Generic Service");
                Assert.Contains("unable to contact the MCS at other.corp.example:28001", File.ReadAllText(FailoverTests.SqlVarDir + @"\avagent.log"));
            }
        }
    }
}
