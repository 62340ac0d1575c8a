/*
 * Helpers that look for a "DP:" number in the ToString text of an Auftrag's Obj, either testing
 * for a given id or reading one out.
 */
using System;
using SWTOOLS;
using CalsaVo;

namespace CALSAVO
{
    /// <summary>
    /// Dient dem Debug von Aufträgen.
    /// </summary>
    public static class GARNENODebug
    {
        public static bool isAuftragFrom(Auftrag A, UInt16 DPid)
        {
            if (A.Obj != null)
            {
                // The id is padded to five digits, so 42 matches only "DP:00042".
                string text = string.Format("DP:{0:00000}", DPid);
                return A.Obj.ToString().IndexOf(text) >= 0;
            }
            else return false;
        }

        public static UInt16 GetDPidFromAuftrag(Auftrag A)
        {
            if (A.Obj == null) return 0;

            // Suche "DP:" und dahinter bis Leerzeichen
            string gesammt = A.Obj.ToString();
            string dp = gesammt.GetEintrag(1, "DP:", " ", false);            
            UInt16 iDP;
            // Leading zeros parse away, so "00042" gives 42. A result of 0 also means there is no
            // Obj or no number.
            if (UInt16.TryParse(dp, out iDP)) return iDP;
            else return 0;
        }        
    }
}
