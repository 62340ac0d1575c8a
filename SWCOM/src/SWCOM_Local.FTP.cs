using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using CalsaVo;
using DrameNo;
using GeräteKonfiguration;
using GR_MWS_Info;
using SWTOOLS;
using TalriTra;

namespace SWCOM
{
    /// <summary>
    /// Transfers of files of a device (FTP_*), done as device requests through its data
    /// collector; the configurations and measurement stores kept on the server (this system's
    /// SYSTEMDIR); the device catalogue of this system.
    /// </summary>
    public partial class SWCOM_Local
    {
        /// <summary>
        /// Job types of the device requests: the event log (category (2), from and to (seconds
        /// since 1980, UTC, 4 each); the answer is the entries as text lines), a block of a file
        /// (offset (4), then the file's name; the answer is the file's size (4) and the bytes from
        /// the offset on) and writing a block (offset (4), size (4), length of the name (1), name,
        /// the bytes).
        /// </summary>
        internal const byte Job_Ereignisse = 2, Job_DateiLesen = 6, Job_DateiSchreiben = 7;
        internal const int Blockgröße = 32000;
        private static readonly Encoding Ansi = Encoding.GetEncoding(1252);

        private class FTPTransfer
        {
            public volatile AuftragsStatus Status = AuftragsStatus.Busy;
            public volatile bool Abbruch;
            public volatile float Progress;
            public object Data, Result;
            public ushort BK, GR;
        }

        private class TransferException : Exception
        {
            public readonly AuftragsStatus Status;
            public TransferException(AuftragsStatus Status) { this.Status = Status; }
        }

        private readonly Dictionary<int, FTPTransfer> Transfers = new Dictionary<int, FTPTransfer>();
        private int LastHandle;

        /// <summary>
        /// Starts a transfer with device GrId behind coupler BkId: Arbeit runs in the background
        /// and gives the transfer's data. Busy when started.
        /// </summary>
        private AuftragsStatus StartTransfer(ushort BkId, ushort GrId, Func<DSVerbindung, FTPTransfer, Task<object>> Arbeit, out int Handle)
        {
            Handle = 0;
            DSVerbindung V = GetVerbindungOfBK(null, BkId);
            if (V == null)
                return (AuftragsStatus)(int)eStatus.ErrNotConnected;
            FTPTransfer T = new FTPTransfer { BK = BkId, GR = GrId };
            lock (Transfers)
                Transfers[Handle = ++LastHandle] = T;
            Task.Run(async () =>
            {
                try
                {
                    T.Data = await Arbeit(V, T);
                    T.Progress = 100f;
                    T.Status = AuftragsStatus.Finished;
                }
                catch (TransferException e)
                {
                    T.Status = e.Status;
                }
                catch (IOException)
                {
                    T.Status = (AuftragsStatus)(int)eStatus.ErrNoData;
                }
                catch (Exception)
                {
                    T.Status = AuftragsStatus.UnexpectedData;
                }
            });
            return AuftragsStatus.Busy;
        }

        /// <summary>
        /// One device request of the transfer: device, DP 0, the job type, then what Daten writes
        /// from byte 4 on; the answer's data.
        /// </summary>
        private static async Task<byte[]> Anfrage(DSVerbindung V, FTPTransfer T, byte Job, Action<Auftrag_Raw> Daten)
        {
            if (T.Abbruch)
                throw new TransferException(AuftragsStatus.Cancel);
            Auftrag_Raw A = SysAuftrag.GeraetAnfrage(T.BK, T.GR, 0, Job, TimeSpan.FromSeconds(30));
            Daten(A);
            await V.Do(A);
            if (T.Abbruch)
                throw new TransferException(AuftragsStatus.Cancel);
            if (A.Status != eStatus.StatFertig)
                throw new TransferException((AuftragsStatus)(int)A.Status);
            return A.ReceiveData;
        }

