/*
 * Holds firmware version numbers as major.minor.revision triples, and groups the main processor,
 * DSP and Linux versions with two hardware revision bytes. EMPQVersion can be built from numbers,
 * from another instance or from dotted text, and it orders itself field by field through
 * IComparable. EMPQVersionsinfo creates zeroed versions by default and keeps its own copies of the
 * versions passed to its full constructor.
 */
using System;

namespace EMPQ_Control
{
    /// <summary>
    /// The byte fields limit major and minor to 0..255, and the UInt16 revision to 0..65535.
    /// </summary>
    public class EMPQVersion : IComparable
    {
        byte majorVersion;

        public byte MajorVersion
        {
            get { return majorVersion; }
            set { majorVersion = value; }
        }
        byte minorVersion;

        public byte MinorVersion
        {
            get { return minorVersion; }
            set { minorVersion = value; }
        }
        UInt16 revision;

        public UInt16 Revision
        {
            get { return revision; }
            set { revision = value; }
        }

        public EMPQVersion()
        {
            MajorVersion = 0;
            MinorVersion = 0;
            Revision = 0;
        }

        public EMPQVersion(byte MajorVersion, byte MinorVersion, UInt16 Revision) : this()
        {
            this.MajorVersion = MajorVersion;
            this.MinorVersion = MinorVersion;
            this.Revision = Revision;
        }

        /// <summary>
        /// Copies the three numbers into a new instance, so later changes to either object do not
        /// affect the other.
        /// </summary>
        public EMPQVersion(EMPQVersion Version)
        {
            MajorVersion = Version.majorVersion;
            MinorVersion = Version.MinorVersion;
            Revision = Version.Revision;
        }

        /// <summary>
        /// Expects at least three dot-separated parts. A major or minor part that does not parse
        /// falls back to 0, and an unparsable revision stays at its default of 0. For example,
        /// "1.300.x" gives 1.0.0, because 300 does not fit in a byte. Parts after the third are
        /// ignored.
        /// </summary>
        public EMPQVersion(string sVersion)
        {
            string[] Parts = sVersion.Split('.');
            byte Tmp;
            if (byte.TryParse(Parts[0], out Tmp))
            {
                MajorVersion = Tmp;
            }
            else
            {
                MajorVersion = 0;
            }

            if (byte.TryParse(Parts[1], out Tmp))
            {
                MinorVersion = Tmp;
            }
            else
            {
                MinorVersion = 0;
            }

            UInt16 TmpUInt16;
            if (UInt16.TryParse(Parts[2], out TmpUInt16))
            {
                Revision = TmpUInt16;
            }
        }

        /// <summary>
        /// Produces the same dotted form that the string constructor reads, e.g. 1.2.300.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, Revision);
        }

        /// <summary>
        /// Compares major, then minor, then revision, and stops at the first difference. For
        /// example, 1.2.300 against 1.10.0 stops at minor (2 &lt; 10) and gives a negative result.
        /// Any argument that is not an EMPQVersion, null included, yields -1.
        /// </summary>
        public int CompareTo(object obj)
        {
          int Result;

          EMPQVersion Vergleich;

          if (obj is EMPQVersion)
          {
            Vergleich = (obj as EMPQVersion);
          }
          else
          {
            return -1;
          }

          Result = MajorVersion.CompareTo(Vergleich.MajorVersion);

          if (Result == 0)
          {
            Result = MinorVersion.CompareTo(Vergleich.MinorVersion);
          
            if (Result == 0)
            {
              Result = Revision.CompareTo(Vergleich.Revision);
            }
          }


          return Result;
        }
    }

    /// <summary>
    /// Version set decoded from the device. Both constructors leave the three version properties
    /// non-null.
    /// </summary>
    public class EMPQVersionsinfo
    {
        EMPQVersion hauptprozessor_Version;

        public EMPQVersion Hauptprozessor_Version
        {
            get { return hauptprozessor_Version; }
            set { hauptprozessor_Version = value; }
        }
        EMPQVersion dSP_Version;

        public EMPQVersion DSP_Version
        {
            get { return dSP_Version; }
            set { dSP_Version = value; }
        }
        EMPQVersion linux_Version;

        public EMPQVersion Linux_Version
        {
            get { return linux_Version; }
            set { linux_Version = value; }
        }
        byte hardwareversion_Prozessorplatte;

        public byte Hardwareversion_Prozessorplatte
        {
            get { return hardwareversion_Prozessorplatte; }
            set { hardwareversion_Prozessorplatte = value; }
        }
        byte hardwareversion_Netzteilplatte;

        public byte Hardwareversion_Netzteilplatte
        {
            get { return hardwareversion_Netzteilplatte; }
            set { hardwareversion_Netzteilplatte = value; }
        }

        public EMPQVersionsinfo()
        {
            Hauptprozessor_Version = new EMPQVersion();
            DSP_Version = new EMPQVersion();
            Linux_Version = new EMPQVersion();
            Hardwareversion_Prozessorplatte = 0;
            Hardwareversion_Netzteilplatte = 0;
        }

        /// <summary>
        /// Copies each passed version, so the caller's objects stay independent of this instance.
        /// </summary>
        public EMPQVersionsinfo(EMPQVersion Hauptprozessor_Version, EMPQVersion DSP_Version,
            EMPQVersion Linux_Version, byte Hardwareversion_Prozessorplatte, byte Hardwareversion_Netzteilplatte)
        {
            this.Hauptprozessor_Version = new EMPQVersion(Hauptprozessor_Version);
            this.DSP_Version = new EMPQVersion(DSP_Version);
            this.Linux_Version = new EMPQVersion(Linux_Version);
            this.Hardwareversion_Prozessorplatte = Hardwareversion_Prozessorplatte;
            this.Hardwareversion_Netzteilplatte = Hardwareversion_Netzteilplatte;
        }
    }
}
