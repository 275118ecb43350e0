/*
 * Runs the scale program from a fresh copy of its Debug build in a temporary folder, feeding it a
 * pseudo-terminal serial device and reading the lines it sends over TCP. Each test starts the
 * device first, via the bash script in stubs/scale or a bare socat pair, so the path in link
 * exists before the program opens it. StartProgram then launches the program and connects to port
 * 7002. ReadUntil skips lines until an expected one arrives. Dispose ends both processes and
 * deletes the folder, so each test starts without leftover config or port memory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace ObdeNex.Scale.Tests
{
    /// <summary>
    /// Runs the built scale program as a process against the scale's stand-in (stubs/scale) and
    /// reads what it sends to its one TCP client on 127.0.0.1:7002.
    /// </summary>
    public class ScaleProgramTests : IDisposable
    {
        /// <summary>
        /// Resolved four directory levels above the test assembly folder; both the program's build
        /// output and the stubs folder are located from here.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", ".."));
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance gets its own
        /// folder name.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "scale-" + Guid.NewGuid().ToString("N"));
        readonly string link;
        Process scale, program;

        public ScaleProgramTests()
        {
            link = Path.Combine(dir, "ttyScale");
            CopyDirectory(Path.Combine(Root, "006_ObdeNexScale", "bin", "Debug"), dir);
        }

        /// <summary>
        /// Copies recursively but skips the two saved-state files, so a test begins with no
        /// remembered port and no config unless it writes one itself.
        /// </summary>
        static void CopyDirectory(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                if (!file.EndsWith("last_good.json") && !file.EndsWith("scale_config.json"))
                    File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string sub in Directory.GetDirectories(from))
                CopyDirectory(sub, Path.Combine(to, Path.GetFileName(sub)));
        }

        void StartScale(string weight)
        {
            scale = Process.Start(new ProcessStartInfo("bash", $"{Path.Combine(Root, "stubs", "scale", "fake-scale.sh")} {link} {weight}"));
            // Polls for up to 100 × 50 ms = 5 s for the script to create the link; if it never
            // appears, the test goes on and fails later.
            for (int i = 0; i < 100 && !File.Exists(link); i++) Thread.Sleep(50);
        }

        StreamReader StartProgram(string args)
        {
            program = Process.Start(new ProcessStartInfo("dotnet", $"{Path.Combine(dir, "ObdeNex.Scale.dll")} {args}") { RedirectStandardInput = true, RedirectStandardOutput = true });
            // The program gets an already-ended standard input.
            program.StandardInput.Close();
            // Tries a connection every 20 ms; attempts 0–499 swallow SocketException, and the one
            // at i = 500 lets it escape, so the wait is capped at roughly 10 s plus connect time.
            for (int i = 0; ; i++)
            {
                try
                {
                    // The 15 s receive timeout makes a silent program fail ReadLine with an
                    // exception instead of hanging the test.
                    var client = new TcpClient("127.0.0.1", 7002) { ReceiveTimeout = 15000 };
                    return new StreamReader(client.GetStream(), Encoding.UTF8);
                }
                catch (SocketException) when (i < 500) { Thread.Sleep(20); }
            }
        }

        static void ReadUntil(StreamReader reader, string line)
        {
            string read;
            // Lines before the match are discarded; a null read means the program closed the
            // connection first, which fails the test.
            while ((read = reader.ReadLine()) != line)
                Assert.NotNull(read);
        }

        void StopScale()
        {
            // pkill -f matches the full command line of the socat process serving this test's
            // link, which drops the device; the script is then awaited.
            Process.Start("pkill", $"-f \"socat .*{link}\"").WaitForExit();
            scale.WaitForExit();
        }

        public void Dispose()
        {
            if (scale != null && !scale.HasExited) StopScale();
            if (program != null && !program.HasExited) { program.Kill(); program.WaitForExit(); }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SendsWeightsThenStatusWhenScaleIsLostAndRemembersThePort()
        {
            // The program reports 1.250 as "1.25" and writes scale_config.json with the TCP port
            // during this run.
            StartScale("1.250");
            var reader = StartProgram($"--port {link} --dtr off --rts off");
            ReadUntil(reader, "#Teraziye bağlandı.");
            ReadUntil(reader, "1.25");
            Assert.Contains("\"TcpPort\": 7002", File.ReadAllText(Path.Combine(dir, "scale_config.json")));

            StopScale();
            ReadUntil(reader, "#Terazi algılanıyor.");
            ReadUntil(reader, "#Terazi bulunamadı.");
            Assert.True(program.WaitForExit(10000));

            // No arguments now: last_good.json names the port that worked.
            StartScale("0.5");
            // With no arguments, the program finds the device only through last_good.json saved by
            // the previous run in the same folder.
            ReadUntil(StartProgram(""), "0.5");
        }

        [Fact]
        public void DebugFakeSendsWeightsWhenTheScaleSendsNone()
        {
            // This config turns DebugFake on, so the program must produce a bare number even
            // though the device sends no usable weight.
            File.WriteAllText(Path.Combine(dir, "scale_config.json"), "{\"SniffWindowMs\": 800, \"ReadTimeoutMs\": 120, \"WriteTimeoutMs\": 300, \"QuietKickMs\": 2500, \"NoDataStatusMs\": 3000, \"DebugFake\": true}");
            StartScale("x");
            var reader = StartProgram($"--port {link} --dtr off --rts off");
            ReadUntil(reader, "#Teraziye bağlandı.");
            Assert.Matches(@"^\d+(\.\d+)?$", reader.ReadLine());
        }

        [Fact]
        public void GivesUpOnAPortThatSendsNothing()
        {
            // Nothing writes to the .dev end of this pair, so the program's port stays silent
            // until it reports failure.
            scale = Process.Start("socat", $"PTY,link={link}.dev,raw,echo=0 PTY,link={link},raw,echo=0");
            for (int i = 0; i < 100 && !File.Exists(link); i++) Thread.Sleep(50);
            ReadUntil(StartProgram($"--port {link} --dtr off --rts off"), "#Terazi bulunamadı.");
        }

        [Fact]
        public void KeepsAConfigWithATypoAndRunsOnTheDefaults()
        {
            // The double comma makes the JSON invalid; the program must still run and leave the
            // file byte-for-byte unchanged.
            string config = Path.Combine(dir, "scale_config.json"), typo = "{\"TcpPort\": 7002,, \"DebugFake\": false}";
            File.WriteAllText(config, typo);
            StartScale("1.250");
            ReadUntil(StartProgram($"--port {link} --dtr off --rts off"), "1.25");
            Assert.Equal(typo, File.ReadAllText(config));
        }
    }
}
