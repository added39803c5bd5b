using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace MinoLix.Impl
{
    /// <summary>
    /// Reads the machine's network adapter addresses, used to identify the machine at login.
    /// </summary>
    public static class MachineMac
    {
        /// <summary>
        /// The MAC addresses (12 hex digits) of the adapters that have one, loopback excluded;
        /// "000000000000" alone when none is found, so the list is never empty.
        /// </summary>
        public static List<string> GetMacByNetworkInterface()
        {
            List<string> lstMacs = new List<string>();
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    string strMac = adapter.GetPhysicalAddress().ToString();
                    if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback && strMac.Length > 0 && strMac != "000000000000")
                    {
                        lstMacs.Add(strMac);
                    }
                }
            }
            catch (NetworkInformationException)
            {
            }
            if (lstMacs.Count == 0)
            {
                lstMacs.Add("000000000000");
            }
            return lstMacs;
        }
    }
}
