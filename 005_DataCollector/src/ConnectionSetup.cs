using Modbus_Client;
using SerialPort_Emulation;
using System;
using System.IO;
using SWTOOLS;
using System.Reflection;
using System.Xml.Serialization;

namespace Data_Collector
{
    /// <summary>
    /// Verbindungs Protokoll.
    /// </summary>
    public enum ModBusConnectionType
    {
        /// <summary>
        /// Serielle Anbindung (RS485) via ModbusRTU.
        /// </summary>
        Serial,

        /// <summary>
        /// Serielle Anbindung via TCP (Ethernet-zu-RS485-Wandler) via Modbus RTU.
        /// </summary>
        SerialviaTCP,

        /// <summary>
        /// TCP/IP via ModbusTCP.
        /// </summary>
        TCP
    };

    /// <summary>
    /// Einstellungen für die Verbindung zum ModBus.
    /// </summary>
    public class ConnectionSetup : CopyableObject
    {
        /// <summary>
        /// Art der Verbindung mit dem ModBus.
        /// </summary>
        [XmlAttribute]
        public ModBusConnectionType ModbusConnectionType { get; set; }

        /// <summary>
        /// Bei serieller Kommunikation verwendeter COM-Port.
        /// </summary>
        [XmlAttribute]
        public string COMPort { get; set; }

        /// <summary>
        /// Bei serieller Kommunikation verwendete Baudrate.
        /// </summary>
        [XmlAttribute]public int Baudrate { get; set; }

        /// <summary>
        /// Bei serieller Kommunikation verwendete Paritätsbit.
        /// </summary>
        [XmlAttribute]public Parity Parity { get; set; }

        /// <summary>
        /// Bei serieller Kommunikation verwendete Stoppbits.
        /// </summary>
        [XmlAttribute]public StopBits StopBits { get; set; }

        /// <summary>
        /// Bei Kommunikation mittels Ethernet verwendete IP-Addresse des Geräts bzw des Ethernet-zu-RS485-Wandlers.
        /// </summary>
        [XmlAttribute]public string IPAddr { get; set; }

        /// <summary>
        /// Bei Kommunikation mittels Ethernet verwendete Portnummer des Geräts bzw des Ethernet-zu-RS485-Wandlers.
        /// </summary>
        [XmlAttribute] public ushort Port { get; set; }

        /// <summary>
        /// Standard-Konstruktor.
        /// </summary>
        public ConnectionSetup()
        {
            // Defaults describe a plain RS485 link on COM1 at 19200 baud, no parity, one stop bit;
            // the IP fields still get values so that saving an XML file writes every attribute.
            ModbusConnectionType = ModBusConnectionType.Serial;
            COMPort = "COM1";
            Baudrate = 19200;
            Parity = SerialPort_Emulation.Parity.None;
            StopBits = SerialPort_Emulation.StopBits.One;
            IPAddr = "127.0.0.1";
            Port = 7777;
        }

        /// <summary>
        /// Konstruktor für seriellen Anschluss zum ModBus (COM-Port)
        /// </summary>
        /// <param name="COMPort">COM-Port.</param>
        /// <param name="Baudrate">Baudrate für den COM-Port.</param>
        /// <param name="Parity">Parität für den COM-Port.</param>
        /// <param name="StopBits">Stoppbits für den COM-Port.</param>
        public ConnectionSetup(
            string COMPort,
            int Baudrate = 19200,
            SerialPort_Emulation.Parity Parity = SerialPort_Emulation.Parity.None,
            SerialPort_Emulation.StopBits StopBits = SerialPort_Emulation.StopBits.One)
        {
            // The serial constructor also fills IPAddr and Port so that switching the type later
            // never leaves them null or zero.
            ModbusConnectionType = ModBusConnectionType.Serial;
            this.COMPort = COMPort;
            this.Baudrate = Baudrate;
            this.Parity = Parity;
            this.StopBits = StopBits;
            IPAddr = "127.0.0.1";
            Port = 7777;
        }

        /// <summary>
        /// Konstruktor für Verbindung zum ModBus via Ehernet oder serieller Anbindung via Ethernet zu RS485 - Wandler
        /// </summary>
        /// <param name="ModBusConnectionType">Versando via TCP oder via Modbus RTU</param>
        /// <param name="IPAddr">IP-Adresse von Gerät bzw. Ethernet-zu-RS485-Wandler.</param>
        /// <param name="Port">Port von Gerät bzw. Ethernet-zu-RS485-Wandler.</param>
        public ConnectionSetup(ModBusConnectionType ModBusConnectionType, string IPAddr, ushort Port )
        {
            // Unlike the other constructors, COMPort, Baudrate, Parity and StopBits keep their
            // type defaults here (null and zero), so this setup is only meaningful for
            // SerialviaTCP or TCP.
            this.ModbusConnectionType = ModBusConnectionType;
            this.IPAddr = IPAddr;
            this.Port = Port;
        }

        /// <summary>
        /// Speichert die Verbindungseinstellungen.
        /// </summary>
        /// <returns>Evtl. auftretende Exception</returns>
        public Exception Save()
        {
            System.Exception E;
            // The file is always CONFIG\CONSETUP.XML under the entry assembly's folder, so every
            // caller shares one settings file; the return value carries any exception instead of
            // throwing it.
            E = Configuration.SaveToFile(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location).ibksl() + "CONFIG\\CONSETUP.XML", this);
            return E;
        }

        /// <summary>
        /// Lädt die Verbindungseinstellungen.
        /// </summary>
        /// <returns>Evtl. auftretende Exception.</returns>
        public Exception Load()
        {
            Exception E;
            object Con;
            // On any load failure the defaults of the parameterless constructor are copied in, so
            // the object is always usable, but the exception is still returned so the caller can
            // decide whether to abort.
            E = Configuration.LoadFromFile(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location).ibksl() + "CONFIG\\CONSETUP.XML", typeof(ConnectionSetup), out Con);
            ConnectionSetup CON;
            if (E == null)
                CON = (ConnectionSetup)Con;
            else
            {
                CON = new ConnectionSetup();
            }
            // CopyFrom overwrites this instance instead of replacing the reference, so anyone
            // already holding this object sees the loaded values.
            this.CopyFrom(CON);
            return E;
        }

        /// <summary>
        /// Stringrepräsentation der Verbindunseinstellungen.
        /// </summary>
        /// <returns>Stringrepräsentation der Verbindunseinstellungen.</returns>
        public override string ToString()
        {
            // The serial text lists data bits as a fixed 8 because no data-bit setting exists
            // here.
            switch (ModbusConnectionType)
            {
                case ModBusConnectionType.Serial:
                    return string.Format("Conncetion: Modbus RTU via RS485: {0}, {1}, 8, {2}, {3}", COMPort, Baudrate, StopBits, Parity);
                case ModBusConnectionType.SerialviaTCP:
                    return string.Format("Connection: Modbus RTU via TCP:  {0}:{1}", IPAddr, Port);
                case ModBusConnectionType.TCP:
                    return string.Format("Connection: Modbus TCP:  {0}:{1}", IPAddr, Port);
                // Reached only for enum values outside the three named ones, for example from a
                // numeric value in the XML.
                default:
                    return "Connection: Undefined";
            }
        }
    }
}
