/*
 * Finds the repository root once, by searching upward from the test binaries. It runs each script
 * in a new PowerShell process, started as a dotnet tool, with the built module imported and
 * WINDOWS_HOST_STATE pointing at the sample's state file. Standard output and error come back as
 * one string.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// Runs a script in PowerShell (the PowerShell dotnet tool of the repository) after importing the
    /// VirtualClientConfig module as a user imports it, on the test's host state and working directory.
    /// </summary>
    internal static class PwshRunner
    {
        internal static readonly string RepositoryRoot = FindRoot();
        internal static readonly string ModuleDirectory = Path.Combine(RepositoryRoot, "002_bra", "bin", "Debug", "net10.0");

        private static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            // The loop climbs one directory per pass until it finds the solution file.
            while (!File.Exists(Path.Combine(dir, "ClusterConfig.sln")))
            {
                // Trimming the trailing '/' makes GetDirectoryName step up a level instead of only
                // dropping an empty last segment.
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        internal static string Run(HostSample sample, string script, string input = "")
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = RepositoryRoot, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
            // ArgumentList passes each item as one argument, so the -Command text needs no extra
            // quoting. Plain-text rendering keeps escape codes out of asserted output, and the
            // .NET current directory makes relative paths resolve in the sample's work directory.
            foreach (string arg in new[] { "pwsh", "-NoProfile", "-NonInteractive", "-Command",
                "$PSStyle.OutputRendering = 'PlainText'; [Environment]::CurrentDirectory = '" + sample.WorkDirectory + "'; Import-Module '" + Path.Combine(ModuleDirectory, "VirtualClientConfig.psd1") + "'; " + script })
            {
                start.ArgumentList.Add(arg);
            }
            start.Environment["WINDOWS_HOST_STATE"] = sample.FilePath;
            // Limiting PSModulePath to the build output keeps the import to this module directory.
            start.Environment["PSModulePath"] = ModuleDirectory;
            using (Process pwsh = Process.Start(start))
            {
                pwsh.StandardInput.Write(input);
                // Closing stdin after writing lets any read past the given input see end of stream
                // instead of waiting.
                pwsh.StandardInput.Close();
                // Reading stderr asynchronously while stdout is read avoids a deadlock when either
                // pipe's buffer fills.
                System.Threading.Tasks.Task<string> error = pwsh.StandardError.ReadToEndAsync();
                string output = pwsh.StandardOutput.ReadToEnd();
                pwsh.WaitForExit();
                return output + error.Result;
            }
        }
    }
}
