using System;
using System.Collections.Generic;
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
            uint t1980 = swtools.TimeToTime1980(t);
            Assert.Equal(t, swtools.Time1980ToTime(t1980));
            Assert.Equal(86400u, swtools.TimeToTime1980(new DateTime(1980, 1, 2)));
            Assert.Equal(0u, swtools.TimeToTime1980(new DateTime(1970, 1, 1)));
        }

        [Fact]
        public void GetEintrag_CutsBetweenKeywordsAndSkipsCommentOutsideQuotes()
        {
            Assert.Equal("Val", swtools.GetEintrag("Key=Val // c", 0, "Key=", "//", true));
            Assert.Equal("a // b", swtools.GetEintrag("X=\"a // b\" // c", 0, "X=", "//", true));
            Assert.Equal("2", swtools.GetEintrag("A=1;B=2;C=3", 0, "B=", ";|,", false));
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
            swtools.INI_Write_String(ref lines, "COMMANDS", "QUIT", "TRUE");
            swtools.INI_Write_Integer(ref lines, "LIFECHECK", "LASTHEARTBEAT", 1234);
            Assert.Equal("TRUE", swtools.INI_GetString(lines, "COMMANDS", "QUIT"));
            Assert.True(swtools.INI_GetInteger(lines, "LIFECHECK", "LASTHEARTBEAT", out int v));
            Assert.Equal(1234, v);
            Assert.Equal(new[] { "COMMANDS", "LIFECHECK" }, swtools.INI_GetSectionNames(lines, string.Empty));
        }

        [Fact]
        public void GetSystempfad_ReadsSystemDirFromTheRegistry()
        {
            string dir = TestSystem.NewSystemDir();
            Assert.Equal(swtools.ibksl(dir), FTools.GetSystempfad());
        }

        [Fact]
        public void DataDirCommon_WorksWherePublicIsUnset()
        {
            Environment.SetEnvironmentVariable("PUBLIC", null);
            Assert.False(string.IsNullOrEmpty(swtools.GetDataDir(DataDirMode.Common)));
        }

        [Fact]
        public void GeräteKlasse_ModbusTcpAndEmpqAreReachable()
        {
            Assert.Equal(Geräteklasse.EMA, FTools.GetGeräteKlasseFromTypNr(401));
            Assert.Equal(Geräteklasse.MODBUSTCP, FTools.GetGeräteKlasseFromTypNr(2800));
            Assert.Equal(Geräteklasse.EMPQ2500, FTools.GetGeräteKlasseFromTypNr(3050));
            Assert.Equal(Geräteklasse.MODBUS, FTools.GetGeräteKlasseFromTypNr(3100));
        }

        [Fact]
        public void StatusAndSysIdTexts_ComeFromTheResources()
        {
            Assert.Equal("DS1 GR2 DP3", FTools.GetSysIdStr(FTools.SetSysId(1, 2, 3)));
            Assert.Contains("99", FTools.GetStatusStr(99));
        }
    }
}
