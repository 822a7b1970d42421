using System.Net.NetworkInformation;

namespace ElviLio.SViewUser
{
    public class Computer
    {
        /// <summary>
        /// The physical address of the first network adapter that is up, other than loopback;
        /// "" when there is none.
        /// </summary>
        public string GetMacAddress()
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus == OperationalStatus.Up && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    return adapter.GetPhysicalAddress().ToString();
                }
            }
            return "";
        }
    }
}
