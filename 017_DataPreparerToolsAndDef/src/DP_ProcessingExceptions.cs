/*
 * Loads per-datapoint processing overrides from a semicolon-separated CSV once, in the
 * constructor, and answers lookups from two sorted lists. ReadExceptionList parses each line into
 * either a type rule (device type plus DP id) or a device rule (DS, GR and DP id packed into a
 * SysId). It returns null on success or the exception that stopped it. The constructor stores that
 * result, and Get_Processing_Prep refuses to answer with -1 while it is non-null. A lookup checks
 * type rules first, then device rules, and falls back to 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalriTra;
using DataPreparerToolsAndDef.Properties;
using SWTOOLS;


namespace DataPreparerToolsAndDef
{
    /// <summary>
    /// Sortierte Collection  von DP_ProcessingExceptions!Einträgen
    /// Beim Lesevorgang konnten die Einträge vom Dateisystem geholt werden 
    /// Sollte das Df-Lesen fehlschlagen, so wird die Exception
    /// im Exceptionobjekt gehalten
    /// </summary>
    public class DP_ProcessingExceptions
    {
        #region public Member
        #endregion
        #region private Member
        /// <summary>
        /// Type rules keyed by device type and DP id. A match here wins over any device rule for
        /// the same point.
        /// </summary>
        private SortedList<DP_ProcessingExceptionKeyTypAndDpId, DP_ProcessingExceptionEntry> TypeExceptions = new SortedList<DP_ProcessingExceptionKeyTypAndDpId, DP_ProcessingExceptionEntry>();
        /// <summary>
        /// Device rules keyed by the SysId that FTools.SetSysId builds from DS, GR and DP id.
        /// Get_Processing_Prep looks them up with the caller's SysId directly.
        /// </summary>
        private SortedList<uint, DP_ProcessingExceptionEntry> DeviceExceptions = new SortedList<uint, DP_ProcessingExceptionEntry>();
        /// <summary>
        /// While this is non-null, every lookup returns -1. A successful read replaces it with
        /// null.
        /// </summary>
        private Exception ReadListException = new ReadExceptionListException("Exception list not read!"); // nur für den Start bzw. falls ein Ini-Fehler vorliegt
        #endregion

        #region Konstruktor =============================================================================
        /// <summary>
        /// Konstruktor: Liest die Exceptionliste einmalig  ein
        /// </summary>
        public DP_ProcessingExceptions()
        {
            // Reading happens only here. ReadExceptionList itself does not update this field.
            ReadListException = ReadExceptionList();

        }

        #endregion

        #region private Methoden ========================================================================
        /// <summary>
        /// Einlesen der Exceptionliste
        /// </summary>
        /// <returns></returns>
        public System.Exception ReadExceptionList()
        {
            Exception returnException = null;
            // Fixed location under the system path from FTools.
            string FilePath = FTools.GetSystempfad()+"KONFIGPRGDATA\\DATAPREPARER\\DP_Exceptions.csv";
            try
            {
                string[] lines = File.ReadAllLines(FilePath);
                foreach (string line in lines)
                {

                    ushort typ=0;
                    ushort Ds = 0;
                    ushort Gr = 0;
                    ushort DpId = 0;
                    ushort Processing_Prep = 0;
                    // This test runs on the trimmed raw line and is case-sensitive. A line
                    // starting with lowercase t or ds is skipped like a comment or header.
                    if (!line.Trim().StartsWith("T") && !line.Trim().StartsWith("DS"))
                    {// Kommentare, Überschrift etc. überspringen
                        continue;
                    }
                    string TmpLine = line;
                        // The first field, upper-cased, selects the rule kind: a T prefix with a
                        // type number, or DS and GR parts for one device.
                        string FirstLine = swtools.MoveEintrag(ref TmpLine, ";").ToUpper() ;
                        // Entweder TypeNo
                        if(FirstLine.StartsWith("T"))
                        {
                            FirstLine = swtools.GetEintrag(FirstLine, 0, "T","");
                            if (!ushort.TryParse(FirstLine,out typ))
                            {
                                returnException=new ReadExceptionListException(string.Format("Invalid TypeNo in Line \"{0}\"", line));
                            continue; // Fehler in der Zeile, wird nicht einbezogen. Fehlermeldung an den Aufrufer
                            }
                        }
                        // oder DS:GR
                        else if (FirstLine.StartsWith("DS"))
                        {
                            string DsPart = swtools.GetEintrag(FirstLine, 0, "DS", "GR");
                            if (!ushort.TryParse(DsPart, out Ds))
                            {
                                returnException = new ReadExceptionListException(string.Format("Invalid DS-ID in Line \"{0}\"", line));
                                continue; // Fehler in der Zeile, wird nicht einbezogen. Fehlermeldung an den Aufrufer
                            }
                            FirstLine = swtools.GetEintrag(FirstLine, 0, "GR", "");
                            if (!ushort.TryParse(FirstLine, out Gr))
                            {
                                returnException = new ReadExceptionListException(string.Format("Invalid GR-ID: in Line \"{0}\"", line));
                                continue; // Fehler in der Zeile, wird nicht einbezogen. Fehlermeldung an den Aufrufer
                            }
                        }

                        // The second and third fields are the DP id and the processing value. Each
                        // must parse as ushort (0 to 65535), otherwise the line is left out.
                        FirstLine = swtools.MoveEintrag(ref TmpLine, ";").ToUpper();
                        if (!ushort.TryParse(FirstLine, out DpId))
                            {
                                returnException=new ReadExceptionListException(string.Format("Invalid DP-ID in Line \"{0}\"", line));
                            continue; // Fehler in der Zeile, wird nicht einbezogen. Fehlermeldung an den Aufrufer
                            }

                        FirstLine = swtools.MoveEintrag(ref TmpLine, ";").ToUpper();
                        if (!ushort.TryParse(FirstLine, out Processing_Prep))
                            {
                                returnException=new ReadExceptionListException(string.Format("Invalid Processing in Line \"{0}\"", line));
                            continue; // Fehler in der Zeile, wird nicht einbezogen. Fehlermeldung an den Aufrufer
                            }
                        DP_ProcessingExceptionEntry nMess;
                        // typ stays 0 for DS lines, so those go to the device list. A T line whose
                        // number parses as 0 also lands there, with DS and GR both 0. For fields
                        // parsing to type 12, DP 5 and processing 3, the key is (12,5) and lookups
                        // for that type and DP return 3.
                        if (typ > 0) 
                        {
                            nMess = new DP_ProcessingExceptionEntry((ushort)typ, DpId, Processing_Prep);
                                    DP_ProcessingExceptionKeyTypAndDpId mk = new DP_ProcessingExceptionKeyTypAndDpId((ushort)typ, DpId);
                                    // Add throws on a key already present. The catch then ends
                                    // reading and returns that exception, so all lookups give -1.
                                    // Calling ReadExceptionList a second time re-adds the same
                                    // keys and fails this way.
                                    TypeExceptions.Add(mk, nMess);
                        }
                        else
                        {

                            nMess = new DP_ProcessingExceptionEntry((ushort)Ds, (ushort)Gr, DpId, Processing_Prep);
                                    // Ds and Gr are cast to byte, so only their low 8 bits enter
                                    // the SysId. DS 300 becomes 44.
                                    DeviceExceptions.Add(FTools.SetSysId((byte)Ds, (byte)Gr, DpId), nMess);
                        }
                }
                // Reached once every line has been processed or skipped.
                return null;
            }
            catch (Exception ex)
            {
                // Covers a missing or unreadable file and duplicate keys. Rules added before the
                // failure remain in the lists.
                return ex;
            }
        }
        #endregion

        /// <summary>
        /// Returns -1 if the list is unusable, the stored processing value if a rule matches, and 0
        /// otherwise. Only the DP id taken from SysId is used for the type key.
        /// </summary>
        public int Get_Processing_Prep(UInt32 SysId, ushort DevTypeNo)
        {
            if (ReadListException != null)
                return -1;
            byte Ds;
            byte gr;
            ushort DpId;
            FTools.GetIDsFromSysID(SysId, out Ds, out gr, out DpId);

            //Exception nach Typ
            DP_ProcessingExceptionKeyTypAndDpId kt = new DP_ProcessingExceptionKeyTypAndDpId(DevTypeNo, (ushort)DpId);
            // Type rules take priority, so a device rule for the same point is ignored when its
            // type also has a rule.
            if (TypeExceptions.ContainsKey(kt))
            {
                return TypeExceptions[kt].Processing_Prep;
            }

            // Gerätespezifische Exception
            if (DeviceExceptions.ContainsKey(SysId))
            {
                return DeviceExceptions[SysId].Processing_Prep;
            }

            // No rule for this point, so normal processing applies.
            return 0;
        }
    }
}