        /// <summary>
        /// Reads the file Name of the device block by block; the progress runs from Von to Bis.
        /// </summary>
        private static async Task<byte[]> DateiLesen(DSVerbindung V, FTPTransfer T, string Name, float Von = 0f, float Bis = 100f)
        {
            List<byte> Inhalt = new List<byte>();
            uint Größe = 1;
            while (Inhalt.Count < Größe)
            {
                int Pos = Inhalt.Count;
                byte[] R = await Anfrage(V, T, Job_DateiLesen, A => { A.wUInt32((uint)Pos, 4); A.wBytes(Ansi.GetBytes(Name), 8, false); });
                if (R.Length < 4 || (R.Length == 4 && Pos < GarnenoData.rUInt32(R, 0)))
                    throw new TransferException(AuftragsStatus.InvalidLength);
                Größe = GarnenoData.rUInt32(R, 0);
                Inhalt.AddRange(R.Skip(4));
                T.Progress = Von + (Bis - Von) * Inhalt.Count / Math.Max(1, Größe);
            }
            return Inhalt.ToArray();
        }

        private static async Task DateiSchreiben(DSVerbindung V, FTPTransfer T, string Name, byte[] Inhalt)
        {
            byte[] N = Ansi.GetBytes(Name);
            int Pos = 0;
            do
            {
                int P = Pos, Anzahl = Math.Min(Blockgröße, Inhalt.Length - Pos);
                await Anfrage(V, T, Job_DateiSchreiben, A =>
                {
                    A.wUInt32((uint)P, 4);
                    A.wUInt32((uint)Inhalt.Length, 8);
                    A.wByte((byte)N.Length, 12);
                    A.wBytes(N, 13, false);
                    A.wBytes(Inhalt.Skip(P).Take(Anzahl).ToArray(), 13 + N.Length, false);
                });
                Pos += Anzahl;
                T.Progress = 100f * Pos / Math.Max(1, Inhalt.Length);
            }
            while (Pos < Inhalt.Length);
        }

        private static byte[] ToXml(object O)
        {
            MemoryStream MS = new MemoryStream();
            new XmlSerializer(O.GetType()).Serialize(MS, O);
            return MS.ToArray();
        }

        private static object FromXml(byte[] Data, Type DataType)
        {
            object O;
            Exception Ex = Konfiguration.GetFromByteArray(Data, DataType, out O);
            if (Ex != null)
                throw new TransferException(AuftragsStatus.UnexpectedData);
            return O;
        }

        public override AuftragsStatus FTP_EREIGNISSE_StartGetData(ushort BkId, ushort GrId, ushort Kategorie, DateTime VonUTC, DateTime BisUTC, out int Handle)
        {
            return StartTransfer(BkId, GrId, async (V, T) =>
            {
                byte[] R = await Anfrage(V, T, Job_Ereignisse, A =>
                {
                    A.wUInt16(Kategorie, 4);
                    A.wUInt32(swtools.TimeToTime1980(VonUTC), 6);
                    A.wUInt32(swtools.TimeToTime1980(BisUTC), 10);
                });
                return GARNENO_Ereignis_Controller.Parse(GarnenoData.rString(R, 0, R.Length, true));
            }, out Handle);
        }

        /// <summary>
        /// The device's configuration file (CONFIG): written as the XML of Config, read as DataType.
        /// </summary>
        public override AuftragsStatus FTP_StartWriteConfig(ushort BkId, ushort GrId, DRAMENO_BASE Config, out int Handle)
        {
            byte[] Xml = ToXml(Config);
            return StartTransfer(BkId, GrId, async (V, T) => { await DateiSchreiben(V, T, "CONFIG", Xml); return null; }, out Handle);
        }

        public override AuftragsStatus FTP_StartReadConfig(ushort BkId, ushort GrId, Type DataType, out int Handle)
        {
            return StartTransfer(BkId, GrId, async (V, T) => FromXml(await DateiLesen(V, T, "CONFIG"), DataType), out Handle);
        }

