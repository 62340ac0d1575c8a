using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DataAccess_Base;
using DataPreparerToolsAndDef;
using HDBreader;
using SWTOOLS;
using TalriTra;
using Data_Preparation;
using DataPrepare.Properties;

namespace DataPrepare
{
    /// <summary>
    /// Bereitet die Rohdaten eines Gerätes (RAW_DATA oder HDB-Dateien) auf das Raster der Tabelle PREP_DATA_000300 auf
    /// und verdichtet eine PREP_DATA-Tabelle in die nächstgrößere.
    /// Regeln nach der Aufbereitungsart (PROCESSING_PREP, die Varianten ohne Zeitprüfung +100 wie ihre Grundart):
    /// Zählerstände/Energien (INTEGRALS_ONLY, MAGNITUDES_ENERGIES): im Rasterpunkt der letzte Wert, Lücken linear
    /// interpoliert, verdichtet der letzte Wert der Periode; Zustände (MAGNITUDES_NO_AGGREGATION, ..1, ..2): im Rasterpunkt
    /// der letzte Wert, Lücken mit dem vorigen Wert gefüllt, verdichtet der Wert am Periodenbeginn; alle übrigen Messgrößen:
    /// im Rasterpunkt der Mittelwert, Lücken mit dem vorigen Wert gefüllt (interpoliert, wenn Interpolate), verdichtet der
    /// Mittelwert. Ein Rohwert gehört zum nächstgelegenen Rasterpunkt; eine Periode der verdichteten Tabellen beginnt an
    /// ihrem Zeitstempel. Nach dem letzten eigenen Wert wird jeder Datenpunkt bis zum neuesten Wert des Gerätes mit
    /// seinem letzten Wert gefüllt. Value_Diff ist die Änderung zum vorigen Wert (verdichtet: die Summe der Änderungen),
    /// Status 0 ein gemessener, 1 ein aufgefüllter Wert.
    /// </summary>
    public class DataPreparer
    {
        public delegate bool OnDataPrepareForSysDPReadyHandler(IFRAKONET_DataAccess DA, uint SysId, uint Interval_Sec, List<DP_Value> Values);

        public event OnCheckCancelHandler OnCheckCancel;
        public event OnErrorHandler OnError;
        public event OnDataPrepareForSysDPReadyHandler OnDataPrepareForSysDPReady;

        /// <summary>
        /// Datenpunkte, die verarbeitet werden (null oder leer: alle)
        /// </summary>
        public SortedList<uint, uint> SysIdFilter;

        /// <summary>
        /// Die mit LoadRawData geladenen Einträge je Sys-ID
        /// </summary>
        public SortedList<uint, List<HDB_Entry>> HDBData = new SortedList<uint, List<HDB_Entry>>();

        private IFRAKONET_DataAccess DA;
        private byte DsId, GrId;

        enum Art { Zähler, Zustand, Messgröße }

        public DataPreparer(IFRAKONET_DataAccess DA, SortedList<uint, uint> SysIdFilter)
        {
            this.DA = DA;
            this.SysIdFilter = SysIdFilter;
        }

        /// <summary>
        /// Ältester Zeitstempel der Rohdaten des Gerätes aus RAW_DATA und den HDB-Dateien; DateTime.MaxValue, wenn keine gefunden wurden.
        /// </summary>
        public Exception Get_Oldest_RAWDATA_TimeStamp(byte DSid, byte GRid, out DateTime FirstTimeStamp)
        {
            DateTime RawTime, HdbTime;
            Exception ExRaw = new RawDataReader(DA).Get_Oldest_RAWDATA_TimeStamp(DSid, GRid, out RawTime);
            Exception ExHdb = new HDB_Reader().Get_Oldest_HDB_TimeStamp(DSid, GRid, out HdbTime);
            FirstTimeStamp = DateTime.MaxValue;
            if (ExRaw == null && RawTime < FirstTimeStamp) FirstTimeStamp = RawTime;
            if (ExHdb == null && HdbTime < FirstTimeStamp) FirstTimeStamp = HdbTime;
            return FirstTimeStamp < DateTime.MaxValue ? null : (ExHdb ?? ExRaw);
        }

