/*
 * Takes the first interface that is up and not loopback, in the order GetAllNetworkInterfaces
 * returns them; PhysicalAddress.ToString gives the hex digits without separators.
 */
using System.Linq;
using System.Net.NetworkInformation;

namespace MySocket
{
    public static class NetWorkInfo
    {
        /// <summary>第一块在用网卡的 MAC 地址（十六进制），没有时为空串。</summary>
        public static string GetMacAddress()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString();
        }
    }
}
