// Stand-in for TOOLS\getCOMPorts.exe, an outside program of the product that lists the machine's COM ports.
// Writes COMPorts.txt into the working folder: one serial device of this machine a line
// (System.IO.Ports lists /dev/ttyS*, /dev/ttyUSB*, /dev/ttyACM* here).
using System.IO;
using System.IO.Ports;

namespace getCOMPorts
{
    public static class Program
    {
        public static void Main()
        {
            File.WriteAllLines("COMPorts.txt", SerialPort.GetPortNames());
        }
    }
}