        /// <summary>
        /// The meta info of the device's measurement stores (MWSINFO).
        /// </summary>
        public override AuftragsStatus FTP_StartReadMWSInfo(ushort BkId, ushort GrId, out int Handle)
        {
            return StartTransfer(BkId, GrId, async (V, T) => FromXml(await DateiLesen(V, T, "MWSINFO"), typeof(MWS_Info)), out Handle);
        }

        public override AuftragsStatus FTP_GetMWSInfo(int Handle, out MWS_Info Info)
        {
            object O;
            AuftragsStatus S = FTP_GetData(Handle, typeof(MWS_Info), out O);
            Info = O as MWS_Info;
            return S;
        }

        /// <summary>
        /// The values of data recordings DR_IDs of store MWS_ID from VonUTC to BisUTC: the file
        /// "MWS;id;from;to;dr,dr,..." (times in seconds since 1980, UTC) of lines
        /// yyyy-MM-dd HH:mm:ss;DR;VALUE;STATUS (UTC, the value with a '.'). While it is read, the
        /// transfer's Result is the time of the last value read.
        /// </summary>
        public override AuftragsStatus FTP_MWS_StartGetData(ushort BkId, ushort GrId, ushort MWS_ID, DateTime VonUTC, DateTime BisUTC, List<ushort> DR_IDs, out int Handle)
        {
            string Name = String.Format("MWS;{0};{1};{2};{3}", MWS_ID, swtools.TimeToTime1980(VonUTC), swtools.TimeToTime1980(BisUTC), String.Join(",", DR_IDs));
            return StartTransfer(BkId, GrId, async (V, T) =>
            {
                SortedDictionary<MWSKey, MWSEntry> Data = new SortedDictionary<MWSKey, MWSEntry>();
                foreach (string Line in Ansi.GetString(await DateiLesen(V, T, Name)).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] F = Line.Split(';');
                    MWSEntry E = new MWSEntry
                    {
                        Key = new MWSKey { TimeStamp = DateTime.SpecifyKind(DateTime.ParseExact(F[0], GARNENO_Ereignis_Controller.TimeFormat, CultureInfo.InvariantCulture), DateTimeKind.Utc), ID = ushort.Parse(F[1]) },
                        Value = double.Parse(F[2], CultureInfo.InvariantCulture),
                        Status = byte.Parse(F[3]),
                    };
                    Data[E.Key] = E;
                    T.Result = E.Key.TimeStamp;
                }
                return Data;
            }, out Handle);
        }

        /// <summary>
        /// Writes the firmware file to the device as "FIRMWARE;name"; the device takes it at its
        /// next restart.
        /// </summary>
        public override AuftragsStatus FTP_StartFirmwareUpdate(ushort BkId, ushort GrId, string Filename, out int Handle)
        {
            return StartTransfer(BkId, GrId, async (V, T) => { await DateiSchreiben(V, T, "FIRMWARE;" + Path.GetFileName(Filename), File.ReadAllBytes(Filename)); return null; }, out Handle);
        }

        /// <summary>
        /// The attachment (a ZIP file) of event EreignisID: the file "EVENT;id".
        /// </summary>
        public override AuftragsStatus FTP_EREIGNISANHANG_StartGetData(ushort BkId, ushort GrId, uint EreignisID, out int Handle)
        {
            return StartTransfer(BkId, GrId, async (V, T) => await DateiLesen(V, T, "EVENT;" + EreignisID), out Handle);
        }

        /// <summary>
        /// The current waveform of the device: the file CURVE (INI text).
        /// </summary>
        public override AuftragsStatus FTP_KURVENFORM_StartGetData(ushort BkId, ushort GrId, out int Handle)
        {
            return StartTransfer(BkId, GrId, async (V, T) => await DateiLesen(V, T, "CURVE"), out Handle);
        }