        /// <summary>
        /// Lädt die Rohdaten des Gerätes im Bereich Tmin..Tmax in HDBData: aus RAW_DATA, wenn dort welche sind, sonst aus den HDB-Dateien.
        /// </summary>
        public Exception LoadRawData(byte DSid, byte GRid, DateTime Tmin, DateTime Tmax, out RawDataSource Source)
        {
            DsId = DSid;
            GrId = GRid;
            Source = RawDataSource.RAWDB;
            RawDataReader RDR = new RawDataReader(DA);
            Exception Ex = RDR.Read_Entries(DSid, GRid, Tmin, Tmax, SysIdFilter);
            HDBData = RDR.DP_Lists;
            if (Ex != null || HDBData.Count > 0)
                return Ex;

            Source = RawDataSource.HDB;
            HDB_Reader HR = new HDB_Reader();
            HR.OnError += (E, Msg) => OnError != null && OnError(E, Msg);
            Ex = HR.Read_Entries(DSid, GRid, Tmin, Tmax, SysIdFilter);
            HDBData = HR.DP_Lists;
            return Ex;
        }

        private static Art GetArt(short Processing_Prep, out bool Supported)
        {
            Aggregation A = (Aggregation)(Processing_Prep % 100);
            Supported = A >= Aggregation.INTEGRALS_ONLY && A <= Aggregation.SUN_2_VALUES;
            if (A == Aggregation.INTEGRALS_ONLY || A == Aggregation.MAGNITUDES_ENERGIES) return Art.Zähler;
            if (A == Aggregation.MAGNITUDES_NO_AGGREGATION || A == Aggregation.MAGNITUDES_NO_AGGREGATION1 || A == Aggregation.MAGNITUDES_NO_AGGREGATION2) return Art.Zustand;
            return Art.Messgröße;
        }

        private bool SysIdisUsed(uint SysId)
        {
            return SysIdFilter == null || SysIdFilter.Count == 0 || SysIdFilter.ContainsKey(SysId);
        }

