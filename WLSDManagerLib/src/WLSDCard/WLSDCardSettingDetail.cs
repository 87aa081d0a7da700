using System;
using System.Windows;
using System.Xml.Serialization;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// 振分先部署
    /// </summary>
    [Serializable]
    public class Department
    {
        /// <summary>
        /// 部署CODE
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// 部署名
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// カード情報格納用
    /// </summary>
    [Serializable]
    public class Card
    {
        /// <summary>
        /// MACアドレス
        /// </summary>
        public string MacAddress { get; set; }
        /// <summary>
        /// 書き込み中か否か
        /// </summary>
        public bool IsWritten { get; set; }
        /// <summary>
        /// 接続中か否か
        /// </summary>
        public bool IsConnecting { get; set; }
        /// <summary>
        /// ※ダウンロード容量
        /// </summary>
        public string Capacity { get; set; }
        /// <summary>
        /// ※最終受信日時
        /// </summary>
        public string LastReceiveDttm { get; set; }
    }
}
