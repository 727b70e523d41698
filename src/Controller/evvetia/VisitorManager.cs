/*
 * Builds a device-based account name from the first adapter that is up, whose description lacks
 * "Virtual" and "Pseudo", and that has a hardware address. Its twelve hex digits are used; twelve
 * random hex digits stand in when no adapter qualifies. The result gets a fixed mail-style suffix.
 */
using System;
using System.Net.NetworkInformation;

namespace cc.brirazo.evvetia.Controller.evvetia
{
    class VisitorManager
    {
        public static string GenerateAccount()
        {
            string macAddress = null;
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // The description checks are case-sensitive, so an adapter described with
                // lower-case "virtual" is not skipped.
                if (adapter.OperationalStatus == OperationalStatus.Up
                    && !adapter.Description.Contains("Virtual")
                    && !adapter.Description.Contains("Pseudo")
                    && adapter.GetPhysicalAddress().ToString() != "")
                {
                    macAddress = adapter.GetPhysicalAddress().ToString();
                    break;
                }
            }
            if (macAddress == null)
            {
                macAddress = RandomFakeMac();
            }
            else
            {
                // Separators are removed so both branches yield bare hex digits; for example,
                // 00-1A-2B-3C-4D-5E becomes 001A2B3C4D5E.
                macAddress = macAddress.Replace("-", "");
                macAddress = macAddress.Replace(":", "");
            }
            return macAddress + "@brirazo.in";
        }

        private static string RandomFakeMac()
        {
            char[] hexChars = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
            string result = "";
            // A new Random is made on each call, and twelve draws from sixteen upper-case hex
            // digits give the same length as a hardware address.
            Random random = new Random();
            for (int i = 0; i < 12; i++)
            {
                int index = random.Next(hexChars.Length);
                result += hexChars[index].ToString();
            }
            return result;
        }
    }
}
