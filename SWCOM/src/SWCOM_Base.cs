using System;
using System.Collections.Generic;
using DrameNo;
using GR_MWS_Info;

namespace SWCOM
{
    /// <summary>
    /// What the device controls (013, 016, 019, 020) call on the communication: SWCOM_Local
    /// does it for the data collectors of the local device tree.
    /// </summary>
    public abstract class SWCOM_Base
    {
        /// <summary>
        /// Starts the transfer of the event log of device GrId behind coupler BkId (Kategorie 0:
        /// all) from VonUTC to BisUTC; Busy when started, Handle then names it for FTP_GetProgress
        /// and FTP_GetData. The data is a List&lt;Garneno_Ereignis&gt;.
        /// </summary>
        public abstract AuftragsStatus FTP_EREIGNISSE_StartGetData(ushort BkId, ushort GrId, ushort Kategorie, DateTime VonUTC, DateTime BisUTC, out int Handle);
        /// <summary>
        /// Busy while the transfer runs, Finished when its data can be fetched, negative on an
        /// error; Abbruch cancels it.
        /// </summary>
        public abstract AuftragsStatus FTP_GetProgress(int Handle, out float Progress, bool Abbruch);
        /// <summary>
        /// As above; Result is what the transfer has reached (a measurement store: the time of
        /// the last value read, UTC).
        /// </summary>
        public abstract AuftragsStatus FTP_GetProgress(int Handle, out float Progress, out object Result, bool Abbruch);
        /// <summary>
        /// The data of a finished transfer as DataType; the handle is freed.
        /// </summary>
        public abstract AuftragsStatus FTP_GetData(int Handle, Type DataType, out object Data);
        /// <summary>
        /// Ends the transfers of the device that still run.
        /// </summary>
        public abstract void FTP_QUIT(ushort BkId, ushort GrId);
        /// <summary>
        /// Transfers: the device's configuration (written: Config as XML; read: as DataType), its
        /// measurement stores (meta info, the values of data recordings DR_IDs of store MWS_ID in a
        /// time range: SortedDictionary&lt;MWSKey, MWSEntry&gt;), a firmware file, the attachment
        /// of an event and the current waveform (byte[]), and all stores into the server (EMPQ2300_StartRead_CompleteMWS).
        /// </summary>
        public abstract AuftragsStatus FTP_StartWriteConfig(ushort BkId, ushort GrId, DRAMENO_BASE Config, out int Handle);
        public abstract AuftragsStatus FTP_StartReadConfig(ushort BkId, ushort GrId, Type DataType, out int Handle);
        public abstract AuftragsStatus FTP_StartReadMWSInfo(ushort BkId, ushort GrId, out int Handle);
        public abstract AuftragsStatus FTP_GetMWSInfo(int Handle, out MWS_Info Info);
        public abstract AuftragsStatus FTP_GetMWSInfoFromServer(ushort BkId, ushort GrId, out MWS_Info Info);
        public abstract AuftragsStatus FTP_MWS_StartGetData(ushort BkId, ushort GrId, ushort MWS_ID, DateTime VonUTC, DateTime BisUTC, List<ushort> DR_IDs, out int Handle);
        public abstract AuftragsStatus FTP_StartFirmwareUpdate(ushort BkId, ushort GrId, string Filename, out int Handle);
        public abstract AuftragsStatus FTP_EREIGNISANHANG_StartGetData(ushort BkId, ushort GrId, uint EreignisID, out int Handle);
        public abstract AuftragsStatus FTP_KURVENFORM_StartGetData(ushort BkId, ushort GrId, out int Handle);
        public abstract AuftragsStatus EMPQ2300_StartRead_CompleteMWS(ushort BkId, ushort GrId, out int Handle);
        /// <summary>
        /// The measuring points (sources) that devices of type TypNr offer, named in language Lang.
        /// </summary>
        public abstract Exception GetMPSources(ushort TypNr, string Lang, out List<MPSOURCE> MPSources);
        /// <summary>
        /// The names of the time zones a device can be set to.
        /// </summary>
        public abstract Exception GetTimeZones(out List<string> TimeZones);
        /// <summary>
        /// Runs a device job a step (see SWCOM_Local.DoAuftrag); Finished when it has ended, the
        /// error when it ended with one.
        /// </summary>
        public abstract Exception DoAuftrag(SysAuftrag A, out float Progress, out bool Finished);
        public abstract Exception DoAufträge(List<SysAuftrag> SAs, out float Percent, out bool Finished);
        /// <summary>
        /// Takes the job of data point ID and type Typ out of the list.
        /// </summary>
        public abstract void RemoveAuftrag(SysID ID, AuftragsTyp Typ);
        /// <summary>
        /// The data collector of coupler BkId is connected.
        /// </summary>
        public abstract bool IsConnected(ushort BkId);
        public abstract Gerät GetGerät(ushort DsId, ushort GrId);
        /// <summary>
        /// The configurations kept on the server: SaveConfig keeps Config as the device's current
        /// one (version 0) and as a backup of its Config_Version; LoadConfig reads one back
        /// (FileNotFoundException when there is none).
        /// </summary>
        public abstract Exception SaveConfig(ushort DsId, ushort GrId, Type DataType, DRAMENO_BASE Config);
        public abstract Exception LoadConfig(ushort DsId, ushort GrId, uint Version, Type DataType, out DRAMENO_BASE Config);
        public abstract Exception GetConfigBackupList(ushort DsId, ushort GrId, out List<ConfigFilesEntry> Files);
        /// <summary>
        /// Starts a scan of the PNET bus of coupler BK for devices of type TypNrMin..TypNrMax with at
        /// least MinVersion; the handle is polled with BusScan_GetProgress, which hands out the
        /// devices found since the last call and cancels the scan with Abbruch.
        /// </summary>
        public abstract object BusScan_Start(Buskoppler BK, ushort TypNrMin, ushort TypNrMax, ushort MinVersion);
        public abstract AuftragsStatus BusScan_GetProgress(object Handle, out List<GeräteInfo> NeueGeräte, bool Abbruch, out float Progress);
    }
}
