using System;
using System.Collections.Generic;
using System.Text;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.ComponentModel;
using TalriTra; using SWTOOLS;
using CALSAVO;
using MelsaLix;

namespace Network_Tools
{
    /// <summary>
    /// Helpers for finding devices on the local IPv4 network: ping and ARP lookup, hardware-address
    /// range checks, subnet arithmetic and adapter enumeration.
    /// </summary>
    public static class NetworkTools
    {
        /// <summary>
        /// first MAC-address of the device range
        /// </summary>
        public static UInt64 MAC_GarnenoKond_Range_1_Min = 0x0050C2AACE00;

        /// <summary>
        /// last MAC-address of the device range
        /// </summary>
        public static UInt64 MAC_GarnenoKond_Range_1_Max = 0x0050C2AACFFF;

        /// <summary>
        /// first MAC-address of the device range
        /// </summary>
        public static UInt64 MAC_GarnenoKond_Range_2_Min = 0x000000000000;

        /// <summary>
        /// last MAC-address of the device range
        /// </summary>
        public static UInt64 MAC_GarnenoKond_Range_2_Max = 0x000000000000;

        /// <summary>
        /// Asks the system's ARP for the hardware address of an IPv4 host. Both addresses are
        /// passed as Int32 in network byte order, which is the raw byte order of GetAddressBytes.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        static extern int SendARP(Int32 DestIP, Int32 SrcIP, [Out] Byte[] pMacAddr, ref Int32 PhyAddrLen);

        /// <summary>
        /// Returns true only when the ping succeeds. MacAddr stays 0 when the address does not
        /// parse, the ping fails or the ARP lookup yields nothing.
        /// </summary>
        public static bool PingTest(string Addr, int timeout_ms, out PingReply Reply, out UInt64 MacAddr)
        {
            Reply = null;
            MacAddr = 0;

            // preparre an IPAddress
            IPAddress IP_Addr;
            // A string that does not parse returns false with Reply still null, so callers must
            // not read Reply.Status unless the result is true.
            if (!IPAddress.TryParse(Addr, out IP_Addr))
            {
                // Address is not a valid IPAddress
                return false;
            }

            Ping ping = new Ping();
            PingOptions options = new PingOptions();
            options.DontFragment = true;
            // The payload is 32 bytes, sent with DontFragment set.
            string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            byte[] buffer = Encoding.ASCII.GetBytes(data);

            Reply = ping.Send(Addr, timeout_ms, buffer, options);
            // The ARP lookup runs only after a successful ping, when the host has just answered
            // and its entry is likely cached.
            if (Reply.Status == IPStatus.Success)
            {
                MacAddr = NetworkTools.GetMacAddress(IP_Addr);
            }

            return (Reply.Status == IPStatus.Success);
        }

        /// <summary>
        /// Packs the six ARP bytes big-endian into the low 48 bits, so 00-50-C2-AA-CE-01 becomes
        /// 0x0050C2AACE01. The return code of SendARP is not checked, so a failed lookup leaves the
        /// buffer zeroed and returns 0.
        /// </summary>
        public static UInt64 GetMacAddress(System.Net.IPAddress ipAddress)
        {
            int l = 6;
            byte[] Mac = new byte[6];

            // ToInt32 reads the address bytes as they are, so the Int32 keeps network byte order,
            // as SendARP expects.
            SendARP(BitConverter.ToInt32(ipAddress.GetAddressBytes(), 0), 0, Mac, ref l); 
            return ((UInt64)(Mac[5]) + (((UInt64)Mac[4]) << 8) + (((UInt64)Mac[3]) << 16) + (((UInt64)Mac[2]) << 24)
                + (((UInt64)Mac[1]) << 32) + (((UInt64)Mac[0]) << 40));
        }

        /// <summary>
        /// Zero is excluded explicitly because Range 2 is 0..0, and a failed lookup would otherwise
        /// match it.
        /// </summary>
        public static bool IsGarnenoMacAddr(UInt64 MacAddr)
        {
            return ((MacAddr >= MAC_GarnenoKond_Range_1_Min) && (MacAddr <= MAC_GarnenoKond_Range_1_Max)
                || (MacAddr >= MAC_GarnenoKond_Range_2_Min) && (MacAddr <= MAC_GarnenoKond_Range_2_Max))
                && MacAddr != 0;
        }

        #region IPAddresss-Extentions

