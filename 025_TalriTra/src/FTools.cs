using System;
using System.IO;
using Microsoft.Win32;
using SWTOOLS;

namespace TalriTra
{
	public static class FTools
	{
		//Pfad der Config-Daten aus Systemordner
		public const string cConfigDataPath = "KONFIGPRGDATA";

		//Bereich der TypNummern eines Gerätes wird der Geräteklasse zugewiesen (TypeNo/ Bereich)* BEreich -> z.B EML TypeNo: 123, 123 / 25 = 4 * 25 = 100 ist die Geräteklasse eines EML
		public const int cGeräteKlassenBereich_TypNr_0_999 = 25;	//EML/EMIS, PQM, EMD, EMR, EMA, EMF, EMG, EMT
		public const int cGeräteKlassenBereich_TypNr_1000_9999 = 500;	//MBUS, MODBUS , PLMASTER, EMPQ2100, EM,PQ2500,EMPQ3000, EIB 

		//vordefinierte Typnummer für das manuelle Eintragen von Analogwerten
		public const ushort TypNoManualDevice = 10100;


		//vordefinierte  DPIDs
		public const ushort cDPID_TypNr = 60000;
		public const ushort cDPID_Version = 60001;
		public const ushort cDPID_IdenStr = 60002;
		public const ushort cDPID_Name = 60003;
		public const ushort cDPID_ProgBusAdr = 60004;




		//Erlaubte Zeichen in Kanalnamen	
		private const string ErlaubteZeichenInKanalName = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZäöüßÄÖÜ01234567890 .,-_/()[]{}<>²³@°%";
		//Erlaubte Zeichen 
		private const string ErlaubteZeichenUInt = "01234567890";
		private const string ErlaubteZeichenInt = "01234567890-";
		private const string ErlaubteZeichenHexInt = "0Xx123456789abcdefABCDEF";



		//Pattern für die Config-Files
		public const string ConfigFilePattern = "{0}_DS{1}GR{2}_CONFIG{3}.XML";

		public static bool isDebugDPid(ushort DPid)
		{

            // The list is empty, so every DPID counts as a debug DPID and this always returns
            // true.
            ushort[] dpids = new ushort[0]; // Array der zu verwendenen nachverfolgenden DPIDs

            // zu verwendendes Array der DPIDs
            System.Collections.Generic.List<ushort> DebugDPIDs = new System.Collections.Generic.List<ushort>(dpids);

            //wenn die Liste keinen Eintrag hat, immer loggen
            if (DebugDPIDs.Count == 0) return true;

            //im andern Fall mur wennd er DPID loggen
            return DebugDPIDs.Contains(DPid);
		}




		//************************************ Erlaubte Zeichen bzw. Formate
		public static string Get_ErlaubteZeichenFloat()
		{
			return ErlaubteZeichenInt + SWTOOLS.swtools.GetDecimalTrenner();
		}


		public static string Get_ErlaubteZeichenPositiveFloat()
		{
			return ErlaubteZeichenUInt + SWTOOLS.swtools.GetDecimalTrenner();
		}


		public static string Get_ErlaubteZeichenInt()
		{
			return ErlaubteZeichenInt;
		}

		public static string Get_ErlaubteZeichenUInt()
		{
			return ErlaubteZeichenUInt;
		}

		public static string Get_ErlaubteZeichenHexInt()
		{
			return ErlaubteZeichenHexInt;
		}

		public static string Get_ErlaubteZeichenInKanalName()
		{
			return ErlaubteZeichenInKanalName;
		}


		//********************* Prüfen auf erlaubte Zeichen

		//ermittelt die Position eines Zeichens, das nicht in der Liste der ErlaubtenZeichen ist. Gibt die Position des ersten Zeichens, das nicht in den erlaubtem Zeichen enthalten ist
		public static int GetPosVonErstemNichtErlaubtemZeichen(string StrToCheck, string ErlaubteZeichen)
		{

			// An empty string has no disallowed character and gives -1.
			for (int i = 0; i < StrToCheck.Length; i++)
			{
				int pos = ErlaubteZeichen.IndexOf(StrToCheck[i]);
				if (pos < 0) return i;
			}

			return -1;	//kein nicht erlaubtes Zeichen gefunden. Es sind nur erlaubte Zeichen enthalten

		}


		// gibt true zurück, wenn ein nicht erlaubtes Zeichen enthalten ist 
		public static bool EnthältNichtErlaubtesZeichen(string StrToCheck, string ErlaubteZeichen)
		{
			return GetPosVonErstemNichtErlaubtemZeichen(StrToCheck, ErlaubteZeichen) >= 0;

		}



		//******************Systempfad, Programmpfad, OPCpfad, Firebird-Daten

		public static string GetSystempfad()
		{
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\GARNENO\\SYSTEM", false);

			// A missing key gives an empty string but a missing value gives null, so callers see
			// two different results.
			if (rk != null)
			{
				//x64 Pfade
				string s = ((string)(rk.GetValue("SYSTEMDIR")));

				//kein Eintrag
				if (s == null) return null;

				return SWTOOLS.swtools.ibksl(s);
			}

			return string.Empty;

		}



