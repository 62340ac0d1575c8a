using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A console program of the system as a process under mono (MONO_IOMAP=all, LANG=C.UTF-8), its input a pipe,
    /// its standard output collected in Output; Dispose kills it if it still runs.
    /// </summary>
    public sealed class ConsoleProgram : IDisposable
    {
        static readonly string TestBin = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The exe of a part's build output, in the configuration the tests are built in.</summary>
        public static string PartExe(string part, string exe) =>
            Path.Combine(Path.GetFullPath(Path.Combine(TestBin, "..", "..", "..", "..")), part, "bin", new DirectoryInfo(TestBin).Parent.Name, "net48", exe);

        readonly Process p;
        readonly StringBuilder output = new StringBuilder();

        public ConsoleProgram(string exePath, params string[] args)
        {
            var psi = new ProcessStartInfo("mono", string.Join(" ", new[] { exePath }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["LANG"] = "C.UTF-8";
            p = Process.Start(psi);
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            p.BeginOutputReadLine();
        }

        public string Output { get { lock (output) return output.ToString(); } }

        public StreamWriter Input => p.StandardInput;

        public int ExitCode => p.ExitCode;

        /// <summary>Fails if done does not hold within the time or the program ends before.</summary>
        public void WaitUntil(Func<bool> done, int milliseconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(sw.ElapsedMilliseconds < milliseconds && !p.HasExited, "timed out:\n" + Output);
                Thread.Sleep(100);
            }
        }

        /// <summary>Whether the program ended within the time; if so, its output is read to the end.</summary>
        public bool WaitForExit(int milliseconds)
        {
            bool ended = p.WaitForExit(milliseconds);
            if (ended) p.WaitForExit();
            return ended;
        }

        public void Dispose()
        {
            try { if (!p.HasExited) p.Kill(); } catch (InvalidOperationException) { }
            p.WaitForExit(10000);
        }
    }
}