        /// <summary>
        /// Legt die geladenen Werte jedes Datenpunktes ab seinem letzten importierten Zeitstempel auf das Raster IntervalSec,
        /// füllt die Lücken nach seiner Aufbereitungsart und übergibt sie mit OnDataPrepareForSysDPReady.
        /// </summary>
        public Exception PrepareAndFillGaps(uint IntervalSec, bool Interpolate)
        {
            SortedList<uint, DP_Description> DPDs;
            Exception Ex = DA.Read_DpDescriptions(DsId, GrId, out DPDs);
            if (Ex != null)
                return Ex;

            // Ende des Blocks: neuester gültiger Wert des Gerätes, auf dem Raster
            uint tEnd = 0;
            foreach (List<HDB_Entry> L in HDBData.Values)
                foreach (HDB_Entry HE in L)
                    if (HE.IsValid && HE.TimeStamp_sec1980 > tEnd) tEnd = HE.TimeStamp_sec1980;
            if (tEnd == 0)
                return new NoValidHDBDataFoundInTimerangeException(Resources.ErrorMsgNoValidHDBDataFound);
            tEnd = DataPreparerTools.GetNearestIntervallOnGrid(tEnd, IntervalSec);

            uint MinValid = swtools.TimeToTime1980(DataPreparerConsts.GetMinValidTimeStamp());
            Exception RetEx = null;
            bool AnyNew = false;
            uint OldestLast = uint.MaxValue;
            // Datenpunkte mit geladenen Werten und solche, die schon Werte haben (deren Lücke bis tEnd gefüllt wird)
            IEnumerable<uint> SysIds = HDBData.Keys.Union(DPDs.Values.Where(D => D.LastTimeStamp_sec >= MinValid).Select(D => D.SysId)).Where(SysIdisUsed).OrderBy(S => S);
            foreach (uint SysId in SysIds.ToList())
            {
                if (OnCheckCancel != null && OnCheckCancel(string.Format(Resources.ProgMsgPrepareData, DateTime.Now, FTools.GetSysIdStr(SysId))))
                    return new DataPreparerCanceledByUserException();

                DP_Description DPD;
                if (!DPDs.TryGetValue(SysId, out DPD))
                {
                    RetEx = new DatapointNotFoundInDPDescriptionTableException(string.Format(Resources.ErrMsgDataPointNotFound, FTools.GetSysIdStr(SysId)));
                    OnError?.Invoke(RetEx, RetEx.Message);
                    continue;
                }
                bool Supported;
                Art art = GetArt(DPD.Processing_Prep, out Supported);
                if (!Supported)
                {
                    Trace.WriteLine(string.Format(Resources.ErrorMsgProcessingTypeNotSupported, DPD.Processing_Prep, FTools.GetSysIdStr(SysId)));
                    continue;
                }

                bool HasLast = DPD.LastTimeStamp_sec >= MinValid;
                uint tLast = HasLast ? DPD.LastTimeStamp_sec : 0;
                if (HasLast && tLast < OldestLast) OldestLast = tLast;

                // neue Rohwerte je Rasterpunkt: Summe, Anzahl, letzter Wert
                SortedList<uint, double[]> Raster = new SortedList<uint, double[]>();
                List<HDB_Entry> Entries;
                if (HDBData.TryGetValue(SysId, out Entries))
                    foreach (HDB_Entry HE in Entries.Where(E => E.IsValid).OrderBy(E => E.TimeStamp_sec1980))
                    {
                        uint t = DataPreparerTools.GetNearestIntervallOnGrid(HE.TimeStamp_sec1980, IntervalSec);
                        if (HasLast && t <= tLast) continue;
                        double[] V;
                        if (!Raster.TryGetValue(t, out V)) Raster.Add(t, V = new double[3]);
                        V[0] += HE.Value; V[1]++; V[2] = HE.Value;
                    }
                if (Raster.Count > 0) AnyNew = true;
                else if (!HasLast || tLast >= tEnd) continue;

                List<DP_Value> Values = new List<DP_Value>();
                uint tPrev = tLast;
                double vPrev = DPD.LastValue;
                bool HasPrev = HasLast;
                uint t0 = HasLast ? tLast + IntervalSec : Raster.Keys[0];
                int Next = 0;
                for (uint t = t0; t <= tEnd; t += IntervalSec)
                {
                    double v;
                    short Status = 0;
                    while (Next < Raster.Count && Raster.Keys[Next] < t) Next++;
                    if (Next < Raster.Count && Raster.Keys[Next] == t)
                    {
                        double[] V = Raster.Values[Next];
                        v = art == Art.Messgröße ? V[0] / V[1] : V[2];
                    }
                    else
                    {
                        Status = 1;
                        v = vPrev;
                        bool Linear = art == Art.Zähler || (art == Art.Messgröße && Interpolate);
                        if (Linear && Next < Raster.Count)
                        {
                            double vNext = art == Art.Messgröße ? Raster.Values[Next][0] / Raster.Values[Next][1] : Raster.Values[Next][2];
                            v = vPrev + (vNext - vPrev) * (t - tPrev) / (Raster.Keys[Next] - tPrev);
                        }
                    }
                    Values.Add(new DP_Value() { SysId = SysId, TimeStamp_sec = t, Value = v, Value_HDB = v, Value_Diff = HasPrev ? v - vPrev : 0, Status = Status });
                    tPrev = t;
                    vPrev = v;
                    HasPrev = true;
                }

                if (Values.Count > 0 && OnDataPrepareForSysDPReady != null && !OnDataPrepareForSysDPReady(DA, SysId, IntervalSec, Values))
                    return new ApplicationException(string.Format(Resources.ErrorMsgPrepareTimeStamps, FTools.GetSysIdStr(SysId), Values.First().TimeStamp, Values.Last().TimeStamp));
            }

            if (!AnyNew)
                return new NoValidHDBDataFoundInTimerangeException(string.Format(Resources.ErrorMsgNoValidHDBDataFoundAfterTimeStamp,
                    OldestLast == uint.MaxValue ? "-" : swtools.Time1980ToTime(OldestLast).ToString()));
            return RetEx;
        }

