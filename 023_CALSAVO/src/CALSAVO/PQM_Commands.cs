/*
 * Reads the bus coupler list over a PQM connection as fixed-size records. Two helpers filter that
 * list for couplers with a type number from 2500 to 3500 inclusive. Both helpers block until the
 * read ends and print their result to the console.
 */
using TalriTra;
using System;
using System.Collections.Generic;

namespace CalsaVo
{
    public static class PQM_Commands
    {
        public static Exception GetBuskopplerInfo(PQM_Com pqm, out List<BuskopplerInfo> bks)
        {
            bks = new List<BuskopplerInfo>();
            Auftrag_EMIS A = new Auftrag_EMIS((ushort)258);
            // Blocks until the request ends. Success is judged only by pqm.LastEx being NoError;
            // on any error bks stays empty.
            pqm.Do_Auftrag_Async(A).Wait();
            if (pqm.LastEx is NoError)
            {
                // Each record is 63 bytes: ID, a 40-byte name, 12-byte type text, two 16-bit
                // values and a 6-byte serial number. Only whole records count, so 130 bytes give 2
                // couplers and the last 4 bytes are ignored.
                const int Structlen = 1 + 40 + 12 + 2 + 2 + 6;
                int BkCount = A.ReceiveData.Length / Structlen;
                int idx = 0;
                for (int i = 0; i < BkCount; i++)
                {
                    // Record 1 starts at 63, so its name is read at 64 and its type number at 116.
                    idx = i * Structlen;
                    BuskopplerInfo bki = new BuskopplerInfo()
                    {
                        ID = A.rByte((ushort)idx),
                        Name = A.rString((ushort)(idx + 1), 40),
                        TypStr = A.rString((ushort)(idx + 41), 12),
                        TypNr = A.rUInt16((ushort)(idx + 53)),
                        Version = A.rUInt16((ushort)(idx + 55)),
                        SerNr = A.rString((ushort)(idx + 57), 6)
                    };
                    bks.Add(bki);
                }
            }
            return pqm.LastEx;
        }

        public static Exception GetModbuskopplers(PQM_Com pqm, out List<BuskopplerInfo> ModbusBKs)
        {
            ModbusBKs = new List<BuskopplerInfo>();
            List<BuskopplerInfo> Bks;
            Exception Ex = GetBuskopplerInfo(pqm, out Bks);
            if (Ex is NoError)
            {
                // Auftrag ergfolgreich
                foreach (BuskopplerInfo bk in Bks)
                {
                    if (bk.TypNr >= 2500 && bk.TypNr <= 3500)
                    {
                        ModbusBKs.Add(bk);
                    }
                }
                if (ModbusBKs.Count > 0)
                {
                    Console.WriteLine(ModbusBKs.Count + " Modbus-Koppler gefunden!");
                }
                else
                {
                    Console.WriteLine("Kein Modbus-Koppler gefunden!");
                }
                // Success is returned even when nothing matches, so callers must check
                // ModbusBKs.Count.
                return new NoError();
            }
            else
            {
                Console.WriteLine("Beim Lesen der Buskopplerliste ist folgender Fehler aufgetreten:" + Ex.Message);
                return Ex;
            }
        }

        /// <summary>
        /// Returns the first match in list order. It returns null both when nothing matches and
        /// when the read fails. bks gets the full list that was read, which is empty on failure.
        /// </summary>
        public static BuskopplerInfo GetFirstModbusBK(PQM_Com pqm, out List<BuskopplerInfo> bks)
        {
            Exception ex = GetBuskopplerInfo(pqm, out bks);
            if (ex is NoError)
            {
                // Auftrag ergfolgreich
                foreach (BuskopplerInfo bk in bks)
                {
                    if (bk.TypNr >= 2500 && bk.TypNr <= 3500)
                    {
                        Console.WriteLine("Modbuskoppler gefunden: " + bk.ToString());
                        return bk;
                    }
                }

                Console.WriteLine("Kein Modbus-Koppler gefunden!");
                return null;
            }
            else
            {
                Console.WriteLine("Beim Lesen der Buskopplerliste ist folgender Fehler aufgetreten:" + ex.Message);
                return null;
            }
        }
    }
}
