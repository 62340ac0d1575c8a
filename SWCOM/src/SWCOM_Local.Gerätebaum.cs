using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using CalsaVo;

namespace SWCOM
{
    /// <summary>
    /// What the device manager (019) changes in the device tree: connections (couplers) and
    /// devices added, changed and removed, the tree saved to the file it was read from; the bus
    /// scan of a PNET coupler; idle connections closed after a wait.
    /// </summary>
    public partial class SWCOM_Local
    {
        private string DeviceTreePfad;
        private TimeSpan WartezeitBisTrennen = Timeout.InfiniteTimeSpan;

        /// <summary>
        /// A connection to a data collector is closed Sekunden after its last job and opened again
        /// at the next.
        /// </summary>
        public void SetWaitTimeUntilDisconnect(int Sekunden)
        {
            WartezeitBisTrennen = TimeSpan.FromSeconds(Sekunden);
            lock (Verbindungen)
                foreach (DSVerbindung V in Verbindungen.Values)
                    V.WartezeitBisTrennen = WartezeitBisTrennen;
        }

        public int GetAnzahlGeräte()
        {
            return DeviceTree == null ? 0 : DeviceTree.DSList.Sum(DS => DS.BKList.Sum(BK => BK.GRList.Count));
        }

        /// <summary>
        /// Adds BK to the couplers of its data collector (BK.DS); an error when the collector has
        /// one of that ID.
        /// </summary>
        public Exception AddBK(Buskoppler BK)
        {
            if (BK.DS.BKList.Any(B => B.ID == BK.ID))
                return new InvalidOperationException(String.Format("Die Verbindung {0} ist in DS{1:00} bereits vorhanden!", BK.ID, BK.DS.ID));
            BK.DS.BKList.Add(BK);
            return null;
        }

        /// <summary>
        /// BK, changed in place, must be a coupler of its data collector.
        /// </summary>
        public Exception UpdateBK(Buskoppler BK)
        {
            return BK.DS.BKList.Contains(BK) ? null : NichtImGerätebaum(BK.Name);
        }

        public Exception RemoveBK(Buskoppler BK)
        {
            return BK.DS.BKList.Remove(BK) ? null : NichtImGerätebaum(BK.Name);
        }

        /// <summary>
        /// Adds GR to coupler BK; FN_GRAllreadyExistsInDevicetreeException when the data collector
        /// has a device of that ID.
        /// </summary>
        public Exception AddGR(Gerät GR, Buskoppler BK)
        {
            if (BK.DS.GRidInUse(GR.ID))
                return new FN_GRAllreadyExistsInDevicetreeException(String.Format("Das Gerät {0} (GR{1}) ist in DS{2:00} bereits vorhanden!", GR.Name, GR.ID, BK.DS.ID));
            GR.BK = BK;
            BK.GRList.Add(GR);
            return null;
        }

        /// <summary>
        /// GR takes the place of the device of its ID in coupler BK.
        /// </summary>
        public Exception UpdateGR(Gerät GR, Buskoppler BK)
        {
            int i = BK.GRList.FindIndex(G => G.ID == GR.ID);
            if (i < 0)
                return NichtImGerätebaum(GR.Name);
            BK.GRList[i] = GR;
            GR.BK = BK;
            return null;
        }

        public Exception RemoveGR(ushort GrId, Buskoppler BK)
        {
            return BK.GRList.RemoveAll(G => G.ID == GrId) > 0 ? null : NichtImGerätebaum("GR" + GrId);
        }

        private static Exception NichtImGerätebaum(string Name)
        {
            return new InvalidOperationException(String.Format("{0} ist nicht im Gerätebaum!", Name));
        }

