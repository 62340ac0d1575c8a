/*
 * Reads and writes single data points of one device over SWCOM. Each job is a SysAuftrag addressed
 * by SysID(GR.BK.ID, GR.ID, data point) and driven by SWC.DoAuftrag. Reset, ReadConfigData,
 * ReadKurzname and SyncClock call DoAuftrag repeatedly until it reports Fertig, with
 * MelsaLix.WpfApplication.DoEvents called between calls. The Check methods make one DoAuftrag call
 * and return the current status, so callers poll them, as ReadConfigVersion does. A status at or
 * above Finished counts as success, and values are only taken from a job's buffer in that case.
 */
using System;
using SWCOM;

namespace EMPQ_Control
{
    class EMPQ_ReadWrite
    {
        SWCOM.Gerät GR;
        SWCOM.SWCOM_Base SWC;
        public EMPQ_SETTINGS Config;
        /// <summary>
        /// Time limit in milliseconds for each of the two DoAuftrag loops in SyncClock; no other
        /// method here reads it.
        /// </summary>
        public int RW_Timeout_ms = 3000;

        public EMPQ_ReadWrite(SWCOM.Gerät GR, SWCOM.SWCOM_Base SWC, EMPQ_SETTINGS Config)
        {
            this.GR = GR;
            this.SWC = SWC;
            this.Config = Config;
        }

        /// <summary>
        /// Writes the single Auswahl byte to the data point numbered by Typ and loops until
        /// DoAuftrag reports Fertig. It then removes the WriteVerify_Once job from SWC and returns
        /// the job's final status.
        /// </summary>
        public SWCOM.AuftragsStatus Reset(ResetType Typ, byte Auswahl)
        {
            SWCOM.SysAuftrag_Data A = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (ushort)Typ), AuftragsTyp.WriteVerify_Once, new TimeSpan(0, 0, 3));

            A.wByte(Auswahl);
            float Fortschritt;
            bool Fertig;

            do
            {
                SWC.DoAuftrag(A, out Fortschritt, out Fertig);
                MelsaLix.WpfApplication.DoEvents();
            }
            while (!Fertig);

            SWC.RemoveAuftrag(A.SysId, AuftragsTyp.WriteVerify_Once);

