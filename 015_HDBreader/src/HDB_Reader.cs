/*
 * Reads stored history records for one DS/GR pair. The project folder is found by looking up the
 * DS id in SYSTEM.XML. The group's files are listed and kept only if the time span in their names
 * overlaps the request. Each file is decompressed in memory and parsed into 17-byte records, and
 * the matching ones are collected in DP_Lists. Errors are returned as Exception values instead of
 * being thrown. Callers can use OnError to skip a failing file and OnReadHDBProgress to cancel the
 * read.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TalriTra;
using GZTOOLS;
using SWTOOLS;
using System.Diagnostics;
using System.Xml;

namespace HDBreader
{
    public class HDB_Reader
    {
        private string Systempfad;

        /// <summary>
        /// Maps each full packed Id to its entries in the order they were read. It is cleared by
        /// every Read_Entries call once listing the files succeeds, so results do not carry over
        /// between calls.
        /// </summary>
        public SortedList<uint, List<HDB_Entry>> DP_Lists;

        /// <summary>
        /// Both are set from the lowest and highest matching raw timestamps after each file. If
        /// nothing has matched yet, they are converted from UInt32.MaxValue and 0.
        /// </summary>
        public DateTime OldestTimeStamp { get; set; }
        public DateTime NewestTimeStamp { get; set; }

        /// <summary>
        /// Returning true skips the rest of the failing file and goes on with the next one.
        /// Returning false makes Read_Entries return that exception.
        /// </summary>
        public delegate bool OnErrorHandler(Exception Ex, string Message);
        public event OnErrorHandler OnError;

        /// <summary>
        /// Returning false stops the read with an HdbReaderCanceledByUserException.
        /// </summary>
        public delegate bool OnReadHDBProgressHandler(int AllFilesCount, int FilesReadCount, DateTime LastDateRead);
        public event OnReadHDBProgressHandler OnReadHDBProgress;

        public HDB_Reader()
        {
            this.Systempfad = FTools.GetSystempfad();

            DP_Lists = new SortedList<uint, List<HDB_Entry>>();
        }

        /// <summary>
        /// Finds the project that owns the DS by walking SYSTEM.XML node by node. It returns null
        /// on success, and any failure comes back as the return value instead of being thrown.
        /// </summary>
        Exception GetProjectName(byte DSid, out string ProjektName)
        {
            ProjektName = string.Empty;

            UInt16 dsid;

            List<string> Projekte = new List<string>();

            try
            {
                string SysPath = FTools.GetSystempfad();

                String systemxml = SysPath + "SYSTEM.XML";
                String systemdtd = Path.ChangeExtension(systemxml, "DTD");
                // SYSTEM.DTD has to exist next to SYSTEM.XML, even though the DTD is ignored when
                // the XML is loaded.
                if (!File.Exists(systemdtd))
                {
                    return new NoSYSTEM_DTD_File_Found(String.Format(Properties.Resources.ExMsgNoDTDFileFound, systemdtd));
                }

                XmlDocument doc = new XmlDocument();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                // Ignore skips the DOCTYPE, so a document that declares one loads instead of
                // throwing under the default Prohibit setting.
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.ValidationType = ValidationType.None;

                try
                {
                    using (var fileReader = XmlReader.Create(systemxml, settings))
                    {
                        doc.Load(fileReader);
                    }
                }
                catch (Exception xmlex)
                {
                    return xmlex;
                }

                XmlNodeReader nr = new XmlNodeReader(doc);

                string Projektname = string.Empty;

                while (nr.Read())
                {
                    if (nr.NodeType == XmlNodeType.Element)
                    {
                        if (nr.Name == "PROJEKTE")
                        {
                            // This loop runs to the end of the document, not only to the end of
                            // PROJEKTE. Each E_DS is matched against the most recent P name seen
                            // before it.
                            while (nr.Read())
                            {
                                if (nr.Name == "P")
                                {
                                    Projektname = nr.GetAttribute("Name");
                                }

                                if (nr.Name == "E_DS")
                                {
                                    // For example, Datensammler "DS12" becomes "12", which parses
                                    // as decimal 12. A missing attribute throws inside Replace,
                                    // and the outer catch returns that exception.
                                    string dsname = nr.GetAttribute("Datensammler").Replace("DS", string.Empty);
                                    if (!UInt16.TryParse(dsname, out dsid))
                                        return new DSReadException(String.Format(Properties.Resources.ExMsgDSRead, systemxml));

                                    if (dsid == DSid)
                                    {
                                        ProjektName = Projektname;
                                        return null;
                                    }
                                }
                            }
                        }
                    }
                }

                return new DsNotFoundinSystemXmlException(String.Format(Properties.Resources.ExMsgDsNotFoundInSystemXml,DSid));
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        Exception GetHDBPfad(byte DSid, byte GRid, out string HDBPfad)
        {
            HDBPfad = string.Empty;

            string ProjektName;
            Exception ex = GetProjectName(DSid, out ProjektName);
            if (ex != null)
            {
                Trace.WriteLine(ex.Message);
                return ex;
            }

            // No separator is added after Systempfad. For example, DSid 10 and GRid 3 in project
            // P1 give Systempfad + "HDB\P1\DS_ID_0A\GR_ID_03".
            HDBPfad = string.Format(@"{0}HDB\{1}\DS_ID_{2:X2}\GR_ID_{3:X2}", Systempfad, ProjektName, DSid, GRid);
            return null;
        }

        /// <summary>
        /// Gibt die HDB-Dateien für einen bestimmten Datensammler und eine bestimmte Gruppe zurück,
        /// die sich im Datenordnerpfad befinden
        /// </summary>
        /// <param name="DSid">Id, die den bestimmten Datensammle identifiziert</param>
        /// <param name="GRid">Id, die die bestimmte Gruppe innerhalb des Datensammlers identifiziert</param>
        /// <param name="Files">Liste mit HDB-Dateien</param>
        /// <returns></returns>
        Exception GetFiles(byte DSid, byte GRid, out List<string> Files)
        {
            Files = null;

            string HDBPfad;
            Exception ex = GetHDBPfad(DSid, GRid, out HDBPfad);
            if (ex != null) return ex;

            string WCp;

            // For example, DSid 10 and GRid 3 give the pattern "T0A03*".
            WCp = string.Format("T{0:X2}{1:X2}*", DSid, GRid);
            try
            {
                Files = Directory.GetFiles(HDBPfad, WCp, SearchOption.TopDirectoryOnly).ToList<string>();
                // The list is sorted by name. Get_Oldest_HDB_TimeStamp treats the first entry as
                // the oldest file.
                Files.Sort();
                return null;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                return e;
            }
        }

        /// <summary>
        /// Expects the name without extension to be "T", two DS hex digits and two GR hex digits,
        /// followed by 8 hex digits for the start at index 5 and 8 for the end at index 13. A name
        /// shorter than that makes Substring throw.
        /// </summary>
        DateTime DateVon(string Filename)
        {
            string fn = Path.GetFileNameWithoutExtension(Filename);

            string von = fn.Substring(5, 8);

            UInt32 vv = SWTOOLS.swtools.HexToDec(von);

            return SWTOOLS.swtools.Time1980ToTime(vv);
        }

        DateTime DateBis(string Filename)
        {
            string fn = Path.GetFileNameWithoutExtension(Filename);

            string von = fn.Substring(13, 8);

            UInt32 vv = SWTOOLS.swtools.HexToDec(von);

            return SWTOOLS.swtools.Time1980ToTime(vv);

        }

        Exception GetFilesInTimeRange(byte DSid, byte GRid, DateTime Tmin, DateTime Tmax, out List<string> FilesInRange)
        {
            List<string> Files = null;

            FilesInRange = new List<string>();

            var ex = GetFiles(DSid, GRid, out Files);
            if (ex != null || Files == null) return ex;

            // DP_Lists is cleared only after the file listing succeeded. If the listing fails, the
            // previous results stay in place.
            DP_Lists.Clear();

            foreach (string Filename in Files)
            {
                // The overlap test is strict: a file that ends exactly at Tmin, or starts exactly
                // at Tmax, is not read.
                if (
                    DateBis(Filename) > Tmin
                    &&
                    DateVon(Filename) < Tmax
                   )
                    FilesInRange.Add(Filename);
            }

            return null;
        }

        /// <summary>
        /// Creates the list for an Id the first time that Id appears, then appends the entry to it.
        /// </summary>
        void AddToList(HDB_Entry HE)
        {
            List<HDB_Entry> Lhe = null;
            if (!DP_Lists.ContainsKey(HE.Id))
            {
                Lhe = new List<HDB_Entry>();
                DP_Lists.Add(HE.Id, Lhe);
            }
            else Lhe = DP_Lists[HE.Id];

            Lhe.Add(HE);
        }

        /// <summary>
        /// Sucht den ältesten vorhandenen Zeitstempel im HDB auf
        /// </summary>
        /// <param name="DSid">Id, die den bestimmten Datensammle identifiziert</param>
        /// <param name="GRid">Id, die die bestimmte Gruppe innerhalb des Datensammlers identifiziert</param>
        /// <param name="FirstTimeStamp">Ausgangsparamter; der gefundene älteste Zeitstempel, oder DateTime.MaxValue, falls ein Fehler auftrat</param>
        /// <returns>Optionaler Fehler</returns>
        public Exception Get_Oldest_HDB_TimeStamp(byte DSid, byte GRid, out DateTime FirstTimeStamp)
        {
            // MaxValue also stays in place, with a null return, when the group has no files. Only
            // the first record of the first sorted file is read.
            FirstTimeStamp = DateTime.MaxValue;

            //Alle HDB-Dateien zur DsId und Gruppe ermitteln
            List<string> Files;
            var ex = GetFiles(DSid, GRid, out Files);
            if (ex != null) return ex;

            if (Files.Count == 0) return null;

            string Filename = Files.First<string>();

            byte[] gzContent;

            ex = GzTools.LoadFileToByteArray(Filename, out gzContent);
            if (ex != null) return ex;

            // The decompressor receives this 4096-byte array by ref.
            byte[] content = new byte[4096];
            ex = GzTools.DecompressByteArray(ref gzContent, ref content);
            if (ex != null) return ex;

            try
            {
                using (MemoryStream ms = new MemoryStream(content))
                using (BinaryReader br = new BinaryReader(ms))
                {
                    HDB_Entry he;
                    ex = HDB_Reader.Read(br, out he);
                    if (ex == null)
                    {
                        FirstTimeStamp = he.TimeStamp;
                    }

                    return ex;
                }
            }
            catch (Exception ex2)
            {
                return ex2;
            }
        }

        /// <summary>
        /// A null or empty filter lets every Id through. Otherwise only Ids present as keys pass,
        /// and the values are ignored.
        /// </summary>
        public static bool SysIdisUsed(UInt32 SYSID, SortedList<UInt32, UInt32> SysIdFilter)
        {
            if (SysIdFilter == null || SysIdFilter.Count == 0) return true;
            return SysIdFilter.ContainsKey(SYSID);
        }

        public Exception Read_Entries(byte DSid, byte GRid, DateTime Tmin, DateTime Tmax, SortedList<UInt32, UInt32> SysIdFilter = null)
        {
            List<string> FilesInRange;
            var ex = GetFilesInTimeRange(DSid, GRid, Tmin, Tmax, out FilesInRange);
            if (ex != null || FilesInRange == null) return ex;

            UInt32 lowestT = UInt32.MaxValue;
            UInt32 highestT = 0;

            byte[] gzContent = null;
            byte[] content = null;

            int filesCount = 0;

            // Entry filtering below is inclusive at both ends, unlike the strict overlap test used
            // to pick the files.
            UInt32 lowT = SWTOOLS.swtools.TimeToTime1980(Tmin);
            UInt32 highT = SWTOOLS.swtools.TimeToTime1980(Tmax);

            foreach (string Filename in FilesInRange)
            {
                // A file that cannot be loaded is reported through OnError and, when skipped, gets
                // no progress call. A decompression failure below ends the whole read.
                ex = GzTools.LoadFileToByteArray(Filename, out gzContent);
                if (ex != null)
                {
                    if (OnError != null)
                    {
                        if (!OnError(ex, String.Format(Properties.Resources.ErrorMsgReadEntries, Filename, ex.GetCompleteExceptionMessage())))
                            return ex;
                    }
                    else
                        return ex;
                    // The handler returned true, so this file is skipped without a progress call.
                    continue;
                }

                content = new byte[4096];
                ex = GzTools.DecompressByteArray(ref gzContent, ref content);
                if (ex != null) return ex;

                try
                {
                    using (MemoryStream ms = new MemoryStream(content))
                    using (BinaryReader br = new BinaryReader(ms))
                    {
                        // Records are read until Read returns an exception. EndOfStreamException
                        // is the normal end of the buffer and is not reported. Any other error
                        // goes to OnError, and either way the loop ends and the next file follows.
                        do
                        {
                            HDB_Entry he;
                            ex = HDB_Reader.Read(br, out he);
                            if (ex == null)
                            {
                                if (
                                                                he.TimeStamp_sec1980 >= lowT &&
                                                                he.TimeStamp_sec1980 <= highT &&
                                                                SysIdisUsed(he.Id, SysIdFilter)
                                    )
                                {
                                    AddToList(he);

                                    if (he.TimeStamp_sec1980 < lowestT) lowestT = he.TimeStamp_sec1980;
                                    if (he.TimeStamp_sec1980 > highestT) highestT = he.TimeStamp_sec1980;
                                }

                            }
                            else
                            {
                                if (!(ex is System.IO.EndOfStreamException))
                                {
                                    if (OnError != null)
                                    {
                                        if (!OnError(ex, String.Format(Properties.Resources.ErrorMsgReadEntries, Filename, ex.GetCompleteExceptionMessage())))
                                            return ex;
                                    }
                                    else
                                        return ex;
                                }
                            }



                        }
                        while (ex == null);
                    }
                }
                catch (Exception ex2)
                {
                    // Catches failures outside Read, such as building the streams, and handles
                    // them the same way through OnError.
                    if (OnError != null)
                    {
                        if (!OnError(ex2, String.Format(Properties.Resources.ErrorMsgReadEntries, Filename, ex2.GetCompleteExceptionMessage())))
                            return ex2;
                    }
                    else
                        return ex2;
                }
                finally
                {
                    // This runs after every file and on every early return, so the timestamp
                    // properties always show the range collected so far.
                    OldestTimeStamp = SWTOOLS.swtools.Time1980ToTime(lowestT);
                    NewestTimeStamp = SWTOOLS.swtools.Time1980ToTime(highestT);
                }

                if (OnReadHDBProgress != null)
                {
                    // The counter advances only while a handler is attached, and skipped files are
                    // not counted. FilesReadCount can therefore end below AllFilesCount.
                    filesCount++;
                    if (!OnReadHDBProgress(FilesInRange.Count, filesCount, NewestTimeStamp))
                    {
                        return new HdbReaderCanceledByUserException(Properties.Resources.CanceledByUser);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads one record with BinaryReader, which uses little-endian order: an 8-byte double, a
        /// 4-byte Id, a 4-byte timestamp and a status byte, 17 bytes in all. If fewer bytes remain,
        /// it returns the exception and sets HE to null.
        /// </summary>
        static internal Exception Read(BinaryReader BR, out HDB_Entry HE)
        {
            try
            {
                double value = BR.ReadDouble();
                UInt32 dpid = BR.ReadUInt32();
                UInt32 timeStamp_sec1980 = BR.ReadUInt32();
                byte status = BR.ReadByte();

                HE = new HDB_Entry(value, dpid, timeStamp_sec1980, status);
                return null;
            }
            catch (Exception ex)
            {
                HE = null;
                return ex;
            }

        }
    }
}
