/*
 * Reads and writes objects as XML with XmlSerializer, from a file, from a byte array or to a file.
 * Each method returns the exception caught in its try block, or null on success, and the loaders
 * then set the out object to null. Loading builds the serializer from the Type passed in, while
 * saving uses the object's runtime type, so a saved file loads back when that same type is passed.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SWTOOLS
{
    /// <summary>
    /// a helper class to serialize and unserialize config objects from/to xml
    /// these functions are imprecise in error handling due to exceptions
    /// </summary>
    public static class Configuration
    {
        // load the given class from a file using XMLserialization
        public static Exception LoadFromFile(string Filename, Type Typ, out object ConfigObj)
        {
            try
            {
                // FileShare.Read lets other readers keep the file open; a missing file throws here
                // and comes back as the returned exception.
                using (FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    TextReader reader = new StreamReader(fs);
                    XmlSerializer Deser = new XmlSerializer(Typ);
                    ConfigObj = Deser.Deserialize(reader);
                    return null;
                }
            }
            catch (Exception e)
            {
                // An out parameter must be assigned on every path, so a failed load hands back
                // null.
                ConfigObj = null;
                return e;
            }
        }

        public static Exception GetFromByteArray(byte[] FileData, Type Typ, out object ConfigObj)
        {
            using (MemoryStream ms = new MemoryStream(FileData, false))
            {
                using (XmlReader xmlReader = XmlReader.Create(ms))
                {
                    try
                    {
                        XmlSerializer Deser = new XmlSerializer(Typ);
                        ConfigObj = Deser.Deserialize(xmlReader);
                        return null;
                    }
                    catch (Exception e)
                    {
                        ConfigObj = null;
                        return e;
                    }
                }
            }
        }

        // save the given class to a file using XMLserialization
        public static Exception SaveToFile(string Filename, object ConfigObj)
        {
            try
            {
                // FileMode.Create overwrites an existing file or creates a new one.
                using (FileStream fs = new FileStream(Filename, FileMode.Create))
                {
                    // A null ConfigObj throws here and is returned rather than raised.
                    XmlSerializer Ser = new XmlSerializer(ConfigObj.GetType());
                    TextWriter writer = new StreamWriter(fs);
                    Ser.Serialize(writer, ConfigObj);
                }
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }
}