            return A.Status;
        }

        /// <summary>
        /// Takes a UInt32 version from offset 0 and a 1980-based time from offset 4, which is
        /// converted to DateTime. If the status stays below Finished, the outputs are 0 and
        /// DateTime.MinValue.
        /// </summary>
        public SWCOM.AuftragsStatus ReadConfigData(out uint ConfigVersion, out DateTime ConfigDate)
        {
            SWCOM.SysAuftrag_Data A = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (ushort)Datenpunkte.ConfigFileVersion_DP), AuftragsTyp.ReadOnce, new TimeSpan(0, 0, 3));

            float Fortschritt;
            bool Fertig;

            do
            {
                SWC.DoAuftrag(A, out Fortschritt, out Fertig);

                MelsaLix.WpfApplication.DoEvents();
            }
            while (!Fertig);

            if (A.Status >= AuftragsStatus.Finished)
            {
                ConfigVersion = A.rUInt32(0);
                uint Date_Time1980 = A.rUInt32(4);
                ConfigDate = SWTOOLS.swtools.Time1980ToTime(Date_Time1980);
            }
            else
            {
                ConfigVersion = 0;
                ConfigDate = DateTime.MinValue;
            }

            return A.Status;
        }

        public SWCOM.AuftragsStatus ReadKurzname(out string Kurzname)
        {
            SWCOM.SysAuftrag_String A = new SWCOM.SysAuftrag_String(new SWCOM.SysID(GR.BK.ID, GR.ID, (ushort)Datenpunkte.WatchdogName_DP), AuftragsTyp.ReadOnce, new TimeSpan(0, 0, 3));

            float Fortschritt;
            bool Fertig;

            do
            {
                SWC.DoAuftrag(A, out Fortschritt, out Fertig);

                MelsaLix.WpfApplication.DoEvents();
            }
            while (!Fertig);

            if (A.Status >= AuftragsStatus.Finished)
            {
                Kurzname = A.Value;
            }
            else
            {
                Kurzname = String.Empty;
            }

            return A.Status;
        }

        /// <summary>
        /// One polling step. On success it reports Finished and returns the serial number point's
        /// string. Otherwise it returns the job's status and falls back to GR.Name, so the out
        /// value is usable either way.
        /// </summary>
        public SWCOM.AuftragsStatus CheckReadGerätename(out string Gerätename)
        {
            SWCOM.SysAuftrag_String A = new SWCOM.SysAuftrag_String(new SWCOM.SysID(GR.BK.ID, GR.ID, (ushort)Datenpunkte.SerialNumber_DP), AuftragsTyp.ReadOnce, new TimeSpan(0, 0, 3));

            A.MinReadWriteIntervall = new TimeSpan(0, 0, 2);

            float Fortschritt;
            bool Fertig;

            SWC.DoAuftrag(A, out Fortschritt, out Fertig);

            if (A.Status >= AuftragsStatus.Finished)
            {
                Gerätename = A.Value;

                return AuftragsStatus.Finished;
            }
            else
            {
                Gerätename = GR.Name;

                return A.Status;
            }
        }

        /// <summary>
        /// One polling step for the config version. On success the status is normalised to Finished
        /// and the version is read from offset 0; otherwise the version is 0.
        /// </summary>
        public SWCOM.AuftragsStatus CheckReadConfigVersion(out UInt32 ConfigVersion)
        {
            SWCOM.SysAuftrag_Data A = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (ushort)Datenpunkte.ConfigFileVersion_DP), AuftragsTyp.ReadOnce, new TimeSpan(0, 0, 3));

            A.MinReadWriteIntervall = new TimeSpan(0, 0, 2);

            float Fortschritt;
            bool Fertig;

            SWC.DoAuftrag(A, out Fortschritt, out Fertig);

            if (A.Status >= AuftragsStatus.Finished)
            {
                ConfigVersion = A.rUInt32(0);
                return AuftragsStatus.Finished;
            }
            else
            {
                ConfigVersion = 0;
                return A.Status;
            }
        }

        /// <summary>
        /// Polls CheckReadConfigVersion every 50 ms while the status lies strictly between Nichts
        /// and Finished, and gives up after 5000 ms, which is roughly 100 polls. The first call is
        /// always followed by at least one more poll. The thread sleeps between polls and does not
        /// call DoEvents.
        /// </summary>
        public SWCOM.AuftragsStatus ReadConfigVersion(out UInt32 ConfigVersion)
        {
            SWCOM.AuftragsStatus Status = CheckReadConfigVersion(out ConfigVersion);
            System.Diagnostics.Stopwatch St = System.Diagnostics.Stopwatch.StartNew();
            do
            {
                System.Threading.Thread.Sleep(50);
                Status = CheckReadConfigVersion(out ConfigVersion);
                if (St.ElapsedMilliseconds > 5000)
                {
                    break;
                }
            }
            while ((Status < AuftragsStatus.Finished) && (Status > AuftragsStatus.Nichts));

            return Status;
        }

        /// <summary>
        /// Decodes a ReadAlways job with a 15-second limit. Bytes 0-3, 4-7 and 12-15 each hold a
        /// major byte, a minor byte and a UInt16 revision, for the main processor, DSP and Linux in
        /// that order. Bytes 8-11 are skipped, and bytes 16 and 17 are the two hardware revisions.
        /// VersionInfo is null unless the status reached Finished.
        /// </summary>
        public SWCOM.AuftragsStatus CheckReadEMPQVersionsInfo(out EMPQVersionsinfo VersionInfo)
        {
            SWCOM.SysAuftrag_Data A = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (ushort)Datenpunkte.UsedFirmwareBundle_DP), AuftragsTyp.ReadAlways, new TimeSpan(0, 0, 15));

            A.MinReadWriteIntervall = new TimeSpan(0, 0, 2);

            float Fortschritt;
            bool Fertig;

            SWC.DoAuftrag(A, out Fortschritt, out Fertig);

            if (A.Status >= AuftragsStatus.Finished)
            {
                VersionInfo = new EMPQVersionsinfo();

                VersionInfo.Hauptprozessor_Version.MajorVersion = A.rByte(0);
                VersionInfo.Hauptprozessor_Version.MinorVersion = A.rByte(1);
                VersionInfo.Hauptprozessor_Version.Revision = A.rUInt16(2);

                VersionInfo.DSP_Version.MajorVersion = A.rByte(4);
                VersionInfo.DSP_Version.MinorVersion = A.rByte(5);
                VersionInfo.DSP_Version.Revision = A.rUInt16(6);

                VersionInfo.Linux_Version.MajorVersion = A.rByte(12);
                VersionInfo.Linux_Version.MinorVersion = A.rByte(13);
                VersionInfo.Linux_Version.Revision = A.rUInt16(14);

                VersionInfo.Hardwareversion_Prozessorplatte = A.rByte(16);
                VersionInfo.Hardwareversion_Netzteilplatte = A.rByte(17);

                return AuftragsStatus.Finished;
            }
            else
            {
                VersionInfo = null;
                return A.Status;
            }
        }

        /// <summary>
        /// Fills the caller's Jumpers and creates one if it is null. Byte 0 is the RS485 mode. Byte
        /// 1 selects the IP source: 1 means the default address, 2 means DHCP, and any other value
        /// leaves both false.
        /// </summary>
        public SWCOM.AuftragsStatus CheckReadJumpers(ref Jumpers Jumpers)
        {
            SWCOM.SysAuftrag_Data A = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (ushort)Datenpunkte.Jumper_DP), AuftragsTyp.ReadAlways, new TimeSpan(0, 0, 5));

            A.MinReadWriteIntervall = new TimeSpan(0, 0, 2);

            float Fortschritt;
            bool Fertig;

            SWC.DoAuftrag(A, out Fortschritt, out Fertig);

            if (A.Status >= AuftragsStatus.Finished)
            {
                if (Jumpers == null)
                {
                    Jumpers = new Jumpers();
                }

                Jumpers.RS485_Mode = A.rByte(0);
                Jumpers.DefaultIPAddress_active = (A.rByte(1) == 1);
                Jumpers.DHCP_active = (A.rByte(1) == 2);

                Jumpers.Invalid = false;

                SWC.RemoveAuftrag(A.SysId, A.Typ);

                A.Status = AuftragsStatus.Waiting;

                return AuftragsStatus.Finished;
            }
            else if (A.Status < AuftragsStatus.Nichts)
            {
                if (Jumpers == null)
                {
                    Jumpers = new Jumpers();
                }

                Jumpers.Invalid = true;
                return A.Status;
            }
            else
            {
                return A.Status;
            }
        }

        /// <summary>
        /// Writes the current UTC time in 1980 format, verifies the write, waits one second and
        /// reads the clock back. It returns RW_ERROR if either job did not reach Finished, TIMEDIFF
        /// if the read-back differs from a fresh reference by more than 3, and OK otherwise. Status
        /// carries the write status if the write failed, and the read status otherwise.
        /// </summary>
        public ResSyncClock SyncClock(out SWCOM.AuftragsStatus Status)
        {
            SWCOM.SysAuftrag_Data A = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (ushort)Datenpunkte.LokaleZeit_1980_DP), AuftragsTyp.WriteVerify_Once, new TimeSpan(0, 0, 3));
            SWCOM.SysAuftrag_Data A1 = new SWCOM.SysAuftrag_Data(new SWCOM.SysID(GR.BK.ID, GR.ID, (ushort)Datenpunkte.LokaleZeit_1980_DP), AuftragsTyp.ReadOnce, new TimeSpan(0, 0, 3));

            UInt32 DT1980 = SWTOOLS.swtools.TimeToTime1980(DateTime.UtcNow);
            A.wUInt32(DT1980);

            float Fortschritt;
            bool Fertig;

            System.Diagnostics.Stopwatch Tout = System.Diagnostics.Stopwatch.StartNew();
            bool Timeout;
            do
            {
                SWC.DoAuftrag(A, out Fortschritt, out Fertig);

                MelsaLix.WpfApplication.DoEvents();
                Timeout = Tout.ElapsedMilliseconds > RW_Timeout_ms;
            }
            while (!Fertig && !Timeout);

            SWC.RemoveAuftrag(A.SysId, AuftragsTyp.WriteVerify_Once);

            if (A.Status >= AuftragsStatus.Finished)
            {
                SWTOOLS.swtools.delay(1000);
                Tout = System.Diagnostics.Stopwatch.StartNew();
                // The reference is taken before the read loop starts, so the read's own duration
                // counts toward the allowed difference.
                DT1980 = SWTOOLS.swtools.TimeToTime1980(DateTime.UtcNow);
                do
                {
                    SWC.DoAuftrag(A1, out Fortschritt, out Fertig);

                    System.Threading.Thread.Sleep(1);
                    MelsaLix.WpfApplication.DoEvents();
                    Timeout = Tout.ElapsedMilliseconds > RW_Timeout_ms;
                }
                while (!Fertig && !Timeout);
            }

            Status = A.Status;
            if (Status >= AuftragsStatus.Finished)
            {
                Status = A1.Status;
            }

            if (A.Status >= AuftragsStatus.Finished && A1.Status >= AuftragsStatus.Finished)
            {
                // The difference is computed in Int64, so a device value below the reference
                // cannot wrap. For example, a device value of 1002 against a reference of 1000
                // gives 2 and OK, while 1004 gives 4 and TIMEDIFF.
                if (Math.Abs((Int64)A1.rUInt32(0) - (Int64)DT1980) <= 3)
                {
                    return ResSyncClock.OK;
                }
                else
                {
                    return ResSyncClock.TIMEDIFF;
                }
            }
            else
            {
                return ResSyncClock.RW_ERROR;
            }
        }
    }

}
