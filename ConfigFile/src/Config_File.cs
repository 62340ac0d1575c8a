using System;
using SWTOOLS;

namespace ConfigFile
{
    /// <summary>
    /// Lädt und speichert die Konfiguration des OPC-Clients (OPCCLIENT_CONFIG.XML) per XML-Serialisierung
    /// </summary>
    public static class Config_File
    {
        public static Exception LoadFromFile(string Filename, Type Typ, out object ConfigObj)
        {
            return Configuration.LoadFromFile(Filename, Typ, out ConfigObj);
        }

        public static Exception SaveToFile(string Filename, object ConfigObj)
        {
            return Configuration.SaveToFile(Filename, ConfigObj);
        }
    }
}
