using System;
using Network_Tools;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 032's saved scan (MAC_Scan.txt): the window writes each found device as ScanInfo.ToString() and
    /// reads it back through the ScanInfo(string) constructor.
    /// </summary>
    public class NetworkToolsTests
    {
        static ScanInfo Wieder(ScanInfo s) => new ScanInfo(s.ToString());

        [Fact]
        public void SavedDevice_ReadsBack_AlsoWithOctets8And9()
        {
            // 192.168.8.9 is saved as "192.168.008.009"; it was read as "192.168.08.09" and dropped.
            var gerät = new ScanInfo(BitConverter.GetBytes(0xC0A80809u)) { MacAddr = 0x0050C2AB0012, TypNr = 825, SerNr = 4711, Name = "Halle9" };
            ScanInfo geladen = Wieder(gerät);
            Assert.Equal("192.168.8.9", geladen.IPAddr.ToString());
            Assert.Equal(0x0050C2AB0012UL, geladen.MacAddr);
            Assert.Equal(825, geladen.TypNr);
            Assert.Equal(4711u, geladen.SerNr);
            Assert.Equal("Halle9", geladen.Name);

            // A host that only answered the ARP (no type read) keeps its address and MAC.
            geladen = Wieder(new ScanInfo(BitConverter.GetBytes(0x0A000A63u)) { MacAddr = 0x001122334455 });
            Assert.Equal("10.0.10.99", geladen.IPAddr.ToString());
            Assert.Equal(0x001122334455UL, geladen.MacAddr);
            Assert.Equal(0, geladen.TypNr);
        }
    }
}
