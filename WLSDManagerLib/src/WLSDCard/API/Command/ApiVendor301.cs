/*
 * Builds the query for vendor command 301 and parses its comma-separated reply into action flag,
 * basic-info state, power-managing setting, user ID and reserved fields. CreateParameters supplies
 * the optional file count that MakeRequestUrl puts into FNUM. SetResponse fills the read-only
 * properties from one response line.
 */
using System;

namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// WifiPD設定状態の確認
    /// </summary>
    public class ApiVendor301 : WLSDApiResponse
    {
        /// <summary>
        /// アクションフラグ
        /// </summary>
        public string ActionFlg { get; private set; }

        /// <summary>
        /// 基本情報確認状態（ODM用）
        /// </summary>
        public string BasicInfoActiontFlg { get; private set; }

        /// <summary>
        /// WifiPD電源管理有効設定
        /// </summary>
        public string WifiPowerManaging { get; private set; }

        /// <summary>
        /// USER_ID
        /// </summary>
        public string UserID { get; private set; }

        /// <summary>
        /// reserved領域
        /// </summary>
        public string Reserved { get; private set; }

        /// <summary>
        /// 生レスポンス
        /// </summary>
        public string ResponseData { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ApiVendor301() : base()
        {
            // Every field starts as an empty string, so readers see no null before SetResponse
            // runs.
            Reserved = ResponseData = UserID = WifiPowerManaging = BasicInfoActiontFlg = ActionFlg = string.Empty;
        }

        /// <summary>
        /// [URLパラメータ] 未受信画像の胃報を作る
        /// </summary>
        public static string[] CreateParameters(int UnReceivedFiles)
        {
            string[] param = new string[1];
            try
            {
                // Clamps the count to three zero-padded digits: -3 gives "000", 7 gives "007" and
                // 1500 gives "999".
                if (UnReceivedFiles < 0)
                {
                    param[0] = "000";
                }
                else if (UnReceivedFiles > 999)
                {
                    param[0] = "999";
                }
                else
                {
                    param[0] = string.Format("{0:D3}", UnReceivedFiles);
                }
            }
            catch
            {
                param = null;
            }
            return param;
        }

        /// <summary>
        /// [Override] リクエストURLを作る
        /// </summary>
        public override string MakeRequestUrl(string[] param)
        {
            try
            {
                // A null array leaves FNUM out. An empty array throws on param[0], and the catch
                // returns an empty string.
                return param == null ? "vendor.cgi?op=301" : $"vendor.cgi?op=301&FNUM={param[0]}";  // FNUM == 未受信の画像の枚数。
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// [Override] 内視鏡から帰ってきた結果の解析。各項目はここで調べる。
        /// </summary>
        public override bool SetResponse(string responseLine)
        {
            try
            {
                ResponseData = responseLine;

                // "301,<アクションフラグ>,<基本情報確認状態>,<WifiPowerManaging:WifiPD電源管理有効設定>,<EVに表示させるUserID>,<reserved>"
                var result = responseLine.Split(',');
                // The reply needs at least six fields. Field 0 echoes the command and is not
                // checked. With fewer fields the code throws inside the try and returns false, but
                // ResponseData and any fields already assigned keep their new values. A comma
                // inside a value would shift every later field.
                ActionFlg = result[1];
                BasicInfoActiontFlg = result[2];
                WifiPowerManaging = result[3];
                UserID = result[4];
                Reserved = result[5];

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
