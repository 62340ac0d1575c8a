using System;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Threading;
using TalriTra;
using SWTOOLS;
using DataPreparerToolsAndDef.Properties;

namespace DataPreparerToolsAndDef
{
    public static class DataPreparerTools
    {
        /// <summary>
        /// Datenbankpfad des entsprechenden Typs ermitteln
        /// </summary>
        /// <param name="DbType"></param>
        /// <param name="DbPrepRaw"></param>
        /// <returns></returns>
        public static string GetDataBasePath(DB_Type DbType, DB_PREPRAW DbPrepRaw)
        {
            string FileEnd;
            string Path;
            switch (DbType)
            {
                case DB_Type.FIREBIRD: 
                    {
                        FileEnd = ".FDB";
                        break;
                    }
                case DB_Type.MSSQL:
                    {
                        FileEnd = ".MDB";
                        break;
                    }
                default:
                    throw new DatabaseNotSupportedException(Resources.ErrDatabaseNotSupported);
            }

            switch (DbPrepRaw)
            {
                case DB_PREPRAW.PREP: 
                    {
                        Path = DataPreparerConsts.DATABASE_NAME_PREP;
                        break;
                    }
                case DB_PREPRAW.RAW:
                    {
                        Path = DataPreparerConsts.DATABASE_NAME_RAW;
                        break;
                    }
                default:
                    {
                        Path = DataPreparerConsts.DATABASE_NAME_PREP;
                        break;
                    }
            }
            // Entsprechende FDB-Datei
            return FTools.GetSystempfad() + DataPreparerConsts.DATABASE_PATH + Path + FileEnd;
        }

        /// <summary>
        /// Vorhergehenden Rasterstandard auf Gridzeit im ltz-System gem.SWTOOLS
        /// </summary>
        /// <param name="T_Sec"></param>
        /// <param name="Interval_Sec"></param>
        /// <returns></returns>
        public static uint GetRastIntervalBefore(uint T_Sec, uint Interval_Sec)
        {
            uint First_Sec = swtools.TimeToTime1980(DataPreparerConsts.GetfirstIntervallTimestamp());
            // Vorsichtshalber gegen Null abfangen!!. Intervall ist bei Aufruf schon überprüft worden
            if (Interval_Sec == 0)
                Interval_Sec = 60 * 5;
            // Unsigned subtraction: if T_Sec is before the grid origin, the difference wraps
            // around and the result is meaningless.
            uint TimeDiff = (T_Sec - First_Sec) / Interval_Sec;
            return First_Sec + TimeDiff * Interval_Sec;
        }

        /// <summary>
        /// Ermittelt den Rasterstandard auf Gridzeit im ltz-System gem.SWTOOLS
        /// rundet dabei auf den nächsten Zeitstempel im Raster
        /// </summary>
        /// <param name="T_Sec"></param>
        /// <param name="Interval_Sec"></param>
        /// <returns></returns>
        public static uint GetNearestIntervallOnGrid(uint T_Sec, uint Interval_Sec)
        {
            uint First_Sec = swtools.TimeToTime1980(DataPreparerConsts.GetfirstIntervallTimestamp());
            // Vorsichtshalber gegen Null abfangen!!. Intervall ist bei Aufruf schon überprüft worden
            if (Interval_Sec == 0)
                Interval_Sec = 60 * 5;
            uint TimeDiff = (T_Sec - First_Sec) / Interval_Sec;
            uint gridSec = First_Sec + TimeDiff * Interval_Sec;
            if(T_Sec - gridSec < Interval_Sec/2)
                return gridSec;

            return gridSec + Interval_Sec;
        }

        /// <summary>
        /// Vergleicht 2 DateTime, indem deren Zeitstempel auf das Raster bestimmten Intervalls gerundet werden
        /// Ergibt der Vergleich T1>T2 U.U. ein anderes Ergebnis, als der Vergleich der
        /// Timestamps selbst
        /// </summary>
        /// <param name="T1"></param>
        /// <param name="T2"></param>
        /// <param name="Interval"></param>
        /// <returns></returns>
        public static int CompareTimeStampsRast(DateTime T1, DateTime T2, DBInterval Interval)
        {
            uint Sec1 = GetNearestIntervallOnGrid(swtools.TimeToTime1980(T1), (uint)Interval);
            uint Sec2 = GetNearestIntervallOnGrid(swtools.TimeToTime1980(T2), (uint)Interval);
            return Sec1.CompareTo(Sec2);

        }
        public static int CompareTimeStampsRast(uint T1_sec, uint T2_sec, uint Interval_sec)
        {
            uint Sec1 = GetNearestIntervallOnGrid(T1_sec,Interval_sec);
            uint Sec2 = GetNearestIntervallOnGrid(T2_sec, Interval_sec);
            return Sec1.CompareTo(Sec2);
        }

        /// <summary>
        /// Test ob Intervall zulässig ist
        /// </summary>
        /// <param name="Interval_Sec"></param>
        /// <returns></returns>
        public static bool IsValidDBInterval(uint Interval_Sec)
        {
                // IntervUndefined (0) is skipped, so a zero interval is never accepted as valid.
                foreach (DBInterval item in Enum.GetValues(typeof(DBInterval)))
                {
                    if (item == DBInterval.IntervUndefined)
                        continue;
                    if ((uint)item == Interval_Sec)
                        return true;
                }
            // nicht gefunden
            return false;
        }

        /// <summary>
        /// DateTimes sind gleich, falls < 0,5 Sek abweichung
        /// </summary>
        /// <param name="Time1"></param>
        /// <param name="Time2"></param>
        /// <returns></returns>
        public static bool DateTimeIsEqual(DateTime Time1, DateTime Time2)
        {
            long TimeDiff = Math.Abs(Time1.Ticks -Time2.Ticks);
            // There are 10,000,000 ticks per second, so 5,000,000 ticks is 0.5 s.
            return TimeDiff < 5000000;
        }

        /// <summary>
        /// Erst Versuch mit der in CultureStr angegebenen Sprache
        /// als Fallback wird die in der Registrierung hinterlegte Sprache genommen
        /// bei Fehler bleibt wird Windows-Sprache genommen
        /// </summary>
        /// <param name="CultureStr"></param>
        public static void SetCulture(string CultureStr)
        {
            try
            {
                if (CultureStr.Trim() != string.Empty)
                {
                    CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture(CultureStr);
                    CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CreateSpecificCulture(CultureStr);
                    Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(CultureStr);
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(CultureStr);
                }
                else
                {
                    throw new ApplicationException("Es wurde keine Sprache angegeben!");
                }
            }
            catch 
            {
                // bei Fehler Sprache aus Registrierung verwenden
                try
                {
                    string CultureRegistry = FTools.GetSpracheAusRegistry();
                    CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture(CultureRegistry);
                    CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CreateSpecificCulture(CultureRegistry);
                    // If the registry language also fails, the thread culture stays as it was
                    // before.
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(CultureRegistry);
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(CultureRegistry);

                }

                catch
                {
                    // sonstiger Fehler: Windows-Sprache verwenden
                    Trace.WriteLine("Die Sprache konnte nicht eingestellt werden! Es wird die Windows-Sprache verwendet.");
                }
            }
            Trace.WriteLine(string.Format("Aktuelle Sprache: {0}", Thread.CurrentThread.CurrentCulture.ToString()));
        }

    }
}
