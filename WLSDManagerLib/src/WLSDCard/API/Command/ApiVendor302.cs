/*
 * Builds the vendor command 302 query carrying the current time and keeps the reply text as it
 * arrives.
 */
using System;

namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// 内蔵時計の設定
    /// </summary>
    public class ApiVendor302 : WLSDApiResponse
    {
        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
        public string ResponseMessage { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ApiVendor302() : base()
        {
            ResponseMessage = string.Empty;
        }

        /// <summary>
        /// [Override] リクエストURLを作る
        /// </summary>
        public override string MakeRequestUrl(string[] param)
        {
            try
            {
                string format = "vendor.cgi?op=302&DATETIME={0}";
                // DateTime.Now is converted to UTC and written as 14 digits, year first, with a
                // 24-hour clock. The param array is not used.
                var time = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
                return string.Format(format, time.ToString("yyyyMMddHHmmss"));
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
                // There is no parsing: any line, even null, is stored and reported as success.
                ResponseMessage = responseLine;
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
