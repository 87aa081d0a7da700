/*
 * Holds the receiving status passed to the monitor, with paired setters and clearers for the Wi-Fi
 * and card-capacity groups. Each Clear method calls its Set method with empty strings or zeros, so
 * clearing resets exactly the fields the setter writes.
 */
using System;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// モニターへ通知する受信状況
    /// </summary>
    public class WLSDMoniterInfo
    {
        /// <summary>
        /// 状態（1:受信前 2:受信中 3:サムネイル表示 4:WIFI通信停止 5:切断）
        /// </summary>
        public int status;
        public string macAdress_card = string.Empty;
        public string ipAddress = string.Empty;
        /// <summary>
        /// 使用率（0～1）
        /// </summary>
        public float usedPercent;
        public long totalBytes;
        /// <summary>
        /// Starts at DateTime.MinValue until a creation time is assigned.
        /// </summary>
        public DateTime createDttm = DateTime.MinValue;
        public string mode = string.Empty;
        public string ssid = string.Empty;
        public string macAddress_ap = string.Empty;
        public string rssi = string.Empty;

        /// <summary>
        /// The macAddress parameter fills macAddress_ap, not macAdress_card.
        /// </summary>
        public void SetWifiInfo(string mode, string ssid, string macAddress, string rssi)
        {
            this.mode = mode;
            this.ssid = ssid;
            this.macAddress_ap = macAddress;
            this.rssi = rssi;
        }

        public void ClearWifiInfo()
        {
            SetWifiInfo(string.Empty, string.Empty, string.Empty, string.Empty);
        }

        public void SetCardCapacity(float usedPercent, long totalBytes)
        {
            this.usedPercent = usedPercent;
            this.totalBytes = totalBytes;
        }

        public void ClearCardCapacity()
        {
            SetCardCapacity(0, 0);
        }
    }
}
