/*
 * Writes one semicolon-separated import file with four sections in a fixed order: [DEVICE],
 * [CHANNEL], [TYPE] and [DATA]. The Device, Channel and Data classes below each format one line.
 * Device and channel lines come from the configuration's datapoints; data rows come from each OPC
 * server's history entries, read through ServerHistoryData. Write_CSV opens the StreamWriter held
 * in sw and calls the section writers, so they can only run inside that call. All three row kinds
 * share the fixed device_no and a serial number built from DS_Id and GR_Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using ConfigFile;
using SWTOOLS;
using MireTo;

namespace SyneTec
{
    internal class CsvFile
    {
        private string filename;
        private ConfigFile.OPCCLIENT_SETTINGS config;
        /// <summary>
        /// Written into every device, channel and data row of the file.
        /// </summary>
        private ushort device_no = 10300;
        private OpcClientController oCC;
        /// <summary>
        /// Assigned only by the using block in Write_CSV and disposed at its end.
        /// </summary>
        private StreamWriter sw;
        private string dataDir;
        public string Filename { get { return filename; } }
        /// <summary>
        /// Matches the single type entry 00 that Write_TYPE writes.
        /// </summary>
        private byte Type_no = 0; //"00; Absolutwert";
        /// <summary>
        /// Keyed and sorted by serial number; cleared and refilled on each Write_DEVICE call.
        /// </summary>
        private SortedList<ushort, Device> devices;
        /// <summary>
        /// Keyed and sorted by datapoint ID; cleared and refilled on each Write_CHANNEL call.
        /// </summary>
        private SortedList<ushort, Channel> channels;

        //=================================================================
        public CsvFile(string Filename, OPCCLIENT_SETTINGS Config, string DataDir, OpcClientController OCC)
        //=================================================================
        {
            filename = Filename;
            config = Config;
            dataDir = DataDir;
            oCC = OCC;

            // Makes sure the target folder exists before the writer opens the file.
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            devices = new SortedList<ushort, Device>();
            channels = new SortedList<ushort, Channel>();
        }

        //----------------------------------------------------
        private string GetDeviceNameFromDP(DATAPOINT DP)
        //----------------------------------------------------
        {
            return String.Format("Import von OPC-Client für GR {0} an DS {1}", DP.GR_Id, DP.DS_Id);
        }
        //-----------------------------------------------------
        private string GetChannelNameFromOPCItem(string OpcItem)
        //-----------------------------------------------------
        {
            // Returns the part after the last dot, so "Server.Group.Temp" gives "Temp"; without a
            // dot it returns the whole string.
            string[] items = OpcItem.Split(new char[] { '.' });
            if (items.Length > 0)
                return items[items.Length - 1];
            else
                return string.Empty;
        }

        //--------------------------------
        private OPCErrors Write_DEVICE()
        //--------------------------------
        {
            sw.WriteLine("[DEVICE]");
            
            devices.Clear();
            
            foreach (DATAPOINT dp in config.DataPoints)
            {
                // Serial number is DS_Id * 256 + GR_Id, so DS 3 and GR 2 give 770. It stays
                // distinct only while GR_Id is below 256 and the sum is below 65536.
                ushort serial_no = (ushort)(dp.DS_Id * 256 + dp.GR_Id);
                // Several datapoints on the same collector and group share one device line.
                if (!devices.ContainsKey(serial_no))
                {
                    string name = GetDeviceNameFromDP(dp);
                    Device device = new Device(device_no, serial_no, name);
                    devices.Add(serial_no, device);
                }
            }
            foreach (Device device in devices.Values)
            {
                sw.WriteLine(device.ToString());
            }
            // Without datapoints there are no devices, and Write_CSV then writes no further
            // sections.
            if (devices.Count > 0)
            {
                return OPCErrors.OK;
            }
            else
            {
                return OPCErrors.errCsvNoDevicesFound;
            }
        }

        //-----------------------------
        private OPCErrors Write_CHANNEL()
        //-----------------------------
        {
            sw.WriteLine(string.Empty);
            sw.WriteLine("[CHANNEL]");

            channels.Clear();

            foreach (DATAPOINT dp in config.DataPoints)
            {
                ushort channel_no = dp.ID;
                // For a repeated datapoint ID the first datapoint wins. The channel name is the
                // full OPC item text.
                if (!channels.ContainsKey(dp.ID))
                {
                    string name = dp.OpcItem;
                    ushort serial_no = (ushort)(dp.DS_Id * 256 + dp.GR_Id);
                    Channel channel = new Channel(device_no, serial_no, channel_no, name);
                    channels.Add(channel_no, channel);
                }
            }
            foreach (Channel channel in channels.Values)
            {
                sw.WriteLine(channel.ToString());
            }
            if (devices.Count > 0)
            {
                return OPCErrors.OK;
            }
            else
            {
                return OPCErrors.errCsvNoDevicesFound;
            }
        }

        //-------------------------
        private OPCErrors Write_TYPE()
        //-------------------------
        {
            //[TYPE]
            //00; Absolutwert
            sw.WriteLine(string.Empty);
            sw.WriteLine("[TYPE]");
            sw.WriteLine("00; Absolutwert");
            return OPCErrors.OK;
        }

        //---------------------------------------------------
        private void WriteDummyEntryForEachDatapoint()
        //---------------------------------------------------
        {
            sw.WriteLine(string.Empty);
            sw.WriteLine("//Dummy-Value from each datapoint of OPC client configuration");
            // One row per datapoint, with value 0 and the current UTC time; these rows are not
            // counted in AnzahlGood.
            foreach (DATAPOINT dp in config.DataPoints)
            {
                ushort serial_no = (ushort)(dp.DS_Id * 256 + dp.GR_Id);
                Data data = new Data(device_no, serial_no, dp.ID, Type_no, DateTime.UtcNow, 0, dp.Unit);
                sw.WriteLine(data.ToString());
            }
        }

        //--------------------------------------------------
        private OPCErrors Write_DATA(out uint AnzahlGood, bool MakeDummyEntryForEachDatapoint)
        //--------------------------------------------------
        {
            AnzahlGood = 0;
            OPCErrors oE = OPCErrors.OK;
            sw.WriteLine(string.Empty);
            sw.WriteLine("[DATA]");
            // Each server's history is read separately; oE keeps the first non-OK result while
            // later servers are still written.
            foreach (OPCSERVER opcServer in config.OpcServers)
            {
                ushort opcServerId = opcServer.ID;
                ServerHistoryData shd = new ServerHistoryData(opcServerId, config, dataDir, oCC);
                List<ServerHistoryEntry> shes;
                OPCErrors result = shd.ReadAllEntries(out shes);
                if (oE == OPCErrors.OK)
                {
                    oE = result;
                }
                // A partly bad file (under 10 % bad lines) still gives its good entries.
                if (result == OPCErrors.OK || result == OPCErrors.errReadFromServerHistoryFilePartialyFailed)
                {
                    foreach (ServerHistoryEntry she in shes)
                    {
                        // An entry whose datapoint is not in the configuration is logged and
                        // skipped.
                        DATAPOINT dp = DATAPOINT.Find(she.DP_Id);
                        if (dp == null)
                        {
                            LogText.Write_Line(Loglevel.Errors, String.Format("beim Erstellen der CSV-Datei wurde der Datenpunkt {0} in der Konfiguration nicht gefunden!",she.DP_Id), TimeMode.Time_Date_ms);
                            if (oE == OPCErrors.OK)
                            {
                                oE = OPCErrors.errCreateCSVDatapointNotFound;
                            }
                        }
                        else
                        {
                            ushort serialNo = (ushort)(dp.DS_Id * 256 + dp.GR_Id);
                            // Only GOOD quality values become rows and count toward AnzahlGood;
                            // entries of any other quality are dropped without a log line.
                            if (((OPCQuality)she.Quality) == OPCQuality.OPC_QUALITY_GOOD)
                            {
                                Data data = new Data(device_no, serialNo, dp.ID, Type_no, she.UtcTime, she.Value, dp.Unit);
                                sw.WriteLine(data.ToString());
                                AnzahlGood++;
                            }
                        }
                    }
                }
            }
            if (MakeDummyEntryForEachDatapoint)
            {
                WriteDummyEntryForEachDatapoint();
            }
            return oE;
        }

        //-----------------------------------------------------------------------------------
        public OPCErrors Write_CSV(out uint AnzahlGood, bool MakeDummyEntryForEachDatapoint)
        //----------------------------------------------------------------------------------
        {
            AnzahlGood = 0;
            try
            {
                // Opened with append set to false, so an existing file is overwritten; the text is
                // written in code page 1252.
                using (sw = new StreamWriter(Filename, false, Encoding.GetEncoding(1252)))
                {
                    OPCErrors oE;
                    // Later sections are written only while the device step succeeded; with no
                    // devices the file holds just the [DEVICE] header.
                    oE = Write_DEVICE();
                    if (oE == OPCErrors.OK)
                    {
                        Write_CHANNEL();
                    }
                    if (oE == OPCErrors.OK)
                    {
                        Write_TYPE();
                    }
                    if (oE == OPCErrors.OK)
                    {
                       Write_DATA(out AnzahlGood, MakeDummyEntryForEachDatapoint);
                    }
                    if (oE != OPCErrors.OK)
                    {
                        LogText.Write_Line(Loglevel.Errors, String.Format("Erstellen der CSV-Datei fehlgeschlagen! ({0})", oE), TimeMode.Time_Date_ms);
                    }
                    return oE;
                }
            }
            catch (Exception exception)
            {
                LogText.Write_Line(Loglevel.Errors, String.Format("Erstellen der CSV-Datei fehlgeschlagen! \n({0})", swtools.GetCompleteExceptionMessage(exception)), TimeMode.Time_Date_ms);
                // An I/O failure while opening or writing the file ends here.
                return OPCErrors.errCreateCSVFileFailed;
            }
        }
    }

    internal class Device
    {
        //."Absolutnummer; Seriennummer; Name" in CSV_Zeile: 00000; 00000; Testgerät
        public ushort Device_No { get; set; }
        public ushort Serial_No { get; set; }
        public string Name { get; set; }

        //==========================================================
        public Device(ushort Device_No, ushort Serial_No, string Name)
        //===========================================================
        {
            this.Device_No = Device_No;
            this.Serial_No = Serial_No;
            this.Name = Name;
        }

        //--------------------------
        public override string ToString()
        //--------------------------
        {
            // D5 pads to five digits, so serial 770 prints as "00770"; the line ends with a
            // semicolon after the name.
            return String.Format("{0:D5}; {1:D5}; {2};", Device_No, Serial_No, Name);
        }
    }

    internal class Channel
    {
        //."Absolutnummer; Seriennummer; Kanalnummer; Name" in CSV_Zeile: 00000; 00000; 000; Geraet IsoTrans Element RS485
        public ushort Device_No { get; set; }
        public ushort Serial_No { get; set; }
        public ushort Channel_No { get; set; }
        public string Name { get; set; }

        //=========================================================================================
        public Channel(ushort Device_No, ushort Serial_No, ushort Channel_No, string Name)
        //=========================================================================================
        {
            this.Device_No = Device_No;
            this.Serial_No = Serial_No;
            this.Channel_No = Channel_No;
            this.Name = Name;
        }

        //--------------------------
        public override string ToString()
        //--------------------------
        {
            // D3 pads the channel to three digits, so channel 7 on serial 770 prints as "...;
            // 00770; 007; " followed by the OPC item name.
            return String.Format("{0:D5}; {1:D5}; {2:D3}; {3}", Device_No, Serial_No, Channel_No, Name);
        }

    }

    internal class Data
    {
        //Absolutnummer; Seriennummer; Kanalnummer; Wertart; Datum; Uhrzeit; Dauer; Hk; Wert; Einheit
        //00000; 00000; 000; 00;;;; 20.03.2014; 10:18:05;   19,271026611329999; C 

        public ushort Device_No { get; set; }
        public ushort Serial_No { get; set; }
        public ushort Channel_No { get; set; }
        public ushort Type_No { get; set; }
        public DateTime UtcTime { get; set; }
        public double Value { get; set; }
        public string Unit { get; set; }

        //==========================================================================================
        public Data(ushort Device_No, ushort Serial_No, ushort Channel_No, ushort Type_No, DateTime UtcTime, double Value, string Unit)
        //==========================================================================================
        {
            this.Device_No = Device_No;
            this.Serial_No = Serial_No;
            this.Channel_No = Channel_No;
            this.Type_No = Type_No;
            this.UtcTime = UtcTime;
            this.Value = Value;
            this.Unit = Unit;
        }

        //--------------------------
        public override string ToString()
        //--------------------------
        {
            // Date and time come from one format string joined by a semicolon, so they fill two
            // fields, and the time is printed as passed in (UTC from the callers). Three empty
            // fields follow the type. The value is right-aligned in 22 characters and uses the
            // current culture's number format.
            return String.Format("{0:D5}; {1:D5}; {2:D3}; {3:D2};;;; {4}; {5,22}; {6}", Device_No, Serial_No, Channel_No, Type_No, UtcTime.ToString("dd.MM.yyyy; HH:mm:ss"), Value, Unit);
        }
    }
}
