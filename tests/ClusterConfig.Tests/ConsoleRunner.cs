using System;
using System.IO;
using RENRILIO.FENDABEX.ClusterConfig.Console;
using Xunit;

// Program.Main holds a named mutex and writes to the process console: run one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClusterConfig.Tests
{
    /// <summary>
    /// Runs the console's Main as a user runs the program, and returns its exit code and output.
    /// </summary>
    internal static class ConsoleRunner
    {
        internal static int Run(out string output, params string[] args)
        {
            // Restored in finally, so a Main that throws does not leave later tests writing into
            // this writer.
            TextWriter original = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                // The exit code is returned unchanged: 1 for success or help, 0 for refusal.
                return Program.Main(args);
            }
            finally
            {
                Console.SetOut(original);
                output = writer.ToString();
            }
        }
    }
}
