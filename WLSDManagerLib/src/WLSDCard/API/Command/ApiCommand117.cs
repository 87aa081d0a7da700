/*
 * Requests the card's APPINFO setting and keeps the whole response body, trimmed, as appInfo.
 */
namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// アプリケーション独自情報（CONFIGのAPPINFO）の取得
    /// </summary>
    public class ApiCommand117 : WLSDApiResponse
    {
        /// <summary>
        /// アプリケーション独自情報
        /// </summary>
        public string appInfo { get; private set; }

        public ApiCommand117() : base()
        {
            appInfo = string.Empty;
        }

        /// <summary>
        /// [Override] リクエストURLを作る
        /// </summary>
        public override string MakeRequestUrl(string[] param)
        {
            return "command.cgi?op=117";
        }

        /// <summary>
        /// [Override] カードから帰ってきた結果の解析
        /// </summary>
        public override bool SetResponse(string responseLine)
        {
            // Always succeeds, even for an empty body, so an empty appInfo means the card returned
            // nothing rather than a parse failure.
            appInfo = responseLine.Trim();
            return true;
        }
    }
}
