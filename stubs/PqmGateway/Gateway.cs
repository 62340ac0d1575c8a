// Stand-in for the meter gateway (PQM) that the CALSAVO transport (023 PQM_Com) talks to on TCP
// port 8000: it answers the bus-coupler list (EMIS command 258) from its configuration, passes
// Modbus jobs to simulated Modbus RTU slaves that keep their holding registers, and answers PNET
// reads and writes from the configured memory of its PNET devices. Only on 127.0.0.1.
// It also stands in for the data collector (EMIS 1500 / PQM 1588) that SWCOM's jobs go to: device
// requests for the text of a data point (SPEC: names and units), a device's event log for a time
// range (job type 2) and the alarm protocol from a time and reference id on (EMIS command
// 0x0110), all from its configuration.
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
        /// <summary>The collector's alarm protocol: time, reference id and the line as sent.</summary>
        public List<Tuple<DateTime, ushort, string>> Alarms = new List<Tuple<DateTime, ushort, string>>();

        public static Config Load(string file)
        {
            var cfg = new Config();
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
                    default:
                        throw new FormatException("unknown entry " + f[0]);
                }
            }
            catch (Exception ex) when (ex is IndexOutOfRangeException || ex is OverflowException)
            {
                throw new FormatException(ex.Message);
            }
        }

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
        const byte SPEC = 1, EREIGNISSE = 2;
        const ushort GERAET_ANTWORTET_NICHT = 1, PROTOKOLLFEHLER = 6, BUSKOPPLER_NICHT_ERREICHBAR = 7, PROTOKOLL_UNBEKANNT = 129;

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
            var lines = cfg.Alarms.Where(a => a.Item1 > t || (a.Item1 == t && a.Item2 >= refId)).Select(a => a.Item3);
            var r = new List<byte> { 0 };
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
            if (data.Length < 5 || data[4] != SPEC) return null;
            error = BUSKOPPLER_NICHT_ERREICHBAR;
            if (!cfg.Couplers.Any(c => c.ID == data[0])) return null;
            error = GERAET_ANTWORTET_NICHT;
            string text;
            if (!cfg.Specs.TryGetValue(Tuple.Create(data[0], data[1], (ushort)(data[2] << 8 | data[3])), out text)) return null;
            return new[] { data[0] }.Concat(Encoding.GetEncoding(1252).GetBytes(text)).ToArray();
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
            var r = new List<byte> { data[0] };
            Encoding enc = Encoding.GetEncoding(1252);
            foreach (var e in cfg.Events.Where(e => e.Item1 == data[0] && e.Item2 == data[1] && e.Item3 >= von && e.Item3 <= bis))
            {
                if (kategorie != 0 && e.Item4.Split(';')[2] != kategorie.ToString()) continue;
                byte[] b = enc.GetBytes((r.Count > 1 ? "\r\n" : "") + e.Item4);
                if (r.Count + b.Length > 60000) break;
                r.AddRange(b);
            }
            return r.ToArray();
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
