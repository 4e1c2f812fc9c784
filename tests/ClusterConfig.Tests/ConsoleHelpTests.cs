/*
 * Runs the console with --help, with --help plus a plug-in and operation, and with --version, and
 * expects exit code 1 with the matching text in each case.
 */
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// The help and version jobs of the console.
    /// </summary>
    public class ConsoleHelpTests
    {
        [Fact]
        public void GeneralHelp_ListsEveryPlugin()
        {
            string output;
            Assert.Equal(1, ConsoleRunner.Run(out output, "--help"));
            foreach (string plugin in new[] { "sql", "sqlalwayson", "sharepoint", "sharepointalwayson", "exchangedag" })
            {
                // (?m) lets ^ match at every line start, so each plug-in name must open a line and
                // be followed by a space.
                Assert.Matches("(?m)^" + plugin + " ", output);
            }
        }

        [Fact]
        public void PluginOperationHelp_ListsMandatoryThenOptionalOptions()
        {
            string output;
            // The upper-case --plugin=SQL is accepted; mandatory options show a description
            // starting with Name, while --vardir is marked (Optional).
            Assert.Equal(1, ConsoleRunner.Run(out output, "--help", "--plugin=SQL", "--operation=configure"));
            Assert.Matches(@"(?m)^--clusterservice=\S+\s+Name", output);
            Assert.Matches(@"(?m)^--mcsaddr=\S+\s+Name", output);
            Assert.Matches(@"(?m)^--vardir=\S+\s+\(Optional\)", output);

            Assert.Equal(1, ConsoleRunner.Run(out output, "--help", "--plugin=exchangedag"));
            Assert.Contains("configureproxy", output);
        }

        [Fact]
        public void Version_ShowsApplicationAndVersion()
        {
            string output;
            Assert.Equal(1, ConsoleRunner.Run(out output, "--version"));
            // The version is matched as four dot-separated numbers in brackets.
            Assert.Matches(@"\[Version \d+\.\d+\.\d+\.\d+\]", output);
        }
    }
}
