/*
 * Integration tests of the communication layer against an in-process PqmGateway server. Each test
 * writes a device tree XML that points its data collectors at a free loopback port and starts a
 * SWCOM_Local on that tree. It then drives device jobs, alarm requests and event-log transfers,
 * which the gateway answers from configuration lines or a sample file. Helpers pick the port,
 * write the tree, start the gateway and poll with a ten-second limit. Every test stops the client
 * and the gateway in finally, so ports and threads do not outlive the test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CalsaVo;
using SWCOM;
using TalriTra;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SWCOM as 001 (AlarmCollector) and 006 (DataPrepare) call it: the device tree from
    /// DEVICETREE.XML in a SYSTEMDIR of the test's own, device jobs and the alarm protocol against
    /// the data-collector stand-in (stubs/PqmGateway) on a free port of 127.0.0.1.
    /// </summary>
    public class SwcomTests
    {
        internal static int FreePort()
        {
            // Port 0 makes the system assign a free port. The port is read from the bound endpoint
            // and released again for the gateway to use.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>DS 1 (PQM 1588 at 127.0.0.1:port), DS 2 (EMIS 1500) and DS 3 (virtual).</summary>
        internal static void WriteTree(int port)
        {
            // DS 1 and DS 2 both point at the same port, and DS 3 has no address. Device 5 sits
            // under coupler 3, with DP 1 and 2 and channel info 1.
            File.WriteAllText(TestSystem.NewSystemDir() + "DEVICETREE.XML", $@"<?xml version=""1.0"" encoding=""utf-8""?>
<DEVICETREE>
  <DSList>
    <Datensammler ID=""1"" Name=""PQM Halle 1"" TypNr=""21"" IPAdr=""127.0.0.1"" Port=""{port}"">
      <BKList>
        <Buskoppler ID=""3"">
          <GRList>
            <Gerät ID=""5"" Name=""Einspeisung"" TypNr=""450"" Bereich=""Halle 1"">
              <DP>
                <DP_Base ID=""1"" Name=""U1"" Verarbeitung=""LEIST_SUM"" Verarbeitung_Prep=""3"" Darstellungsart=""MASKED"" NameID=""-100"" EinheitID=""101"" Einheit=""V"" Aktiv_In_TCF=""1"" />
                <DP_Base ID=""2"" Name=""Ref"" Type=""REFERENCE"" />
              </DP>
              <GRspez_DPInfoList>
                <GRspez_DPInfo ID=""1"" Kanalname=""Kanal 1"" Medium=""Strom"" />
              </GRspez_DPInfoList>
            </Gerät>
          </GRList>
        </Buskoppler>
      </BKList>
    </Datensammler>
    <Datensammler ID=""2"" Name=""EMIS"" TypNr=""20"" IPAdr=""127.0.0.1"" Port=""{port}"" />
    <Datensammler ID=""3"" Name=""Virtuell"" TypNr=""10000"" />
  </DSList>
</DEVICETREE>");
        }

        internal static void WaitUntil(Func<bool> done)
        {
            // done is called every 20 ms. The test fails once 10 seconds have passed without it
            // returning true.
            Stopwatch sw = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(sw.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(20);
            }
        }

        internal static PqmGateway.Gateway StandIn(int port, params string[] config)
        {
            var cfg = new PqmGateway.Config();
            // Every configuration line is added before Start, so the gateway answers from the
            // first request on.
            foreach (string line in config)
                cfg.Add(line);
            var gateway = new PqmGateway.Gateway(cfg);
            gateway.Start(port);
            return gateway;
        }

        [Fact]
        public void DeviceTree_ReadFromFile_WithAndWithoutDsFilter()
        {
            WriteTree(FreePort());
            var swc = new SWCOM_Local();
            // Start returns null on success and the exception otherwise.
            Assert.Null(swc.Start(DeviceTreeSource.LocalFile, ""));
            try
            {
                DEVICETREE dt = swc.DeviceTree;
                // Virtual DS 3 is left out because the options do not include INCLUDEVIRTUALDS.
                Assert.Equal(new ushort[] { 1, 2 }, dt.DSList.Select(ds => ds.ID));
                Gerät gr = dt.getDS(1).getGR(5);
                // Parent links lead back to the very same DS object held by the tree.
                Assert.Same(dt.getDS(1), gr.BK.DS);
                Assert.Equal("Halle 1", gr.Bereich);
                Assert.True(gr.Aktiv);
                // DPList is indexed by DP ID, not by position: [1] is U1 and [2] is Ref.
                DP_Base dp = gr.DP.DPList[1];
                Assert.Equal(VerarbeitungsArt.LEIST_SUM, dp.Verarbeitung);
                Assert.Equal(Darstellungsart.MASKED, dp.Darstellungsart);
                Assert.Equal(-100, dp.NameID);
                Assert.Equal(DataType.REFERENCE, gr.DP.DPList[2].Type);
                Assert.Equal("Kanal 1", gr.GRspez_DPInfoList[1].Kanalname);

                // The packed number has no coupler; the lookup fills in BK 3 from the tree.
                SysID id = dt.Get_SWCSysId_From_SysIdNo(FTools.SetSysId(1, 5, 101));
                Assert.Equal(new ushort[] { 1, 3, 5, 101 }, new[] { id.DS, id.BK, id.GR, id.DP });
                // No device 6 exists under DS 1, so the lookup returns null.
                Assert.Null(dt.Get_SWCSysId_From_SysIdNo(FTools.SetSysId(1, 6, 1)));
            }
            finally { swc.Stop(); }

            DEVICETREE filtered;
            // The filter keeps only DS 2, and INCLUDEVIRTUALDS adds DS 3.
            Assert.Null(new SWCOM_Local().ReadDeviceTree(DeviceTreeSource.LocalFile, "DS-FILTER=2;INCLUDEVIRTUALDS", out filtered));
            Assert.Equal(new ushort[] { 2, 3 }, filtered.DSList.Select(ds => ds.ID));
            // With "DS_FILTER=" and no ids, no collector is removed, and INCLUDEVIRTUALDS still
            // adds DS 3.
            Assert.Null(new SWCOM_Local().ReadDeviceTree(DeviceTreeSource.LocalFile, "DS_FILTER=; INCLUDEVIRTUALDS", out filtered));
            Assert.Equal(new ushort[] { 1, 2, 3 }, filtered.DSList.Select(ds => ds.ID));
            // A non-numeric id in the filter makes Start return a FormatException.
            Assert.IsType<FormatException>(new SWCOM_Local().Start(DeviceTreeSource.LocalFile, "DS-FILTER=1,X"));

            File.Delete(SWCOM_Local.DeviceTreeFile);
            // Without the tree file, Start returns DeviceTreeNotFoundException.
            Assert.IsType<DeviceTreeNotFoundException>(new SWCOM_Local().Start(DeviceTreeSource.LocalFile, ""));
        }

        [Fact]
        public void NamesAndUnits_ReadThroughDoAufträge()
        {
            int port = FreePort();
            WriteTree(port);
            // Configures the gateway's coupler 3 and the SPEC texts of DP 100, 101 and 102 on
            // device 5.
            PqmGateway.Gateway gateway = StandIn(port, "coupler 3 1000 100 000103 PNET PNET-Koppler",
                "spec 3 5 100 Spannung L1-N", "spec 3 5 101 V", "spec 3 5 102 €/kWh");
            var swc = new SWCOM_Local();
            try
            {
                Assert.Null(swc.Start(DeviceTreeSource.LocalFile, "DS-FILTER=1"));
                Func<ushort, SysAuftrag_String> job = dp =>
                    new SysAuftrag_String(swc.DeviceTree.Get_SWCSysId_From_SysIdNo(FTools.SetSysId(1, 5, dp)), AuftragsTyp.SPEC, new TimeSpan(0, 1, 0));
                SysAuftrag_String name = job(100), unit = job(101), raw = job(102), ascii = job(102), missing = job(999);
                raw.isASCII = false;
                var list = new List<SysAuftrag> { name, unit, raw, ascii, missing };

                float percent = 0;
                bool finished = false;
                Exception ex = null;
                // DoAufträge is called repeatedly until it reports finished. Each call returns the
                // list's error state and updates percent.
                WaitUntil(() => { ex = swc.DoAufträge(list, out percent, out finished); return finished; });

                // The failed job for DP 999 marks the whole list with this exception, while the
                // other jobs still finish.
                Assert.IsType<FN_AuftragsListHasErrorsException>(ex);
                Assert.Equal(100f, percent);
                Assert.Equal(AuftragsStatus.Finished, name.Status);
                Assert.Equal("Spannung L1-N", name.Value);
                Assert.Equal("V", unit.Value);
                Assert.Equal("€/kWh", ascii.Value);
                Assert.Equal("\u0080/kWh", raw.Value);
                // The device error code is compared through a cast from eStatus to AuftragsStatus.
                Assert.Equal((AuftragsStatus)(int)eStatus.DevErrGeraetAntwortetNicht, missing.Status);

                // A list of already finished jobs returns null and is finished at once.
                Assert.Null(swc.DoAufträge(new List<SysAuftrag> { name, unit }, out percent, out finished));
                Assert.True(finished);
            }
            finally
            {
                swc.Stop();
                gateway.Stop();
            }
        }

        [Fact]
        public void Alarms_FetchedAfterTimeAndRefId_ParsedByParseLine()
        {
            int port = FreePort();
            WriteTree(port);
            // Each field is separated by ';': time, ref id, alarm id, sys id, status, group, text.
            // The text is everything after the sixth separator, so it may contain ';' itself.
            PqmGateway.Gateway gateway = StandIn(port,
                "alarm 2024-03-01 07:00:00;6;1000;01050001;1;0;Alt",
                "alarm 2024-03-01 08:00:00;7;1001;01050001;1;0;Überspannung L1",
                "alarm 2024-03-01 08:00:00;8;1002;01050002;2;3;Unterspannung L2; Schwelle 207 V",
                "alarm 2024-03-01 09:30:00;9;1001;01050001;0;0;Überspannung L1");
            var swc = new SWCOM_Local();
            try
            {
                Assert.Null(swc.Start(DeviceTreeSource.LocalFile, ""));
                EMIS_AlarmProtokoll eap = null;
                // Entries before the start time are skipped. Among the two at the start time, ref
                // 7 is dropped and ref 8 kept, so the result is refs 8 and 9.
                Assert.Null(swc.StartGetEMISAlarms(1, new DateTime(2024, 3, 1, 8, 0, 0), 8, ref eap));
                // The request runs in the background; eap is polled until its status leaves Busy.
                WaitUntil(() => eap.Status != AuftragsStatus.Busy);
                Assert.Equal(AuftragsStatus.Finished, eap.Status);
                Assert.Equal(1, eap.DSid);
                Assert.Equal(2, eap.AlarmStrings.Count);

                Assert.Null(eap.ParseLine(eap.AlarmStrings[0], out DateTime t, out ushort refId, out uint alarmId, out uint sysId,
                                          out string text, out ushort status, out ushort group));
                Assert.Equal(new DateTime(2024, 3, 1, 8, 0, 0), t);
                Assert.Equal(8, refId);
                Assert.Equal(1002u, alarmId);
                Assert.Equal(FTools.SetSysId(1, 5, 2), sysId);
                Assert.Equal("Unterspannung L2; Schwelle 207 V", text);
                Assert.Equal(2, status);
                Assert.Equal(3, group);
                Assert.Null(eap.ParseLine(eap.AlarmStrings[1], out t, out refId, out alarmId, out sysId, out text, out status, out group));
                Assert.Equal("Überspannung L1", text);
                Assert.Equal(9, refId);
                // A non-numeric ref id field makes ParseLine return a FormatException.
                Assert.IsType<FormatException>(eap.ParseLine("2024-03-01 08:00:00;x;1;1;1;0;Text", out t, out refId, out alarmId, out sysId, out text, out status, out group));

                // An entry logged later; the next request goes on from the last one read.
                gateway.Add("alarm 2024-03-01 10:00:00;10;1003;01050003;1;0;Neu");
                // Reuses eap through ref, starting from the last time and ref id read, so only the
                // new entry comes back.
                Assert.Null(swc.StartGetEMISAlarms(1, new DateTime(2024, 3, 1, 9, 30, 0), 10, ref eap));
                WaitUntil(() => eap.Status != AuftragsStatus.Busy);
                Assert.Equal(new[] { "2024-03-01 10:00:00;10;1003;01050003;1;0;Neu" }, eap.AlarmStrings);
                // Alarmcounter is 3: the two entries from the first request plus this one.
                Assert.Equal(3, eap.Alarmcounter);

                // Cancelled (001 on a quit request): the request ends with ErrAuftragAbgebrochen.
                eap.Abbruch = true;
                // Abbruch is set before the request starts.
                Assert.Null(swc.StartGetEMISAlarms(1, new DateTime(2024, 3, 1, 9, 30, 0), 10, ref eap));
                WaitUntil(() => eap.Status != AuftragsStatus.Busy);
                Assert.Equal((AuftragsStatus)(int)eStatus.ErrAuftragAbgebrochen, eap.Status);
            }
            finally
            {
                swc.Stop();
                gateway.Stop();
            }
        }

        /// <summary>
        /// The event log of a device as 016 (EreignisAnzeige) fetches it: start, poll the progress,
        /// take the list; times are sent and logged in UTC and shown in local time. The device is
        /// the sample's EM-PQ (GR 9 of stubs/PqmGateway/PQM.CFG).
        /// </summary>
        [Fact]
        public void EventLog_FetchedForTimeRangeAndCategory()
        {
            int port = FreePort();
            WriteTree(port);
            // Loads the sample configuration copied next to the test binaries.
            var gateway = new PqmGateway.Gateway(PqmGateway.Config.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PQM.CFG")));
            gateway.Start(port);
            var swc = new SWCOM_Local();
            // Returns the status when the transfer does not start or does not finish, and the
            // fetched list otherwise; object holds either one.
            Func<ushort, ushort, Kategorie, object> fetch = (bk, gr, k) =>
            {
                int handle;
                // The range is one hour, given in UTC.
                AuftragsStatus status = swc.FTP_EREIGNISSE_StartGetData(bk, gr, (ushort)k, new DateTime(2024, 3, 1, 8, 0, 0, DateTimeKind.Utc), new DateTime(2024, 3, 1, 9, 0, 0, DateTimeKind.Utc), out handle);
                if (status != AuftragsStatus.Busy) return status;
                float progress = 0;
                WaitUntil(() => (status = swc.FTP_GetProgress(handle, out progress, false)) != AuftragsStatus.Busy);
                if (status != AuftragsStatus.Finished) return status;
                Assert.Equal(100f, progress);
                object list;
                Assert.Equal(AuftragsStatus.Finished, swc.FTP_GetData(handle, typeof(List<Garneno_Ereignis>), out list));
                object again;
                // A second GetData on the same handle gives ErrKeinAuftrag, because the first call
                // used up the job.
                Assert.Equal((AuftragsStatus)(int)eStatus.ErrKeinAuftrag, swc.FTP_GetData(handle, typeof(List<Garneno_Ereignis>), out again));
                return list;
            };
            try
            {
                Assert.Null(swc.Start(DeviceTreeSource.LocalFile, ""));
                var all = (List<Garneno_Ereignis>)fetch(3, 9, Kategorie.Alle);
                // Only events 2, 3 and 4 fall inside the range and category.
                Assert.Equal(new uint[] { 2, 3, 4 }, all.Select(e => e.ID));
                Assert.IsType<Garneno_Ereignis_T01>(all[0]);
                Assert.Equal("Grenzwert U L1-N überschritten; 253 V", all[0].Text);
                // The UTC timestamp is shown converted to local time.
                Assert.Equal(new DateTime(2024, 3, 1, 8, 5, 0, DateTimeKind.Utc).ToLocalTime(), all[0].Zeitstempel);
                Assert.True(all[0].Zustand);
                Assert.Equal(Kategorie.PCD_Steuergeräte, all[1].Kategorie);
                Assert.Equal(2u, all[1].VerweisID);
                // The category filter leaves only event 4.
                Assert.Equal(new uint[] { 4 }, ((List<Garneno_Ereignis>)fetch(3, 9, Kategorie.Serversystem)).Select(e => e.ID));

                // Device 6 does not answer, so the status comes back instead of a list.
                Assert.Equal((AuftragsStatus)(int)eStatus.DevErrGeraetAntwortetNicht, fetch(3, 6, Kategorie.Alle));
                // The tree has no coupler 4, and the request ends with ErrNotConnected.
                Assert.Equal((AuftragsStatus)(int)eStatus.ErrNotConnected, fetch(4, 9, Kategorie.Alle));
            }
            finally
            {
                swc.Stop();
                gateway.Stop();
            }
        }

        [Fact]
        public void UnreachableCollector_JobsEndWithErrorStatus()
        {
            // No gateway is started, so nothing listens on the port in the tree.
            WriteTree(FreePort());
            var swc = new SWCOM_Local();
            try
            {
                Assert.Null(swc.Start(DeviceTreeSource.LocalFile, ""));
                var name = new SysAuftrag_String(swc.DeviceTree.Get_SWCSysId_From_SysIdNo(FTools.SetSysId(1, 5, 100)), AuftragsTyp.SPEC, new TimeSpan(0, 1, 0));
                var list = new List<SysAuftrag> { name };
                float percent = 0;
                bool finished = false;
                Exception ex = null;
                WaitUntil(() => { ex = swc.DoAufträge(list, out percent, out finished); return finished; });
                Assert.IsType<FN_AuftragsListHasErrorsException>(ex);
                // Each job of the list carries its own ErrNotConnected status.
                Assert.Equal((AuftragsStatus)(int)eStatus.ErrNotConnected, name.Status);

                EMIS_AlarmProtokoll eap = null;
                Assert.Null(swc.StartGetEMISAlarms(1, DateTime.MinValue, 1, ref eap));
                WaitUntil(() => eap.Status != AuftragsStatus.Busy);
                // Failures of the alarm request show up as a negative status.
                Assert.True(eap.Status < 0);

                EMIS_AlarmProtokoll virt = null;
                // Virtual DS 3 has no address, so the request returns InvalidOperationException at
                // once instead of reporting it through a status.
                Assert.IsType<InvalidOperationException>(swc.StartGetEMISAlarms(3, DateTime.MinValue, 1, ref virt));
            }
            finally { swc.Stop(); }
        }
    }
}
