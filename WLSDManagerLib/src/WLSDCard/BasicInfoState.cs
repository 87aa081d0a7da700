/*
 * Reads and writes two string fields, Capacity and LastReceiveDttm, of one card's
 * WLSDCardInfo.xml, which sits in a folder named after the MAC address under
 * WLSDDefine.CurrentDocFolder. Each call does its own load, change and save, so nothing is cached
 * between calls.
 */
using WLSDManagerLib.Equipment.Log;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// このクラスはWLSDカード情報のWLSDカード毎に設定のサービスを提供する。
    /// </summary>
    public static class BasicInfoState
    {
        public static void SaveCapacity(string macAddress, string capacity)
        {
            // Any failure while loading or saving is swallowed, so the caller gets no sign that
            // the value was not written.
            try
            {
                string path = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\" + "WLSDCardInfo.xml";
                WLSDCardInfo capacityInfo = WLSDCardInfo.Load(path);
                capacityInfo.Capacity = capacity;
                capacityInfo.Save(path);
            }
            catch
            {
            }
        }

        public static void SaveLastReceiveDttm(string macAddress, string lastReceiveDttm)
        {
            try
            {
                string path = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\" + "WLSDCardInfo.xml";
                WLSDCardInfo capacityInfo = WLSDCardInfo.Load(path);
                capacityInfo.LastReceiveDttm = lastReceiveDttm;
                capacityInfo.Save(path);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike the save methods this has no try block. WLSDCardInfo.Load creates a missing
        /// folder and file first, so a MAC address with no folder yet yields the value of a freshly
        /// initialised record.
        /// </summary>
        public static string FetchCapacity(string macAddress)
        {
            // カード情報のXmlを読み込む
            string path = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\" + "WLSDCardInfo.xml";
            WLSDCardInfo capacityInfo = WLSDCardInfo.Load(path);
            return capacityInfo.Capacity;
        }
        public static string FetchLastReceiveDttm(string macAddress)
        {
            // カード情報のXmlを読み込む
            string path = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\" + "WLSDCardInfo.xml";
            WLSDCardInfo capacityInfo = WLSDCardInfo.Load(path);
            return capacityInfo.LastReceiveDttm;
        }
    }
}
