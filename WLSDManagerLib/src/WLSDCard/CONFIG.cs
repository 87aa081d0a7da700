/*
 * Holds one set of card configuration values as public get/set properties that XML serialization
 * can write and read back. Network addresses are stored as string arrays of parts. Read-only
 * properties marked XmlIgnore join those parts with periods for display, so only the arrays are
 * written out.
 */
using System;
using System.Xml.Serialization;

namespace WLSDManagerLib.WLSDCard
{
    [Serializable]  // Make it Serializable
    public class CONFIG
    {
        public string DHCP_Enabled { get; set; }
        public string[] IP_Address { get; set; }
        public string[] Subnet_Mask { get; set; }
        public string[] Default_Gateway { get; set; }
        public string[] Preferred_DNS_Server { get; set; }
        public string[] Alternate_DNS_Server { get; set; }

        public int APPCH { get; set; }
        public string APPINFO { get; set; }
        public int APPMODE { get; set; }
        public string APPNAME { get; set; }
        public string APPNETWORKKEY { get; set; }
        public string APPSSID { get; set; }
        public string COMMANDCGI { get; set; }
        public string DELCGI { get; set; }
        public int DNSMODE { get; set; }
        public string EAPCERT { get; set; }
        public string EAPPASSWORD { get; set; }
        public string EAPTYPE { get; set; }
        public string EAPUSER { get; set; }
        public int IFMODE { get; set; }
        public int LOCK { get; set; }
        public int NOISE_CANCEL { get; set; }
        public int UPLOAD { get; set; }
        public string COMMAND { get; set; }

        [XmlIgnore]  // Skip it in serialization
        public string IP_AddressStr => _ConnectWithPeriods(IP_Address);

        [XmlIgnore]
        public string Subnet_MaskStr => _ConnectWithPeriods(Subnet_Mask);

        [XmlIgnore]
        public string Default_GatewayStr => _ConnectWithPeriods(Default_Gateway);

        [XmlIgnore]
        public string Preferred_DNS_ServerStr => _ConnectWithPeriods(Preferred_DNS_Server);

        [XmlIgnore]
        public string Alternate_DNS_ServerStr => _ConnectWithPeriods(Alternate_DNS_Server);

        private string _ConnectWithPeriods(string[] values)
        {
            string result = string.Empty;

            // Only the first part is checked, so a null, empty or blank-first array yields "",
            // while {"10","","1"} still becomes "10..1".
            if (values != null && values.Length > 0 && !string.IsNullOrEmpty(values[0]))
            {
                // string.Join treats null elements as empty text, so they leave adjacent periods
                // rather than failing.
                result = string.Join(".", values);
            }

            return result;
        }
    }
}