        /// <summary>
        /// Verdichtet die Werte der Tabelle PREP_DATA_[SourceInterv] in die Tabelle PREP_DATA_[DestInterv], je Datenpunkt ab seinem
        /// letzten Wert in der Zieltabelle (dessen Periode neu berechnet wird).
        /// </summary>
        public Exception FillTable(uint SourceInterv, uint DestInterv, SortedList<uint, uint> SysIdFilter)
        {
            this.SysIdFilter = SysIdFilter;
            SortedList<uint, DP_Description> DPDs;
            Exception Ex = DA.Read_DpDescriptions(0, 0, out DPDs);
            if (Ex != null)
                return Ex;
            DBInterval Source = (DBInterval)(int)SourceInterv, Dest = (DBInterval)(int)DestInterv;

            foreach (DP_Description DPD in DPDs.Values)
            {
                if (!SysIdisUsed(DPD.SysId))
                    continue;
                if (OnCheckCancel != null && OnCheckCancel(string.Format(Resources.ProgMsgÜbertrageTabellen, DateTime.Now, FTools.GetSysIdStr(DPD.SysId), DestInterv)))
                    return new DataPreparerCanceledByUserException();
                bool Supported;
                Art art = GetArt(DPD.Processing_Prep, out Supported);
                DP_Value Last, First;
                if (!Supported || DA.Get_Last_DPValue(DPD.SysId, Source, out Last) != null)
                {
                    Trace.WriteLine(string.Format(Resources._0_Es_sind_noch_keine_Daten_für_1_in_PREP_DATA_2_vorhanden_Datenpunkt_wird_ignoriert, DateTime.Now, FTools.GetSysIdStr(DPD.SysId), SourceInterv));
                    continue;
                }
                DateTime Tmin;
                if (DA.Get_Last_DPValue(DPD.SysId, Dest, out First) == null)
                    Tmin = First.TimeStamp;
                else if ((Ex = DA.Get_First_DPValue(DPD.SysId, Source, out First)) == null)
                    Tmin = swtools.Time1980ToTime(DataPreparerTools.GetRastIntervalBefore(First.TimeStamp_sec, DestInterv));
                else
                    return Ex;

                List<DP_Value> Values;
                Ex = DA.Read_DpValues(DPD.SysId, Source, Tmin, Last.TimeStamp, out Values);
                if (Ex != null)
                    return Ex;

                List<DP_Value> Result = Values.GroupBy(V => DataPreparerTools.GetRastIntervalBefore(V.TimeStamp_sec, DestInterv)).Select(G =>
                {
                    double v = art == Art.Zähler ? G.Last().Value : art == Art.Zustand ? G.First().Value : G.Average(V => V.Value);
                    return new DP_Value() { SysId = DPD.SysId, TimeStamp_sec = G.Key, Value = v, Value_HDB = v, Value_Diff = G.Sum(V => V.Value_Diff), Status = G.Max(V => V.Status) };
                }).ToList();

                Ex = DA.Write_DpValues(Dest, Result, DBImportMode.Insert_or_UpdateWhenExists);
                if (Ex != null)
                    return Ex;
            }
            return null;
        }
    }
}
