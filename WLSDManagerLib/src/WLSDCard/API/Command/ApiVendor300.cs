/*
 * Requests the device type code and keeps it as trimmed text.
 */
namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// 機器種別の取得
    /// </summary>
    public class ApiVendor300 : WLSDApiResponse
    {
        /// <summary>
        /// 機器種別（"04"～"08"）
        /// </summary>
        public string CameraType { get; private set; }

        public ApiVendor300() : base()
        {
            CameraType = string.Empty;
        }

        /// <summary>
        /// [Override] リクエストURLを作る
        /// </summary>
        public override string MakeRequestUrl(string[] param)
        {
            return "vendor.cgi?op=300";
        }

        /// <summary>
        /// [Override] カードから帰ってきた結果の解析
        /// </summary>
        public override bool SetResponse(string responseLine)
        {
            CameraType = responseLine.Trim();
            // An empty or whitespace-only reply counts as failure, so a successful parse always
            // leaves a non-empty CameraType.
            return CameraType != string.Empty;
        }
    }
}
