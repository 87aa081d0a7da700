/*
 * Requests vendor command 303 and splits its comma-separated reply into user ID, ID kind, ID
 * number and reserved fields, keeping the raw line as well.
 */
using System;

namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// WifiPDのUserID設定状態
    /// </summary>
    public class ApiVendor303 : WLSDApiResponse
    {
        /// <summary>
        /// USER_D
        /// </summary>
        public string UserID { get; private set; }

        /// <summary>
        /// ID種別
        /// </summary>
        public string IDKind { get; private set; }

        /// <summary>
        /// ID番号
        /// </summary>
        public string IDNum { get; private set; }

        /// <summary>
        /// reserved
        /// </summary>
        public string SharedMemoryReserved { get; private set; }

        /// <summary>
        /// 生レスポンス
        /// </summary>
        public string ResponseData { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ApiVendor303() : base()
        {
            // All fields stay empty strings until SetResponse runs.
            SharedMemoryReserved = ResponseData = IDNum = IDKind = UserID = string.Empty;
        }

        /// <summary>
        /// [Override] リクエストURLを作る
        /// </summary>
        public override string MakeRequestUrl(string[] param)
        {
            try
            {
                // The param array is ignored; the query is fixed.
                return "vendor.cgi?op=303";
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
                // The raw line is stored first, so even a reply that fails parsing is kept.
                ResponseData = responseLine;

                // "303,<USER_ID>,<ID種別>,<ID番号>,<reserved>"
                var result = responseLine.Split(',');
                // At least five fields are needed. A shorter reply throws and returns false,
                // leaving ResponseData and any earlier fields updated. Field 0, the echoed command
                // number, is not checked, and fields past index 4 are dropped.
                UserID = result[1];
                IDKind = result[2];
                IDNum = result[3];
                SharedMemoryReserved = result[4];

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
