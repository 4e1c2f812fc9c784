/*
 * Each test runs the console with one --plugin value and --operation=view on a fresh HostSample,
 * then matches the listing against the sample cluster's names.
 */
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// --operation=view for each plugin, on the stand-in host's sample cluster.
    /// </summary>
    public class ViewTests
    {
        /// <summary>
        /// The sample is disposed on return, and only the captured text is passed back. Every view
        /// must exit with 1 and must name CLUSTER1 and NODE2.
        /// </summary>
        private static string View(string plugin)
        {
            using (new HostSample())
            {
                string output;
                Assert.Equal(1, ConsoleRunner.Run(out output, "--plugin=" + plugin, "--operation=view"));
                Assert.Contains("Nodes of the cluster CLUSTER1", output);
                Assert.Contains("NODE2", output);
                return output;
            }
        }

        [Fact]
        public void Sql_ListsFailoverGroups()
        {
            string output = View("sql");
            // The \s+ gaps accept any spaces or line breaks between each label and its value.
            Assert.Matches(@"Cluster service name:\s+SQL Server \(MSSQLSERVER\)\s+Backup agent:\s+<not installed>", output);
            Assert.Contains("SQL Server (SHAREPOINT)", output);
        }

        [Fact]
        public void SqlAlwaysOn_ListsAvailabilityGroup()
        {
            Assert.Matches(@"Availability group name:\s+AG1\s+Backup agent:\s+<not installed>", View("sqlalwayson"));
        }

        [Fact]
        public void SharePoint_ListsGroupsWithSqlServer()
        {
            Assert.Matches(@"Cluster service name:\s+SQL Server \(SHAREPOINT\)", View("sharepoint"));
        }

        [Fact]
        public void SharePointAlwaysOn_ListsAvailabilityGroup()
        {
            Assert.Matches(@"Availability group name:\s+AG1", View("sharepointalwayson"));
        }

        [Fact]
        public void ExchangeDag_ShowsNoClientYet()
        {
            Assert.Matches(@"DAG client:\s+<not installed>", View("exchangedag"));
        }
    }
}
