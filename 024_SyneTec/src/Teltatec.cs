/*
 * Reads the project list from SYSTEM.XML in the system path and looks up which project a data
 * collector belongs to. ReadProjects first makes sure the DTD file sits next to SYSTEM.XML, then
 * walks the document. It builds one Projekt per P element and adds a Datensammler for each E_DS
 * entry inside E_DATENSAMMLER to the project read last. Errors are returned as Exception values
 * instead of being thrown, with null meaning success.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System;

using TalriTra;

namespace SyneTec
{
    public static class Teltatec
    {
        /// <summary>
        /// Liefert den Projektnamen zurück für einen vorgegebenen Datensammler
        /// </summary>
        /// <param name="DSiD">ID des Datensammlers</param>
        /// <param name="Projekt">Projektname des Datensammlers</param>
        /// <returns>eine Exception wenn das nicht geklappt hat</returns>
        static public Exception GetProjekt(UInt16 DSiD, out Projekt Projekt)
        {
            // A failed read returns its exception with Projekt still null.
            Projekt = null;
            List<Projekt> Projects;
            Exception e = ReadProjects(out Projects);
            if (e != null) { return e; }

            // The first project containing a collector with the given ID wins.
            foreach (Projekt p in Projects)
            {
                foreach (Datensammler ds in p.DSs)
                {
                    if (ds.ID == DSiD)
                    {
                        Projekt = p;
                        return null;
                    }
                }
            }

            // Not found also returns null, so callers must check whether Projekt is still null.
            return null;
        }

        /// <summary>
        /// Copies SYSTEM.DTD from the KONFIGPRGDATA\DATENLOADER subfolder into the system path only
        /// if it is missing there; the system path is used as a plain prefix, so it must end with a
        /// separator.
        /// </summary>
        static private Exception CopySystemDtd(string SystemPfad)
        {
            try
            {
                // SYSTEM.XML with the extension changed gives the target name SYSTEM.DTD.
                string DTD = Path.ChangeExtension(SystemPfad +"SYSTEM.XML", "DTD");
                string QuelleDTD = SystemPfad + @"KONFIGPRGDATA\DATENLOADER\" + Path.GetFileName(DTD);
                if (!File.Exists(DTD)) { File.Copy(QuelleDTD, DTD, true); }
                return null; 
            }
            catch (Exception e) { return e; }
        }

        /// <summary>
        /// Liest die SYSTEM.XML ein
        /// </summary>
        /// <param name="Projects">Liste mit den Projekten</param>
        /// <returns>eine Exception wenn der Lesevorgang nicht geklappt hat</returns>
        public static Exception ReadProjects(out List<Projekt> Projects)
        {
            Projects = new List<Projekt>();
            UInt16 Id;
            UInt16 DSId;
            string Name;
            Projekt projekt = null;

            try
            {
                string SystemPfad = FTools.GetSystempfad();
                // The copy's result is not checked here; the File.Exists test on the DTD below
                // returns the error when no DTD is present.
                CopySystemDtd(SystemPfad);

                if (SystemPfad == String.Empty)
                { return new SystemXmlReadException("Der Systempfad konnte nicht aus der Registry gelesen werden!"); }
                string SystemXmlFile = SystemPfad + @"SYSTEM.XML";
                string DTD = Path.ChangeExtension(SystemXmlFile, "DTD");
                if (!File.Exists(DTD)) 
                { return new SystemXmlReadException(String.Format("Beim Lesen der SYSTEM.XML ist ein Fehler aufgetreten!\nDie DTD-Datei {0} wurde nicht gefunden!", DTD)); }

                XmlDocument doc = new XmlDocument();
                XmlReaderSettings xmlreadersettings = new XmlReaderSettings();
                xmlreadersettings.IgnoreWhitespace = true;
                xmlreadersettings.IgnoreComments = true;
                // The default XmlReaderSettings prohibit a DOCTYPE, so Parse is needed to load a
                // file that references a DTD; with ValidationType.None the DTD is read but not
                // validated against.
                xmlreadersettings.DtdProcessing = DtdProcessing.Parse;
                xmlreadersettings.ValidationType = ValidationType.None;
                try
                {
                    using (XmlReader xmlreader = XmlReader.Create(SystemXmlFile, xmlreadersettings))
                    {
                        doc.Load(xmlreader);
                    }
                }
                catch (Exception e) { return e; }

                // The whole document is loaded first and then walked node by node in document
                // order.
                XmlNodeReader noderreader = new XmlNodeReader(doc);
                while (noderreader.Read())
                {
                    if (noderreader.NodeType == XmlNodeType.Element)
                    {
                        if (noderreader.Name == "P") // Projektzeile
                        {
                            // The ID attribute has the form "P" plus a number, e.g. "P12" gives
                            // 12; a number that does not fit UInt16 fails the parse and ends the
                            // read.
                            if (!UInt16.TryParse(noderreader.GetAttribute("ID").Replace("P", string.Empty), out Id))
                            { return new SystemXmlReadException("Die Projekt-ID konne nicht gelesen werden!"); }

                            // An empty Name is rejected; the project is then added to the list at
                            // once, before its collectors are read.
                            Name = noderreader.GetAttribute("Name");
                            if (Name == string.Empty)
                            { return new SystemXmlReadException("Der Projektname konnte nicht gelesen werden!"); }
                            projekt = new Projekt(Id, Name);
                            Projects.Add(projekt);
                        }

                        // Collectors are only attached after a P element has been seen and go to
                        // the most recent project.
                        if ((projekt != null) && (noderreader.Name == "E_DATENSAMMLER")) // Datensammlerzeile
                        {
                            // Consumes the following nodes for as long as they are named E_DS,
                            // stopping at the first node with another name.
                            while(noderreader.Read() && noderreader.Name == "E_DS")
                            { 
                                // The closing tag of an E_DS node is skipped.
                                if (noderreader.NodeType == XmlNodeType.EndElement) { continue; }
                                // The Datensammler attribute has the form "DS" plus a number, e.g.
                                // "DS7" gives 7.
                                if (!UInt16.TryParse(noderreader.GetAttribute("Datensammler").Replace("DS", string.Empty), out DSId))
                                { return new SystemXmlReadException("Die Datensammler-ID konne nicht gelesen werden!"); }

                                // The collector stores the project's name, not its ID.
                                Datensammler ds = new Datensammler(DSId, projekt.Name);
                                projekt.DSs.Add(ds);
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

    }

    /// <summary>
    /// Datensammler-Klasse
    /// </summary>
    public class Datensammler
    {
        public UInt16 ID { get; set; }
        public string Projekt { get; set; }

        public Datensammler(UInt16 ID, string Projekt)
        {
            this.ID = ID;
            this.Projekt = Projekt;
        }
    }

    /// <summary>
    /// Projekt-Klasse
    /// </summary>
    public class Projekt
    {
        public UInt16 ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Starts empty and is filled by ReadProjects.
        /// </summary>
        public List<Datensammler> DSs;

        public Projekt(UInt16 ID, string Name)
        {
            this.ID = ID;
            this.Name = Name;
            DSs = new List<Datensammler>();
        }
    }

    /// <summary>
    /// Used for errors found in SYSTEM.XML or the system path; ReadProjects returns it rather than
    /// throwing it.
    /// </summary>
    public class SystemXmlReadException : ApplicationException
    {
        public SystemXmlReadException(string message)
            : base(message)
        {
        }
    }
}
