using System;
using System.IO;
using System.Text;
using RENRILIO.FENDABEX.Common;
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// The cmd-file flag helpers that the workflows use to edit an agent's or a plug-in's cmd file.
    /// The product builds its paths Windows style (var dir + "\" + file); the tests use the same strings.
    /// </summary>
    public class CmdFileFlagTests : IDisposable
    {
        private readonly string varDir = Path.Combine(Path.GetTempPath(), "cmdflags-" + Guid.NewGuid().ToString("N"));
        private string CmdPath { get { return varDir + "\\" + ClusterConstants.avagentCmdFile; } }

        public void Dispose()
        {
            File.Delete(CmdPath);
        }

        [Fact]
        public void AddFlag_CreatesFileThenAppendsEachFlagOnce()
        {
            StringBuilder errors = new StringBuilder();
            Assert.True(Helpers.AddFlagToCmdFile(ClusterConstants.federatedFlag, ClusterConstants.avagentCmdFile, varDir, errors));
            Assert.True(Helpers.AddFlagToCmdFile(ClusterConstants.browseCSVflag, ClusterConstants.avagentCmdFile, varDir, errors));
            Assert.True(Helpers.AddFlagToCmdFile(ClusterConstants.federatedFlag, ClusterConstants.avagentCmdFile, varDir, errors));

            string[] lines = File.ReadAllLines(CmdPath);
            Assert.Equal(new[] { ClusterConstants.federatedFlag, ClusterConstants.browseCSVflag }, lines);
            Assert.Equal(0, errors.Length);
        }

        [Fact]
        public void RemoveFlag_KeepsOtherLinesAndFailsWithoutFile()
        {
            Assert.False(Helpers.RemoveFlagFromCmdFile(ClusterConstants.proxyForDAGflag, ClusterConstants.avagentCmdFile, varDir));

            File.WriteAllLines(CmdPath, new[] { "--federated", "", "--proxy-for-dag", "--debug" });
            Assert.True(Helpers.RemoveFlagFromCmdFile("--PROXY-FOR-DAG", ClusterConstants.avagentCmdFile, varDir + "\\"));

            Assert.Equal(new[] { "--federated", "--debug" }, File.ReadAllLines(CmdPath));
        }

        [Fact]
        public void FlagLookup_SkipsCommentsAndStrictMatchesWholeName()
        {
            string[] lines = { "# --proxy", "--proxy-for-dag", "--vardir=C:\\var" };
            string found = string.Empty;

            Assert.False(Helpers.DoesFlagExistInTextline(lines, "--proxy", ref found, true));
            Assert.True(Helpers.DoesFlagExistInTextline(lines, "--proxy"));
            Assert.True(Helpers.DoesFlagExistInTextline(lines, "--vardir", ref found, true));
            Assert.Equal("--vardir=C:\\var", found);
            Assert.False(Helpers.DoesFlagExistInCmdFile(CmdPath, "--vardir"));
        }
    }
}
