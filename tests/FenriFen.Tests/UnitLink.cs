/*
 * Starts and stops the unit process for one test through bash and stubs/start.sh, passing the
 * unit's data file, the serial port path and any extra environment settings. The constructor runs
 * the start and Dispose runs "stop", so each use belongs in a using block; both throw when the
 * script exits with a nonzero code.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace FenriFen.Tests
{
    /// <summary>The stand-in unit on a pty named as a serial port, started and stopped by stubs/start.sh.</summary>
    public sealed class UnitLink : IDisposable
    {
        /// <summary>
        /// Five levels up from the test binaries' folder.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        /// <summary>
        /// UNIT_TEST_PORT overrides the default port path.
        /// </summary>
        public static readonly string TestPort = Environment.GetEnvironmentVariable("UNIT_TEST_PORT") ?? "/dev/ttyUSB7";
        public readonly string Port;
        readonly string run;

        readonly string[] env;

        /// <summary>env: the stand-in's start options, as "NAME=value".</summary>
        public UnitLink(string mff = null, params string[] env)
        {
            this.env = env;
            Port = TestPort;
            // One run folder per port name; TransferTests.Received reads unit.log from this same
            // folder.
            run = Path.Combine(Path.GetTempPath(), "unitlink" + Path.GetFileName(Port));
            // Without an mff argument, stubs/unit/unit.mff is used.
            Script("unit " + (mff ?? Path.Combine(Root, "stubs/unit/unit.mff")) + " " + Port);
        }

        void Script(string args)
        {
            var psi = new ProcessStartInfo("bash", Path.Combine(Root, "stubs/start.sh") + " " + args) { UseShellExecute = false };
            psi.EnvironmentVariables["UNIT_RUN"] = run;
            // The child does not inherit LD_PRELOAD from the test process.
            psi.EnvironmentVariables.Remove("LD_PRELOAD");
            foreach (string e in env)
            {
                // Each entry must contain '='. The name is the text before the first '=' and the
                // value is everything after it, so a value may itself contain '='.
                psi.EnvironmentVariables[e.Remove(e.IndexOf('='))] = e.Substring(e.IndexOf('=') + 1);
            }
            using (var p = Process.Start(psi))
            {
                // Blocks until the script ends, so the unit has been started or stopped before
                // this returns.
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    throw new Exception("stubs/start.sh " + args + " failed");
                }
            }
        }

        public void Dispose()
        {
            Script("stop");
        }
    }
}