        /// <summary>
        /// Copies the device's measurement stores to the server: the meta info (progress up to 2),
        /// then the values of each store (MWS_id.TXT, as the device sends them).
        /// </summary>
        public override AuftragsStatus EMPQ2300_StartRead_CompleteMWS(ushort BkId, ushort GrId, out int Handle)
        {
            return StartTransfer(BkId, GrId, async (V, T) =>
            {
                byte[] Xml = await DateiLesen(V, T, "MWSINFO", 0f, 2f);
                MWS_Info Info = (MWS_Info)FromXml(Xml, typeof(MWS_Info));
                string Dir = ServerDir(BkId, GrId);
                for (int i = 0; i < Info.GR_MWSSettings.Count; i++)
                {
                    GR_MWS M = Info.GR_MWSSettings[i];
                    float Von = 2f + 98f * i / Info.GR_MWSSettings.Count;
                    byte[] Werte = await DateiLesen(V, T, String.Format("MWS;{0};0;{1};{2}", M.ID, uint.MaxValue, String.Join(",", M.DataRecordings)), Von, Von + 98f / Info.GR_MWSSettings.Count);
                    File.WriteAllBytes(Path.Combine(Dir, String.Format("MWS_{0}.TXT", M.ID)), Werte);
                }
                File.WriteAllBytes(Path.Combine(Dir, "MWSINFO.XML"), Xml);
                return null;
            }, out Handle);
        }

        public override AuftragsStatus FTP_GetMWSInfoFromServer(ushort BkId, ushort GrId, out MWS_Info Info)
        {
            object O;
            Info = null;
            string File = Path.Combine(ServerDir(BkId, GrId), "MWSINFO.XML");
            if (!System.IO.File.Exists(File) || Konfiguration.LoadFromFile(File, typeof(MWS_Info), out O) != null)
                return AuftragsStatus.VarNotFound;
            Info = (MWS_Info)O;
            return AuftragsStatus.Finished;
        }

        private FTPTransfer GetTransfer(int Handle)
        {
            lock (Transfers)
            {
                FTPTransfer T;
                return Transfers.TryGetValue(Handle, out T) ? T : null;
            }
        }

        public override AuftragsStatus FTP_GetProgress(int Handle, out float Progress, bool Abbruch)
        {
            object Result;
            return FTP_GetProgress(Handle, out Progress, out Result, Abbruch);
        }

        public override AuftragsStatus FTP_GetProgress(int Handle, out float Progress, out object Result, bool Abbruch)
        {
            FTPTransfer T = GetTransfer(Handle);
            Progress = T == null ? 0f : T.Progress;
            Result = T?.Result;
            if (T == null)
                return (AuftragsStatus)(int)eStatus.ErrKeinAuftrag;
            if (Abbruch)
                T.Abbruch = true;
            return T.Status;
        }

        public override AuftragsStatus FTP_GetData(int Handle, Type DataType, out object Data)
        {
            FTPTransfer T = GetTransfer(Handle);
            Data = null;
            if (T == null)
                return (AuftragsStatus)(int)eStatus.ErrKeinAuftrag;
            if (T.Status != AuftragsStatus.Finished)
                return T.Status;
            lock (Transfers)
                Transfers.Remove(Handle);
            if (!DataType.IsInstanceOfType(T.Data))
                return (AuftragsStatus)(int)eStatus.ErrUnexpectedData;
            Data = T.Data;
            return AuftragsStatus.Finished;
        }

        public override void FTP_QUIT(ushort BkId, ushort GrId)
        {
            lock (Transfers)
                foreach (FTPTransfer T in Transfers.Values)
                    if (T.BK == BkId && T.GR == GrId && T.Status == AuftragsStatus.Busy)
                        T.Abbruch = true;
        }