        /// <summary>
        /// Extention method to System.Net.IPAddress to calculate broadcast address for subnet
        /// </summary>
        /// <param name="address">IP address</param>
        /// <param name="subnetMask">Subnet Mask</param>
        /// <returns>Returns calculated boradcast address,</returns>
        /// <remarks>IPAddress is Immutable, the new instance will be returned with calculated values</remarks>
        public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            // Both arrays must have the same length, so mixing an IPv4 address with an IPv6 mask
            // throws.
            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new System.ArgumentException("Lengths of IP address and subnet mask do not match.");

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] | (subnetMaskBytes[i] ^ 255));
            }
            return new IPAddress(broadcastAddress);
        }

        /// <summary>
        /// Extention method to System.Net.IPAddress to calculate network address for subnet
        /// </summary>
        /// <param name="address">IP address</param>
        /// <param name="subnetMask">Subnet Mask</param>
        /// <returns>Returns calculated network address,</returns>
        /// <remarks>IPAddress is Immutable, the new instance will be returned with calculated values</remarks>
        public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new System.ArgumentException("Lengths of IP address and subnet mask do not match.");

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));
            }
            return new IPAddress(broadcastAddress);
        }

        /// <summary>
        /// Check if the address2 is in the same subnet
        /// </summary>
        /// <param name="address1"></param>
        /// <param name="address2"></param>
        /// <param name="subnetMask"></param>
        /// <returns></returns>
        public static bool IsInSameSubnet(this IPAddress address1, IPAddress address2, IPAddress subnetMask)
        {
            // Two addresses count as the same subnet when their network addresses under the same
            // mask are equal.
            IPAddress network1 = address1.GetNetworkAddress(subnetMask);
            IPAddress network2 = address2.GetNetworkAddress(subnetMask);

            return network1.Equals(network2);
        }

        #endregion

        /// <summary>
        /// Get IPAddress of valid Gateway in the subnet
        /// </summary>
        /// <param name="Addr">IP-Address</param>
        /// <param name="SubNet">Subnet Mask</param>
        /// <param name="DefaultGateways">array of IPv4 addresses to the default Gateways</param>
        /// <returns></returns>
        private static IPAddress GetGateWayAddr(IPAddress Addr, IPAddress SubNet, string[] DefaultGateways)
        {
            if (DefaultGateways == null)
                return new IPAddress(0);

            foreach (string gwaddr in DefaultGateways)
            {
                try
                {
                    IPAddress GwAddr = IPAddress.Parse(gwaddr);
                    if (IsInSameSubnet(Addr, GwAddr, SubNet))
                        return GwAddr; // nach erstem Gateway in der gleichen Subnet suchen
                }
                catch { };
            }
            return new IPAddress(0);
        }

        /// <summary>
        /// getting all network-informations of all 
        /// </summary>
        /// <param name="NetworkInfos"></param>
        public static void GetNetworkInfo(out List<NetworkInfo> NetworkInfos)
        {
            NetworkInfos = new List<NetworkInfo>();

            string[] IpAdresses = null;
            string[] IpSubNets = null;
            string[] DefaultGateways = null;

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM " +
                "Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE'");

            foreach (ManagementObject Mob in searcher.Get())
            {
                try
                {
                    IpAdresses = (string[])Mob["IPAddress"];
                    IpSubNets = (string[])Mob["IPSubnet"];
                    DefaultGateways = (string[])Mob["DefaultIPGateway"];

                    // IPAddress and IPSubnet are index-paired: entry i of the mask list belongs to
                    // entry i of the address list.
                    for (int i = 0; i < IpAdresses.Length; i++)
                    {
                        try
                        {
                            if (IpAdresses[i].Length > 15)
                                continue; // IPv4 only

                            NetworkInfo NI = new NetworkInfo();
                            NI.IPAddress = System.Net.IPAddress.Parse(IpAdresses[i]);
                            NI.SubNetMask = System.Net.IPAddress.Parse(IpSubNets[i]);
                            NI.Gateway = GetGateWayAddr(NI.IPAddress, NI.SubNetMask, DefaultGateways);

                            NI.NetworkCard = Mob["Description"].ToString();
                            NI.MACAdresse = Mob["MACAddress"].ToString();
                            NetworkInfos.Add(NI);
                        }
                        catch
                        { };
                    }
                }
                catch
                { };
            }
        }
    }

    public class NetworkInfo
    {
        public IPAddress IPAddress;
        public IPAddress SubNetMask;
        public IPAddress Gateway;
        public string MACAdresse;
        public string NetworkCard;

        /// <summary>
        /// Formats as "card (network - broadcast)". If the address or mask is missing, only the
        /// card name is returned.
        /// </summary>
        public override string ToString()
        {
            try
            {
                string IPAddr = NetworkTools.GetNetworkAddress(IPAddress, SubNetMask).ToString();
                string IPEndAddr = NetworkTools.GetBroadcastAddress(IPAddress, SubNetMask).ToString();
                return String.Format("{0} ({1} - {2})", NetworkCard, IPAddr, IPEndAddr);
            }
            catch
            {
                return NetworkCard;
            }
        }
    }
}
