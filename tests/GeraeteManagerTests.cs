/*
 * Edits the device tree through SWCOM_Local, saves it, and reads it back with a second instance.
 * It also checks how Start reacts to a missing tree or system folder, and runs PNET bus scans
 * against a gateway from SwcomTests.StandIn. Scan starts a scan and polls it, collecting the
 * devices each poll reports, until it leaves Connecting and BusyResp. Each test writes its own
 * tree, or none, before Start and stops SWCOM and the gateway in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CalsaVo;
using HDBreader;
using Microsoft.Win32;
using SWCOM;
using TalriTra;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What 019 GeraeteManager's window does through SWCOM (the window itself is WPF): the device
    /// tree edited and saved, read again by SWCOM; the bus scan of a PNET coupler against the
    /// data-collector stand-in.
    /// </summary>
    public class GeraeteManagerTests
    {
        [Fact]
        public void DeviceTree_EditedAndSaved_ReadBackBySwcom()
        {
            SwcomTests.WriteTree(SwcomTests.FreePort());
            var swc = new SWCOM_Local();
            // DS-FILTER=1 loads only collector 1; bk3 holds device 5, as the duplicate check and
            // RemoveGR below show.
            Assert.Null(swc.Start(DeviceTreeSource.LocalFile, "DS-FILTER=1"));
            Datensammler ds = swc.DeviceTree.getDS(1);
            Buskoppler bk3 = ds.BKList[0];

            // Verbindung hinzufügen, Gerät hinzufügen (both with the next free ID), as the window does.
            var bk = new Buskoppler(ds, ds.getNextFreeBKid(), BuskopplerTyp.RS485_PNET, "Verbindung 1");
            Assert.Null(swc.AddBK(bk));
            // The coupler added above got ID 1, as the sort at the end shows, so a second coupler
            // with ID 1 is refused.
            Assert.IsType<InvalidOperationException>(swc.AddBK(new Buskoppler(ds, 1, BuskopplerTyp.BK_MOXA, "doppelt")));
            var gr = new Gerät_PNET(bk, ds.getNextFreeGRid(), 800, 150, 4712, 9, "EM-PQ", "");
            // getNextFreeGRid gives 1 here.
            Assert.Equal(1, gr.ID);
            Assert.Null(swc.AddGR(gr, bk));
            // Device 5 already sits in bk3, so adding it again returns
            // FN_GRAllreadyExistsInDevicetreeException; the count of 2 is that device plus the new
            // one.
            Assert.IsType<FN_GRAllreadyExistsInDevicetreeException>(swc.AddGR(new Gerät_PNET(bk3, 5, 21, 0, 0, 5), bk3));
            Assert.Equal(2, swc.GetAnzahlGeräte());

            // Geräteeigenschaften ändern: the device of that ID is replaced; one not in the coupler is an error.
            var changed = new Gerät_PNET(bk, 1, 800, 151, 4712, 10, "EM-PQ neu", "");
            Assert.Null(swc.UpdateGR(changed, bk));
            Assert.IsType<InvalidOperationException>(swc.UpdateGR(new Gerät_PNET(bk, 7, 800, 0, 0, 7), bk));
            // Removing device 5 empties bk3, then bk3 itself goes; a second removal of the same
            // coupler returns an exception.
            Assert.Null(swc.RemoveGR(5, bk3));
            Assert.Null(swc.RemoveBK(bk3));
            Assert.NotNull(swc.RemoveBK(bk3));
            // SaveDeviceTree writes the tree that was loaded with the filter.
            Assert.Null(swc.SaveDeviceTree());

            // Read again without the filter: the edits are there, and DS 2 and 3, which the filter
            // left out, stayed in the file.
            DEVICETREE back;
            Assert.Null(new SWCOM_Local().ReadDeviceTree(DeviceTreeSource.LocalFile, "INCLUDEVIRTUALDS", out back));
            Assert.Equal(new ushort[] { 1, 2, 3 }, back.DSList.Select(d => d.ID));
            Buskoppler bkBack = back.getDS(1).BKList.Single();
            Assert.Equal("Verbindung 1", bkBack.Name);
            var grBack = Assert.IsType<Gerät_PNET>(bkBack.GRList.Single());
            // Each field read back matches the changed device: name, type 800, version 151, serial
            // 4712 and bus address 10.
            Assert.Equal(new object[] { "EM-PQ neu", (ushort)800, 151, 4712u, (byte)10 }, new object[] { grBack.Name, grBack.TypNr, grBack.Version, grBack.SerienNr, grBack.BusAdr });
            // The device's BK reference points to the very coupler object it was read into.
            Assert.Same(bkBack, grBack.BK);

            // Reversing the collectors and adding coupler 0 after coupler 1 puts both lists out of
            // order, and Sort must restore ascending IDs.
            back.DSList.Reverse();
            back.getDS(1).BKList.Add(new Buskoppler { ID = 0 });
            back.Sort();
            Assert.Equal(new ushort[] { 1, 2, 3 }, back.DSList.Select(d => d.ID));
            Assert.Equal(new ushort[] { 0, 1 }, back.getDS(1).BKList.Select(b => b.ID));
        }

        [Fact]
        public void DeviceTreeSources_MissingFileGivesEmptyTree()
        {
            string sys = TestSystem.NewSystemDir();
            var swc = new SWCOM_Local();
            // Start with no tree file returns DeviceTreeNotFoundException but still leaves an
            // empty tree, so the count is 0.
            Assert.IsType<DeviceTreeNotFoundException>(swc.Start(DeviceTreeSource.LocalFile, ""));
            Assert.Empty(swc.DeviceTree.DSList);
            Assert.Equal(0, swc.GetAnzahlGeräte());
            // The configured system needs its SYSTEM.DTD; the OPC system's tree lies in OPC_SYSTEMDIR.
            Assert.IsType<NoSYSTEM_DTD_File_Found>(swc.Start(DeviceTreeSource.GarnenoNetSystem, ""));
            // An empty SYSTEM.DTD is enough to get past that check, on to the missing tree.
            File.WriteAllText(sys + "SYSTEM.DTD", "");
            Assert.IsType<DeviceTreeNotFoundException>(swc.Start(DeviceTreeSource.GarnenoNetSystem, ""));

            SwcomTests.WriteTree(1);
            string opc = FTools.GetSystempfad();
            // SYSTEMDIR points to the new system folder and OPC_SYSTEMDIR to the folder
            // FTools.GetSystempfad returns.
            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\GARNENO\\SYSTEM"))
            {
                rk.SetValue("SYSTEMDIR", sys);
                rk.SetValue("OPC_SYSTEMDIR", opc);
            }
            try
            {
                Assert.Null(swc.Start(DeviceTreeSource.OPC_System, ""));
                Assert.Equal(1, swc.GetAnzahlGeräte());
            }
            finally
            {
                // Only OPC_SYSTEMDIR is deleted; SYSTEMDIR keeps the value set above.
                using (RegistryKey rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\GARNENO\\SYSTEM"))
                    rk.DeleteValue("OPC_SYSTEMDIR");
            }
        }

        /// <summary>
        /// typMin is passed as the lowest type, with 999 and 100 as fixed further limits; cancel
        /// goes into every poll, so true asks to stop from the first one.
        /// </summary>
        static AuftragsStatus Scan(SWCOM_Local swc, Buskoppler bk, ushort typMin, List<GeräteInfo> found, bool cancel = false)
        {
            object handle = swc.BusScan_Start(bk, typMin, 999, 100);
            AuftragsStatus status = AuftragsStatus.Connecting;
            SwcomTests.WaitUntil(() =>
            {
                List<GeräteInfo> neu;
                float progress;
                status = swc.BusScan_GetProgress(handle, out neu, cancel, out progress);
                // Each poll may return newly found devices, so they are added up rather than taken
                // from the last poll.
                found.AddRange(neu);
                return status != AuftragsStatus.Connecting && status != AuftragsStatus.BusyResp;
            });
            return status;
        }

        [Fact]
        public void BusScan_FindsDevicesOfTypeAndVersion_ThroughTheCollector()
        {
            int port = SwcomTests.FreePort();
            SwcomTests.WriteTree(port);
            // Bus address 9 is type 800 with a name and type text, 12 is type 800, and 17 is type
            // 20.
            PqmGateway.Gateway gateway = SwcomTests.StandIn(port, "coupler 3 1000 100 000103 PNET PNET-Koppler",
                "pnet 3 9 1 0 u16 800", "pnet 3 9 2 0 text EM-PQ Einspeisung", "pnet 3 9 4 3 text EMPQ23150    004712",
                "pnet 3 12 1 0 u16 800", "pnet 3 12 4 3 text EMPQ23090    000001",
                "pnet 3 17 1 0 u16 20", "pnet 3 17 4 3 text EMIS15110    000815");
            var swc = new SWCOM_Local();
            try
            {
                Assert.Null(swc.Start(DeviceTreeSource.LocalFile, ""));
                // The connection is closed one second after the last job, which the IsConnected
                // check below waits for.
                swc.SetWaitTimeUntilDisconnect(1);
                Buskoppler bk = swc.DeviceTree.getDS(1).BKList[0];
                var found = new List<GeräteInfo>();
                Assert.Equal(AuftragsStatus.Finished, Scan(swc, bk, 100, found));
                // 12 is below the minimum version, 17 outside the type range.
                GeräteInfo gi = Assert.Single(found);
                Assert.Equal(new object[] { (byte)9, (ushort)800, 150, 4712u, "EM-PQ Einspeisung" }, new object[] { gi.BusAdr, gi.Gerätetyp, gi.Version, gi.SerNr, gi.Gerätename });
                found.Clear();
                // With typMin 0, type 20 at address 17 is accepted too, while 12 is still left out
                // by its version.
                Assert.Equal(AuftragsStatus.Finished, Scan(swc, bk, 0, found));
                Assert.Equal(new byte[] { 9, 17 }, found.Select(g => g.BusAdr));

                // The connection closes a second after the last job and opens again at the next.
                Assert.True(swc.IsConnected(3));
                SwcomTests.WaitUntil(() => !swc.IsConnected(3));
                // The scan reopens the connection and, asked to cancel, ends Cancel.
                Assert.Equal(AuftragsStatus.Cancel, Scan(swc, bk, 100, found, cancel: true));
            }
            finally
            {
                swc.Stop();
                gateway.Stop();
            }

            // A collector that does not answer ends the scan with the transport's error.
            Assert.Null(swc.Start(DeviceTreeSource.LocalFile, ""));
            // With the gateway stopped nothing answers, and the transport's ErrNotConnected comes
            // back cast to AuftragsStatus.
            try { Assert.Equal((AuftragsStatus)(int)eStatus.ErrNotConnected, Scan(swc, swc.DeviceTree.getDS(1).BKList[0], 100, new List<GeräteInfo>())); }
            finally { swc.Stop(); }
        }

        [Fact]
        public void EmptyTree_DefaultCollector_CouplerAddedIsScanned_OnThisMachine()
        {
            TestSystem.NewSystemDir();
            // The gateway listens on fixed port 8000 as coupler 1, with one device at address 9.
            PqmGateway.Gateway gateway = SwcomTests.StandIn(8000, "coupler 1 1000 100 000101 PNET PNET-Koppler",
                "pnet 1 9 1 0 u16 800", "pnet 1 9 2 0 text EM-PQ Einspeisung", "pnet 1 9 4 3 text EMPQ23150    004712");
            var swc = new SWCOM_Local();
            try
            {
                Assert.IsType<DeviceTreeNotFoundException>(swc.Start(DeviceTreeSource.LocalFile, ""));
                // As 019's BuildTree and "Verbindung hinzufügen" do: the default collector (no address), a coupler in it.
                var ds = new Datensammler(swc.DeviceTree, 1, String.Empty, "Verbindungen", String.Empty);
                // The collector is added to DSList directly; AddBK then adds the coupler to it.
                swc.DeviceTree.DSList.Add(ds);
                var bk = new Buskoppler(ds, ds.getNextFreeBKid(), BuskopplerTyp.RS485_PNET, "Verbindung 1");
                Assert.Null(swc.AddBK(bk));
                var found = new List<GeräteInfo>();
                Assert.Equal(AuftragsStatus.Finished, Scan(swc, bk, 100, found));
                Assert.Equal(new byte[] { 9 }, found.Select(g => g.BusAdr));
            }
            finally
            {
                swc.Stop();
                gateway.Stop();
            }
        }
    }
}
