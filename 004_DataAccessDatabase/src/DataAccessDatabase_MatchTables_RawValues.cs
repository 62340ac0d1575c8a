/*
 * Reconciles the three description tables in the preparation database (data collectors, devices,
 * data points) with lists supplied by the caller, and reads or deletes raw values in RAW_DATA over
 * a separate connection. Match_Tables first reads the current rows, then opens one transaction on
 * dbCONPREP. Unless DeleteNothing is set, it flags each table with status 1, writes every caller
 * entry with Status 0, and finally deletes the rows still at status 1. Depending on the delete
 * mode, it also removes their stored values in every interval table. The raw-value helpers accept
 * an optional transaction: when none is passed, they open, commit or roll back their own on
 * dbCONRAW. A prepare helper builds reusable insert and update commands that share one
 * caller-supplied transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

using TalriTra;
using DataPreparerToolsAndDef;
using DataAccess_Base;
using HDBreader;

namespace DataAccess_Database
{
    public partial class DataAccessDatabase : IFRAKONET_DataAccess
    {
        #region Hilfsmethoden

        /// <summary>
        /// Deletes every row whose status column equals 1 in one of the three description tables.
        /// Errors are returned as the result rather than thrown, and null means success.
        /// </summary>
        private Exception Delete_Entrys_With_Status_1_in_Description(string TableName, IDbTransaction dbTA = null)
        {
            // Remembered before dbTA is replaced below, so that only a transaction opened here is
            // committed or rolled back here; a transaction passed in by the caller is left for the
            // caller to finish.
            bool hDBTAIsNull = (dbTA == null);
            string Statusspaltenname = string.Empty;
            // The table name is matched against a fixed list, because each table names its status
            // column differently and the name is concatenated straight into the SQL. Any other
            // name returns a TableNotExistsException without touching the database.
            if (TableName == "PREP_DP_DESCRIPTION") Statusspaltenname = "STATUS";
            else if (TableName == "PREP_DS_DESCRIPTION") Statusspaltenname = "DS_STATUS";
            else if (TableName == "PREP_GR_DESCRIPTION") Statusspaltenname = "GR_STATUS";
            else return new TableNotExistsException(string.Format(Properties.Resources.ErrTableNotExists, TableName));
            try
            {
                // This transaction is opened on dbCONPREP, so a caller-supplied dbTA must belong
                // to that same connection.
                if (dbTA == null) dbTA = dbCONPREP.BeginTransaction();
                string SQL = "DELETE FROM " + TableName + " WHERE " + Statusspaltenname + " = 1;";
                IDbCommand dbCommand = DBF.Create_DbCommand(SQL, dbCONPREP, dbTA);
                dbCommand.ExecuteNonQuery();
                // Commit happens only for the locally opened transaction; inside Match_Tables the
                // deletion stays pending until that method's own commit.
                if (hDBTAIsNull) dbTA.Commit();
                return null;
            }
            catch (Exception e)
            {
                // The rollback may itself fail, for example when the transaction was never opened,
                // so its exception is swallowed and the original error is returned instead.
                if (hDBTAIsNull) { try { dbTA.Rollback(); } catch { } }
                return e;
            }
        }

        /// <summary>
        /// Loads every data point description whose STATUS equals the given value, keyed by SysId.
        /// Columns are read by position, so the column order of PREP_DP_DESCRIPTION must match the
        /// indexes below. On any error, including a duplicate SysId rejected by SortedList.Add, the
        /// out list is set to null and the exception is returned.
        /// </summary>
        private Exception Read_DpDescriptions_With_Status_X(UInt16 Status, out SortedList<uint, DP_Description> DpDescriptions, IDbTransaction dbTA)
        {
            // Assigned before the try because an out parameter must be set on every path. An empty
            // list with a null result means no row had that status.
            DpDescriptions = new SortedList<uint, DP_Description>();
            try
            {
                string SQL = "SELECT * FROM PREP_DP_DESCRIPTION WHERE STATUS=@Status";
                IDbCommand dbCommand = DBF.Create_DbCommand(SQL, dbCONPREP, dbTA);
                dbCommand.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt, Status));
                
                // The reader is disposed by the using block even when a cast or GetString throws,
                // so the command can be reused on the same transaction afterwards.
                using (DbDataReader dbReader = (DbDataReader)dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        DP_Description DpListEntry = new DP_Description();

                        DpListEntry.SysId = (uint)dbReader.GetInt32(0);
                        // Reading the smallint as Int16, then reinterpreting it as ushort, keeps
                        // the full unsigned range: a stored -1 becomes 65535 instead of wrapping
                        // to a huge uint.
                        DpListEntry.DsId = (uint)(ushort)dbReader.GetInt16(1);
                        DpListEntry.GrId = (uint)(ushort)dbReader.GetInt16(2);
                        // Column 3 is read as Int32 but narrowed to ushort, so only its lower 16
                        // bits reach DpId.
                        DpListEntry.DpId = (uint)(ushort)dbReader.GetInt32(3);
                        DpListEntry.DP_Name = dbReader.GetString(4).Trim();
                        DpListEntry.Read_Name = dbReader.GetString(5).Trim();
                        DpListEntry.UserDefined_Name = dbReader.GetString(6).Trim();
                        DpListEntry.Field = dbReader.GetString(7).Trim();
                        DpListEntry.Medium = dbReader.GetString(8).Trim();
                        DpListEntry.Location = dbReader.GetString(9).Trim();
                        DpListEntry.Comment = dbReader.GetString(10).Trim();
                        DpListEntry.Unit = dbReader.GetString(11).Trim();
                        DpListEntry.Processing = dbReader.GetInt16(12);
                        DpListEntry.Processing_Prep = dbReader.GetInt16(13);
                        DpListEntry.DpType = dbReader.GetInt16(14);
                        DpListEntry.Native_Interval_sec = (uint)dbReader.GetInt32(15);
                        DpListEntry.FirstTimeStamp = dbReader.GetDateTime(16);
                        DpListEntry.LastTimeStamp = dbReader.GetDateTime(17);
                        DpListEntry.LastValue = dbReader.GetDouble(18);
                        DpListEntry.LastValueDiff = dbReader.GetDouble(19);
                        DpListEntry.LastStatus = dbReader.GetInt16(20);
                        DpListEntry.LastValidTimeStamp = dbReader.GetDateTime(21);
                        DpListEntry.ValueOffset = dbReader.GetDouble(22);
                        // Column 23 is the only nullable column handled; a NULL there becomes a
                        // null HasHistoryInDB, while a NULL in any other column makes the typed
                        // getter throw and ends the whole read with an error.
                        DpListEntry.HasHistoryInDB = dbReader.IsDBNull(23) ? (Int16?)null : dbReader.GetInt16(23);
                        DpListEntry.Status = dbReader.GetInt16(24);

                        // Datenpunkt in Liste übernehmen
                        DpDescriptions.Add(DpListEntry.SysId, DpListEntry);
                    }
                }
                // A null return signals success; the filled list is already in the out parameter.
                return null;
            }
            catch (Exception e)
            {
                // The list is discarded on failure, so callers must check the returned exception
                // before touching the out value.
                DpDescriptions = null;
                return e;
            }
        }

        /// <summary>
        /// Loads every device description whose GR_STATUS equals the given value. The key is GrId +
        /// DsId * 256, the same key Match_Tables uses for the caller's device list. For example, DS
        /// 3 with GR 5 gives 5 + 768 = 773. Errors null the list and are returned.
        /// </summary>
        public Exception Read_GrDescriptions_With_Status_X(UInt16 Status, out SortedList<uint, GR_Description> GrDescriptions, IDbTransaction dbTA)
        {
            GrDescriptions = new SortedList<uint, GR_Description>();
            try
            {
                string SQL = "SELECT * FROM PREP_GR_DESCRIPTION WHERE GR_STATUS=@Status";
                IDbCommand dbCommand = DBF.Create_DbCommand(SQL, dbCONPREP, dbTA);
                dbCommand.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt, Status));

                using (DbDataReader dbReader = (DbDataReader)dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        GR_Description GrListEntry = new GR_Description();

                        // As in the data point reader, the smallints pass through ushort so that
                        // negative stored values map into the 0–65535 range.
                        GrListEntry.DsId = (uint)(ushort)dbReader.GetInt16(0);
                        GrListEntry.GrId = (uint)(ushort)dbReader.GetInt16(1);
                        GrListEntry.Name = dbReader.GetString(2).Trim();
                        GrListEntry.TypeNo = (ushort)dbReader.GetInt16(3);
                        GrListEntry.Field = dbReader.GetString(4).Trim();
                        GrListEntry.Location = dbReader.GetString(5).Trim();
                        GrListEntry.Description = dbReader.GetString(6).Trim();
                        // Column 7 is not read; the status is taken from column 8.
                        GrListEntry.Status = dbReader.GetInt16(8);

                        // Gerät mit Key in die Liste schreiben
                        GrDescriptions.Add(GrListEntry.GrId + GrListEntry.DsId * 256, GrListEntry);
                    }
                }
                // Success is signalled by null; a duplicate composite key would already have
                // thrown from Add and ended up in the catch block.
                return null;
            }
            catch (Exception e)
            {
                GrDescriptions = null;
                return e;
            }
        }

        /// <summary>
        /// Loads every data collector description whose DS_STATUS equals the given value, keyed by
        /// DsId alone. As with the other readers, columns are positional, and any error nulls the
        /// list and is returned.
        /// </summary>
        private Exception Read_DsDescriptions_With_Status_X(UInt16 Status, out SortedList<uint, DS_Description> DsDescriptions, IDbTransaction dbTA)
        {
            DsDescriptions = new SortedList<uint, DS_Description>();
            try
            {
                string SQL = "SELECT * FROM PREP_DS_DESCRIPTION WHERE DS_STATUS=@Status";
                IDbCommand dbCommand = DBF.Create_DbCommand(SQL, dbCONPREP, dbTA);
                dbCommand.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt, Status));

                using (DbDataReader dbReader = (DbDataReader)dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        DS_Description DsListEntry = new DS_Description();

                        // DsId comes from column 0 as a smallint, widened through ushort like the
                        // other identifiers.
                        DsListEntry.DsId = (uint)(ushort)dbReader.GetInt16(0);
                        DsListEntry.Name = dbReader.GetString(1).Trim();
                        DsListEntry.TypeNo = dbReader.GetInt16(2);
                        DsListEntry.Description = dbReader.GetString(3).Trim();
                        DsListEntry.Status = dbReader.GetInt16(4);

                        // Datensammler in Liste schreiben
                        DsDescriptions.Add(DsListEntry.DsId, DsListEntry);
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                DsDescriptions = null;
                return e;
            }
        }

        #endregion

        #region Öffentliche Methoden

        /// <summary>
        /// Brings the three description tables in line with the given collector, device and data
        /// point lists, all inside one transaction on dbCONPREP. Errors are returned, not thrown,
        /// and the finally block commits only when the stored error is null. With DeleteNothing the
        /// tables are only inserted into or updated. Otherwise rows missing from the lists are
        /// deleted, collectors before devices before data points. DpValueDeleteMode then decides
        /// how far their stored values are deleted as well.
        /// </summary>
        public Exception Match_Tables(SortedList<uint, DP_Description> DPsFromDV, SortedList<uint, DS_Description> DSsFromDV, SortedList<uint, GR_Description> GRsFromDV, DPValues_Delete_Mode DpValueDeleteMode, bool UpdateNamesAndUnits, bool DeleteNothing)
        {
            // These hold the rows as they were before the transaction starts, and are used only to
            // choose between update and insert. They are later reused for the status-1 rows that
            // will be deleted.
            SortedList<uint, DP_Description> DPsFromDB;
            SortedList<uint, GR_Description> GRsFromDB;
            SortedList<uint, DS_Description> DSsFromDB;

            // Liste der Datenpunkte lesen
            Exception Exc = Read_DpDescriptions(0,0, out DPsFromDB);
            // Each read happens outside the transaction, so an early failure here returns before
            // any transaction exists and the finally block is not reached.
            if (Exc!=null) return Exc;
            // Liste der Geräte lesen
            Exc = Read_GrDescriptions(0, 0, out GRsFromDB);
            if (Exc != null) return Exc;
            // Liste der Datensammler lesen
            Exc = Read_DsDescriptions(0, out DSsFromDB);
            if (Exc != null) return Exc;
            
            // In transaktion alle Datenbanken abgleichen
            IDbTransaction dbTA = null;
            // Every exit from this try goes through finally, which looks at Exc. Each early return
            // therefore stores its error in Exc first, which is what makes finally roll back.
            try
            {
                // The transaction is opened on dbCONPREP; the raw-value connection dbCONRAW is not
                // part of it.
                dbTA = dbCONPREP.BeginTransaction();

                // Status-Flankendetektion: für alle Datenbankeinträge zurücksetzen
                if (!DeleteNothing)
                {
                    // The collector table is flagged with status 1. The written collectors below
                    // are given Status 0, so rows still flagged at the end are the candidates for
                    // deletion. This step is skipped with DeleteNothing.
                    Exc = Update_Status_in_Description("PREP_DS_DESCRIPTION", 1, dbTA);
                    if (Exc != null) return Exc;
                }

                // Datensammler zum Abgleich bearbeiten
                foreach (DS_Description DSfromDV in DSsFromDV.Values)
                {
                    // Gefundene Datensammler als aktiv markieren
                    DSfromDV.Status = 0;

                    // Existence is decided by DsId against the snapshot taken before the
                    // transaction, so a collector that is new in the caller's list is inserted
                    // rather than updated.
                    if (DSsFromDB.ContainsKey(DSfromDV.DsId))
                    {
                        // Datensammler mit Datenvisionbeschreibung aktualisieren
                        Exc = Write_DsDescription(DSfromDV, DBImportMode.Update_Only, dbTA);
                    }
                    else
                    {
                        // Neuen Datensammler einfügen
                        Exc = Write_DsDescription(DSfromDV, DBImportMode.Insert_Only, dbTA);
                        // New collectors are only reported through Trace; the insert result is
                        // checked right after.
                        Trace.WriteLine(string.Format("Neuer Datensammler gefunden: DS{0:d2}, {1}", DSfromDV.DsId, DSfromDV.Name));
                    }

                    // Fehler?
                    if (Exc != null) 
                        break;
                }
                // The loop stops at the first failed write, and this return hands the error to
                // finally, which rolls back everything done so far.
                if (Exc != null) return Exc;

                // Status-Flankendetektion: für alle Datenbankeinträge zurücksetzen
                if (!DeleteNothing)
                {
                    Exc = Update_Status_in_Description("PREP_GR_DESCRIPTION", 1, dbTA);
                    if (Exc != null) return Exc;
                }

                // Geräte zum Abgleich bearbeiten
                foreach (GR_Description GRfromDV in GRsFromDV.Values)
                {
                    // Gefundenes Geräte als aktiv markieren                    
                    GRfromDV.Status = 0;

                    // The same composite key as in Read_GrDescriptions_With_Status_X is built
                    // here. For example, DS 1 with GR 2 looks up key 2 + 256 = 258.
                    if (GRsFromDB.ContainsKey(GRfromDV.GrId + GRfromDV.DsId * 256))
                    {
                        // Gerät in DataVision gefunden => Bedeutung in der Datenbank aktualisieren
                        Exc = Write_GrDescription(GRfromDV,DBImportMode.Update_Only,dbTA);                        
                    }
                    else
                    {
                        // Neues Gerät einfügen
                        Exc = Write_GrDescription(GRfromDV,DBImportMode.Insert_Only,dbTA);
                        Trace.WriteLine(string.Format("Neues Gerät gefunden: DS{0:d2} GR{1:d2}, {2}", GRfromDV.DsId, GRfromDV.GrId, GRfromDV.Name));
                    }

                    // Fehler?
                    if (Exc != null) 
                        break;
                }
                if (Exc != null) return Exc;

                // Status-Flankendetektion: für alle Datenbankeinträge zurücksetzen
                if (!DeleteNothing)
                {
                    Exc = Update_Status_in_Description("PREP_DP_DESCRIPTION", 1, dbTA);
                    if (Exc != null) return Exc;
                }

                // Datenpunkte zum Abgleich bearbeiten
                DP_ProcessingExceptions processingExceptions = new DP_ProcessingExceptions();
                // Data points are handled last so that the caller's device list (GRsFromDV) is
                // available for the processing override lookup.
                foreach (DP_Description DPfromDV in DPsFromDV.Values)
                {
                    // The key has the same form used for the device lists, so the data point's
                    // device can be found in GRsFromDV. The lookup is skipped when that device is
                    // absent from the list.
                    uint GrKey = DPfromDV.GrId + DPfromDV.DsId * 256; // SysId des zugehörigen Geräts

                    // ProcessingPrep durch Ausnahmewert aktualisieren, wenn vorhanden
                    if (GRsFromDV.ContainsKey(GrKey))
                    {
                        // The key is built again from the data point here; it has the same value
                        // as GrKey.
                        GR_Description Gerät = GRsFromDV[DPfromDV.GrId + DPfromDV.DsId * 256];
                        // The override depends on both the data point's SysId and its device's
                        // TypeNo. Only a positive result replaces Processing_Prep; zero or a
                        // negative value keeps the caller's value.
                        int newProcessingPrep = processingExceptions.Get_Processing_Prep(DPfromDV.SysId, Gerät.TypeNo);
                        
                        // Hat für den Datenpunkt eine Ausnahmebehandlung definiert?
                        if (newProcessingPrep > 0)
                            DPfromDV.Processing_Prep = (short)newProcessingPrep;
                    }

                    // Gefundene Datenpunkte als aktiv markieren                    
                    DPfromDV.Status = 0;

                    // A known data point is not written from the caller's object directly. Its
                    // stored record is merged first, so fields the caller does not supply, such as
                    // timestamps and last values, survive the update.
                    if (DPsFromDB.ContainsKey(DPfromDV.SysId))
                    {
                        // Zusammenfügen
                        DP_Description DPfromDB = DPsFromDB[DPfromDV.SysId];
                        // The merge copies into DPfromDB, and that stored record is what gets
                        // written.
                        Adopt_DpDescriptionParams(DPfromDV, DPfromDB, UpdateNamesAndUnits);
                        
                        // Datenpunkt in Datenvision gefunden => Bedeutung in der Datenbank aktualisieren
                        Exc = Write_DpDescription(DPfromDB, DBImportMode.Update_Only, dbTA);
                    }
                    else
                    {
                        // Neuen Datenpunkt einfügen
                        Exc = Write_DpDescription(DPfromDV, DBImportMode.Insert_Only, dbTA);
                        Trace.WriteLine(string.Format("Neuer Datenpunkt gefunden: DS{0:d2} GR{1:d2} DP{2:d5}, {3}", DPfromDV.DsId, DPfromDV.GrId, DPfromDV.DpId, DPfromDV.DP_Name));
                    }

                    // Fehler?
                    if (Exc != null) 
                        break;
                }
                if (Exc != null) return Exc;

                // Returns null here, so finally commits the inserts and updates; no status reset
                // took place, so no rows are deleted.
                if (DeleteNothing) return Exc;  // in diesem Fall löschen, wir nichts!

                // zu löschende Datensammler finden
                Exc = Read_DsDescriptions_With_Status_X(1, out DSsFromDB, dbTA);
                // The status-1 collectors are read inside the same transaction, so they reflect
                // the flags set and cleared above.
                if (Exc != null) return Exc;
                // With nothing left at status 1, neither the delete nor the value cleanup runs for
                // collectors.
                if (DSsFromDB.Count > 0)
                {
                    Trace.WriteLine("Folgende Datensammler werden gelöscht:");
                    foreach (DS_Description DSfromDB in DSsFromDB.Values)
                    {
                        Trace.WriteLine(string.Format("  DS{0:d2}: {1}", DSfromDB.DsId, DSfromDB.Name));
                    }

                    // die alten Datensammler, die nicht in den neuen enthalten sind, löschen (erst danach kommen die kaskadierten Löschoperationen)
                    Exc = Delete_Entrys_With_Status_1_in_Description("PREP_DS_DESCRIPTION", dbTA);
                    // Collectors are deleted before devices and data points, as the original
                    // comment notes. The names and IDs were captured in DSsFromDB beforehand, so
                    // the value cleanup below can still use them.
                    if (Exc != null) return Exc;

                    // den Daten der nicht mehr vorhandenen Datensammler löschen
                    if ((int)DpValueDeleteMode >= (int)DPValues_Delete_Mode.DeleteWhen_DSisDeleted)
                    {
                        // The mode is compared by its enum position: this threshold and every
                        // higher mode delete values of removed collectors.
                        foreach (DS_Description Ds in DSsFromDB.Values)
                        {
                            // Values are kept per interval table, so every DBInterval except IntervUndefined
                            // is cleared. DpId 0 and GrId 0 widen the deletion to the whole
                            // collector.
                            foreach (DBInterval Interval in Enum.GetValues(typeof(DBInterval)))
                            {
                                if (Interval == DBInterval.IntervUndefined) continue;
                                Exc = Delete_DP_Values(Ds.DsId, 0, 0, Interval, dbTA);
                                if (Exc != null) return Exc;
                            }
                        }
                    }
                }

                // zu löschende Geräte finden
                Exc = Read_GrDescriptions_With_Status_X(1, out GRsFromDB, dbTA);
                // Devices still at status 1 are read after the collector deletion, within the same
                // transaction.
                if (Exc != null) return Exc;
                // Each device still flagged is listed in the trace before its row is removed.
                if (GRsFromDB.Count > 0)
                {
                    Trace.WriteLine("Folgende Geräte werden gelöscht:");
                    foreach (GR_Description GRfromDB in GRsFromDB.Values)
                    {
                        Trace.WriteLine(string.Format("  DS{0:d2} GR{1:d2}: {2}", GRfromDB.DsId, GRfromDB.GrId, GRfromDB.Name));
                    }

                    // die alten Geräte, die nicht in den neuen enthalten sind, löschen (erst danach kommen die kaskadierten Löschoperationen)
                    Exc = Delete_Entrys_With_Status_1_in_Description("PREP_GR_DESCRIPTION", dbTA);
                    // Device rows are removed only after they were traced and kept in GRsFromDB
                    // for the value cleanup.
                    if (Exc != null) return Exc;

                    // den Daten der nicht mehr vorhandenen Geräte löschen?
                    if ((int)DpValueDeleteMode >= (int)DPValues_Delete_Mode.DeleteWhen_DSorGRisDeleted)
                    {
                        // This runs only when the mode is at or above the device threshold; a mode
                        // that only covers collectors skips it.
                        foreach (GR_Description Gr in GRsFromDB.Values)
                        {
                            foreach (DBInterval Interval in Enum.GetValues(typeof(DBInterval)))
                            {
                                if (Interval == DBInterval.IntervUndefined) continue;
                                // DpId 0 widens the deletion to every data point of this device,
                                // in each interval table except IntervUndefined.
                                Exc = Delete_DP_Values(Gr.DsId, Gr.GrId, 0, Interval, dbTA);
                                if (Exc != null) return Exc;
                            }
                        }
                    }
                }

                // zu löschende Datenpunkte finden
                Exc = Read_DpDescriptions_With_Status_X(1, out DPsFromDB, dbTA);
                // Remaining status-1 data points are read last, after collectors and devices were
                // handled.
                if (Exc != null) return Exc;
                if (DPsFromDB.Count > 0)
                {
                    Trace.WriteLine("Folgende Datenpunkte werden gelöscht:");
                    foreach (DP_Description DPfromDB in DPsFromDB.Values)
                    {
                        Trace.WriteLine(string.Format("  DS{0:d2} GR{1:d2} DP{2:d5}: {3}", DPfromDB.DsId, DPfromDB.GrId, DPfromDB.DpId, DPfromDB.DP_Name));
                    }

                    // die alten Datenpunkte, die nicht in den neuen enthalten sind, löschen (erst danach kommen die kaskadierten Löschoperationen)
                    Exc = Delete_Entrys_With_Status_1_in_Description("PREP_DP_DESCRIPTION", dbTA);
                    // An error from the deletion is returned at once, and finally rolls back the
                    // whole reconciliation.
                    if (Exc != null) return Exc;

                    // den Daten der nicht mehr vorhandenen Datenpunkte löschen?
                    if ((int)DpValueDeleteMode >= (int)DPValues_Delete_Mode.DeleteWhen_DSorGRorDPisDeleted)
                    {
                        // Only the highest of the three thresholds deletes values per individual
                        // data point.
                        foreach (DP_Description Dp in DPsFromDB.Values)
                        {
                            foreach (DBInterval Interval in Enum.GetValues(typeof(DBInterval)))
                            {
                                if (Interval == DBInterval.IntervUndefined) continue;
                                // With all three IDs given, each call is limited to a single data
                                // point in one interval table.
                                Exc = Delete_DP_Values(Dp.DsId, Dp.GrId, Dp.DpId, Interval, dbTA);
                                if (Exc != null) return Exc;
                            }
                        }
                    }
                }

                // Reaching here means every step succeeded, so Exc is null and finally commits.
                return Exc;
            }
            catch (Exception e)
            {
                // E.g. the transaction could not be opened: the error is returned.
                Exc = e;
                // Stored in Exc before returning so that finally sees the failure and rolls back.
                // When BeginTransaction itself threw, dbTA is still null and the guarded rollback
                // absorbs that.
                return Exc;
            }
            finally
            {
                // Alles ok?
                if (Exc == null)
                {
                    // Commit runs only when no step reported an error, so the whole reconciliation
                    // is kept or dropped as one unit.
                    dbTA.Commit();
                }
                else
                {
                    // The rollback can fail if the transaction has already ended, so its exception
                    // is ignored and the original error is what the caller receives.
                    try { dbTA.Rollback(); } catch { } // Transaktion kann abgelaufen sein
                }
            }
        }

        /// <summary>
        /// Copies the caller-supplied descriptive fields onto the stored record, which is modified
        /// in place. Identifiers, timestamps, last values, offset, history flag and status are not
        /// touched, so they keep their stored values.
        /// </summary>
        private void Adopt_DpDescriptionParams(DP_Description DpDV, DP_Description dpDB, bool UpdateNamesAndUnits)
        {
            // DP_Name is always taken over, even when UpdateNamesAndUnits is false or the new name
            // is empty.
            dpDB.DP_Name = DpDV.DP_Name;
            // Read_Name and Unit change only when the flag is set and the new value is not blank
            // after trimming. For example, a Unit of "   " keeps the stored unit.
            if (UpdateNamesAndUnits)
            {
                if (DpDV.Read_Name.Trim() != string.Empty) dpDB.Read_Name = DpDV.Read_Name;
                if (DpDV.Unit.Trim() != string.Empty) dpDB.Unit = DpDV.Unit;
            }
            // These fields are overwritten unconditionally, so an empty value from the caller
            // clears the stored one.
            dpDB.UserDefined_Name = DpDV.UserDefined_Name;
            dpDB.Field = DpDV.Field;
            dpDB.Medium = DpDV.Medium;
            dpDB.Location = DpDV.Location;
            dpDB.Comment = DpDV.Comment;
            dpDB.Processing = DpDV.Processing;
            dpDB.Processing_Prep = DpDV.Processing_Prep;
            dpDB.DpType = DpDV.DpType;
        }

        #region Alt-Code (wird wer noch brauchen!)

        /// <summary>
        /// Deletes the RAW_DATA rows of one SysId from Tmin onward, Tmin included, on dbCONRAW. It
        /// uses the caller's transaction when one is given and its own otherwise.
        /// </summary>
        private Exception Delete_DpRawValues(UInt32 SysId, DateTime Tmin, IDbTransaction dbTA = null)
        {
            // As in the other helpers, this flag limits commit and rollback to a transaction
            // opened here.
            bool hDBTAIsNull = (dbTA == null);
            string TableName = "RAW_DATA";
            try
            {
                // The transaction belongs to dbCONRAW, so a caller-supplied dbTA must come from
                // the raw-value connection.
                if (dbTA == null) dbTA = dbCONRAW.BeginTransaction();
                string SQL = "DELETE FROM " + TableName + " WHERE SYS_ID=@SysId AND VALUE_TIMESTAMP>=@Tmin";
                IDbCommand dbCommand = DBF.Create_DbCommand(SQL, dbCONRAW, dbTA);
                dbCommand.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, SysId));
                dbCommand.Parameters.Add(DBF.Create_DbParameter("@Tmin", SqlDbType.DateTime, Tmin));
                dbCommand.ExecuteNonQuery();
                // With a caller-supplied transaction, nothing is committed here; the caller's
                // commit or rollback decides the outcome.
                if (hDBTAIsNull) dbTA.Commit();
                return null;
            }
            catch (Exception e)
            {
                if (hDBTAIsNull) { try { dbTA.Rollback(); } catch { } }
                return e;
            }
        }

        /// <summary>
        /// Public entry point: opens its own transaction and passes it down. The private overload
        /// therefore never commits, and this method commits or rolls back based on the returned
        /// error.
        /// </summary>
        public Exception Delete_DpRawValues(UInt32 SysId, DateTime Tmin)
        {
            IDbTransaction dbTA;
            try
            {
                // A failure to open the transaction is returned before anything is deleted.
                dbTA = dbCONRAW.BeginTransaction();
            }
            catch (Exception e)
            {
                return e;
            }
            Exception Exc = null;
            // The transaction passed here keeps hDBTAIsNull false in the private overload, leaving
            // commit and rollback to the code below.
            Exc = Delete_DpRawValues(SysId, Tmin, dbTA);
            if (Exc == null)
                dbTA.Commit();
            else
            {
                try { dbTA.Rollback(); }
                catch { }
            }
            return Exc;
        }

        /// <summary>
        /// Rohdaten eines Gerätes löschen
        /// </summary>
        private Exception Delete_DpRawValues(UInt16 DsId, UInt16 GrId, DateTime Tmin, IDbTransaction dbTA = null)
        {
            // A Tmin earlier than the fixed floor in the code is raised to that floor. A caller
            // passing DateTime.MinValue therefore deletes everything from the floor onward.
            if (Tmin < new DateTime(1980, 1, 1)) Tmin = new DateTime(1980, 1, 1);
            bool hDBTAIsNull = (dbTA == null);
            string tableName = "RAW_DATA";
            try
            {
                if (dbTA == null) dbTA = dbCONRAW.BeginTransaction();

                // The range covers all data points of this one device. The byte casts drop
                // anything above 255.
                UInt32 SysIdMin = FTools.SetSysId((byte)DsId, (byte)GrId, (UInt16)0);
                // DpId 65535 is the upper end, so the pair from DpId 0 to 65535, as built by
                // FTools.SetSysId, spans every data point of this device.
                UInt32 SysIdMax = FTools.SetSysId((byte)DsId, (byte)GrId, (UInt16)65535);
                // BETWEEN includes both ends, so DpIds 0 and 65535 are deleted too.
                string SQL = "DELETE FROM " + tableName + " WHERE SYS_ID BETWEEN @SysIdMin AND @SysIdMax AND VALUE_TIMESTAMP >= @TimeStamp ";
                IDbCommand dbCommand = DBF.Create_DbCommand(SQL, dbCONRAW, dbTA);
                dbCommand.Parameters.Add(DBF.Create_DbParameter("@SysIdMin", SqlDbType.Int, SysIdMin));
                dbCommand.Parameters.Add(DBF.Create_DbParameter("@SysIdMax", SqlDbType.Int, SysIdMax));
                dbCommand.Parameters.Add(DBF.Create_DbParameter("@TimeStamp", SqlDbType.DateTime, Tmin));
                dbCommand.ExecuteNonQuery();

                if (hDBTAIsNull) dbTA.Commit();
                return null;
            }
            catch (Exception e)
            {
                if (hDBTAIsNull) { try { dbTA.Rollback(); } catch { } }
                return e;
            }
        }

        /// <summary>
        /// Reads raw values within [Tmin, Tmax], both ends included, at one of four scopes chosen
        /// by which IDs are zero. The scopes are a single data point, a whole device, a whole
        /// collector, or every row. It returns an empty list when nothing matches and the exception
        /// on failure.
        /// </summary>
        private Exception Read_DpRawValues(UInt32 DsId, UInt32 GrId, UInt32 DpId, DateTime Tmin, DateTime Tmax, out List<HDB_Entry> RawValues, IDbTransaction dbTA = null)
        {
            // The same lower clamp as in the delete helper applies; Tmax is used unchanged.
            if (Tmin < new DateTime(1980, 1, 1)) Tmin = new DateTime(1980, 1, 1);
            bool hDBTAIsNull = (dbTA == null);
            RawValues = new List<HDB_Entry>();
            string TableName = "RAW_DATA";
            try
            {
                if (dbTA == null) dbTA = dbCONRAW.BeginTransaction();
                string SQL;
                IDbCommand dbCommand;
                // DsId 0 skips all ID filtering: GrId and DpId are then ignored, and every row in
                // the time window is returned.
                if (DsId != 0)
                {
                    if (GrId != 0)
                    {
                        if (DpId != 0)
                        {
                            // All three IDs are non-zero, so the query matches exactly one SysId.
                            // The byte and ushort casts drop higher bits of the uint arguments.
                            uint SysId = FTools.SetSysId((byte)DsId, (byte)GrId, (ushort)DpId);
                            SQL = "Select * FROM " + TableName + " WHERE SYS_ID=@SysId AND VALUE_TIMESTAMP>=@tmin AND VALUE_TIMESTAMP<=@tmax";
                            dbCommand = DBF.Create_DbCommand(SQL, dbCONRAW, dbTA);
                            dbCommand.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int, SysId));
                            dbCommand.Parameters.Add(DBF.Create_DbParameter("@tmin", SqlDbType.DateTime, Tmin));
                            dbCommand.Parameters.Add(DBF.Create_DbParameter("@tmax", SqlDbType.DateTime, Tmax));
                        }
                        else
                        {
                            // DpId 0 selects every data point of one device: the SysId range runs
                            // from DpId 0 to 65535.
                            uint SysIdMin = FTools.SetSysId((byte)DsId, (byte)GrId, (UInt16)0);
                            uint SysIdMax = FTools.SetSysId((byte)DsId, (byte)GrId, (UInt16)65535);
                            SQL = "Select * FROM " + TableName + " WHERE SYS_ID BETWEEN @SysIdMin AND @SysIdMax AND VALUE_TIMESTAMP>=@tmin AND VALUE_TIMESTAMP<=@tmax";
                            dbCommand = DBF.Create_DbCommand(SQL, dbCONRAW, dbTA);
                            dbCommand.Parameters.Add(DBF.Create_DbParameter("@SysIdMin", SqlDbType.Int, SysIdMin));
                            dbCommand.Parameters.Add(DBF.Create_DbParameter("@SysIdMax", SqlDbType.Int, SysIdMax));
                            dbCommand.Parameters.Add(DBF.Create_DbParameter("@tmin", SqlDbType.DateTime, Tmin));
                            dbCommand.Parameters.Add(DBF.Create_DbParameter("@tmax", SqlDbType.DateTime, Tmax));
                        }
                    }
                    else
                    {
                        // GrId 0 selects the whole collector, from device 1 through 255, and DpId
                        // is ignored. For example, DsId 2, GrId 0, DpId 7 reads all devices of
                        // collector 2 and not data point 7.
                        uint SysIdMin = FTools.SetSysId((byte)DsId, (byte)1, (UInt16)0);
                        uint SysIdMax = FTools.SetSysId((byte)DsId, (byte)255, (UInt16)65535);
                        SQL = "Select * FROM " + TableName + " WHERE SYS_ID BETWEEN @SysIdMin AND @SysIdMax AND VALUE_TIMESTAMP>=@tmin AND VALUE_TIMESTAMP<=@tmax";
                        dbCommand = DBF.Create_DbCommand(SQL, dbCONRAW, dbTA);
                        dbCommand.Parameters.Add(DBF.Create_DbParameter("@SysIdMin", SqlDbType.Int, SysIdMin));
                        dbCommand.Parameters.Add(DBF.Create_DbParameter("@SysIdMax", SqlDbType.Int, SysIdMax));
                        dbCommand.Parameters.Add(DBF.Create_DbParameter("@tmin", SqlDbType.DateTime, Tmin));
                        dbCommand.Parameters.Add(DBF.Create_DbParameter("@tmax", SqlDbType.DateTime, Tmax));
                    }
                }
                else
                {
                    // This is the only branch with no SYS_ID condition; with a wide window it can
                    // return the whole table.
                    SQL = "Select * FROM " + TableName + " WHERE VALUE_TIMESTAMP>=@tmin AND VALUE_TIMESTAMP<=@tmax";
                    dbCommand = DBF.Create_DbCommand(SQL, dbCONRAW, dbTA);
                    dbCommand.Parameters.Add(DBF.Create_DbParameter("@tmin", SqlDbType.DateTime, Tmin));
                    dbCommand.Parameters.Add(DBF.Create_DbParameter("@tmax", SqlDbType.DateTime, Tmax));
                }

                // Columns are read by position: SYS_ID, timestamp, value and status, in the
                // table's column order.
                using (DbDataReader dbReader = (DbDataReader)dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        HDB_Entry Entry = new HDB_Entry();
                        Entry.Id = (uint)dbReader.GetInt32(0);
                        Entry.TimeStamp = dbReader.GetDateTime(1);
                        Entry.Value = dbReader.GetDouble(2);
                        // Status is stored as a smallint but kept as a byte, so only its low 8
                        // bits survive.
                        Entry.Status = (byte)dbReader.GetInt16(3);
                        RawValues.Add(Entry);
                    }
                }
                // Even a read-only query commits the transaction it opened, which ends it cleanly.
                if (hDBTAIsNull) dbTA.Commit();
                return null;
            }
            catch (Exception e)
            {
                if (hDBTAIsNull) { try { dbTA.Rollback(); } catch { } }
                return e;
            }
        }

        /// <summary>
        /// Public form without a transaction: passing null makes the private overload open and
        /// finish its own transaction.
        /// </summary>
        public Exception Read_DpRawValues(UInt32 DsId, UInt32 GrId, UInt32 DpId, DateTime Tmin, DateTime Tmax, out List<HDB_Entry> RawValues)
        {
            return Read_DpRawValues(DsId, GrId, DpId, Tmin, Tmax, out RawValues, null);
        }

        /// <summary>
        /// Reads one SysId's raw values within [Tmin, Tmax]. Unlike the other helpers, opening the
        /// transaction is a separate step, so that failure returns before the list is created and
        /// leaves RawValues null.
        /// </summary>
        private Exception Read_DpRawValues(UInt32 SysId, DateTime Tmin, DateTime Tmax, out List<HDB_Entry> RawValues, IDbTransaction dbTA = null)
        {
            // The start of the window is clamped to the same fixed floor as in the other raw-value
            // readers.
            if (Tmin < new DateTime(1980, 1, 1)) Tmin = new DateTime(1980, 1, 1);
            bool hDBTAIsNull = (dbTA == null);
            try
            {
                // The transaction is opened only when the caller did not supply one.
                if (dbTA == null) dbTA = dbCONRAW.BeginTransaction();
            }
            catch (Exception e)
            {
                RawValues = null;
                return e;
            }
            // The list exists only once a transaction is available; from here on, errors also null
            // it again.
            RawValues = new List<HDB_Entry>();
            try
            {
                string SQL = "SELECT * FROM RAW_DATA WHERE SYS_ID=@sysid AND VALUE_TIMESTAMP>=@tmin AND VALUE_TIMESTAMP<=@tmax";
                IDbCommand dbCommand = DBF.Create_DbCommand(SQL, dbCONRAW, dbTA);
                dbCommand.Parameters.Add(DBF.Create_DbParameter("@sysid", SqlDbType.Int, SysId));
                dbCommand.Parameters.Add(DBF.Create_DbParameter("@tmin", SqlDbType.DateTime, Tmin));
                dbCommand.Parameters.Add(DBF.Create_DbParameter("@tmax", SqlDbType.DateTime, Tmax));

                using (DbDataReader dbReader = (DbDataReader)dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        HDB_Entry Entry = new HDB_Entry();
                        Entry.Id = (uint)dbReader.GetInt32(0);
                        Entry.TimeStamp = dbReader.GetDateTime(1);
                        Entry.Value = dbReader.GetDouble(2);
                        Entry.Status = (byte)dbReader.GetInt16(3);
                        RawValues.Add(Entry);
                    }
                }
                if (hDBTAIsNull) dbTA.Commit();
                return null;
            }
            catch (Exception e)
            {
                // Partial results are dropped, so a caller never sees a half-filled list together
                // with an error.
                RawValues = null;
                if (hDBTAIsNull) { try { dbTA.Rollback(); } catch { } }
                return e;
            }
        }

        /// <summary>
        /// Public form that always lets the private overload manage its own transaction.
        /// </summary>
        public Exception Read_DpRawValues(UInt32 SysId, DateTime Tmin, DateTime Tmax, out List<HDB_Entry> RawValues)
        {
            return Read_DpRawValues(SysId, Tmin, Tmax, out RawValues, null);
        }

        /// <summary>
        /// Finds the earliest VALUE_TIMESTAMP among all data points of one device, DpId 0 through
        /// 65535. When the device has no rows, it returns a NoDataInRawtableFoundException and
        /// leaves OldestTimeStamp at DateTime.MinValue.
        /// </summary>
        public Exception GetOldestRawDataOfDevice(UInt32 DsId, UInt32 GrId, out DateTime OldestTimeStamp)
        {
            IDbTransaction dbTA = null;
            // The out value is set before anything can fail, so it is DateTime.MinValue on every
            // error path.
            OldestTimeStamp = DateTime.MinValue;
            try
            {
                // This method always opens and finishes its own transaction; there is no overload
                // that accepts one.
                dbTA = dbCONRAW.BeginTransaction();
            }
            catch (Exception e)
            {
                return e;
            }
            try
            {
                IDbCommand dbCOM;

                UInt32 SysIdMin = FTools.SetSysId((byte)DsId, (byte)GrId, (UInt16)0);
                UInt32 SysIdMax = FTools.SetSysId((byte)DsId, (byte)GrId, (UInt16)65535);
                // MIN over an empty set yields one row holding NULL, not zero rows, which is why
                // the NULL check below is what detects a device without data.
                string SQL = "Select  MIN(VALUE_TIMESTAMP) FROM RAW_DATA WHERE SYS_ID BETWEEN @SysIdMin AND @SysIdMax";
                dbCOM = DBF.Create_DbCommand(SQL, dbCONRAW, dbTA);
                dbCOM.Parameters.Add(DBF.Create_DbParameter("@SysIdMin", SqlDbType.Int, SysIdMin));
                dbCOM.Parameters.Add(DBF.Create_DbParameter("@SysIdMax", SqlDbType.Int, SysIdMax));

                using (DbDataReader dbReader = (DbDataReader)dbCOM.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        // A NULL result is turned into a thrown exception, so it follows the same
                        // rollback-and-return path as a database error.
                        if (!dbReader.IsDBNull(0)) 
                            OldestTimeStamp = dbReader.GetDateTime(0);
                        else
                            throw new NoDataInRawtableFoundException("Ältester Rohdaten-Eintrag konnte nicht ermittelt werden, weil keine Einträge für dieses Gerät gefunden wurden!");
                        // The aggregate returns a single row; the break ends the loop after
                        // reading it.
                        break;
                    }
                }
                // Committed only after the reader is disposed, because the using block has already
                // closed it.
                dbTA.Commit();
                return null;
            }
            catch (Exception e)
            {
                // The rollback is guarded because it may fail on a transaction that has already
                // ended; the original error is returned either way.
                try { dbTA.Rollback(); }
                catch { }
                return e;
            }
        }

        #endregion

        // Werte in Datenbank schreiben, dafür vorbereiten
        private Exception Prepare_InsertUpdateDpRawValue(IDbTransaction dbTA, out IDbCommand fCOM_I, out IDbCommand fCOM_U)
        {
            // Builds an INSERT and an UPDATE command for RAW_DATA, both bound to dbCONRAW and the
            // given transaction. The parameters are created without values, so the caller sets
            // @SysId, @TimeStamp, @Value and @Status before each execution. Both commands stay
            // tied to that transaction.
            try
            {
                string SQL;
                // The parameter order here, SysId, TimeStamp, Value, Status, is the same for both
                // commands.
                SQL = "INSERT INTO RAW_DATA (SYS_ID, VALUE_TIMESTAMP, VALUE_ABS, STATUS) VALUES (@SysId, @TimeStamp, @Value, @Status)";
                fCOM_I = DBF.Create_DbCommand(SQL, dbCONRAW, dbTA);
                // Prepare is called on the command right after it is created.
                fCOM_I.Prepare();
                // Parameters are created by name and type only, so each execution depends on the
                // caller filling in every value first.
                fCOM_I.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int));
                fCOM_I.Parameters.Add(DBF.Create_DbParameter("@TimeStamp", SqlDbType.DateTime));
                fCOM_I.Parameters.Add(DBF.Create_DbParameter("@Value", SqlDbType.Float));
                fCOM_I.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt));
                // The UPDATE identifies a row by SYS_ID and VALUE_TIMESTAMP together. When no such
                // row exists it changes nothing, which is how a caller can decide to fall back to
                // the INSERT.
                SQL = "UPDATE RAW_DATA SET SYS_ID=@SysId, VALUE_TIMESTAMP=@TimeStamp, VALUE_ABS=@Value, STATUS=@Status WHERE SYS_ID=@SysId AND VALUE_TIMESTAMP=@TimeStamp";
                fCOM_U = DBF.Create_DbCommand(SQL, dbCONRAW, dbTA);
                fCOM_U.Prepare();
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@SysId", SqlDbType.Int));
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@TimeStamp", SqlDbType.DateTime));
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@Value", SqlDbType.Float));
                fCOM_U.Parameters.Add(DBF.Create_DbParameter("@Status", SqlDbType.SmallInt));
                // On success both commands are returned through the out parameters; the caller
                // executes them within the same transaction.
                return null;
            }
            catch (Exception e)
            {
                // Both outputs are nulled on failure, even if the first command had already been
                // created, so callers only check the returned exception.
                fCOM_I = null;
                fCOM_U = null;
                return e;
            }
        }

        #endregion
    }
}
