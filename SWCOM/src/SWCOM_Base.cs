using System;
using System.Collections.Generic;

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
        /// The data of a finished transfer as DataType; the handle is freed.
        /// </summary>
        public abstract AuftragsStatus FTP_GetData(int Handle, Type DataType, out object Data);
        /// <summary>
        /// The measuring points (sources) that devices of type TypNr offer, named in language Lang.
        /// </summary>
        public abstract Exception GetMPSources(ushort TypNr, string Lang, out List<MPSOURCE> MPSources);
        /// <summary>
        /// The names of the time zones a device can be set to.
        /// </summary>
        public abstract Exception GetTimeZones(out List<string> TimeZones);
    }
}
