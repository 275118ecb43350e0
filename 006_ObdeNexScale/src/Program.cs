/*
 * Reads weights from a serial-port scale and relays each one as a text line to a single TCP
 * client. Main holds a single-instance mutex, loads the JSON config and starts the listener. It
 * then picks a port profile from the command line, the saved last-good file or the config default;
 * a profile counts only if bytes arrive after priming, and otherwise every port is scanned across
 * the baud and frame grid. A background Reader frames incoming bytes into lines, pulls a number
 * out with the combined regex and sends it in invariant format. The main thread watches the
 * reader, reopens or rescans the port when the reader dies, and sends "#" status lines when data
 * stops; the shared _running flag ends both loops.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading;

namespace ObdeNex.Scale
{
    internal static class Program
    {
        /// <summary>
        /// Cleared by the process-exit and Ctrl+C handlers. The main loop, Reader.Run and FakeLoop
        /// all poll it, and volatile makes the change visible across those threads.
        /// </summary>
        private static volatile bool _running = true;
        /// <summary>
        /// One broadcaster serves the whole run and is shared by the main thread, each Reader
        /// thread and its own accept thread.
        /// </summary>
        private static TcpBroadcaster _tcp;

        /// <summary>
        /// Both files are resolved beside the executable, so the same config and last-good profile
        /// are found whatever the working directory is.
        /// </summary>
        private static readonly string ExeDir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string ConfigPath = Path.Combine(ExeDir, "scale_config.json");
        private static readonly string LastGoodPath = Path.Combine(ExeDir, "last_good.json");

        private static void Main(string[] args)
        {
            try
            {
                bool createdNew;
                // Holding the named mutex for the whole run means a second copy sees createdNew
                // false and returns at once, before it touches the listener port or any serial
                // port.
                using (var mutex = new Mutex(true, @"ObdeNex.Scale.SingleInstance", out createdNew))
                {
                    if (!createdNew) return;

                    AppDomain.CurrentDomain.ProcessExit += (s, e) => { _running = false; };
                    // Setting e.Cancel keeps Ctrl+C from killing the process, so the loop below
                    // ends on its own and the disposal and listener stop after it still run.
                    Console.CancelKeyPress += (s, e) => { e.Cancel = true; _running = false; };

                    // Config
                    Config cfg = Config.LoadOrCreateDefault(ConfigPath);

                    _tcp = new TcpBroadcaster(cfg.TcpHost, cfg.TcpPort);
                    _tcp.Start();
                    // Status lines start with '#', which a relayed weight never does, so a client
                    // can tell them apart. Lines sent before any client connects are dropped.
                    _tcp.SendLine("#Terazi algılanıyor.");

                    // Öncelik: CLI → last_good → default
                    PortProfile preferred = Cli.TryParse(args) ??
                                                    LastGood.TryLoad(LastGoodPath) ??
                                                    cfg.DefaultPortProfile;

                    // preferred is null only when the config has no DefaultPortProfile and neither
                    // source above gave one; then the scan runs directly.
                    SerialPort sp = null;
                    if (preferred != null)
                    {
                        // A profile that opens but yields no bytes within SniffWindowMs is closed
                        // and comes back null, so a wrong baud or a silent scale falls through to
                        // the scan.
                        sp = TryOpenAndPrime(preferred, cfg);
                    }

                    // Gerekirse tarama
                    if (sp == null)
                    {
                        // On success the scan overwrites preferred with the winning profile, which
                        // the loop later reuses to reopen the port.
                        sp = ScanAll(cfg, out preferred);
                        if (sp == null)
                        {
                            _tcp.SendLine("#Terazi bulunamadı.");
                            return;
                        }
                    }

                    // Saved after every successful connection, including one from the command
                    // line, so the next run without arguments tries this profile first.
                    LastGood.TrySave(LastGoodPath, preferred);
                    Console.WriteLine(LastGoodPath + preferred);    

                    // Okuma/yayın
                    _tcp.SendLine("#Teraziye bağlandı.");

                    using (sp)
                    {
                        var reader = new Reader(sp, cfg, _tcp);
                        var th = new Thread(reader.Run) { IsBackground = true, Name = "SerialReader" };
                        th.Start();

                        // Start of the current no-data interval, in DateTime ticks.
                        long lastStatus = DateTime.UtcNow.Ticks;

                        // Polls every 150 ms until _running is cleared or a rescan finds nothing.
                        while (_running)
                        {
                            // If thread died due to exception, try re-init
                            if (!reader.IsAlive)
                            {
                                // The dead reader's port is closed before reopening, so the same
                                // port name can be opened again.
                                try { sp.Close(); } catch { }
                                try { sp.Dispose(); } catch { }
                                // The saved profile is tried first; only if it fails to open or
                                // stays silent is every port rescanned, which also replaces
                                // preferred.
                                SerialPort reopened = TryOpenAndPrime(preferred, cfg);
                                if (reopened == null)
                                {
                                    _tcp.SendLine("#Terazi algılanıyor.");
                                    SerialPort rescanned = ScanAll(cfg, out preferred);
                                    if (rescanned == null)
                                    {
                                        _tcp.SendLine("#Terazi bulunamadı.");
                                        // No scale answered on any port, so the loop ends and
                                        // shutdown follows.
                                        break;
                                    }
                                    LastGood.TrySave(LastGoodPath, preferred);
                                    Console.WriteLine(LastGoodPath + preferred); 
                                    sp = rescanned;
                                }
                                else
                                {
                                    sp = reopened;
                                }

                                _tcp.SendLine("#Teraziye bağlandı.");
                                // Each port gets a fresh Reader and thread. The old reader has
                                // already marked itself dead, which also ends its fake stream.
                                reader = new Reader(sp, cfg, _tcp);
                                th = new Thread(reader.Run) { IsBackground = true, Name = "SerialReader" };
                                th.Start();
                            }

                            // “Veri yok” bilgi akışı
                            if (ElapsedMs(lastStatus) > cfg.NoDataStatusMs)
                            {
                                // Checked once per NoDataStatusMs. With 3000 ms, a last byte 3500
                                // ms ago sends the status line, and continued silence repeats it
                                // about every 3 s; a byte 1000 ms ago suppresses it.
                                if (!reader.HadRecentData(cfg.NoDataStatusMs))
                                {
                                    _tcp.SendLine("#Veri bekleniyor.");
                                }
                                lastStatus = DateTime.UtcNow.Ticks;
                            }

                            Thread.Sleep(150);
                        }
                    }
                    // The using block disposes only the first port; a replacement opened in the loop
                    // is closed here.
                    try { sp.Dispose(); } catch { }

                    // Stopping the listener also ends the accept thread and closes the connected
                    // client.
                    _tcp.Stop();
                    Console.ReadLine();
                }
            }
            catch (Exception ex)
            {
                // Any error that escapes, such as a failed listener start, is printed and Main
                // returns.
                Console.WriteLine(ex.Message);
            }
        }

        // ---- Open -> prime -> sniff ----
        private static SerialPort TryOpenAndPrime(PortProfile p, Config cfg)
        {
            try
            {
                // Open throws when the port is missing or held by another program; the catch turns
                // that into null so the scan moves on to the next profile.
                SerialPort sp = p.Open();
                sp.ReadTimeout = cfg.ReadTimeoutMs;
                Prime(sp, cfg);
                // Any byte counts as proof of life, even one that never parses as a weight.
                if (QuickSniff(sp, cfg)) return sp;
                try { sp.Close(); } catch { }
                sp.Dispose();
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Wakes a scale that only answers on request: it empties both buffers, pulses DTR and RTS,
        /// then writes the configured probes and a fixed set of commands, pausing after each. Every
        /// failure is swallowed, so priming never stops a connection attempt. With the defaults it
        /// takes at least 500 ms: 60 for the pulse, 7 × 40 for the probe strings and 160 for the
        /// fixed tail, plus 40 per probe byte entry.
        /// </summary>
        private static void Prime(SerialPort sp, Config cfg)
        {
            try
            {
                try { sp.DiscardInBuffer(); sp.DiscardOutBuffer(); } catch { }

                bool prevDtr = sp.DtrEnable, prevRts = sp.RtsEnable;
                try
                {
                    // Low for 30 ms, then high for 30 ms; both lines end up high whatever the
                    // profile's Dtr and Rts asked for.
                    sp.DtrEnable = false; sp.RtsEnable = false; Thread.Sleep(30);
                    sp.DtrEnable = true; sp.RtsEnable = true; Thread.Sleep(30);
                }
                catch { sp.DtrEnable = prevDtr; sp.RtsEnable = prevRts; }

                // Probe strings go out through the port's ASCII encoding and probe byte arrays as
                // raw bytes, each followed by a ProbeIntervalMs pause.
                if (cfg.ProbeStrings != null)
                {
                    foreach (string s in cfg.ProbeStrings)
                    {
                        sp.Write(s);
                        Thread.Sleep(cfg.ProbeIntervalMs);
                    }
                }
                if (cfg.ProbeBytes != null)
                {
                    foreach (byte[] b in cfg.ProbeBytes)
                    {
                        sp.Write(b, 0, b.Length);
                        Thread.Sleep(cfg.ProbeIntervalMs);
                    }
                }

                // These fixed commands follow the configured probes on every prime, also when the
                // probe lists are null or empty.
                sp.Write("\r"); Thread.Sleep(20);
                sp.Write("\n"); Thread.Sleep(20);
                sp.Write("S\r"); Thread.Sleep(40);
                sp.Write("SI\r"); Thread.Sleep(40);
                sp.Write("P\r"); Thread.Sleep(40);
            }
            catch { }
        }

        private static bool QuickSniff(SerialPort sp, Config cfg)
        {
            // Deadline in Environment.TickCount milliseconds. With SniffWindowMs 800 and
            // ReadTimeoutMs 120, that allows about six timed-out reads plus their 10 ms pauses.
            int end = Environment.TickCount + cfg.SniffWindowMs;
            byte[] buf = new byte[256];
            while (Environment.TickCount < end)
            {
                int n;
                // A timeout only means no bytes yet; any other read error ends the sniff as a
                // failure.
                try { n = sp.Read(buf, 0, buf.Length); }
                catch (TimeoutException) { n = 0; }
                catch { return false; }
                // The first read that returns data ends the sniff with success; those bytes are
                // discarded here and never parsed.
                if (n > 0) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        // ---- Scan ALL ports with Baud/Frame grid ----
        private static SerialPort ScanAll(Config cfg, out PortProfile found)
        {
            // found stays null unless some profile succeeds.
            found = null;
            string[] ports = SerialPort.GetPortNames();
            if (ports == null || ports.Length == 0) return null;
            // Ports are tried in order of the number in their name: COM3 → 3 comes before COM10 →
            // 10, and a name with no digits maps to int.MaxValue and goes last.
            ports = ports.OrderBy(p => { int t; var digits = new string(p.Where(char.IsDigit).ToArray()); return int.TryParse(digits, out t) ? t : int.MaxValue; }).ToArray();

            foreach (string port in ports)
            {
                // With the defaults that is 7 bauds × 6 frames = 42 profiles per port, all six
                // frames at 9600 first. Each silent profile costs priming plus the whole sniff
                // window, at least about 1.3 s.
                foreach (PortProfile prof in cfg.PortProfilesFor(port))
                {
                    SerialPort sp = TryOpenAndPrime(prof, cfg);
                    if (sp != null)
                    {
                        // The first profile that yields bytes wins; later profiles and ports are
                        // not tried.
                        found = prof;
                        return sp;
                    }
                }
            }
            return null;
        }

        private static long ElapsedMs(long sinceTicks)
        {
            // DateTime ticks are 100 ns, so there are 10,000 per millisecond: 35,000,000 ticks →
            // 3500 ms.
            return (DateTime.UtcNow.Ticks - sinceTicks) / TimeSpan.TicksPerMillisecond;
        }

        // ----- Reader (error resilient) -----
        private sealed class Reader
        {
            private readonly SerialPort _sp;
            private readonly Config _cfg;
            private readonly TcpBroadcaster _tcp;

            /// <summary>
            /// The partial line persists across reads, so a reading split over two reads is joined
            /// before it is flushed.
            /// </summary>
            private readonly byte[] _buf = new byte[4096];
            private readonly StringBuilder _line = new StringBuilder(256);
            /// <summary>
            /// Set at construction so a new reader starts as if data had just come, which delays
            /// both the first kick and the no-data status.
            /// </summary>
            private long _lastDataTicks;
            /// <summary>
            /// Zero at first, so Math.Max in Run uses the data time until the first kick.
            /// </summary>
            private long _lastKickTicks;

            /// <summary>
            /// Read by the main thread to decide whether to reopen the port.
            /// </summary>
            public bool IsAlive { get; private set; }

            public Reader(SerialPort sp, Config cfg, TcpBroadcaster tcp)
            {
                _sp = sp;
                _cfg = cfg;
                _tcp = tcp;

                // ReadTimeoutMs matches what TryOpenAndPrime set, and a read timeout is the normal
                // idle path in Run, not an error. WriteTimeoutMs bounds the writes of later
                // re-primes.
                _sp.ReadTimeout = cfg.ReadTimeoutMs;
                _sp.WriteTimeout = cfg.WriteTimeoutMs;
                // DiscardNull drops 0x00 bytes on receive, so they never reach Parse.
                _sp.DiscardNull = true;
                _sp.ReceivedBytesThreshold = 1;

                _lastDataTicks = DateTime.UtcNow.Ticks;
                // Set here rather than in Run, so the main loop cannot see a dead reader in the
                // gap before the new thread starts.
                IsAlive = true;

                // With DebugFake, random weights are sent alongside whatever the real port
                // delivers.
                if (cfg.DebugFake)
                {
                    var fake = new Thread(FakeLoop) { IsBackground = true };
                    fake.Start();
                }
            }

            /// <summary>
            /// True when the last received byte is younger than ms; any byte counts, parsed or not.
            /// </summary>
            public bool HadRecentData(int ms)
            {
                return ElapsedMs(_lastDataTicks) < ms;
            }

            /// <summary>
            /// Runs on its own thread until _running is cleared or the port fails. Either way the
            /// finally marks the reader dead, which the main loop takes as the cue to reopen.
            /// </summary>
            public void Run()
            {
                try
                {
                    while (_running)
                    {
                        int n;
                        try
                        {
                            // Blocks up to ReadTimeoutMs and returns however many bytes are
                            // buffered, from 1 to 4096.
                            n = _sp.Read(_buf, 0, _buf.Length);
                        }
                        catch (TimeoutException)
                        {
                            // A timeout is just an empty read and goes to the quiet branch below.
                            n = 0;
                        }
                        catch
                        {
                            // swallow; thread liveness will notify main
                            return; // mark this reader dead
                        }

                        if (n > 0)
                        {
                            // Stamped before parsing, so HadRecentData counts any byte, even noise
                            // that never forms a weight.
                            _lastDataTicks = DateTime.UtcNow.Ticks;
                            Parse(_buf, n);
                        }
                        else
                        {
                            // The kick time is kept apart from the data time, so a silent scale is
                            // kicked once per QuietKickMs and not on every empty read, while
                            // HadRecentData still reports that no data came.
                            if (ElapsedMs(Math.Max(_lastDataTicks, _lastKickTicks)) > _cfg.QuietKickMs)
                            {
                                // Re-priming runs on this thread, so reads pause for its half
                                // second or more with the defaults; errors inside it are
                                // swallowed.
                                Prime(_sp, _cfg);
                                _lastKickTicks = DateTime.UtcNow.Ticks;
                            }
                            // Short pause so that repeated empty reads do not spin.
                            Thread.Sleep(5);
                        }
                    }
                }
                finally
                {
                    IsAlive = false;
                }
            }

            /// <summary>
            /// Builds text lines from raw bytes: STX starts a frame afresh, ETX, CR or LF ends it,
            /// printable ASCII 0x20–0x7E is kept and other control bytes are dropped. For example
            /// 02 'S' 'T' ',' '1' '.' '2' '5' 03 yields the line "ST,1.25".
            /// </summary>
            private void Parse(byte[] buf, int n)
            {
                for (int i = 0; i < n; i++)
                {
                    byte b = buf[i];

                    // STX throws away any partial text, so noise before a frame start never joins
                    // the reading.
                    if (b == Config.STX) { _line.Clear(); continue; }
                    if (b == Config.ETX) { FlushLine(); _line.Clear(); continue; }
                    // The length check stops an empty line from being flushed, so a CR LF pair
                    // ends one line, not two.
                    if (b == '\r' || b == '\n') { if (_line.Length > 0) { FlushLine(); _line.Clear(); } continue; }

                    if (b >= 0x20 && b <= 0x7E)
                    {
                        _line.Append((char)b);
                        continue;
                    }

                    if ((b >= '0' && b <= '9') || b == '+' || b == '-' || b == '.' || b == ',')
                    {
                        _line.Append((char)b);
                        continue;
                    }
                }
            }

            /// <summary>
            /// Turns one finished line into at most one sent value; lines that are blank, have no
            /// match or do not parse are dropped silently.
            /// </summary>
            private void FlushLine()
            {
                if (_line.Length == 0) return;
                // Runs of whitespace become one space, then the ends are trimmed.
                string text = _cfg.WhiteCollapse.Replace(_line.ToString(), " ").Trim();
                if (text.Length == 0) return;

                // For "ST,GS, +001.250 kg", neither pattern matches at index 0 because "ST," is
                // followed by a letter. At index 3 the second pattern takes "GS", then ", ", then
                // val = "+001.250", and the value sent is "1.25".
                Match m = _cfg.AnyRegex.Match(text);
                if (!m.Success) return;

                // Both default patterns name their group val, so whichever alternative matched
                // fills it; a custom pattern without val falls back to the whole match.
                string valStr = m.Groups["val"].Success ? m.Groups["val"].Value : m.Value;
                // A decimal comma becomes a point: "0,500" → "0.500" → 0.5.
                valStr = valStr.Replace(',', '.');

                double val;
                // Invariant parsing and formatting give the same output under any system locale; a
                // leading '+' and leading zeros vanish in the formatted value.
                if (double.TryParse(valStr, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                {
                    _tcp.SendLine(val.ToString(CultureInfo.InvariantCulture));
                    Console.WriteLine(val.ToString(CultureInfo.InvariantCulture));
                }
            }

            /// <summary>
            /// Test stream that sends one random weight every 700 ms.
            /// </summary>
            private void FakeLoop()
            {
                var rng = new Random();
                // The fake stream ends with its reader, so a replacement reader's stream is the
                // only one.
                while (_running && IsAlive)
                {
                    // NextDouble is in [0, 1), so weights run from 0.1 to just under 5.1, rounded
                    // to three places; 0.5 gives 2.6.
                    double weight = Math.Round(rng.NextDouble() * 5.0 + 0.1, 3);
                    _tcp.SendLine(weight.ToString(CultureInfo.InvariantCulture));
                    Thread.Sleep(700);
                }
            }
        }

        // ----- TCP -----
        private sealed class TcpBroadcaster : IDisposable
        {
            private readonly IPAddress _ip;
            private readonly int _port;
            private TcpListener _listener;
            private Thread _acceptThread;
            /// <summary>
            /// Only one client at a time: a new connection replaces the old one, which is closed.
            /// </summary>
            private TcpClient _client;
            private NetworkStream _stream;
            /// <summary>
            /// Cleared by Stop before the listener is stopped, so the exception that stopping
            /// raises in AcceptTcpClient ends the loop instead of retrying.
            /// </summary>
            private volatile bool _alive;
            /// <summary>
            /// Guards _client and _stream, which the accept thread swaps while the main and reader
            /// threads write.
            /// </summary>
            private readonly object _lock = new object();

            public TcpBroadcaster(string host, int port)
            {
                _ip = IPAddress.Parse(host);
                _port = port;
            }

            public void Start()
            {
                _listener = new TcpListener(_ip, _port);
                _listener.Start();
                // Set before the accept thread starts, so its loop does not exit at once.
                _alive = true;
                _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "TcpAcceptLoop" };
                _acceptThread.Start();
            }

            /// <summary>
            /// Order matters here: _alive is cleared first, then the listener stops, then the
            /// client is closed.
            /// </summary>
            public void Stop()
            {
                _alive = false;
                try { _listener.Stop(); } catch { }
                CloseClient();
            }

            private void AcceptLoop()
            {
                while (_alive)
                {
                    try
                    {
                        // Blocks until a client connects or the listener is stopped.
                        TcpClient c = _listener.AcceptTcpClient();
                        lock (_lock)
                        {
                            // The previous client, if any, is closed under the lock, so no send is
                            // split between the old stream and the new one.
                            CloseClient_NoLock();
                            _client = c;
                            _client.NoDelay = true;
                            _stream = _client.GetStream();
                        }
                    }
                    catch
                    {
                        if (!_alive) break;
                        Thread.Sleep(200);
                        // After an accept failure outside shutdown, this waits 200 ms and sends
                        // the status line to whichever client is still connected; with none it
                        // goes nowhere.
                        SendLine("#Teraziye bağlanamadı.");
                    }
                }
            }

            /// <summary>
            /// Appends "\n" and sends UTF-8. Null or empty text and any call without a connected
            /// client are dropped, and a failed write drops the client, so later lines wait for the
            /// next connection.
            /// </summary>
            public void SendLine(string line)
            {
                if (string.IsNullOrEmpty(line)) return;
                byte[] data = Encoding.UTF8.GetBytes(line + "\n");
                lock (_lock)
                {
                    if (_stream == null) return;
                    try
                    {
                        _stream.Write(data, 0, data.Length);
                        _stream.Flush();
                    }
                    catch
                    {
                        CloseClient_NoLock();
                    }
                }
            }

            private void CloseClient()
            {
                lock (_lock) { CloseClient_NoLock(); }
            }
            /// <summary>
            /// Callers must hold _lock. Disposal errors are ignored, and both fields end null,
            /// which SendLine reads as no client.
            /// </summary>
            private void CloseClient_NoLock()
            {
                try { if (_stream != null) _stream.Dispose(); } catch { }
                try { if (_client != null) _client.Close(); } catch { }
                _stream = null;
                _client = null;
            }

            /// <summary>
            /// Dispose does the same as Stop.
            /// </summary>
            public void Dispose()
            {
                Stop();
            }
        }

        // ----- Config -----
        private sealed class Config
        {
            /// <summary>
            /// A loaded file that omits TcpHost or TcpPort keeps these initializer values.
            /// </summary>
            public string TcpHost { get; set; } = "127.0.0.1";
            public int TcpPort { get; set; } = 7002;

            /// <summary>
            /// Baud rates are tried in list order during the scan; together with Frames they form
            /// the grid in PortProfilesFor.
            /// </summary>
            public List<int> BaudRates { get; set; }

            public List<Frame> Frames { get; set; }
            public List<string> ProbeStrings { get; set; }
            /// <summary>
            /// Probe byte sequences are stored as Base64 in the JSON and decoded into ProbeBytes by
            /// PostInit; the decoded list itself is not serialized.
            /// </summary>
            public List<string> ProbeBytesBase64 { get; set; }
            [JsonIgnore] public List<byte[]> ProbeBytes { get; set; }

            /// <summary>
            /// All in milliseconds: the pause after each probe, the sniff window per profile, the
            /// serial read and write timeouts, the silence before a re-prime and the no-data status
            /// interval.
            /// </summary>
            public int ProbeIntervalMs { get; set; }
            public int SniffWindowMs { get; set; }
            public int ReadTimeoutMs { get; set; }
            public int WriteTimeoutMs { get; set; }
            public int QuietKickMs { get; set; }
            public int NoDataStatusMs { get; set; }

            public List<string> WeightRegexes { get; set; }
            [JsonIgnore] public Regex AnyRegex { get; set; }
            /// <summary>
            /// Not serialized, so every instance keeps this initializer.
            /// </summary>
            [JsonIgnore] public Regex WhiteCollapse { get; set; } = new Regex(@"\s+", RegexOptions.Compiled);

            /// <summary>
            /// When true, each Reader also starts the fake weight stream.
            /// </summary>
            public bool DebugFake { get; set; }

            // Default portprofile (config)
            public PortProfile DefaultPortProfile { get; set; }

            /// <summary>
            /// Returns a ready config: the file's values with defaults filled in for BaudRates and
            /// Frames, or CreateDefault if the file is missing or unreadable.
            /// </summary>
            public static Config LoadOrCreateDefault(string path)
            {
                try
                {
                    if (File.Exists(path))
                    {
                        string json = File.ReadAllText(path, Encoding.UTF8);
                        // Property names match regardless of case, so "tcpport" also sets TcpPort.
                        Config cfg = JsonSerializer.Deserialize<Config>(json, new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });
                        // The deserializer leaves unset values at their type defaults. A file
                        // without BaudRates or Frames takes the default lists for the scan,
                        // and one with zero timings gives an 800 ms sniff only if that value is
                        // set.
                        if (cfg != null)
                        {
                            // Each fallback builds a whole default config just to take one list
                            // from it.
                            cfg.BaudRates = cfg.BaudRates ?? CreateDefault().BaudRates;
                            cfg.Frames = cfg.Frames ?? CreateDefault().Frames;
                            cfg.PostInit(); return cfg;
                        }
                    }
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                // The defaults are written only when the file is missing; a file that fails to
                // load is kept for the user to mend, and the defaults serve this run.
                Config def = CreateDefault();
                if (!File.Exists(path)) def.Save(path);
                return def;
            }

            public void Save(string path)
            {
                try
                {
                    // JsonIgnore keeps ProbeBytes, AnyRegex and WhiteCollapse out, and the Base64
                    // and pattern lists are written instead. Write errors are ignored, and the run
                    // goes on with the config in memory.
                    string json = JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true });
                    File.WriteAllText(path, json, Encoding.UTF8);
                }
                catch { }
            }

            /// <summary>
            /// The returned config has PostInit already applied, so its probe bytes and regex are
            /// usable at once.
            /// </summary>
            private static Config CreateDefault()
            {
                Config cfg = new Config
                {
                    BaudRates = new List<int> { 9600, 4800, 2400, 19200, 38400, 57600, 115200 },
                    Frames = new List<Frame>
                    {
                        new Frame { Parity="None", DataBits=8, StopBits="One", Dtr=true, Rts=true },
                        new Frame { Parity="Even", DataBits=7, StopBits="One", Dtr=true, Rts=true },
                        new Frame { Parity="None", DataBits=8, StopBits="One", Dtr=false, Rts=false },
                        new Frame { Parity="Even", DataBits=7, StopBits="One", Dtr=false, Rts=false },
                        new Frame { Parity="Even", DataBits=7, StopBits="Two", Dtr=true,  Rts=true  },
                        new Frame { Parity="Even", DataBits=7, StopBits="Two", Dtr=false, Rts=false }
                    },
                    ProbeStrings = new List<string> { "SI\r\n", "S\r\n", "Q\r\n", "RW\r\n", "R\r\n", "P\r\n", "\r\n" },
                    ProbeBytesBase64 = new List<string> { "BQ==", "G1A=" },
                    ProbeIntervalMs = 40,
                    SniffWindowMs = 800,
                    ReadTimeoutMs = 120,
                    WriteTimeoutMs = 300,
                    QuietKickMs = 2500,
                    NoDataStatusMs = 3000,
                    WeightRegexes = new List<string> {
                        @"(?<val>[-+]?\d{1,5}(?:[.,]\d{1,3})?)\s*(?<unit>kgf|kg|g|lb|lbs|t)?",
                        @"(?:ST|GS|NT|BR|NW|GW)?\s*[, ]*\s*(?<val>[-+]?\d+(?:[.,]\d{1,3})?)\s*(?<unit>kgf|kg|g|lb|lbs|t)?"
                    },
                    DebugFake = false,

                    DefaultPortProfile = new PortProfile
                    {
                        PortName = "COM2",
                        Baud = 9600,
                        Parity = "None",
                        DataBits = 8,
                        StopBits = "One",
                        Dtr = true,
                        Rts = true
                    }
                };
                cfg.PostInit();
                return cfg;
            }

            /// <summary>
            /// Must run after any load or change of ProbeBytesBase64 or WeightRegexes, because
            /// Prime and FlushLine use only the derived ProbeBytes and AnyRegex.
            /// </summary>
            public void PostInit()
            {
                ProbeBytes = new List<byte[]>();
                if (ProbeBytesBase64 != null)
                {
                    foreach (string s in ProbeBytesBase64)
                    {
                        // An entry that is not valid Base64 is skipped. A null entry decodes as an
                        // empty array, which Prime writes as zero bytes and still pauses after.
                        try { ProbeBytes.Add(Convert.FromBase64String(s ?? "")); } catch { }
                    }
                }
                // A null or empty list falls back to the first default pattern alone.
                List<string> list = (WeightRegexes != null && WeightRegexes.Count > 0)
                    ? WeightRegexes
                    : new List<string> { @"(?<val>[-+]?\d{1,5}(?:[.,]\d{1,3})?)\s*(?<unit>kgf|kg|g|lb|lbs|t)?" };
                // The patterns are joined as "(p1)|(p2)", so the first alternative that matches at
                // the earliest position wins. Each pattern must be valid on its own, or the Regex
                // constructor throws; from LoadOrCreateDefault that exception leads to the default
                // config in memory, with the file left as it is.
                string combined = string.Join("|", list.Select(p => "(" + p + ")"));
                AnyRegex = new Regex(combined, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
            }

            // Grid Baud × Frame
            public IEnumerable<PortProfile> PortProfilesFor(string portName)
            {
                // Lazy: each profile is built only when the scan asks for it, so building stops
                // once one succeeds. Baud is the outer loop, and an empty BaudRates or Frames list
                // yields no profiles, so that port is skipped.
                foreach (int baud in BaudRates)
                {
                    foreach (Frame fr in Frames)
                    {
                        yield return new PortProfile
                        {
                            PortName = portName,
                            Baud = baud,
                            Parity = fr.Parity,
                            DataBits = fr.DataBits,
                            StopBits = fr.StopBits,
                            Dtr = fr.Dtr,
                            Rts = fr.Rts
                        };
                    }
                }
            }

            /// <summary>
            /// Frame delimiters, checked byte by byte in Reader.Parse.
            /// </summary>
            public const byte STX = 0x02;
            public const byte ETX = 0x03;
        }

        /// <summary>
        /// Serial line settings without port name or baud; PortProfilesFor pairs each Frame with
        /// every baud rate.
        /// </summary>
        private sealed class Frame
        {
            public string Parity { get; set; }
            public int DataBits { get; set; }
            public string StopBits { get; set; }
            public bool Dtr { get; set; }
            public bool Rts { get; set; }
        }

        // ----- PortProfile helpers -----
        private sealed class PortProfile
        {
            /// <summary>
            /// Complete settings for one port, serialized to last_good.json and embedded in the
            /// config as DefaultPortProfile.
            /// </summary>
            public string PortName { get; set; }
            public int Baud { get; set; }
            public string Parity { get; set; }
            public int DataBits { get; set; }
            public string StopBits { get; set; }
            public bool Dtr { get; set; }
            public bool Rts { get; set; }

            /// <summary>
            /// Builds and opens the port with no flow control; it throws if the name is missing or
            /// the port is busy, and callers catch that.
            /// </summary>
            public SerialPort Open()
            {
                System.IO.Ports.Parity parity = ParseParity(Parity);
                System.IO.Ports.StopBits stopBits = ParseStopBits(StopBits);
                SerialPort sp = new SerialPort(PortName, Baud, parity, DataBits, stopBits);
                sp.Handshake = Handshake.None;
                // The ASCII encoding applies to the string probes that Prime writes; Reader reads
                // raw bytes.
                sp.Encoding = Encoding.ASCII;
                sp.NewLine = "\r\n";
                // Set before Open, so the lines take these levels when the port opens; Prime
                // changes them afterwards.
                sp.DtrEnable = Dtr;
                sp.RtsEnable = Rts;

                sp.Open();
                // Bytes left over from before the open are discarded, so the sniff sees only what
                // arrives after this priming.
                try { sp.DiscardInBuffer(); sp.DiscardOutBuffer(); } catch { }
                return sp;
            }

            /// <summary>
            /// Case-insensitive, so "even" gives Parity.Even; a null or unknown name gives None.
            /// </summary>
            private static System.IO.Ports.Parity ParseParity(string s)
            {
                System.IO.Ports.Parity p;
                if (Enum.TryParse(s ?? "None", true, out p)) return p;
                return System.IO.Ports.Parity.None;
            }

            /// <summary>
            /// Same rule for stop bits: "two" gives StopBits.Two, and a null or unknown name gives
            /// One.
            /// </summary>
            private static System.IO.Ports.StopBits ParseStopBits(string s)
            {
                System.IO.Ports.StopBits b;
                if (Enum.TryParse(s ?? "One", true, out b)) return b;
                return System.IO.Ports.StopBits.One;
            }
        }

        private static class Cli
        {
            /// <summary>
            /// Builds a profile from flags such as "--port COM3 --baud 19200 --dtr on". Unknown
            /// arguments are ignored, and without --port it returns null, so the saved or default
            /// profile is used.
            /// </summary>
            public static PortProfile TryParse(string[] args)
            {
                if (args == null || args.Length == 0) return null;

                PortProfile prof = new PortProfile();
                bool any = false;

                for (int i = 0; i < args.Length; i++)
                {
                    string arg = args[i];
                    // Each call advances the shared loop index past the value it returns, so a
                    // flag's value is never read again as a flag; at the end of args it returns
                    // null.
                    Func<string> next = () => (i + 1 < args.Length) ? args[++i] : null;

                    // A non-numeric --baud or --databits value is still consumed, but it leaves
                    // the field unset and does not count toward any.
                    if (arg == "--port") { prof.PortName = next(); any = true; }
                    else if (arg == "--baud") { int baud; if (int.TryParse(next(), out baud)) { prof.Baud = baud; any = true; } }
                    else if (arg == "--parity") { prof.Parity = next(); any = true; }
                    else if (arg == "--databits") { int dataBits; if (int.TryParse(next(), out dataBits)) { prof.DataBits = dataBits; any = true; } }
                    else if (arg == "--stopbits") { prof.StopBits = next(); any = true; }
                    else if (arg == "--dtr") { prof.Dtr = ParseOnOff(next()); any = true; }
                    else if (arg == "--rts") { prof.Rts = ParseOnOff(next()); any = true; }
                }

                if (!any || string.IsNullOrWhiteSpace(prof.PortName)) return null;

                // Unset fields get fixed defaults, and Dtr and Rts stay false unless given:
                // "--port COM3 --dtr on" gives COM3, 9600, None, 8, One, DTR on and RTS off.
                if (prof.Baud == 0) prof.Baud = 9600;
                if (prof.DataBits == 0) prof.DataBits = 8;
                if (string.IsNullOrEmpty(prof.Parity)) prof.Parity = "None";
                if (string.IsNullOrEmpty(prof.StopBits)) prof.StopBits = "One";
                return prof;
            }

            private static bool ParseOnOff(string s)
            {
                // Only 1, on, true and yes mean on, in any case; anything else, including a
                // missing value, means off.
                string t = (s ?? "").Trim().ToLowerInvariant();
                return (t == "1" || t == "on" || t == "true" || t == "yes");
            }
        }

        private static class LastGood
        {
            /// <summary>
            /// Returns null when the file is missing, unreadable or not valid JSON, so Main moves
            /// on to the config default.
            /// </summary>
            public static PortProfile TryLoad(string path)
            {
                try
                {
                    if (!File.Exists(path)) return null;
                    string json = File.ReadAllText(path, Encoding.UTF8);
                    // Default options are case-sensitive, which works because TrySave writes the
                    // same property names.
                    return JsonSerializer.Deserialize<PortProfile>(json);
                }
                catch { return null; }
            }

            public static void TrySave(string path, PortProfile p)
            {
                try
                {
                    // Failures are printed rather than thrown, so a failed save does not stop the
                    // connection.
                    string json = JsonSerializer.Serialize(p, new JsonSerializerOptions { WriteIndented = true });
                    File.WriteAllText(path, json, Encoding.UTF8);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
            }
        }
    }
}
