/*
 * Unit tests of the shared helper library. They call static helpers directly on in-memory data, or
 * on files in a fresh system directory from TestSystem. The helpers cover seconds-based time
 * conversion, keyword extraction and splitting of strings, INI-style line lists, the
 * registry-based system path, data directories, device class lookup by type number, resource
 * texts, STX/ETX framing with DLE doubling, result files and property copying.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GeräteKonfiguration;
using SWTOOLS;
using TalriTra;
using Xunit;

namespace Tests
{
    public class SwToolsTests
    {
        [Fact]
        public void Time1980_RoundTripsAndClampsBeforeTheBase()
        {
            DateTime t = new DateTime(2020, 5, 17, 13, 45, 10);
            // Converts to an unsigned seconds count and back, and must return the same time.
            uint t1980 = swtools.TimeToTime1980(t);
            Assert.Equal(t, swtools.Time1980ToTime(t1980));
            // One day after the base gives 86400, so the value counts seconds from the base day's
            // midnight.
            Assert.Equal(86400u, swtools.TimeToTime1980(new DateTime(1980, 1, 2)));
            // A time before the base clamps to 0 instead of wrapping around in the unsigned
            // result.
            Assert.Equal(0u, swtools.TimeToTime1980(new DateTime(1970, 1, 1)));
        }

        [Fact]
        public void GetEintrag_CutsBetweenKeywordsAndSkipsCommentOutsideQuotes()
        {
            // The end keyword "//" cuts off the comment, and the surrounding spaces are trimmed
            // from the value.
            Assert.Equal("Val", swtools.GetEintrag("Key=Val // c", 0, "Key=", "//", true));
            // A "//" inside double quotes is kept as part of the value, and the quotes are
            // removed.
            Assert.Equal("a // b", swtools.GetEintrag("X=\"a // b\" // c", 0, "X=", "//", true));
            // End keywords are separated by '|', so either ";" or "," ends the value; here the ";"
            // after 2 does.
            Assert.Equal("2", swtools.GetEintrag("A=1;B=2;C=3", 0, "B=", ";|,", false));
            // A missing key returns the KeyNotFound sentinel rather than null or an empty string.
            Assert.Equal(swtools.KeyNotFound, swtools.GetEintrag("A=1", 0, "B=", ";", false));
        }

        [Fact]
        public void MoveEintrag_TakesEntriesUntilTheStringIsEmpty()
        {
            string s = " 1, 2 ,3";
            var parts = new List<string>();
            while (s != string.Empty) parts.Add(swtools.MoveEintrag(ref s, ","));
            Assert.Equal(new[] { "1", "2", "3" }, parts);
        }

        [Fact]
        public void Ini_WriteThenReadBack()
        {
            var lines = new List<string> { "[COMMANDS]", "QUIT=FALSE" };
            // Replaces the value of an existing key in its section.
            swtools.INI_Write_String(ref lines, "COMMANDS", "QUIT", "TRUE");
            // A missing section and key are appended to the list.
            swtools.INI_Write_Integer(ref lines, "LIFECHECK", "LASTHEARTBEAT", 1234);
            Assert.Equal("TRUE", swtools.INI_GetString(lines, "COMMANDS", "QUIT"));
            Assert.True(swtools.INI_GetInteger(lines, "LIFECHECK", "LASTHEARTBEAT", out int v));
            Assert.Equal(1234, v);
            // Section names come back in list order.
            Assert.Equal(new[] { "COMMANDS", "LIFECHECK" }, swtools.INI_GetSectionNames(lines, string.Empty));
        }

        [Fact]
        public void GetSystempfad_ReadsSystemDirFromTheRegistry()
        {
            string dir = TestSystem.NewSystemDir();
            // GetSystempfad must return the directory written by NewSystemDir, passed through
            // ibksl.
            Assert.Equal(swtools.ibksl(dir), FTools.GetSystempfad());
        }

        [Fact]
        public void DataDirCommon_WorksWherePublicIsUnset()
        {
            // Clears PUBLIC for this process, so Common mode must still produce a non-empty
            // directory.
            Environment.SetEnvironmentVariable("PUBLIC", null);
            Assert.False(string.IsNullOrEmpty(swtools.GetDataDir(DataDirMode.Common)));
        }

        [Fact]
        public void GeräteKlasse_ModbusTcpAndEmpqAreReachable()
        {
            // Each type number selects one device class; these include the Modbus TCP and EM-PQ
            // classes.
            Assert.Equal(Geräteklasse.EMA, FTools.GetGeräteKlasseFromTypNr(401));
            Assert.Equal(Geräteklasse.MODBUSTCP, FTools.GetGeräteKlasseFromTypNr(2800));
            Assert.Equal(Geräteklasse.EMPQ2500, FTools.GetGeräteKlasseFromTypNr(3050));
            Assert.Equal(Geräteklasse.MODBUS, FTools.GetGeräteKlasseFromTypNr(3100));
        }

        [Fact]
        public void StatusAndSysIdTexts_ComeFromTheResources()
        {
            // SetSysId packs the three parts, and GetSysIdStr shows them back as DS, GR and DP.
            Assert.Equal("DS1 GR2 DP3", FTools.GetSysIdStr(FTools.SetSysId(1, 2, 3)));
            // The status text contains the status number itself.
            Assert.Contains("99", FTools.GetStatusStr(99));
        }

        [Fact]
        public void StxEtx_StuffedDleStxInTheDataKeepsTheWholeContent()
        {
            byte[] data = { 0x41, 0x10, 0x02, 0x42, 0x10 };
            byte[] frame = StxEtx.AddFrame(data);
            // The frame starts with 0x10 0x02 and ends with 0x10 0x03, and every 0x10 in the data
            // is doubled: 41, 10 10, 02, 42, 10 10. The data's own 0x10 0x02 therefore cannot be
            // taken as a start.
            Assert.Equal(new byte[] { 0x10, 0x02, 0x41, 0x10, 0x10, 0x02, 0x42, 0x10, 0x10, 0x10, 0x03 }, frame);
            Assert.Equal(data, StxEtx.GetFrameContent(frame));
            // The leading 0x55 and the doubled 0x10 before the real start are skipped. The 0x10
            // 0x10 between start and end unstuffs to a single 0x10.
            Assert.Equal(new byte[] { 0x10 }, StxEtx.GetFrameContent(new byte[] { 0x55, 0x10, 0x10, 0x10, 0x02, 0x10, 0x10, 0x10, 0x03 }));
        }

        [Fact]
        public void Resultfile_SaveThenLoadKeepsLayoutAndUmlauts()
        {
            string file = TestSystem.NewSystemDir() + "R.ERG";
            Resultfile r = new Resultfile { ProgrammName = "/opt/Prüfprogramm.exe", Status = -3, ProcessID = 4711 };
            // An entry with a line break comes back with the break replaced by a space.
            r.ErrorList.Add("Zeile 1" + Environment.NewLine + "Zeile 2");
            r.ErrorList.Add("Größe falsch");
            // Save and Load return null on success and the exception otherwise.
            Assert.Null(r.Save(file));
            Resultfile back = new Resultfile();
            Assert.Null(back.Load(file));
            Assert.Equal("/opt/Prüfprogramm.exe", back.ProgrammName);
            Assert.Equal(new[] { "Zeile 1 Zeile 2", "Größe falsch" }, back.ErrorList);
            Assert.Equal(4711, back.ProcessID);
            File.WriteAllText(file, string.Empty);
            // A file with no lines makes Load return an IndexOutOfRangeException instead of
            // throwing it.
            Assert.IsType<IndexOutOfRangeException>(back.Load(file));
        }

        [Fact]
        public void SwToolsHelpers_LoneQuoteAndCommentedSectionHeader()
        {
            // A string that is only one quote character yields an empty result.
            Assert.Equal(string.Empty, swtools.RemoveAZ("\"", '"'));
            // The header "[B] ; next" is still recognized as section B despite its trailing
            // comment. Y therefore belongs to B and not to A.
            var lines = new List<string> { "[A]", "X=1", "[B] ; next", "Y=2" };
            Assert.Null(swtools.INI_GetString(lines, "A", "Y"));
            Assert.Equal("2", swtools.INI_GetString(lines, "B", "Y"));
        }

        public class CopyableWithComputed : CopyableObject
        {
            public int A { get; set; }
            /// <summary>
            /// Twice has only a getter and is derived from A.
            /// </summary>
            public int Twice { get { return A * 2; } }
        }

        [Fact]
        public void CopyFrom_SkipsGetOnlyProperties_KonfigurationSaveReturnsItsError()
        {
            CopyableWithComputed c = new CopyableWithComputed();
            // A is copied. Twice has no setter and must be skipped, so after the copy it reads 3 *
            // 2 = 6.
            c.CopyFrom(new CopyableWithComputed { A = 3 });
            Assert.Equal(6, c.Twice);
            // SaveToFile returns the exception for a missing directory rather than throwing it.
            Assert.IsType<DirectoryNotFoundException>(Konfiguration.SaveToFile(TestSystem.NewSystemDir() + "missing/K.xml", "x"));
        }
    }
}