        /// <summary>
        /// Writes the device tree to the file it was read from (as DEVICETREE.Load reads it); the
        /// data collectors the DS filter left out stay in the file.
        /// </summary>
        public Exception SaveDeviceTree()
        {
            try
            {
                DEVICETREE Datei, T = DeviceTree;
                if (DEVICETREE.Load(DeviceTreePfad, "INCLUDEVIRTUALDS", out Datei) == null)
                    T = new DEVICETREE { DSList = DeviceTree.DSList.Concat(Datei.DSList.Where(D => !DeviceTree.DSList.Any(X => X.ID == D.ID))).ToList() };
                using (FileStream FS = File.Create(DeviceTreePfad))
                    new XmlSerializer(typeof(DEVICETREE)).Serialize(FS, T);
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        /// <summary>
        /// A bus scan: PNET addresses 1..125 of the coupler asked one after the other through its
        /// data collector for their ident text (SwNo 4, offset 3, 19 bytes: type 6, version 3,
        /// 4 free, serial number 6); one that answers is asked for its type number (SwNo 1) and its
        /// name (SwNo 2, 25 bytes).
        /// </summary>
        private class BusScan
        {
            public volatile AuftragsStatus Status = AuftragsStatus.Connecting;
            public volatile bool Abbruch;
            public volatile float Progress;
            public readonly List<GeräteInfo> Neu = new List<GeräteInfo>();
        }

        public override object BusScan_Start(Buskoppler BK, ushort TypNrMin, ushort TypNrMax, ushort MinVersion)
        {
            BusScan S = new BusScan();
            DSVerbindung V = GetVerbindung(BK.DS.ID);
            if (V == null)
            {
                S.Status = (AuftragsStatus)(int)eStatus.ErrNotConnected;
                return S;
            }
            Task.Run(async () =>
            {
                for (byte Adr = 1; Adr <= 125 && !S.Abbruch; Adr++)
                {
                    Auftrag_PNET A = await PnetLesen(V, BK, Adr, 4, 3, 19);
                    if (A.Status == eStatus.ErrNotConnected)
                    {
                        S.Status = (AuftragsStatus)(int)A.Status;
                        return;
                    }
                    S.Status = AuftragsStatus.BusyResp;
                    S.Progress = Adr * 100f / 125;
                    if (A.Status != eStatus.StatFertig)
                        continue;
                    DeviceInfo DI = new DeviceInfo(Adr, A.rString());
                    Auftrag_PNET Typ = await PnetLesen(V, BK, Adr, 1, 0, 2), Name = await PnetLesen(V, BK, Adr, 2, 0, 25);
                    ushort TypNr = Typ.Status == eStatus.StatFertig ? Typ.rUInt16(0) : (ushort)0;
                    if (TypNr >= TypNrMin && TypNr <= TypNrMax && DI.Version >= MinVersion)
                        lock (S.Neu)
                            S.Neu.Add(new GeräteInfo { BusAdr = Adr, Gerätetyp = TypNr, Version = DI.Version, SerNr = DI.SerNr,
                                                       Gerätename = Name.Status == eStatus.StatFertig ? Name.rString().Trim() : String.Empty });
                }
                S.Status = S.Abbruch ? AuftragsStatus.Cancel : AuftragsStatus.Finished;
            });
            return S;
        }

        private static async Task<Auftrag_PNET> PnetLesen(DSVerbindung V, Buskoppler BK, byte Adr, ushort SwNo, ushort Offset, byte Anzahl)
        {
            Auftrag_PNET A = new Auftrag_PNET((byte)BK.ID, Adr, SwNo, Offset, Anzahl, eRW.Read) { Timeout = TimeSpan.FromSeconds(1) };
            await V.Do(A);
            return A;
        }

        public override AuftragsStatus BusScan_GetProgress(object Handle, out List<GeräteInfo> NeueGeräte, bool Abbruch, out float Progress)
        {
            BusScan S = (BusScan)Handle;
            if (Abbruch)
                S.Abbruch = true;
            lock (S.Neu)
            {
                NeueGeräte = new List<GeräteInfo>(S.Neu);
                S.Neu.Clear();
            }
            Progress = S.Progress;
            return S.Status;
        }
    }

    /// <summary>
    /// A device found by the bus scan; IsSelected is the choice in the scan's list.
    /// </summary>
    public class GeräteInfo : INotifyPropertyChanged
    {
        private bool isSelected;

        public byte BusAdr { get; set; }
        public ushort Gerätetyp { get; set; }
        public int Version { get; set; }
        public uint SerNr { get; set; }
        public string Gerätename { get; set; } = String.Empty;

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected")); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public static class Controller_GR
    {
        /// <summary>
        /// A device found again by the bus scan takes what the scan read of it.
        /// </summary>
        public static void GetGRPNETpropertiesFromGeräteInfo(GeräteInfo GI, ref Gerät_PNET GR)
        {
            GR.BusAdr = GI.BusAdr;
            GR.TypNr = GI.Gerätetyp;
            GR.Version = GI.Version;
            GR.SerienNr = GI.SerNr;
            GR.Name = GI.Gerätename;
        }
    }
}
