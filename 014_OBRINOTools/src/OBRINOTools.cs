namespace OBRINO_Tools
{
    public class OBRINOTools
    {
        public const string TOOLS_PATH = "TOOLS\\";
        public const string CONFIG_PATH = "CONFIG\\";

        public const string PQCDATAVIEW_FILENAME = "OBRINO.XML";
        public const string CONNECTION_FILENAME = "CONSETUP.XML";

        public static int Param_ServerShutdownTimeout = 5000;

        public static bool Param_IsLocalServer = false;

#if DEBUG
        public static bool Param_Debug = true;
#else
        public static bool Param_Debug = false;
#endif
    }
}
