/*
 * Exercises the static Helpers used on agent cmd files and on the agent log: adding and removing
 * flags, looking flags up in lines or in a file, and searching log text inside a time window while
 * carrying a resume position. xUnit creates a new class instance for each test, so each test gets
 * its own var dir name, and Dispose deletes the cmd and log files afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RENRILIO.FENDABEX.Common;
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// The file helpers of the workflows: the cmd-file flags of an agent or a plug-in, and the search of the agent's log.
    /// The product builds its paths Windows style (var dir + "\" + file); the tests use the same strings.
    /// </summary>
    public class CmdFileFlagTests : IDisposable
    {
        private readonly string varDir = Path.Combine(Path.GetTempPath(), "cmdflags-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// CmdPath joins with a backslash exactly as Helpers does, so the test reads and writes the
        /// same file the helpers touch.
        /// </summary>
        private string CmdPath { get { return varDir + "\\" + ClusterConstants.avagentCmdFile; } }

        public void Dispose()
        {
            // File.Delete does not throw when the file is absent, so tests that never create the
            // log or the cmd file still dispose without error.
            File.Delete(CmdPath);
            File.Delete(varDir + "\\" + ClusterConstants.avagentLogFile);
        }

        [Fact]
        public void AddFlag_CreatesFileThenAppendsEachFlagOnce()
        {
            StringBuilder errors = new StringBuilder();
            // The first call creates the file. The third repeats a flag already present and still
            // returns true without adding a line, so the file ends with two lines and errors stays
            // empty.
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
            // With no cmd file yet, removal returns false.
            Assert.False(Helpers.RemoveFlagFromCmdFile(ClusterConstants.proxyForDAGflag, ClusterConstants.avagentCmdFile, varDir));

            File.WriteAllLines(CmdPath, new[] { "--federated", "", "--proxy-for-dag", "--debug" });
            // The flag matches regardless of case, and a trailing backslash on the var dir still
            // reaches the same file; the blank line is dropped along with the removed flag.
            Assert.True(Helpers.RemoveFlagFromCmdFile("--PROXY-FOR-DAG", ClusterConstants.avagentCmdFile, varDir + "\\"));

            Assert.Equal(new[] { "--federated", "--debug" }, File.ReadAllLines(CmdPath));
        }

        [Fact]
        public void FlagsThatBeginAlike_AreAddedAndRemovedByTheirWholeName()
        {
            string[] lines = { "# --proxy-for-dag is set by configureproxy", "--proxy-for-dag", "--federated" };
            File.WriteAllLines(CmdPath, lines);

            // --proxy is a prefix of --proxy-for-dag and also appears inside a comment, yet
            // neither counts as present, so it is appended as a new last line.
            Assert.True(Helpers.AddFlagToCmdFile("--proxy", ClusterConstants.avagentCmdFile, varDir, new StringBuilder()));
            Assert.Equal(new[] { lines[0], lines[1], lines[2], "--proxy" }, File.ReadAllLines(CmdPath));
            // Removal takes out only the exact --proxy line, leaving the longer flag and the
            // comment untouched.
            Assert.True(Helpers.RemoveFlagFromCmdFile("--proxy", ClusterConstants.avagentCmdFile, varDir));
            Assert.Equal(lines, File.ReadAllLines(CmdPath));
        }

        [Fact]
        public void LogSearch_ResumesAtTheLineWhereTheOperationStarted()
        {
            DateTime start = new DateTime(2026, 12, 11, 10, 0, 0);
            string logPath = varDir + "\\" + ClusterConstants.avagentLogFile;
            // Only the ERROR line holds MCS#112, and it falls after the start time; 200 later INFO
            // lines follow it.
            List<string> lines = new List<string> { "2026/12/11 09:59:59 avagent INFO <0000>: stopped", "2026/12/11 10:00:00 avagent INFO <0000>: starting",
                "2026/12/11 10:00:01 avagent ERROR <0000>: MCS#112 the domain does not exist" };
            for (int i = 0; i < 200; i++)
            {
                lines.Add("2026/12/11 10:00:02 avagent INFO <0000>: waiting for the server, attempt " + i);
            }
            File.WriteAllLines(logPath, lines);

            long position = 0;
            // position is passed by ref, and the second search with the same variable still finds
            // MCS#112, so a miss does not move the position past lines inside the window.
            Assert.False(Helpers.ParseLogfileForText(logPath, start, start.AddMinutes(1), "not in the log", ref position));
            Assert.True(Helpers.ParseLogfileForText(logPath, start, start.AddMinutes(1), "MCS#112", ref position));
        }

        [Fact]
        public void FlagLookup_SkipsCommentsAndStrictMatchesWholeName()
        {
            string[] lines = { "# --proxy", "--proxy-for-dag", "--vardir=C:\\var" };
            string found = string.Empty;

            // In strict mode --proxy matches neither the comment line nor --proxy-for-dag, while
            // the same lookup without strict succeeds.
            Assert.False(Helpers.DoesFlagExistInTextline(lines, "--proxy", ref found, true));
            Assert.True(Helpers.DoesFlagExistInTextline(lines, "--proxy"));
            // A strict lookup of --vardir still matches --vardir=C:\var, so a value after '=' does
            // not break the whole-name match, and found receives the whole line.
            Assert.True(Helpers.DoesFlagExistInTextline(lines, "--vardir", ref found, true));
            Assert.Equal("--vardir=C:\\var", found);
            // This test never writes the cmd file, so the file lookup returns false.
            Assert.False(Helpers.DoesFlagExistInCmdFile(CmdPath, "--vardir"));
        }
    }
}
