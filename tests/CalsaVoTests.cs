/*
 * Runs CALSAVO jobs, coupler lists and a PNET scan through PQM_Com and related classes against a
 * PqmGateway.Gateway started in-process and fed from configuration lines. It also checks
 * connection strings, .CON files and status texts, which need no gateway. Each gateway test builds
 * a Pqm inside a using block, so the gateway listens only for that test and is stopped before the
 * next one binds the same port. Calls report errors as returned objects rather than exceptions, so
 * each step asserts on the type of the result (NoError, DevErrorException).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CALSAVO;
using CalsaVo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// CALSAVO (023) jobs through PQM_Com against the meter-gateway stand-in on 127.0.0.1:8000
    /// (the port the code fixes), and its connection strings, .CON files and status texts.
    /// </summary>
    public class CalsaVoTests
    {
        /// <summary>The stand-in with the given configuration lines, on 127.0.0.1:8000.</summary>
        public sealed class Pqm : IDisposable
        {
            readonly PqmGateway.Gateway gateway;
            public Pqm(params string[] config)
            {
                // Config.Load reads the lines while the temporary file still exists, so the file
                // can be deleted before the gateway starts.
                string file = Path.GetTempFileName();
                File.WriteAllLines(file, config);
                gateway = new PqmGateway.Gateway(PqmGateway.Config.Load(file));
                File.Delete(file);
                // The port is fixed, so two Pqm instances cannot run at once; xUnit's defaults run
                // the tests of one class one after another, which keeps them apart.
                gateway.Start(8000);
            }
            /// <summary>
            /// Stopping releases the port; without it the next test's Start would find the port
            /// still taken.
            /// </summary>
            public void Dispose() { gateway.Stop(); }
        }

        [Fact]
        public async Task ModbusJobs_WriteTypedValues_ReadThemBack()
        {
            // The coupler line gives ID, TypNr, Version, SerNr, kind and name (as the coupler
            // assertions below show); the modbus line gives coupler 1 a slave at unit 7 and
            // nothing else.
            using (new Pqm("coupler 1 2600 100 000101 MODBUS Koppler", "modbus 1 7"))
            {
                var pqm = new PQM_Com("127.0.0.1", 8000);
                Assert.True(pqm.Connect());
                try
                {
                    // Function code 16 is the standard Modbus write-multiple-registers request;
                    // the job covers 6 registers starting at 200 on unit 7 behind coupler 1.
                    var w = new Auftrag_MODBUS(1, 7, 16, 200, 6, eRW.Write);
                    // Both typed values are placed in the job's buffer at their offsets before the
                    // job is sent; the read below uses the same offsets to get them back.
                    w.wSingle(3.5f, 0);
                    w.wUInt16(4711, 4);
                    // Do_Auftrag_Async returns the error as a value instead of throwing, so
                    // NoError here means the write went through.
                    Assert.IsType<NoError>(await pqm.Do_Auftrag_Async(w));

                    // Function code 3 reads holding registers; same unit, start and count as the
                    // write, so the same buffer layout applies.
                    var r = new Auftrag_MODBUS(1, 7, 3, 200, 6);
                    Assert.IsType<NoError>(await pqm.Do_Auftrag_Async(r));
                    Assert.Equal(eStatus.StatFertig, r.Status);
                    Assert.Equal(3.5f, r.rSingle(0));
                    Assert.Equal(4711, r.rUInt16(4));

                    // A unit without a slave: the gateway's device error becomes the job's status.
                    var none = new Auftrag_MODBUS(1, 8, 3, 200, 2);
                    // Unit 8 has no modbus line in the configuration, so the gateway reports a
                    // device error for it.
                    Assert.IsType<DevErrorException>(await pqm.Do_Auftrag_Async(none));
                    Assert.Equal(eStatus.DevErrGeraetAntwortetNicht, none.Status);
                    // The failed job's error is also kept on the connection as LastEx.
                    Assert.IsType<DevErrorException>(pqm.LastEx);
                }
                finally { pqm.Close(); }
            }
        }

        [Fact]
        public async Task BuskopplerList_KeepsModbusCouplers()
        {
            // The name is the rest of the line, spaces and non-ASCII characters included, as the
            // first assertion checks; coupler 4 is of kind PNET.
            using (new Pqm("coupler 1 2600 100 000101 MODBUS Modbus-Koppler Süd", "coupler 4 1000 100 000104 PNET PNET-Koppler",
                           "coupler 9 3500 258 000109 MODBUS Letzter"))
            {
                var pqm = new PQM_Com("127.0.0.1", 8000);
                Assert.True(pqm.Connect());
                List<BuskopplerInfo> bks;
                // GetModbuskopplers works on the already connected PQM_Com; bks is assigned by the
                // call and used after the connection is closed.
                try { Assert.IsType<NoError>(PQM_Commands.GetModbuskopplers(pqm, out bks)); }
                finally { pqm.Close(); }
                // Only the MODBUS couplers remain, in ID order; the PNET coupler 4 is left out.
                Assert.Equal(new byte[] { 1, 9 }, bks.Select(b => b.ID));
                Assert.Equal("Modbus-Koppler Süd", bks[0].Name);
                Assert.Equal(3500, bks[1].TypNr);
                Assert.Equal(258, bks[1].Version);
                Assert.Equal("000109", bks[1].SerNr);

                // PQM_Buskoppler takes only the host and connects on its own; its list keeps every
                // coupler regardless of kind.
                var list = new PQM_Buskoppler("127.0.0.1");
                Assert.IsType<NoError>(await list.GetBuskopplerListe());
                Assert.Equal(new byte[] { 1, 4, 9 }, list.BKs.Keys);
            }
        }

        [Fact]
        public async Task ScanPnet_FindsTheDevicesOfTheCoupler()
        {
            // Only coupler 3 is scanned, so the device at address 6 behind coupler 4 must not show
            // up; address 125 tests the upper end of the scan.
            using (new Pqm("coupler 3 1000 100 000103 PNET PNET-Koppler",
                           "pnet 3 5 1 0 u16 21", "pnet 3 5 2 0 text Einspeisung Trafo 1", "pnet 3 5 4 3 text PQM158120    004711",
                           "pnet 3 125 1 0 u16 20", "pnet 3 125 4 3 text EMIS15110    000815",
                           "pnet 4 6 4 3 text PQM158120    000001"))
            {
                var scan = new ScanPnet("127.0.0.1");
                var checkedAddrs = new List<byte>();
                // The handler records each probed address and sets abbruch to false, so the scan
                // never stops early.
                scan.onAddrChecked += (byte adr, eStatus st, out bool abbruch) => { checkedAddrs.Add(adr); abbruch = false; };

                Assert.IsType<NoError>(await scan.Scan_Async(3));
                Assert.IsType<NoError>(scan.LastEx);
                // Every address from 1 to 125 is probed in order, including the ones where no
                // device answers.
                Assert.Equal(Enumerable.Range(1, 125).Select(i => (byte)i), checkedAddrs);
                // Only addresses with configured records become devices.
                Assert.Equal(new byte[] { 5, 125 }, scan.DVs.Keys);
                DeviceInfo d = scan.DVs[5];
                Assert.Equal(21, d.TypNr);
                Assert.Equal("Einspeisung Trafo 1", d.Name);
                // The assertions show that the third text record supplies both SerNr and Version
                // (4711 and 120 for address 5).
                Assert.Equal(4711u, d.SerNr);
                Assert.Equal(120, d.Version);
                Assert.Equal(815u, scan.DVs[125].SerNr);
            }
        }

        [Fact]
        public void ConnectionString_RoundTripsAndDescribes()
        {
            var cp = new ComParam { IPAdr = "127.0.0.1", BkId = 3 };
            // The string built from the type and ComParam is parsed back below and must give the
            // same type, host and BkId.
            string s = ConnectionTools.GetOpenParamStrFromConnectionParams(GARNENOConnectionType.EMIS_TCP, cp);
            Assert.True(ConnectionTools.GetConnectionParamsFromOpenParamStr(s, out GARNENOConnectionType ct, out ComParam back));
            Assert.Equal(GARNENOConnectionType.EMIS_TCP, ct);
            Assert.Equal("127.0.0.1", back.IPAdr);
            Assert.Equal(3, back.BkId);
            Assert.Equal("EMIS über TCP/IP: 127.0.0.1, Buskoppler 3", ConnectionTools.GetInfoStr(s));

            // An octet above 255 is not a valid IPv4 address, so parsing fails and the returned
            // ComParam has an empty IPAdr.
            Assert.False(ConnectionTools.GetConnectionParamsFromOpenParamStr("EMG_TCP: IPAdr=300.1.1.1", out ct, out back));
            Assert.Equal(String.Empty, back.IPAdr);
            // A type name without parameters is described as an undefined connection.
            Assert.Equal("Verbindung nicht definiert", ConnectionTools.GetInfoStr("EMG_TCP"));
        }

        [Theory]
        [InlineData("EMIS_TCP:IPAdr=127.0.0.1; BkId=12")]
        [InlineData("EMIS_RAS: ConnectionName=Büro Süd; IPAdr=127.0.0.1")]
        [InlineData("EM232_WTCOMSRV: IPAdr=127.0.0.1; COMPort=4")]
        public void ConFile_RoundTripsInBothForms(string openParam)
        {
            // One temporary file serves both formats; the second Save overwrites the first.
            string file = Path.GetTempFileName();
            try
            {
                // The ini form starts with the section header checked next; Read must still return
                // the exact string, spaces and non-ASCII included.
                Assert.True(ConnectionFile.Save(file, openParam, ConFileFormat.IniFile));
                Assert.Equal("[EMKOM-CONFIGURATION]", File.ReadLines(file).First());
                Assert.Equal(openParam, ConnectionFile.Read(file));

                // The plain form holds the string as it is; Read recognises either form without
                // being told which one.
                Assert.True(ConnectionFile.Save(file, openParam, ConFileFormat.OpenParamStr));
                Assert.Equal(openParam, ConnectionFile.Read(file));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void StatusText_EachCodeItsOwnText()
        {
            Assert.Equal("Fehler in der EMIS 1500", Status.Text(eStatus.DevErrFehlerInEMIS1500));
            Assert.Equal("Warte auf DFÜ-Verbindung", Status.Text(eStatus.DevErrWarteAufDFUVerbindung));
            // A code without its own text gets the enum member name after the word Fehler.
            Assert.Equal("Fehler DevErrProtokollUnbekannt", Status.Text(eStatus.DevErrProtokollUnbekannt));
        }
    }
}
