/*
 * Holds one entry of the captured-file list: row text, capture time, destination and file hash.
 * Each is written as an XML attribute when CapturedImage serializes the list.
 */
using System;
using System.Xml.Serialization;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// 撮影済ファイル情報格納クラスです
    /// </summary>
    [Serializable]
    public class CapturedImageDetail
    {
        /// <summary>
        /// レスポンスファイル行情報
        /// </summary>
        [XmlAttribute]
        public string ResponseRowText;

        /// <summary>
        /// 撮影日時
        /// </summary>
        [XmlAttribute]
        public DateTime CapturedDttm;

        /// <summary>
        /// 転送先
        /// </summary>
        [XmlAttribute]
        public string TransferredTo;

        /// <summary>
        /// ハッシュ値
        /// </summary>
        [XmlAttribute]
        public string Hash;

        /// <summary>
        /// デフォルトContructor
        /// </summary>
        public CapturedImageDetail()
        {
            // XML deserialization uses the parameterless constructor. Values present in the file
            // then overwrite these defaults, including CapturedDttm set to now.
            ResponseRowText = string.Empty;
            CapturedDttm    = DateTime.Now;
            TransferredTo   = string.Empty;
            Hash            = string.Empty;
        }

        /// <summary>
        /// Parameter Contructor
        /// </summary>
        /// <param name="responseRowText">レスポンスファイル行情報</param>
        /// <param name="transferredTo">転送先</param>
        /// <param name="capturedDttm">撮影日時</param>
        /// <param name="hash">ハッシュ値</param>
        public CapturedImageDetail(string responseRowText, string transferredTo, DateTime capturedDttm,string hash)
        {
            ResponseRowText = responseRowText;
            CapturedDttm = capturedDttm;
            TransferredTo = transferredTo;
            Hash = hash;
        }
        /// <summary>
        /// Builds the UTC time to whole seconds in sortable form, then appends six fractional
        /// digits and the offset taken from the unconverted value. For example, a local
        /// 10:00:00.123456 at +09:00 gives "…T01:00:00.123456+09:00".
        /// </summary>
        public string CapturedDttmToUTCString() {
            // strの形式は　なぜかUTCの協定時刻が切り捨てられた形式になっているので、足りない部分は再追加する。
            return string.Format("{0}.{1}{2}", CapturedDttm.ToUniversalTime().ToString("s"), CapturedDttm.ToString("ffffff"), CapturedDttm.ToString("zzz"));
        }
    }
}