		public static string GetProgrammpfad()
		{
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\GARNENO\\SYSTEM", false);

			if (rk != null)
			{
				//x64 Pfade
				string s = ((string)(rk.GetValue("PROGRAMDIR")));

				//kein Eintrag
				if (s == null) return null;

				return SWTOOLS.swtools.ibksl(s);
			}

			return string.Empty;

		}


		public static string GetOPCSystempfad()
		{
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\GARNENO\\SYSTEM", false);

			if (rk != null)
			{
				//x64 Pfade
				string s = ((string)(rk.GetValue("OPC_SYSTEMDIR")));

				//kein Eintrag
				if (s == null) return null;

				return SWTOOLS.swtools.ibksl(s);
			}

			return string.Empty;

		}


		public static string GetFirebirdPath()
		{

            //Firebird x64
            string registryPath = "SOFTWARE\\Firebird Project\\Firebird Server\\Instances";
            // Tries the 64-bit registry view first and only falls back to the 32-bit view when the
            // key is missing there.
            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
			key = key.OpenSubKey(registryPath, false);

			if (key != null)
			{
				string s = ((string)(key.GetValue("DefaultInstance")));

				//kein Eintrag
				if (s == null) return null;

				return SWTOOLS.swtools.ibksl(s);
			}
			else
			{
				// x86 - Firebird Registry
				key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
				key = key.OpenSubKey(registryPath, false);
				if (key != null)
				{
					string s = ((string)(key.GetValue("DefaultInstance")));

					//kein Eintrag
					if (s == null) return null;

					return SWTOOLS.swtools.ibksl(s);

				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Gibt den String aus der Registry zurück
		/// </summary>
		public static string GetStringFromRegistry(RegistryKey RK, string Key)
		{
			if (RK != null)
			{
				return ((string)(RK.GetValue(Key)));
            }
			else
				return null;
		}


		/// <summary>
		/// Schreibt den String in die Registry
		/// </summary>
		public static Exception WriteStringToRegistry(RegistryKey RK, string Key, string Value)
		{

			try
			{
				// Creates a subkey and a value with the same name; errors are returned rather than
				// thrown, and a null key comes back as the caught exception.
				RK.CreateSubKey(Key);
				RK.SetValue(Key, Value);
				return null;
			}
			catch (Exception Ex)
			{
				return Ex;
			}
		}


		private static string GetCultureFromSprache(string Sprache)
		{
			// Any value other than exactly "GERMAN", including empty, maps to English.
			if (string.IsNullOrEmpty(Sprache)) return "en-us";

			if (Sprache == "GERMAN") return "de-de";

			return "en-us";

		}



		public static string GetSpracheAusRegistry()
		{
			RegistryKey rk;
			string sSpracheString;

			//ZUERST SPRACHE AUS DEM BENUTZER KEY LESEN
			// Eintrag hier z.B.: HKEY_CURRENT_USER\SOFTWARE\GARNENO\FRAKONET
			rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\GARNENO\\FRAKONET", false);
			sSpracheString = GetStringFromRegistry(rk, "LANGUAGE");
			// The FRAKONET user key wins over the GERAETE_MANAGER keys.
			if (!string.IsNullOrEmpty(sSpracheString)) return GetCultureFromSprache(sSpracheString);


			//DANN SPRACHE AUS DEM BENUTZER KEY LESEN
			// Eintrag hier z.B.: HKEY_CURRENT_USER\SOFTWARE\GARNENO\GERAETE_MANAGER
			rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\GARNENO\\GERAETE_MANAGER", false);
			sSpracheString = GetStringFromRegistry(rk, "LANGUAGE");
			if (!string.IsNullOrEmpty(sSpracheString)) return GetCultureFromSprache(sSpracheString);


			//DANN IM LOCAL MACHINE KEY NACHSEHEN. DER EINTRAG IST NÖTIG WEGEN DEINSTALLATION -> ABER ERST IMPORTIEREN -> DANN MUSS BENUTZER NICHTS MEHR EINSTELLEN
			// Eintrag hier: z.B. HKEY_LOCAL_MACHINE\SOFTWARE\GARNENO\GERAETE_MANAGER
			rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\GARNENO\\GERAETE_MANAGER", false);
			sSpracheString = GetStringFromRegistry(rk, "LANGUAGE");

			// The machine-wide value is copied into the user key so later calls find it in the
			// user profile.
			if (!string.IsNullOrEmpty(sSpracheString))
			{
				//Eintrag auch noch im User Profil
				rk = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GARNENO\\GERAETE_MANAGER");
				rk.SetValue("LANGUAGE", sSpracheString);
				return GetCultureFromSprache(sSpracheString);
			}

			// Returns an empty string, not a culture, when no key holds a language.
			return string.Empty;


		}


		//liefert die Kurzform des Namens des Configprogramms aus dem Programmordner
		public static string GetShortConfigProgPathName(Geräteklasse GK)
		{

			switch (GK)
			{
				case Geräteklasse.EML: return "OPT-SW";
				case Geräteklasse.EMD: return string.Empty;
				case Geräteklasse.EMR: return "EMR-SW";
				case Geräteklasse.EMA: return "EMA-SW";
				case Geräteklasse.EPQ: return "EMPQ-SW";
				case Geräteklasse.EMF: return "EMF-SW";
				case Geräteklasse.EAM: return "EMAM-SW";
				case Geräteklasse.EMT: return "EMT-SW";
				case Geräteklasse.EPX: return "EMPQ2300-SW";
				case Geräteklasse.EMX: return "EMMC2200-SW";
			}

			return string.Empty;
		}


		public static string GetConfigProgDataPath()
		{
			// Path.Combine throws if GetSystempfad returns null.
			return SWTOOLS.swtools.ibksl(Path.Combine(GetSystempfad(), cConfigDataPath));
		}


		public static string GetConfigProgDataPath(Geräteklasse GK)
		{
			string sPath = GetConfigProgDataPath();
			string ShortName = GetShortConfigProgPathName(GK);

			// Classes without a program folder, such as EMD, give an empty path instead of the
			// data root.
			if (ShortName != string.Empty)
				return SWTOOLS.swtools.ibksl(Path.Combine(sPath, ShortName));

			else
			{
				return string.Empty;
			}
		}

		public static string GetConfigProgPath(Geräteklasse GK)
		{
			string progpath = (GetProgrammpfad());
			string shortName = (GetShortConfigProgPathName(GK));
			return SWTOOLS.swtools.ibksl(Path.Combine(progpath, shortName));
		}


		// liefert den Namesn des gesamten Pfades mit Programmnamen
		public static string GetConfigProgNameWithPath(Geräteklasse GK)
		{
			switch (GK)
			{
				case Geräteklasse.EML: return GetConfigProgPath(GK) + "OPTSW32.EXE";
				case Geräteklasse.EMD: return string.Empty;
				case Geräteklasse.EMR: return GetConfigProgPath(GK) + "EMRSW.EXE";
				case Geräteklasse.EMA: return GetConfigProgPath(GK) + "EMASW.EXE";
				case Geräteklasse.EPQ: return GetConfigProgPath(GK) + "EMPQSW.EXE";
				case Geräteklasse.EMF: return GetConfigProgPath(GK) + "EMFSW.EXE";
				case Geräteklasse.EAM: return GetConfigProgPath(GK) + "EMAM-SW.EXE";
				case Geräteklasse.EMT: return GetConfigProgPath(GK) + "EMTSW.EXE";
				case Geräteklasse.EPX: return GetConfigProgPath(GK) + "EMPQ2300SW.EXE";
				case Geräteklasse.EMX: return GetConfigProgPath(GK) + "EMMC2200SW.EXE";
			}

			return string.Empty;
		}




		//gibt zurück, ob es sich um einen Geräte Buscoupler handelt, dessen PLC busmasterfähig ist. Dann muss dort die NetID gesetzt werden. Ist nicht busmasterfähig, dann bleibt die NetID auf 0
		public static bool IsBusMaster(Geräteklasse GK)
		{

			switch (GK)
			{
				case Geräteklasse.EML: return false;
				case Geräteklasse.EMD: return false;
				case Geräteklasse.EMR: return false;
				case Geräteklasse.EMA: return false;
				case Geräteklasse.EPQ: return false;
				case Geräteklasse.EMF: return false;
				case Geräteklasse.EAM: return false;
				case Geräteklasse.EMT: return true;
				case Geräteklasse.EPX: return false;
				case Geräteklasse.EMX: return true;
			}

			return false;
		}




		//Gibt zurück, ob eine TypeNo von einem EMIS1500 im Kompatibilitätsmodus zur EMIS1500 kommt
		public static bool isEMIS1500_Compatible(ushort TypeNo)
		{
			// Only type numbers 20..29 count as compatible.
			if (TypeNo < 20) return false;
			if (TypeNo > 29) return false;
			return true;
		}






		//*********************** Config-Files

		//Dateiname für ein Configfile
		public static string GetConfigFilename(Geräteklasse GK, ushort DSid, ushort GRid, uint Version)
		{
			string file;

			// Version 0 gives the name without a version suffix; other versions are padded to four
			// digits, e.g. 7 becomes "_0007".
			if (Version != 0)
				file = string.Format(ConfigFilePattern, new object[] { GK.ToString(), DSid.ToString(), GRid.ToString(), "_" + Version.ToString("0000") });

			else
			{
				file = string.Format(ConfigFilePattern, new[] { GK.ToString(), DSid.ToString(), GRid.ToString(), string.Empty });
			}

			return file;

		}

		//ermittelt die nächste Versionsnummer für ein Config-File, die in der Datei steht
		public static uint GetNextConfigFileVersion(Geräteklasse GK, ushort DSid, ushort GRid)
		{
			string path = GetConfigProgDataPath(GK);
			string sPattern = string.Format(ConfigFilePattern, new object[] { GK.ToString(), DSid.ToString(), GRid.ToString(), "_*" });
			// Throws if the folder does not exist; an unknown class gives an empty path here.
			string[] files = Directory.GetFiles(path, sPattern);

			//Wenn noch kein Config-File vorhanden ist, dann kommt ein Config-File mit Versionsnummer 1
			uint Result = 0;

			foreach (string file in files)
			{
				string Filename = Path.GetFileName(file);
				// The version is taken between "CONFIG_" and the following "."; file names without
				// a number are skipped.
				string VersionsStr = SWTOOLS.swtools.GetEintrag(Filename, 0, "CONFIG_", ".", false);
				uint VersionsNr;

				if (uint.TryParse(VersionsStr, out VersionsNr))
				{
					if (VersionsNr > Result)
						Result = VersionsNr;
				}

			}

			// With no versioned file the result is 1; otherwise one more than the highest version
			// found.
			return Result + 1;

		}




		//entfernt die ältesten Config Files beginnend bei hohem AnzahlFilesCount in der Liste bzw. bei niedriger Version
		public static int RemoveOldConfigFiles(Geräteklasse GK, ushort DSid, ushort GRid, uint AnzahlConfigFiles)
		{
			int AnzahlGelöscht = 0;
			string path = GetConfigProgDataPath(GK);
			string sPattern = string.Format(ConfigFilePattern, new object[] { GK.ToString(), DSid.ToString(), GRid.ToString(), "_*" });
			string[] files = Directory.GetFiles(path, sPattern);

			// Nothing is deleted as long as the count is within the limit; a limit of 0 deletes
			// every versioned file.
			if (files.Length <= AnzahlConfigFiles) return AnzahlGelöscht;

			System.Collections.Generic.List<string> Filelist = new System.Collections.Generic.List<string>();
			Filelist.AddRange(files);
			// An ordinal string sort only matches version order because GetConfigFilename pads
			// versions to four digits; a version of 10000 or more sorts before lower ones.
			Filelist.Sort();

			uint Count = 0;
			// At most 500 files are deleted per call.
			while (Filelist.Count > AnzahlConfigFiles && Count < 500)
			{
				try
				{
					File.Delete(Filelist[0]);
					Filelist.RemoveAt(0);
					AnzahlGelöscht++;
				}
				catch (Exception)
				{

					// A failed delete returns -100 minus the number already deleted, e.g. -102
					// after two successful deletions.
					return -100 - AnzahlGelöscht;
				}

				Count++;
			}
			return AnzahlGelöscht;
		}






		//*********************************** Konvertierung von Zahlen
		public static Int64 Int40ToInt64(byte[] B)
		{
			byte[] Is = new byte[8];

			//die ersten 5 Bytes in umgekehrter Reihenfolge kopieren
			for (int i = 0; i <= 4; i++)
			{
				// Reverses byte order: input is big-endian, BitConverter expects little-endian on
				// the usual platforms, e.g. {0x00,0x00,0x00,0x01,0x00} gives 256.
				Is[4 - i] = B[i];
			}

			// Bit 39 set means the 40-bit value is negative, so the upper three bytes become 0xFF;
			// e.g. {0xFF,0xFF,0xFF,0xFF,0xFF} gives -1.
			if ((Is[4] & 0x80) > 0)
			{
				//wenn negativ dann die restlichen Bytes ungleich 0 
				for (int i = 5; i <= 7; i++)
					Is[i] = 0xff;
			}
			//ansonsten sind diese 0

			return BitConverter.ToInt64(Is, 0);
		}



		/// <summary>
		/// Keeps only the low 40 bits in big-endian order; values outside the 40-bit range lose
		/// their upper bytes without any error.
		/// </summary>
		public static byte[] Int64ToInt40(Int64 I64)
		{
			byte[] ChannelVal = new byte[5];
			byte[] Buffer = BitConverter.GetBytes(I64);

			for (int i = 0; i <= 4; i++)
			{
				ChannelVal[i] = Buffer[4 - i];
			}

			return ChannelVal;
		}


		/// <summary>
		/// erweitert einen 5 Byte Wert vorzeichenrichtig auf einen 64 Bit Wert
		/// </summary>
		public static Int64 Int64KorrInt40(Int64 Ikorr)
		{
			// Treats bit 39 as the sign and overwrites bytes 5..7, so any bits above bit 39 in the
			// input are discarded, e.g. 0x00000080_00000000 becomes -549755813888.
			byte[] I = BitConverter.GetBytes(Ikorr);
			if ((I[4] & 0x80) > 0)
			{
				//wenn negativ dann die restlichen Bytes ungleich 0 
				for (int i = 5; i <= 7; i++)
					I[i] = 0xff;
			}
			else
			{
				for (int i = 5; i <= 7; i++)
					I[i] = 0;
			}

			return BitConverter.ToInt64(I, 0);

		}



		public static Int64 Int48ToInt64(byte[] B)
		{
			byte[] Is = new byte[8];

			//die ersten 6 Bytes in umgekehrter Reihenfolge kopieren
			for (int i = 0; i <= 5; i++)
			{
				// Same big-endian to little-endian reversal as the 40-bit case, but over six bytes
				// with the sign in bit 47.
				Is[5 - i] = B[i];
			}

			if ((Is[5] & 0x80) > 0)
			{
				//wenn negativ dann die restlichen Bytes ungleich 0 
				for (int i = 6; i <= 7; i++)
					Is[i] = 0xff;
			}
			//ansonsten sind diese 0

			return BitConverter.ToInt64(Is, 0);
		}


		/// <summary>
		/// Keeps only the low 48 bits in big-endian order; higher bits are dropped silently.
		/// </summary>
		public static byte[] Int64ToInt48(Int64 I64)
		{
			byte[] Buf = BitConverter.GetBytes(I64);
			byte[] Dat = new byte[6];
			for (int i = 0; i <= 5; i++)
			{
				Dat[i] = Buf[5 - i];
			}
			return Dat;
		}



		//6 Byte -> Int64 
		//Umkehrung Low 32 Bit -> High32 Bbit im Gegensatz zu INT36
		public static Int64 EML48ToInt64(byte[] B)
		{
			//LS und HS vertauschen
			byte[] Is = new byte[8];

			//die ersten 4 Bytes in umgekehrter Reihenfolge kopieren
			Is[3] = B[0];
			// The first four input bytes hold the low 32 bits big-endian, the last two hold bits
			// 32..47, so the two halves swap order compared with the plain 48-bit layout.
			Is[2] = B[1];
			Is[1] = B[2];
			Is[0] = B[3];

			// Bytes 6 and 7 stay zero, so this value is never sign-extended and is always
			// non-negative.
			Is[5] = B[4];
			Is[4] = B[5];

			return BitConverter.ToInt64(Is, 0);

		}

		public static byte[] Int64ToEML48(Int64 I64)
		{
			byte[] Buf = BitConverter.GetBytes(I64);
			byte[] Dat = new byte[6];

			// Exact inverse of EML48ToInt64: low 32 bits first in big-endian, then bits 32..47 in
			// big-endian.
			Dat[0] = Buf[3];
			Dat[1] = Buf[2];
			Dat[2] = Buf[1];
			Dat[3] = Buf[0];
			Dat[4] = Buf[5];
			Dat[5] = Buf[4];

			return Dat;
		}








		//*************************************Extrahieren der SerienNummer aus dem IdentString
		public static string FormatSerNr(string sSerNr)
		{
			ushort TempNr;

			// Only numbers that fit in a ushort are padded to six digits, e.g. "42" gives
			// "000042"; larger or non-numeric input is returned unchanged.
			if (ushort.TryParse(sSerNr, out TempNr))
			{
				return TempNr.ToString("000000");
			}

			else return sSerNr;

		}



		public static UInt32 GetSerNrFromIdenStr(string IdentString)
		{

			//kein gültiger Identstring
			if (IdentString.Length < 19) return 0;

			UInt32 tmp;
			// Everything from index 13 to the end must parse as a number, otherwise 0 is returned;
			// strings shorter than 19 also give 0 and a null string throws.
			if (UInt32.TryParse(IdentString.Substring(13), out tmp))
				return tmp;

			else
				return 0;

		}




		//liefert die Bezeichnung eines Gerätetyps entsprechend der TypNr
		public static string GetGeräteTypStrFromTypNr(ushort TypNr)
		{
			switch (TypNr)
			{
				case 20: return "EMIS 1500";
				case 21: return "PQM 1588";
				case 60: return "EMG 1500";

				case 100: return "EML 1101";
				case 200: return "EMD 1101";
				case 300: return "EMR 1100";
				case 310: return "EMR 1100 S/L";
				case 400: return "EMA 1100";
				case 401: return "EMA 1101";
				case 402: return "EMA 1101 S/L";
				case 450: return "EM-PQ 1500";
				case 500: return "EMF 1100";
				case 501: return "EMF 1101-A";
				case 502: return "EMF 1101-B";
				case 510: return "EMF 1102";
				case 550: return "EM-AM 2108";
				case 700: return "EMT 1101";
				case 800: return "EM-PQ 2300";
				case 825: return "EM-MC 2200";   

				case 1000: return "PLMASTER";
				case 10450: return TalriTra_Res.EMPQ1500MWS;
				case 10510: return TalriTra_Res.EMF1102MWS;



				case 12000: return TalriTra_Res.CSVImport;
			}


			// Ranges are checked after the exact cases, so explicit type numbers in the switch
			// take priority.
			if ((TypNr >= 2000) && (TypNr < 2500)) return TalriTra_Res.Mbus_Gerät;
			if ((TypNr >= 2500) && (TypNr < 2750)) return TalriTra_Res.ModBus_Gerät;
			if ((TypNr >= 2750) && (TypNr < 3000)) return TalriTra_Res.ModBus_IP_Gerät;

			if (TypNr == 3000) return "EM-PQ 2100";
			if (TypNr == 3025) return "EM-PQ 2200";
			if (TypNr == 3050) return "EM-PQ 2500";
			if (TypNr == 3075) return "EM-PQ 3000";


			if ((TypNr >= 3100) && (TypNr < 3500)) return string.Format(TalriTra_Res.Typisiertes_Modbus_Gerät, TypNr);
			if ((TypNr >= 4000) && (TypNr < 4500)) return TalriTra_Res.EIB_Gerät;

			if (TypNr == TypNoManualDevice) return TalriTra_Res.Manual_Input;

			return string.Empty;
		}


		//liefert die Bezeichnung eines Buscouplertypes je nach Typnummer
		public static string GetBuskopplerTypStrFromTypNr(ushort TypNr)
		{
			switch (TypNr)
			{
				case 20: return "EMIS 1500";
				case 21: return "PQM 1588";
				case 50: return "EMP 1100";
				case 60: return "EMG 1500 PN";
				case 70: return TalriTra_Res.EMIS1500intererKoppler;
				case 80: return TalriTra_Res.RS232_Adapter;
				case 700: return TalriTra_Res.EMT1101Koppler;
				case 800: return TalriTra_Res.EMPQ2300Koppler;
				case 825: return TalriTra_Res.EMMC2200Koppler;

				case 1000: return TalriTra_Res.PLMASTER;
				case 2000: return TalriTra_Res.Mbus_Koppler;
				case 2500: return TalriTra_Res.Modbus_Koppler;
				case 2750: return TalriTra_Res.Modbus_TCP_Koppler;
				case 4000: return TalriTra_Res.EIB_Koppler;
				case 10000: return TalriTra_Res.VirtuellerBK;
			}

			return "UNKNOWN BUSCOUPLERTYPE";
		}




		public static string GetDatensammlerTypStrFromTypNr(ushort TypNr)
		{
			switch (TypNr)
			{
				case 20: return "EMIS 1500";
				case 21: return "PQM 1588";
				case 10000: return TalriTra_Res.VirtuellerDS;
			}

			return string.Empty;
		}

		//Die typnr ergibt sich durch eine Division. Funktioniert nur für die EMIS1100 Geräte.
		//Gerätebezeichnung : Typnr / 25 * 25 -> Geräteklasse 
		//EML 1101:		100/25     erg: 4 * 25 -> 100 = Geräteklasse
		//EMR 1100:		300/25     erg: 12 * 25 -> 300
		//EMA 1101:		401/25:    erg: 16 * 25 -> 400
		//EMF 1101-A	501/25     erg: 20 * 25 -> 500
		public static Geräteklasse GetGeräteKlasseFromTypNr(ushort TypNr)
		{

			// Integer division then multiplication rounds down to the class base of its 25-wide
			// block, e.g. 401 / 25 = 16, 16 * 25 = 400; the result is cast to the enum even when
			// no member has that value.
			if (TypNr < 1000) return (Geräteklasse)(TypNr / cGeräteKlassenBereich_TypNr_0_999 * cGeräteKlassenBereich_TypNr_0_999);

			else if (TypNr == 1000) return Geräteklasse.PLMASTER;
			else if ((TypNr >= 2000) && (TypNr < 2500)) return Geräteklasse.MBUS;
			else if ((TypNr >= 2750) && (TypNr < 3000)) return Geräteklasse.MODBUSTCP;
			else if (TypNr == 3000) return Geräteklasse.EMPQ2100;
			else if (TypNr == 3025) return Geräteklasse.EMPQ2200;
			else if (TypNr == 3050) return Geräteklasse.EMPQ2500;
			else if (TypNr == 3075) return Geräteklasse.EMPQ3000;
			else if ((TypNr >= 2500) && (TypNr < 3500)) return Geräteklasse.MODBUS;
			else if ((TypNr >= 4000) && (TypNr < 4250)) return Geräteklasse.EIB;

			else return Geräteklasse.UNDEFINED;
		}



		//******************************* Berechnung der Zeitstempel

		public static UInt32 GetTimeStampNextIntervall(UInt32 Start, UInt32 Interval)
		{
			UInt32 timestamp;
			UInt32 trend;
			UInt32 v;

			timestamp = swtools.TimeToTime1980(DateTime.UtcNow);

			// Unsigned arithmetic: if Start is later than now, the difference wraps around to a
			// large value instead of going negative; an Interval of 0 throws
			// DivideByZeroException.
			v = timestamp - Start;
			v = v / Interval;
			// Rounds down to the last interval boundary and adds one more interval, e.g. Start
			// 1000, Interval 60, now 1130: v = 2, result 1000 + 3*60 = 1180; at exactly a boundary
			// the next one is returned.
			trend = Start + (v + 1) * Interval;

			return trend;

		}


		public static DateTime GetTimeStampNextIntervall(DateTime Start, TimeSpan Interval)
		{
			// The interval is cut to whole seconds, so intervals below one second become 0.
			UInt32 NextIntervall = GetTimeStampNextIntervall(swtools.TimeToTime1980(Start), (uint)Interval.TotalSeconds);

			return SWTOOLS.swtools.Time1980ToTime(NextIntervall);
		}






		//Zerlegt einen SysId in den DSid, GRid und DPId
		public static void GetIDsFromSysID(UInt32 SysId, out byte DSid, out byte GRid, out UInt16 DPid)
		{
			// Layout of a SysId: bits 24..31 DSid, bits 16..23 GRid, bits 0..15 DPid; SetSysId
			// builds the reverse.
			DSid = (byte)((SysId >> 24) & 0x000000ff);
			GRid = (byte)((SysId >> 16) & 0x000000ff);
			DPid = (ushort)(SysId & 0x0000ffff);
		}


		public static string GetSysIdStr(UInt32 SysId)
		{
			byte DSid;
			byte GRid;
			UInt16 DPid;

			GetIDsFromSysID(SysId, out DSid, out GRid, out DPid);

			// The outer string.Format gets no arguments, so braces left in the formatted text
			// would make it throw.
			return string.Format(string.Format(TalriTra_Res.SysIdStr, new object[] { DSid, GRid, DPid }));
		}




		//Setzt die einzelnen IDS in einen SysId Zusammen
		public static UInt32 SetSysId(byte DSid, byte GRid, UInt16 DPid)
		{
			// The fields do not overlap, so addition acts like a bitwise OR, e.g. DSid 1, GRid 2,
			// DPid 3 gives 0x01020003.
			return ((UInt32)DSid << 24) + ((UInt32)GRid << 16) + DPid;
		}


		//konvertiert EIn Byte in einen HDBEntry_Status Wert
		public static HDBEntry_Status Get_HDBEntryStatus(byte bStatus)
		{
			try
			{
				// An enum cast never throws, so an undefined byte is returned as is and the catch
				// is never used.
				return (HDBEntry_Status)bStatus;

			}
			catch (Exception)
			{

				return HDBEntry_Status.ERR_STATUS_NOT_DEFINED;
			}

		}

		//prüft, ob der angebvene HDBEntry_Status einen fehlerfreien Wert angibt
		public static bool HDBEntry_Status_OK(byte bStatus)
		{
			// Status values 0..63 count as good; 64 and above as not good.
			return bStatus < 64;

		}






		/// <summary>
		///  liefert den Zugehörigen StatusString für den status einer History
		/// </summary>
		public static string GetStatusStr(short Status)
		{
			try
			{


				// Undefined values take the default branch and show the number through the
				// resource format.
				HDBEntry_Status _Status = (HDBEntry_Status)Status;

				switch (_Status)
				{

					case HDBEntry_Status.OK_more_than_1_Entries:
						return TalriTra_Res.OK_Mehr_als_1_Wert_pro_Intervall_erfasst;
					case HDBEntry_Status.OK_more_than_2_Entries:
						return TalriTra_Res.OK_Mehr_als_2_Werte_pro_Intervall_erfasst;
					case HDBEntry_Status.OK_more_than_4_Entries:
						return TalriTra_Res.OK_Mehr_als_4_Werte_pro_Intervall_erfasst;
					case HDBEntry_Status.OK_more_than_8_Entries:
						return TalriTra_Res.OK_Mehr_als_8_Werte_pro_Intervall_erfasst;
					case HDBEntry_Status.OK_more_than_16_Entries:
						return TalriTra_Res.OK_Mehr_als_16_Werte_pro_Intervall_erfasst;
					case HDBEntry_Status.OK_more_than_32_Entries:
						return TalriTra_Res.OK_Mehr_als_32_Werte_pro_Intervall_erfasst;
					case HDBEntry_Status.OK_more_than_64_Entries:
						return TalriTra_Res.OK_Mehr_als_64_Werte_pro_Intervall_erfasst;

					case HDBEntry_Status.OK_more_than_128_Entries_or_Counter:
						return TalriTra_Res.OK_Mehr_als_128_Werte_pro_Intervall_erfasst;
					case HDBEntry_Status.OK_NegCounterSkip_detected:
						return TalriTra_Res.OK_Negativer_Zählersprung_Wert_wurde_ignoriert;
					case HDBEntry_Status.OK_PosCounterSkip_detected:
						return TalriTra_Res.OK_Positiver_Zählersprung_Wert_wurde_ignoriert;
					case HDBEntry_Status.OK_Value_changed_manually:
						return TalriTra_Res.OK_Wert_wurde_manuell_geändert;
					case HDBEntry_Status.OK_Value_inserted_manually:
						return TalriTra_Res.OK_Wert_wurde_nachträglich_eingefügt;
					case HDBEntry_Status.OK_Interpolated_Value_inserted_automatically:
						return TalriTra_Res.OK_Interpolierter_Wert_wurde_automatisch_eingefügt;


					case HDBEntry_Status.ERR_ERR_Device_not_reachable:
						return TalriTra_Res.FEHLER_Gerät_nicht_erreichbar;
					case HDBEntry_Status.ERR_Address_does_not_Exist:
						return TalriTra_Res.FEHLER_Adresse_existiert_nicht_im_Gerät;
					case HDBEntry_Status.ERR_Value_not_yet_available:
						return TalriTra_Res.FEHLER_Wert_ist_noch_nicht_verfügbar;
					case HDBEntry_Status.ERR_Value_can_not_be_calculated:
						return TalriTra_Res.FEHLER_Wert_kann_nicht_berrechnet_werden;
					case HDBEntry_Status.ERR_Data_point_does_not_exist:
						return TalriTra_Res.FEHLER_Datenpunkt_existiert_nicht;
					case HDBEntry_Status.ERR_Invalid_Float_Value:
						return TalriTra_Res.FEHLER_Ungültiger_Gleitkommawert;
					case HDBEntry_Status.ERR_Mbus_CodeF_Invalid:
						return TalriTra_Res.FEHLER_MbusCodeF_ist_ungültig;

					case HDBEntry_Status.INTERPOLATED_Device_not_reachable:
						return TalriTra_Res.OK_Wert_wurde_interpoliert_da_Gerät_nicht_erreichbar;
					case HDBEntry_Status.INTERPOLATED_Address_does_not_Exist:
						return TalriTra_Res.OK_Wert_wurde_interpoliert_da_Adresse_im_Gerät_nicht_existiert;
					case HDBEntry_Status.INTERPOLATED_Value_not_yet_available:
						return TalriTra_Res.OK_Wert_wurde_interpoliert_da_Wert_noch_nicht_verfügbar_ist;
					case HDBEntry_Status.INTERPOLATED_Value_can_not_be_calculated:
						return TalriTra_Res.OK_Wert_wurde_interpoliert_da_der_Wert_nicht_berechnet_werden_konnte;
					case HDBEntry_Status.INTERPOLATED_Data_point_does_not_exist:
						return TalriTra_Res.OK_Wert_wurde_interpoliert_da_der_Datenpunkt_nicht_existiert;
					case HDBEntry_Status.INTERPOLATED_Invalid_Float_Value:
						return TalriTra_Res.OK_Wert_wurde_interpoliert_da_der_Gletkommawert_ungültig_ist;
					case HDBEntry_Status.INTERPOLATED_Mbus_CodeF_Invalid:
						return TalriTra_Res.OK_Wert_wurde_interpoliert_da_der_MbusCodeF_ungültig_ist;

					case HDBEntry_Status.ERR_STATUS_NOT_DEFINED:
						return TalriTra_Res.FEHLER_Unbekannter_Fehler;

					default:
						return string.Format(TalriTra_Res.FEHLER_Unbekannter_Fehler_0, Status);
				}
			}
			catch
			{
				return string.Format(TalriTra_Res.FEHLER_Unbekannter_Fehler_0, Status);
			}
		}



		/// <summary>
		/// Liefert die bezeichung einer Verarbeitungsart
		/// </summary>
		public static string GetProcessingStr(short Verarbeitungsart)
		{
			switch (Verarbeitungsart)
			{
				case (short)HDB_ProcessingTypes.ONLINE: return TalriTra_Res.ONLINE;
				case (short)HDB_ProcessingTypes.MITTEL: return TalriTra_Res.MITTEL;
				case (short)HDB_ProcessingTypes.MAX: return TalriTra_Res.MAX;
				case (short)HDB_ProcessingTypes.MIN: return TalriTra_Res.MIN;
				case (short)HDB_ProcessingTypes.ABS: return TalriTra_Res.ABS;
				case (short)HDB_ProcessingTypes.DIFF: return TalriTra_Res.DIFF;
				case (short)HDB_ProcessingTypes.ANZ: return TalriTra_Res.ANZ;
				case (short)HDB_ProcessingTypes.PROZ: return TalriTra_Res.PROZ;
				case (short)HDB_ProcessingTypes.EREIG: return TalriTra_Res.EREIG;
				case (short)HDB_ProcessingTypes.IDLE: return TalriTra_Res.IDLE;
				case (short)HDB_ProcessingTypes.ÄND: return TalriTra_Res.ÄND;
				case (short)HDB_ProcessingTypes.ZÄHL: return TalriTra_Res.ZÄHL;
                case (short)HDB_ProcessingTypes.ANZÄND: return TalriTra_Res.ANZÄND;
                case (short)HDB_ProcessingTypes.MBUSSPEZ: return TalriTra_Res.MBUSSPEZ;


                default: return TalriTra_Res.Unbekannt;

			}



		}





	}
}
