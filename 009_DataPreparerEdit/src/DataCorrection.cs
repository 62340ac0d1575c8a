/*
 * Keeps a sorted set of manual value corrections, loads and saves them as a semicolon-separated
 * script file under the system path, and applies them either to the database or only to grid rows.
 * Load must run before the set reflects the file. DoScript adds or merges its entries into the set
 * and writes them through the data access object, and Save writes the set back to the file. Load,
 * Save and DoScript report failure by returning an exception instead of throwing, with null
 * meaning success.
 */
namespace DataPreparerEdit
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Collections.ObjectModel;
    using DataAccess_Base;
    using DataPreparerToolsAndDef;
    using TalriTra;
    using SWTOOLS;

    public class DataCorrection
    {
        private string Filename;

        private string FileDir;

        /// <summary>
        /// Keyed by SysId and TimeStamp, so entries stay in that order and only one correction per
        /// point and time is kept.
        /// </summary>
        public SortedList<DataCorrectionEntry_Key, DataCorrectionEntry> DCs_All;

        public IFRAKONET_DataAccess DA;

        public DataCorrection(IFRAKONET_DataAccess DA)
        {
            this.DA = DA;

            DCs_All = new SortedList<DataCorrectionEntry_Key, DataCorrectionEntry>();

            string Datapath = FTools.GetSystempfad();

            // The constructor throws rather than returning an error when no system path is found,
            // because both the directory and the file path are built from it.
            if (string.IsNullOrEmpty(Datapath))
                throw new DataCorrectionEntryException(Properties.Resources.Der_Systempfad_konnte_nicht_ermittelt_werden);

            this.FileDir = FTools.GetSystempfad() + @"DATABASE_PREP\";

            this.Filename = this.FileDir + "ManualChangeScript.DAT";
        }

        public Exception Load()
        {
            try
            {
                // Clearing first means a failed load leaves only the entries read before the
                // failing line.
                this.DCs_All.Clear();

                if (!Directory.Exists(this.FileDir))
                    Directory.CreateDirectory(this.FileDir);

                string[] Script;

                // A missing file is created holding only the comment header, so a first run loads
                // an empty set.
                if (!File.Exists(this.Filename))
                {
                    string[] Header = { "//SysId; TimeStamp; New Value; New Status; Old Value; Old Status;" }; 

                    File.WriteAllLines(this.Filename, Header);
                }

                Script = File.ReadAllLines(this.Filename);

                //// Initial Load

                foreach (string s1 in Script)
                {
                    // Lines that start with // after trimming are skipped. Every other line must
                    // parse, or the entry constructor throws and the whole load returns an error.
                    // A repeated SysId and TimeStamp also fails the load, because SortedList.Add
                    // rejects duplicate keys.
                    if (s1.Trim().StartsWith("//")) continue;

                    DataCorrectionEntry DataC = new DataCorrectionEntry(s1);

                    DCs_All.Add(DataC.ID, DataC);
                }

                return null;
            }
            catch (Exception e)
            {
                return new DataCorrectionException(string.Format(Properties.Resources.Beim_Lesen_des_Scriptes_von_0_ist_folgender_Fehler_aufgetretenn1, this.Filename, e.Message), e);
            }
        }

        public Exception Save()
        {
            // Lines are written in key order. The header line is not written again, and Load adds
            // it only when the file is missing.
            List<string> DSC_Export = new List<string>();

            foreach (DataCorrectionEntry dc in DCs_All.Values)
            {
                DSC_Export.Add(dc.ToString());
            }

            try
            {
                File.WriteAllLines(this.Filename, DSC_Export);

                return null;
            }
            catch (Exception e)
            {
                return new DataCorrectionException(string.Format(Properties.Resources.Beim_Schreiben_des_Scriptes_in_0_ist_folgender_Fehler_aufgetretenn1, this.Filename, e.Message),e);
            }
        }

        public Exception DoScript()
        {
            Exception ret;

            // Copies all stored entries into a list so that every stored correction is sent to the
            // database again.
            List<DataCorrectionEntry> DCEs = new List<DataCorrectionEntry>();

            foreach (DataCorrectionEntry DCE in DCs_All.Values)
            {
                DCEs.Add(DCE);
            }

            ret = DoScript(DCEs);

            return ret;
        }

        public Exception DoScript(List<DataCorrectionEntry> DCEs)
        {
            List<DP_Value> DPVs = new List<DP_Value>();

            foreach (DataCorrectionEntry DCE in DCEs)
            {
                DP_Value DPV = new DP_Value()
                {
                    SysId = DCE.ID.SysId,
                    TimeStamp = DCE.ID.TimeStamp,
                    Value_Diff = DCE.NewValue,
                    Status = DCE.NewStatus,
                };

                DPVs.Add(DPV);

                // The set is updated before the database call, so it holds these entries even when
                // the update returns an error. Save is still needed to persist them to the file.
                if (!DCs_All.ContainsKey(DCE.ID))
                {
                    DCs_All.Add(DCE.ID, DCE);
                }
                else
                {
                    DCs_All[DCE.ID].CopyFrom((CopyableObject)DCE);
                }
            }

            // All values go to the five-minute interval table in one call, and its return value is
            // passed back unchanged.
            return DA.Update_DPValueDiffAndStatus(DBInterval.Interv5Minuten, DPVs);
        }

        public void DoScript_DataGridOnly(ObservableCollection<DPValueEntry> DPValueEntries, uint NativeInterval_sec)
        {
            foreach (DPValueEntry vdv in DPValueEntries)
            {
                DataCorrectionEntry_Key ID = new DataCorrectionEntry_Key(vdv.DPV.SysId, vdv.DPV.TimeStamp);
          
                if (DCs_All.ContainsKey(ID))
                {
                    // Stored values are five-minute values, so they are scaled by the number of
                    // 300-second steps in the grid interval, using integer division. For example,
                    // 3600 seconds gives 12, so a stored 2.5 is shown as 30. Rows without a stored
                    // correction keep their values.
                    uint cor = NativeInterval_sec / 300;
 
                    vdv.Value_Diff = cor * DCs_All[ID].NewValue;

                    vdv.Status = DCs_All[ID].NewStatus;
                }
            }
        }
    }
}
