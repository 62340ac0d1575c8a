using System;

namespace DataPreparerToolsAndDef
{
        /// <summary>
        /// Table names that end in "_" are prefixes, and the interval or another suffix is added to
        /// them elsewhere.
        /// </summary>
        public static class DataPreparerConsts
        {
            #region Public Members
            /// <summary>
            /// The smallest interval the database grid supports, 300 seconds.
            /// </summary>
            public const DBInterval MinDBInterval = DBInterval.Interv5Minuten;
            public const string DATABASE_NAME_PREP = "PREP_EMIS";
            public const string DATABASE_NAME_RAW  = "RAW_EMIS";
            public const string DATABASE_PATH = @"DATABASE_PREP\";
            public const string TBL_PREP_DP_DESCRIPTION = "PREP_DP_DESCRIPTION";
            public const string TBL_PREP_DS_DESCRIPTION = "PREP_DS_DESCRIPTION";
            public const string TBL_PREP_GR_DESCRIPTION = "PREP_GR_DESCRIPTION";
            public const string TBL_PREP_DATA = "PREP_DATA_";
            public const string TBL_RAW_DATA = "RAW_DATA";
            public const string TBL_RAW_ALARM = "RAW_ALARM";
            public const string TBL_RAW_CONTROL = "RAW_CONTROL";
            public const string TBL_PREP_ALARM_HISTORY = "PREP_ALARM_HISTORY";
            public const string TBL_PREP_ALARM_STATUS = "PREP_ALARM_STATUS";
            public const string VIEW_PREP_DESCRIPTION = "V_PREP_DESCRIPTION";
            public const string VIEW_PREP_DATA = "V_PREP_DATA_";

            #endregion

            #region Public Methods
                /// <summary>
                /// Erster Intervall-Zeitstempel
                /// </summary>
                /// <returns></returns>
                public static DateTime GetfirstIntervallTimestamp()
                {
                    // This is the origin of the interval grid. Every grid timestamp is this
                    // instant plus a whole multiple of the interval, so changing it moves every
                    // stored grid point.
                    return new DateTime(2000, 1, 3, 0, 0, 0); // auf DateTime von TimeToDateTime von swTools abgestimmt!
                }
                /// <summary>
                /// Für neu importierte Datensätze soll der Zeitstempel nicht zu alt sein
                /// in Relation zur aktuellen Zeit. Es ist auch nicht sinnvoll erst sehr späte Zeitstempel zuzulassen!
                /// Daher Minimale Zeitstempel nach <ret>1.1.1980, da vorher keine Anlagen in Betrieb genommen wurden.
                public static DateTime GetMinValidTimeStamp()
                {
                    // Timestamps before this date count as invalid when new records are imported.
                    return new DateTime(1980,1,2);
                }
            #endregion

        }
}
