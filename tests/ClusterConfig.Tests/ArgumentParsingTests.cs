/*
 * Feeds bad command lines to the console, one case at a time. Each case must end with exit code 0,
 * the shared error prefix and a reason text. The cases cover no arguments, unknown or valued
 * flags, bad plug-in or operation values, disallowed flag combinations, empty values, and
 * mandatory flags missing for an operation.
 */
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// The command-line mistakes the console checks before it does any work: each returns 0 and says why.
    /// </summary>
    public class ArgumentParsingTests
    {
        /// <summary>
        /// Each row gives the expected reason first and then the arguments; a row with only a
        /// reason runs the console with an empty argument array.
        /// </summary>
        [Theory]
        [InlineData("No command line arguments")]
        [InlineData("Invalid argument : bogus", "--bogus")]
        [InlineData("does not take a value", "--help=x")]
        [InlineData("'bogus' is not a valid value for Plugin", "--plugin=bogus")]
        [InlineData("combination of arguments is not valid", "--version", "--plugin=sql")]
        [InlineData("combination of arguments is not valid", "--help", "--plugin=sql", "--vardir=x")]
        [InlineData("operation is not valid for this plug-in", "--help", "--plugin=sql", "--operation=addnode")]
        [InlineData("'bogus' is not a valid value for the argument --Operation", "--help", "--plugin=sql", "--operation=bogus")]
        [InlineData("operation is not specified", "--plugin=sql")]
        [InlineData("cannot be empty", "--plugin=sql", "--operation=view", "--vardir=")]
        [InlineData("missing: --mcsaddr, --sysdir, --clusterservice", "--plugin=sql", "--operation=configure")]
        [InlineData("missing: --proxynode", "--plugin=exchangedag", "--operation=configureproxy")]
        public void BadCommandLine_FailsWithReason(string reason, params string[] args)
        {
            string output;
            Assert.Equal(0, ConsoleRunner.Run(out output, args));
            // Checking the prefix apart from the reason shows the text came from the error path
            // and not from help output that happens to contain the same words.
            Assert.Contains("Error <0000>: ", output);
            Assert.Contains(reason, output);
        }
    }
}