        /// <summary>
        /// The server's folder of a device: EMPQ\DSnn_GRnnn in SYSTEMDIR (made when missing).
        /// </summary>
        private string ServerDir(ushort BkId, ushort GrId)
        {
            Datensammler DS = DeviceTree?.DSList.FirstOrDefault(D => D.BKList.Any(BK => BK.ID == BkId));
            return ServerDir(DS == null ? (ushort)0 : DS.ID, GrId, true);
        }

        private static string ServerDir(ushort DsId, ushort GrId, bool Make)
        {
            string Dir = Path.Combine(FTools.GetSystempfad(), "EMPQ", String.Format("DS{0:00}_GR{1:000}", DsId, GrId));
            if (Make)
                Directory.CreateDirectory(Dir);
            return Dir;
        }

        private static string ConfigFile(ushort DsId, ushort GrId, uint Version)
        {
            return Path.Combine(ServerDir(DsId, GrId, false), String.Format("CONFIG_V{0}.XML", Version));
        }

        public override Exception SaveConfig(ushort DsId, ushort GrId, Type DataType, DRAMENO_BASE Config)
        {
            try
            {
                ServerDir(DsId, GrId, true);
                Exception Ex = Konfiguration.SaveToFile(ConfigFile(DsId, GrId, 0), Config);
                if (Ex == null && Config.Config_Version > 0)
                    Ex = Konfiguration.SaveToFile(ConfigFile(DsId, GrId, Config.Config_Version), Config);
                return Ex;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        public override Exception LoadConfig(ushort DsId, ushort GrId, uint Version, Type DataType, out DRAMENO_BASE Config)
        {
            Config = null;
            string File = ConfigFile(DsId, GrId, Version);
            if (!System.IO.File.Exists(File))
                return new FileNotFoundException(String.Format("Keine Konfiguration V{0} von DS{1:00} GR{2:000} auf dem Server.", Version, DsId, GrId), File);
            object O;
            Exception Ex = Konfiguration.LoadFromFile(File, DataType, out O);
            Config = O as DRAMENO_BASE;
            return Ex;
        }

        public override Exception GetConfigBackupList(ushort DsId, ushort GrId, out List<ConfigFilesEntry> Files)
        {
            Files = new List<ConfigFilesEntry>();
            string Dir = ServerDir(DsId, GrId, false);
            if (!Directory.Exists(Dir))
                return null;
            foreach (string F in Directory.GetFiles(Dir, "CONFIG_V*.XML"))
            {
                uint V;
                if (uint.TryParse(Path.GetFileNameWithoutExtension(F).Substring("CONFIG_V".Length), out V))
                    Files.Add(new ConfigFilesEntry { Version = V, Date = System.IO.File.GetLastWriteTime(F) });
            }
            return null;
        }

        /// <summary>
        /// Reads the catalogue MPSOURCES_&lt;TypNr&gt;_&lt;LANG&gt;.XML in SYSTEMDIR (a list of
        /// MPSOURCE elements as XML attributes, root MPSOURCES).
        /// </summary>
        public override Exception GetMPSources(ushort TypNr, string Lang, out List<MPSOURCE> MPSources)
        {
            MPSources = new List<MPSOURCE>();
            try
            {
                string File = FTools.GetSystempfad() + String.Format("MPSOURCES_{0}_{1}.XML", TypNr, Lang.ToUpperInvariant());
                using (FileStream FS = System.IO.File.OpenRead(File))
                    MPSources = (List<MPSOURCE>)new XmlSerializer(typeof(List<MPSOURCE>), new XmlRootAttribute("MPSOURCES")).Deserialize(FS);
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        /// <summary>
        /// The time zones of the tz database by the names a device takes ("Europe/Berlin" and so
        /// on): NodaTime's copy, the same on every host.
        /// </summary>
        public override Exception GetTimeZones(out List<string> TimeZones)
        {
            TimeZones = NodaTime.DateTimeZoneProviders.Tzdb.Ids.ToList();
            return null;
        }
    }
}
