// Stand-in for the meter gateway (PQM) that the CALSAVO transport (023 PQM_Com) talks to on TCP
// port 8000: it answers the bus-coupler list (EMIS command 258) from its configuration, passes
// Modbus jobs to simulated Modbus RTU slaves that keep their holding registers, and answers PNET
// reads and writes from the configured memory of its PNET devices. Only on 127.0.0.1.
// It also stands in for the data collector (EMIS 1500 / PQM 1588) that SWCOM's jobs go to: device
// requests for the text of a data point (SPEC: names and units), a device's event log for a time
// range (job type 2) and the alarm protocol from a time and reference id on (EMIS command
// 0x0110), all from its configuration. For the device controls (013, 020) it stands in for the
// devices behind it too: their data points (read, write), their files (configuration, event
// attachments, firmware) block by block, the meta info of their measurement stores (from the
// configuration file) and the stored values, a password check and a restart after a firmware
// update.
//
// Frame in both directions (numbers high byte first): Handle (2), protocol code (2), length of the
// rest (2), then the data. Device errors are answered with protocol 0x11 (general answer) and the
// error number at 7-8 after one byte at 6 (the job's coupler).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace PqmGateway
{
    public class Coupler
    {
        public byte ID;
        public ushort TypNr;
        public ushort Version;
        public string SerNr = "";
        public string TypStr = "";
        public string Name = "";
    }

    /// <summary>
    /// What the gateway holds: couplers, Modbus slaves (holding registers by coupler and unit) and
    /// PNET devices (memory blocks by coupler, bus address and SwNo).
    /// </summary>
    public class Config
    {
        public List<Coupler> Couplers = new List<Coupler>();
        public Dictionary<Tuple<byte, byte>, ushort[]> ModbusSlaves = new Dictionary<Tuple<byte, byte>, ushort[]>();
        public Dictionary<Tuple<byte, byte>, Dictionary<ushort, byte[]>> PnetDevices = new Dictionary<Tuple<byte, byte>, Dictionary<ushort, byte[]>>();
        /// <summary>Texts of data points of the collector's devices, by coupler, device (GR) and DP.</summary>
        public Dictionary<Tuple<byte, byte, ushort>, string> Specs = new Dictionary<Tuple<byte, byte, ushort>, string>();
        /// <summary>Event logs of the collector's devices: coupler, device (GR), time and the line as sent.</summary>
        public List<Tuple<byte, byte, DateTime, string>> Events = new List<Tuple<byte, byte, DateTime, string>>();
        /// <summary>Values of data points of the devices (coupler, GR, DP), high byte first.</summary>
        public Dictionary<Tuple<byte, byte, ushort>, byte[]> Dps = new Dictionary<Tuple<byte, byte, ushort>, byte[]>();
        /// <summary>Files of the devices (coupler, GR, name).</summary>
        public Dictionary<Tuple<byte, byte, string>, byte[]> Files = new Dictionary<Tuple<byte, byte, string>, byte[]>();
        /// <summary>The values of the devices' measurement stores: coupler, GR, time and the line as sent.</summary>
        public List<Tuple<byte, byte, DateTime, string>> Mws = new List<Tuple<byte, byte, DateTime, string>>();
        /// <summary>Folder of the configuration file (for the paths of file entries).</summary>
        public string Dir = "";
        /// <summary>The collector's alarm protocol: time, reference id and the line as sent.</summary>
        public List<Tuple<DateTime, ushort, string>> Alarms = new List<Tuple<DateTime, ushort, string>>();

        public static Config Load(string file)
        {
            var cfg = new Config { Dir = Path.GetDirectoryName(Path.GetFullPath(file)) };
            int nr = 0;
            foreach (string raw in File.ReadAllLines(file, Encoding.UTF8))
            {
                nr++;
                try { cfg.Add(raw); }
                catch (FormatException ex) { throw new FormatException(string.Format("{0}:{1}: {2}", file, nr, ex.Message)); }
            }
            return cfg;
        }

        /// <summary>Takes one line of the configuration; a wrong line throws FormatException.</summary>
        public void Add(string raw)
        {
            string line = raw.Split('#')[0].Trim();
            if (line == "") return;
            string[] f = Regex.Split(line, @"\s+");
            try
            {
                switch (f[0].ToLowerInvariant())
                {
                    case "coupler":
                        Couplers.Add(new Coupler
                        {
                            ID = byte.Parse(f[1]), TypNr = ushort.Parse(f[2]), Version = ushort.Parse(f[3]),
                            SerNr = f[4], TypStr = f[5], Name = string.Join(" ", f.Skip(6))
                        });
                        break;
                    case "modbus":
                        ModbusSlaves[Tuple.Create(byte.Parse(f[1]), byte.Parse(f[2]))] = new ushort[65536];
                        break;
                    case "pnet":
                        f = new Regex(@"\s+").Split(line, 7);
                        byte[] value = f[5] == "u16"
                            ? new[] { (byte)(ushort.Parse(f[6]) >> 8), (byte)ushort.Parse(f[6]) }
                            : f[5] == "text" ? Encoding.GetEncoding(1252).GetBytes(f[6]) : throw new FormatException("u16 or text expected");
                        WritePnet(byte.Parse(f[1]), byte.Parse(f[2]), ushort.Parse(f[3]), ushort.Parse(f[4]), value);
                        break;
                    case "spec":
                        f = new Regex(@"\s+").Split(line, 5);
                        Specs[Tuple.Create(byte.Parse(f[1]), byte.Parse(f[2]), ushort.Parse(f[3]))] = f[4];
                        break;
                    case "alarm":
                        {
                            string entry = line.Substring(f[0].Length).Trim();
                            string[] a = entry.Split(';');
                            if (a.Length < 7) throw new FormatException("alarm entry with 7 fields expected");
                            Alarms.Add(Tuple.Create(DateTime.ParseExact(a[0], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), ushort.Parse(a[1]), entry));
                            break;
                        }
                    case "event":
                        {
                            f = new Regex(@"\s+").Split(line, 4);
                            string[] e = f[3].Split(';');
                            if (e.Length < 7) throw new FormatException("event entry with 7 fields expected");
                            Events.Add(Tuple.Create(byte.Parse(f[1]), byte.Parse(f[2]), DateTime.ParseExact(e[0], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), f[3]));
                            break;
                        }
                    case "dp":
                        {
                            var b = new List<byte>();
                            foreach (string v in f.Skip(5))
                                switch (f[4])
                                {
                                    case "u8": b.Add(byte.Parse(v)); break;
                                    case "u16": b.AddRange(BE(BitConverter.GetBytes(ushort.Parse(v)))); break;
                                    case "u32": b.AddRange(BE(BitConverter.GetBytes(uint.Parse(v)))); break;
                                    case "f32": b.AddRange(BE(BitConverter.GetBytes(float.Parse(v, CultureInfo.InvariantCulture)))); break;
                                    case "f64": b.AddRange(BE(BitConverter.GetBytes(double.Parse(v, CultureInfo.InvariantCulture)))); break;
                                    case "text": b.AddRange(Encoding.GetEncoding(1252).GetBytes(string.Join(" ", f.Skip(5)))); goto done;
                                    default: throw new FormatException("u8, u16, u32, f32, f64 or text expected");
                                }
                            done:
                            Dps[Tuple.Create(byte.Parse(f[1]), byte.Parse(f[2]), ushort.Parse(f[3]))] = b.ToArray();
                            break;
                        }
                    case "file":
                        f = new Regex(@"\s+").Split(line, 5);
                        Files[Tuple.Create(byte.Parse(f[1]), byte.Parse(f[2]), f[3])] = File.ReadAllBytes(Path.Combine(Dir, f[4]));
                        break;
                    case "mws":
                        {
                            f = new Regex(@"\s+").Split(line, 4);
                            string[] m = f[3].Split(';');
                            if (m.Length < 4) throw new FormatException("mws entry with 4 fields expected");
                            Mws.Add(Tuple.Create(byte.Parse(f[1]), byte.Parse(f[2]), DateTime.ParseExact(m[0], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), f[3]));
                            break;
                        }
                    default:
                        throw new FormatException("unknown entry " + f[0]);
                }
            }
            catch (Exception ex) when (ex is IndexOutOfRangeException || ex is OverflowException)
            {
                throw new FormatException(ex.Message);
            }
        }

        /// <summary>The bytes of a number high byte first.</summary>
        public static byte[] BE(byte[] b) { if (BitConverter.IsLittleEndian) Array.Reverse(b); return b; }

        public void WritePnet(byte bk, byte adr, ushort swNo, int offset, byte[] value)
        {
            var key = Tuple.Create(bk, adr);
            if (!PnetDevices.ContainsKey(key)) PnetDevices[key] = new Dictionary<ushort, byte[]>();
            byte[] mem;
            if (!PnetDevices[key].TryGetValue(swNo, out mem)) mem = new byte[0];
            if (mem.Length < offset + value.Length) Array.Resize(ref mem, offset + value.Length);
            value.CopyTo(mem, offset);
            PnetDevices[key][swNo] = mem;
        }
    }

    public class Gateway
    {
        // Protocol codes (CalsaVo.eProtokoll) and device error numbers (CalsaVo.eStatus = -1000 - n).
        const ushort PNET = 0x10, ALLGEMEINE_ANTWORT = 0x11, GERAET = 0x12, EMIS = 0x20, MODBUS = 0x60;
        const ushort EMIS_BUSKOPPLERLISTE = 258, EMIS_ALARMPROTOKOLL = 0x0110;
        const byte SPEC = 1, EREIGNISSE = 2, LESEN = 3, LESEN_ZYKLISCH = 4, SCHREIBEN = 5, DATEI_LESEN = 6, DATEI_SCHREIBEN = 7, LESEN_MODBUS = 30;
        const ushort GERAET_ANTWORTET_NICHT = 1, PROTOKOLLFEHLER = 6, BUSKOPPLER_NICHT_ERREICHBAR = 7, ADRESSFEHLER = 32, PROTOKOLL_UNBEKANNT = 129;
        // Data points with a rule of the device (013 EMPQ_ReadWrite, GARNENO_Passwort, 020): the
        // configuration's version and date (set when the file CONFIG is written), the password
        // (365), the password to check (370) and the check's result (375: 1 right), the
        // firmware version (60001, a double, e.g. 158 for V1.58) and the restart command (60010:
        // 0x5555 restarts the device, which then takes a firmware file written before).
        const ushort DP_KONFIGVERSION = 600, DP_PASSWORT = 365, DP_PASSWORT_PRUEFEN = 370, DP_PASSWORT_OK = 375, DP_FIRMWAREVERSION = 60001, DP_NEUSTART = 60010;
        /// <summary>How long a device does not answer while it restarts.</summary>
        public static TimeSpan Neustartdauer = TimeSpan.FromSeconds(5);
        readonly Dictionary<Tuple<byte, byte>, DateTime> neustartBis = new Dictionary<Tuple<byte, byte>, DateTime>();

        readonly Config cfg;
        readonly object sync = new object();
        TcpListener listener;

        public Gateway(Config cfg) { this.cfg = cfg; }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop() { listener.Stop(); }

        /// <summary>Takes one more configuration line while running (e.g. a new alarm entry).</summary>
        public void Add(string line) { lock (sync) cfg.Add(line); }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream s = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte[] head = new byte[6];
                        if (!await ReadAll(s, head)) return;
                        byte[] data = new byte[head[4] << 8 | head[5]];
                        if (!await ReadAll(s, data)) return;
                        ushort proto = (ushort)(head[2] << 8 | head[3]);
                        byte[] reply;
                        lock (sync) reply = Answer(ref proto, data);
                        byte[] frame = new byte[6 + reply.Length];
                        frame[0] = head[0]; frame[1] = head[1];
                        frame[2] = (byte)(proto >> 8); frame[3] = (byte)proto;
                        frame[4] = (byte)(reply.Length >> 8); frame[5] = (byte)reply.Length;
                        reply.CopyTo(frame, 6);
                        await s.WriteAsync(frame, 0, frame.Length);
                    }
                }
                catch (IOException) { }
            }
        }

        static async Task<bool> ReadAll(NetworkStream s, byte[] buf)
        {
            for (int got = 0, n; got < buf.Length; got += n)
                if ((n = await s.ReadAsync(buf, got, buf.Length - got)) == 0) return false;
            return true;
        }

        /// <summary>
        /// The answer to one job: the data after the header; proto is set to the answer's code.
        /// </summary>
        byte[] Answer(ref ushort proto, byte[] data)
        {
            byte first = data.Length > 0 ? data[0] : (byte)0;
            ushort error;
            byte[] reply;
            switch (proto)
            {
                case EMIS: reply = Emis(data, out error); break;
                case PNET: reply = Pnet(data, out error); break;
                case GERAET: reply = Geraet(data, out error); break;
                case MODBUS: reply = Modbus(data, out error); break;
                default: reply = null; error = PROTOKOLL_UNBEKANNT; break;
            }
            if (reply != null) return reply;
            proto = ALLGEMEINE_ANTWORT;
            return new byte[] { first, (byte)(error >> 8), (byte)error };
        }

        /// <summary>
        /// EMIS command 258: the list of couplers, 63 bytes each (ID, name 40, type text 12, type
        /// number 2, version 2, serial number 6), after one byte 0 where the coupler stands.
        /// </summary>
        byte[] Emis(byte[] data, out ushort error)
        {
            error = PROTOKOLLFEHLER;
            if (data.Length >= 8 && (data[0] << 8 | data[1]) == EMIS_ALARMPROTOKOLL) return AlarmProtokoll(data);
            if (data.Length < 2 || (data[0] << 8 | data[1]) != EMIS_BUSKOPPLERLISTE) return null;
            var r = new List<byte> { 0 };
            Encoding enc = Encoding.GetEncoding(1252);
            foreach (Coupler bk in cfg.Couplers)
            {
                r.Add(bk.ID);
                r.AddRange(Fixed(enc.GetBytes(bk.Name), 40));
                r.AddRange(Fixed(enc.GetBytes(bk.TypStr), 12));
                r.AddRange(new[] { (byte)(bk.TypNr >> 8), (byte)bk.TypNr, (byte)(bk.Version >> 8), (byte)bk.Version });
                r.AddRange(Fixed(enc.GetBytes(bk.SerNr), 6));
            }
            return r.ToArray();
        }

        static byte[] Fixed(byte[] b, int n) { Array.Resize(ref b, n); return b; }

        /// <summary>
        /// EMIS command 0x0110, time (seconds since 1980, 4) and reference id (2): the alarm entries
        /// logged after that time, and those at that time from that reference id on, as lines
        /// (code page 1252, CR LF between them) after one byte 0; as many as fit in one frame.
        /// </summary>
        byte[] AlarmProtokoll(byte[] data)
        {
            DateTime t = new DateTime(1980, 1, 1).AddSeconds((uint)(data[2] << 24 | data[3] << 16 | data[4] << 8 | data[5]));
            ushort refId = (ushort)(data[6] << 8 | data[7]);
            return Zeilen(0, cfg.Alarms.Where(a => a.Item1 > t || (a.Item1 == t && a.Item2 >= refId)).Select(a => a.Item3));
        }

        /// <summary>
        /// The byte first, then the lines (code page 1252, CR LF between them), as many as fit in
        /// one frame.
        /// </summary>
        static byte[] Zeilen(byte first, IEnumerable<string> lines)
        {
            var r = new List<byte> { first };
            Encoding enc = Encoding.GetEncoding(1252);
            foreach (string line in lines)
            {
                byte[] b = enc.GetBytes((r.Count > 1 ? "\r\n" : "") + line);
                if (r.Count + b.Length > 60000) break;
                r.AddRange(b);
            }
            return r.ToArray();
        }

        /// <summary>
        /// Device request: coupler, device (GR), data point (2), job type (1: SPEC, the text of the
        /// data point; 2: the event log, category 2, from and to 4 each). Answers the coupler byte
        /// and the text (code page 1252).
        /// </summary>
        byte[] Geraet(byte[] data, out ushort error)
        {
            error = PROTOKOLLFEHLER;
            if (data.Length >= 13 && data[4] == EREIGNISSE) return Ereignisse(data, out error);
            if (data.Length < 5) return null;
            error = BUSKOPPLER_NICHT_ERREICHBAR;
            if (!cfg.Couplers.Any(c => c.ID == data[0])) return null;
            error = GERAET_ANTWORTET_NICHT;
            DateTime bis;
            if (neustartBis.TryGetValue(Tuple.Create(data[0], data[1]), out bis) && DateTime.Now < bis) return null;
            if (data[4] != SPEC) return Geraetedaten(data, out error);
            string text;
            if (!cfg.Specs.TryGetValue(Tuple.Create(data[0], data[1], (ushort)(data[2] << 8 | data[3])), out text)) return null;
            return new[] { data[0] }.Concat(Encoding.GetEncoding(1252).GetBytes(text)).ToArray();
        }

        /// <summary>
        /// Data points and files of a device: read a value (job types 3, 4, 30), write one (5;
        /// the bytes follow), read a block of a file (6: offset 4, the name; answers the size 4
        /// and the bytes from the offset on, as many as fit in one frame), write a block (7:
        /// offset 4, size 4, length of the name 1, the name, the bytes). A data point or file
        /// the device does not have is an address error.
        /// </summary>
        byte[] Geraetedaten(byte[] data, out ushort error)
        {
            error = ADRESSFEHLER;
            byte bk = data[0], gr = data[1];
            ushort dp = (ushort)(data[2] << 8 | data[3]);
            byte[] value, ok = { bk };
            Encoding enc = Encoding.GetEncoding(1252);
            switch (data[4])
            {
                case LESEN: case LESEN_ZYKLISCH: case LESEN_MODBUS:
                    return cfg.Dps.TryGetValue(Tuple.Create(bk, gr, dp), out value) ? ok.Concat(value).ToArray() : null;
                case SCHREIBEN:
                    value = data.Skip(5).ToArray();
                    if (dp == DP_PASSWORT && !Lesen(bk, gr, DP_PASSWORT_OK).SequenceEqual(new byte[] { 1 })) { error = PROTOKOLLFEHLER; return null; }
                    cfg.Dps[Tuple.Create(bk, gr, dp)] = value;
                    if (dp == DP_PASSWORT_PRUEFEN)
                        cfg.Dps[Tuple.Create(bk, gr, DP_PASSWORT_OK)] = new[] { (byte)(value.SequenceEqual(Lesen(bk, gr, DP_PASSWORT)) ? 1 : 0) };
                    if (dp == DP_NEUSTART && value.SequenceEqual(new byte[] { 0x55, 0x55 })) Neustart(bk, gr);
                    return ok;
                case DATEI_LESEN:
                    {
                        int offset = data[5] << 24 | data[6] << 16 | data[7] << 8 | data[8];
                        string name = enc.GetString(data, 9, data.Length - 9);
                        value = Datei(bk, gr, name);
                        if (value == null || offset > value.Length) return null;
                        return ok.Concat(Config.BE(BitConverter.GetBytes((uint)value.Length))).Concat(value.Skip(offset).Take(60000)).ToArray();
                    }
                case DATEI_SCHREIBEN:
                    {
                        int offset = data[5] << 24 | data[6] << 16 | data[7] << 8 | data[8], size = data[9] << 24 | data[10] << 16 | data[11] << 8 | data[12];
                        string name = enc.GetString(data, 14, data[13]);
                        var key = Tuple.Create(bk, gr, "~" + name);
                        if (!cfg.Files.TryGetValue(key, out value) || offset == 0) value = new byte[size];
                        Array.Copy(data, 14 + data[13], value, offset, data.Length - 14 - data[13]);
                        cfg.Files[key] = value;
                        if (offset + data.Length - 14 - data[13] >= size)
                        {
                            cfg.Files.Remove(key);
                            cfg.Files[Tuple.Create(bk, gr, name)] = value;
                            if (name == "CONFIG") Konfiguriert(bk, gr, value);
                        }
                        return ok;
                    }
            }
            error = PROTOKOLLFEHLER;
            return null;
        }

        byte[] Lesen(byte bk, byte gr, ushort dp)
        {
            byte[] value;
            return cfg.Dps.TryGetValue(Tuple.Create(bk, gr, dp), out value) ? value : new byte[0];
        }

        /// <summary>
        /// A file of the device: MWSINFO is made from the configuration file (its data recordings
        /// and measurement stores), "MWS;id;from;to;dr,..." from the stored values of those data
        /// recordings in that time range (seconds since 1980, both included); others as kept.
        /// </summary>
        byte[] Datei(byte bk, byte gr, string name)
        {
            byte[] value;
            if (name == "MWSINFO")
            {
                if (!cfg.Files.TryGetValue(Tuple.Create(bk, gr, "CONFIG"), out value)) return null;
                var config = System.Xml.Linq.XDocument.Load(new MemoryStream(value)).Root;
                var info = new System.Xml.Linq.XElement("MWS_Info", config.Element("DATARECORDING_SETTINGS"), config.Element("MWS_SETTINGS"));
                return Encoding.UTF8.GetBytes(info.ToString());
            }
            string[] m = name.Split(';');
            if (m[0] == "MWS" && m.Length == 5)
            {
                DateTime von = new DateTime(1980, 1, 1).AddSeconds(uint.Parse(m[2])), bis = new DateTime(1980, 1, 1).AddSeconds(uint.Parse(m[3]));
                var drs = m[4].Split(',');
                var lines = cfg.Mws.Where(e => e.Item1 == bk && e.Item2 == gr && e.Item3 >= von && e.Item3 <= bis && drs.Contains(e.Item4.Split(';')[1])).Select(e => e.Item4);
                return Encoding.GetEncoding(1252).GetBytes(string.Join("\r\n", lines));
            }
            return cfg.Files.TryGetValue(Tuple.Create(bk, gr, name), out value) ? value : null;
        }

        /// <summary>A configuration file written: its version and date (XML attributes) become the device's.</summary>
        void Konfiguriert(byte bk, byte gr, byte[] xml)
        {
            var root = System.Xml.Linq.XDocument.Load(new MemoryStream(xml)).Root;
            Func<string, byte[]> u32 = a => Config.BE(BitConverter.GetBytes(uint.Parse((string)root.Attribute(a) ?? "0")));
            cfg.Dps[Tuple.Create(bk, gr, DP_KONFIGVERSION)] = u32("Config_Version").Concat(u32("Config_Date")).ToArray();
        }

        /// <summary>
        /// Restart: the device does not answer for Neustartdauer; a firmware file written before
        /// (FIRMWARE;..._FIRMWARE_Vx.yy.z.ZIP) gives its new version x.yy (as x*100+yy).
        /// </summary>
        void Neustart(byte bk, byte gr)
        {
            neustartBis[Tuple.Create(bk, gr)] = DateTime.Now + Neustartdauer;
            var firmware = cfg.Files.Keys.LastOrDefault(k => k.Item1 == bk && k.Item2 == gr && k.Item3.StartsWith("FIRMWARE;"));
            if (firmware == null) return;
            Match v = Regex.Match(firmware.Item3.ToUpperInvariant(), @"_FIRMWARE_V(\d+)\.(\d+)");
            if (v.Success)
                cfg.Dps[Tuple.Create(bk, gr, DP_FIRMWAREVERSION)] = Config.BE(BitConverter.GetBytes((double)(int.Parse(v.Groups[1].Value) * 100 + int.Parse(v.Groups[2].Value))));
            cfg.Files.Remove(firmware);
        }

        /// <summary>
        /// The event log of a device: the entries from the first to the second time (seconds since
        /// 1980, UTC, both included) of the category (0: all) as lines (CR LF between them); as
        /// many as fit in one frame. A device with no entry in the configuration does not answer.
        /// </summary>
        byte[] Ereignisse(byte[] data, out ushort error)
        {
            error = BUSKOPPLER_NICHT_ERREICHBAR;
            if (!cfg.Couplers.Any(c => c.ID == data[0])) return null;
            error = GERAET_ANTWORTET_NICHT;
            if (!cfg.Events.Any(e => e.Item1 == data[0] && e.Item2 == data[1])) return null;
            Func<int, DateTime> time = i => new DateTime(1980, 1, 1).AddSeconds((uint)(data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3]));
            ushort kategorie = (ushort)(data[5] << 8 | data[6]);
            DateTime von = time(7), bis = time(11);
            return Zeilen(data[0], cfg.Events.Where(e => e.Item1 == data[0] && e.Item2 == data[1] && e.Item3 >= von && e.Item3 <= bis
                && (kategorie == 0 || e.Item4.Split(';')[2] == kategorie.ToString())).Select(e => e.Item4));
        }

        /// <summary>
        /// PNET job: coupler, bus address, 0x12 read (count 2 follows) or 0x11 write (bytes follow),
        /// SwNo 2, offset 2. A read answers the coupler byte and the bytes (0 where nothing was put).
        /// </summary>
        byte[] Pnet(byte[] data, out ushort error)
        {
            error = PROTOKOLLFEHLER;
            if (data.Length < 7) return null;
            error = BUSKOPPLER_NICHT_ERREICHBAR;
            if (!cfg.Couplers.Any(c => c.ID == data[0])) return null;
            error = GERAET_ANTWORTET_NICHT;
            Dictionary<ushort, byte[]> dev;
            if (!cfg.PnetDevices.TryGetValue(Tuple.Create(data[0], data[1]), out dev)) return null;
            ushort swNo = (ushort)(data[3] << 8 | data[4]);
            int offset = data[5] << 8 | data[6];
            error = PROTOKOLLFEHLER;
            if (data[2] == 0x11)
            {
                cfg.WritePnet(data[0], data[1], swNo, offset, data.Skip(7).ToArray());
                return new[] { data[0] };
            }
            if (data[2] != 0x12 || data.Length < 9) return null;
            byte[] mem;
            if (!dev.TryGetValue(swNo, out mem)) mem = new byte[0];
            byte[] r = new byte[1 + (data[7] << 8 | data[8])];
            r[0] = data[0];
            for (int i = 1; i < r.Length && offset + i - 1 < mem.Length; i++) r[i] = mem[offset + i - 1];
            return r;
        }

        /// <summary>
        /// Modbus job: coupler, unit, then the PDU (function code and data), passed to the RTU
        /// slave. The answer is the unit and the slave's answer PDU, exception answers included.
        /// </summary>
        byte[] Modbus(byte[] data, out ushort error)
        {
            error = PROTOKOLLFEHLER;
            if (data.Length < 3) return null;
            error = BUSKOPPLER_NICHT_ERREICHBAR;
            if (!cfg.Couplers.Any(c => c.ID == data[0])) return null;
            error = GERAET_ANTWORTET_NICHT;
            ushort[] regs;
            if (!cfg.ModbusSlaves.TryGetValue(Tuple.Create(data[0], data[1]), out regs)) return null;
            byte[] pdu = Slave(regs, data.Skip(2).ToArray());
            return new[] { data[1] }.Concat(pdu).ToArray();
        }

        /// <summary>
        /// A Modbus RTU slave with holding registers: functions 3 (read), 6 (write one) and 16
        /// (write several); other functions get exception 1, addresses past the end 2, bad counts 3.
        /// </summary>
        static byte[] Slave(ushort[] regs, byte[] pdu)
        {
            byte fc = pdu[0];
            Func<int, int> u16 = i => pdu[i] << 8 | pdu[i + 1];
            Func<byte, byte[]> exception = code => new[] { (byte)(fc | 0x80), code };
            switch (fc)
            {
                case 3:
                    {
                        if (pdu.Length < 5) return exception(3);
                        int adr = u16(1), n = u16(3);
                        if (n < 1 || n > 125) return exception(3);
                        if (adr + n > regs.Length) return exception(2);
                        var r = new List<byte> { fc, (byte)(2 * n) };
                        for (int i = 0; i < n; i++) r.AddRange(new[] { (byte)(regs[adr + i] >> 8), (byte)regs[adr + i] });
                        return r.ToArray();
                    }
                case 6:
                    if (pdu.Length < 5) return exception(3);
                    regs[u16(1)] = (ushort)u16(3);
                    return pdu.Take(5).ToArray();
                case 16:
                    {
                        if (pdu.Length < 6) return exception(3);
                        int adr = u16(1), n = u16(3);
                        if (n < 1 || n > 123 || pdu[5] != 2 * n || pdu.Length < 6 + 2 * n) return exception(3);
                        if (adr + n > regs.Length) return exception(2);
                        for (int i = 0; i < n; i++) regs[adr + i] = (ushort)u16(6 + 2 * i);
                        return pdu.Take(5).ToArray();
                    }
                default:
                    return exception(1);
            }
        }
    }
}
