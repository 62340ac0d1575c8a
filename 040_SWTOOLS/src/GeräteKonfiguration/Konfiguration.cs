using System;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using SWTOOLS;

namespace GeräteKonfiguration
{
    /// <summary>
    /// Klasse für allgemeine Konfigurationsverwaltung
    /// </summary>
    public static class Konfiguration
    {
        /// <summary>
        /// Versucht die Konfigurationsdatei zu lesen
        /// </summary>
        /// <returns>Exception oder Null</returns>
        public static Exception LoadFromFile( string Filename, Type Typ, out object ConfigObj )
        {
            /// Existiert die Datei nicht, ist das auch fatal
            XmlTextReader xtrConfig;
            try
            {
                // Opening and closing the file at once is only an existence and access check, so a
                // missing or locked file comes back as the returned exception.
                using (FileStream fsConfig = File.Open(Filename, FileMode.Open, FileAccess.Read))
                { }
            }
            catch (Exception exp)
            {
                // Out parameters must be assigned on every path, so failures leave ConfigObj null.
                ConfigObj = null;
                return exp;
            }

            xtrConfig = new XmlTextReader(Filename);
            // With no resolver, external DTDs and entities named in the file are not fetched.
            xtrConfig.XmlResolver = null;
            try
            {
                XmlSerializer x = new XmlSerializer(Typ);
                // The result is an object and callers cast it to Typ themselves.
                ConfigObj = (x.Deserialize(xtrConfig));
                return null;
            }
            catch( Exception exp )
            {
                /// In dem Falle direkt aussteigen, ohne Konfigurationsdaten
                ConfigObj = null;
                return exp;
            }
            finally
            {
                // Runs on success and on failure, so the file handle never stays open.
                xtrConfig.Close();
            }
        }

        public static Exception GetFromByteArray( Byte[] FileData, Type Typ, out object ConfigObj )
        {
            // The stream is read-only over the caller's array, which is never copied or changed.
            using( MemoryStream stream = new MemoryStream( FileData, false ) )
            {
                XmlTextReader xtrConfig;

                xtrConfig = new XmlTextReader(stream);
                xtrConfig.XmlResolver = null;
                try
                {
                    XmlSerializer x = new XmlSerializer(Typ);
                    ConfigObj = (x.Deserialize( xtrConfig ) );
                    return null;
                }
                catch( Exception exp )
                {
                    /// In dem Falle direkt aussteigen, ohne Konfigurationsdaten
                    ConfigObj = null;
                    return exp;
                }
                finally
                {
                    xtrConfig.Close();
                }
        }
        }


        /// <summary>
        /// Speichert eine beliebige Konfiguration
        /// </summary>
        /// <param name="Filename">Quellefile</param>
        /// <param name="ConfigObj">Konfiguration</param>
        /// <returns>Exception oder Null</returns>
        public static Exception SaveToFile(string Filename, object ConfigObj)
        {
            // The file is created or overwritten before serialization, so a failure can leave it
            // partly written.
            XmlTextWriter xtwConfig = null;
            try
            {
                xtwConfig = new XmlTextWriter(Filename, System.Text.Encoding.UTF8);
                // The runtime type is used, so a null ConfigObj comes back as the returned
                // exception.
                XmlSerializer x = new XmlSerializer(ConfigObj.GetType());
                x.Serialize(xtwConfig, ConfigObj);
                return null;
            }
            catch (Exception exp)
            {
                return exp;
            }
            finally
            {
                if (xtwConfig != null)
                    xtwConfig.Close();
            }
        }
    }
}
