/*
 * Requests vendor command 305 and splits its comma-separated reply into mode, signal level, SSID
 * and MAC address. All of these are kept as strings along with the raw line.
 */
using System;

namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// 接続状態確認
    /// </summary>
    public class ApiVendor305 : WLSDApiResponse
    {
        /// <summary>
        /// アプリモード
        /// </summary>
        public string Mode { get; private set; }

        /// <summary>
        /// 受信レベル
        /// </summary>
        public string RSSI { get; private set; }

        /// <summary>
        /// SSID
        /// </summary>
        public string SSID { get; private set; }

        /// <summary>
        /// MACアドレス
        /// </summary>
        public string MacAddress { get; private set; }

        /// <summary>
        /// 生レスポンス
        /// </summary>
        public string ResponseData { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ApiVendor305() : base()
        {
            // Fields stay empty strings until a reply is parsed.
            MacAddress = ResponseData = SSID = RSSI = Mode = string.Empty;
        }

        /// <summary>
        /// [Override] リクエストURLを作る
        /// </summary>
        public override string MakeRequestUrl(string[] param)
        {
            try
            {
                // The query is fixed; the param array is not used.
                return "vendor.cgi?op=305";
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// [Override] 内視鏡から帰ってきた結果の解析
        /// </summary>
        public override bool SetResponse(string responseLine)
        {
            try
            {
                ResponseData = responseLine;

                // "305,<アプリモード(ゼロフィル2桁)>,DDDdB(受信レベル：単位DDdB（台形），無線LAN未接続1000固定),<SSID>,<MACアドレス[AA-BB-CC-DD-EE-FF]:ハイフン付・大文字
                var result = responseLine.Split(',');
                // At least five fields are needed; a shorter reply returns false with ResponseData
                // and earlier fields already set. RSSI is stored as text, so comparing levels
                // needs a conversion. An SSID containing a comma would shift the MAC address into
                // the wrong slot.
                Mode = result[1];
                RSSI = result[2];
                SSID = result[3];
                MacAddress = result[4];

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
