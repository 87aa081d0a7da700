/*
 * Defines XML-serializable classes for a card's mode and configuration settings: WLSDCardSetting
 * holds one WLSDCardMode and one CONFIG element. CONFIG stores each address field as a string
 * array, one element per part. It exposes read-only properties, ignored by XmlSerializer, that
 * join those parts with periods through one shared helper. Every class keeps an empty public
 * parameterless constructor so XmlSerializer can create it when reading XML.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace WLSDManagerLib.WLSDCard
{
    #region WLSD Mode設定
    [Serializable]
    public class WLSDCardSetting
    {
        [XmlElement(typeof(WLSDCardMode))]
        public WLSDCardMode WLSDCardMode { get; set; }

        [XmlElement(typeof(CONFIG))]
        public CONFIG CONFIG { get; set; }

        /// <summary>
        /// Left empty, so after deserialization any element absent from the XML stays null.
        /// </summary>
        public WLSDCardSetting()
        {
        }
    }

    [Serializable]
    public class WLSDCardMode
    {
        public string Mode { get; set; }

        public int Limit_RSSI { get; set; }

        public WLSDCardMode()
        {
        }
    }

    [Serializable]
    public class CONFIG
    {
        public string DHCP_Enabled { get; set; }

        /// <summary>
        /// Serialized as a list of child elements; IP_AddressStr rebuilds the dotted form from
        /// these parts.
        /// </summary>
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

        /// <summary>
        /// IPアドレス文字列
        /// </summary>
        [XmlIgnore]
        public string IP_AddressStr
        {
            // Recomputed on each read from IP_Address, and being XmlIgnore it is never written
            // back to the file; the other Str properties below work the same way.
            get
            {
                return this._ConnectWithPeriods(this.IP_Address);
            }
        }

        /// <summary>
        /// サブネットマスク文字列
        /// </summary>
        [XmlIgnore]
        public string Subnet_MaskStr
        {
            get
            {
                return this._ConnectWithPeriods(this.Subnet_Mask);
            }
        }

        /// <summary>
        /// デフォルトゲートウェイ文字列
        /// </summary>
        [XmlIgnore]
        public string Default_GatewayStr
        {
            get
            {
                return this._ConnectWithPeriods(this.Default_Gateway);
            }
        }

        /// <summary>
        /// DNSサーバ文字列
        /// </summary>
        [XmlIgnore]
        public string Preferred_DNS_ServerStr
        {
            get
            {
                return this._ConnectWithPeriods(this.Preferred_DNS_Server);
            }
        }

        [XmlIgnore]
        public string Alternate_DNS_ServerStr
        {
            get
            {
                return this._ConnectWithPeriods(this.Alternate_DNS_Server);
            }
        }

        /// <summary>
        /// ピリオドでつなげた文字列を返します。
        /// </summary>
        /// <param name="values">値</param>
        /// <returns>連結した文字列</returns>
        private string _ConnectWithPeriods(string[] values)
        {
            // Stays empty when the array is null, has no elements, or its first element is null or
            // empty; only the first element is tested, so {"10","","0","1"} still joins to
            // "10..0.1".
            string result = string.Empty;
            // 未設定ではなければ
            if (values != null && values.Length > 0 && string.IsNullOrEmpty(values[0]) == false)
            {
                result = String.Join(".", values);
            }

            return result;
        }

        /// <summary>
        /// Needed by XmlSerializer; it leaves the arrays null, so each Str property returns an
        /// empty string until they are set.
        /// </summary>
        public CONFIG()
        {
        }
    }
    #endregion
}
