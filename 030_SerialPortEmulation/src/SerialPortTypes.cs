namespace SerialPort_Emulation
{
    /// <summary>
    /// Paritätsbit der seriellen Schnittstelle (Werte wie System.IO.Ports.Parity).
    /// </summary>
    public enum Parity { None = 0, Odd = 1, Even = 2, Mark = 3, Space = 4 }

    /// <summary>
    /// Stoppbits der seriellen Schnittstelle (Werte wie System.IO.Ports.StopBits).
    /// </summary>
    public enum StopBits { None = 0, One = 1, Two = 2, OnePointFive = 3 }

    /// <summary>
    /// Art des Empfangsereignisses (Werte wie System.IO.Ports.SerialData).
    /// </summary>
    public enum SerialData { Chars = 1, Eof = 2 }

    public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);
}
