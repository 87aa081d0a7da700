/*
 * Requests the card's basic information and splits the single comma-separated reply into MAC
 * address, info number, firmware version and model.
 */
namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// カード基本情報の取得
    /// </summary>
    public class ApiVendor102 : WLSDApiResponse
    {
        /// <summary>
        /// カードのMACアドレス
        /// </summary>
        public string MACAdress { get; private set; }

        /// <summary>
        /// 機器の基本情報番号
        /// </summary>
        public string NNN_num { get; private set; }

        /// <summary>
        /// カスタムファームウェアのバージョン
        /// </summary>
        public string WLSDCustomFWVersion { get; private set; }

        /// <summary>
        /// 機器の型番（ESPC5、ESPC6 など）
        /// </summary>
        public string EyeSpecial_Type { get; private set; }

        /// <summary>
        /// 生レスポンス
        /// </summary>
        public string ResponseData { get; private set; }

        public ApiVendor102() : base()
        {
            ResponseData = EyeSpecial_Type = WLSDCustomFWVersion = NNN_num = MACAdress = string.Empty;
        }

        /// <summary>
        /// [Override] リクエストURLを作る
        /// </summary>
        public override string MakeRequestUrl(string[] param)
        {
            return "vendor.cgi?op=102";
        }

        /// <summary>
        /// [Override] カードから帰ってきた結果の解析
        /// </summary>
        public override bool SetResponse(string responseLine)
        {
            try
            {
                // Stored before splitting, so the raw text stays available even when parsing
                // fails.
                ResponseData = responseLine;

                // "<MACアドレス>,<基本情報番号>,<FWバージョン>,<型番>"
                var result = responseLine.Split(',');
                // Uppercased, so a reply starting "ab12" is kept as "AB12".
                MACAdress = result[0].ToUpper();
                NNN_num = result[1];
                WLSDCustomFWVersion = result[2];
                EyeSpecial_Type = result[3];

                return true;
            }
            catch
            {
                // Reached when the reply has fewer than four fields; fields assigned before the
                // missing index keep their new values, and fields beyond the fourth are ignored.
                return false;
            }
        }
    }
}
