/*
 * Sends the wireless disconnect command and keeps the reply verbatim.
 */
namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// 無線LANの切断
    /// </summary>
    public class ApiVendor100 : WLSDApiResponse
    {
        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
        public string ResponseMessage { get; private set; }

        public ApiVendor100() : base()
        {
            ResponseMessage = string.Empty;
        }

        /// <summary>
        /// [Override] リクエストURLを作る
        /// </summary>
        public override string MakeRequestUrl(string[] param)
        {
            // Takes no parameters; anything passed in is ignored.
            return "vendor.cgi?op=100";
        }

        /// <summary>
        /// [Override] カードから帰ってきた結果の解析
        /// </summary>
        public override bool SetResponse(string responseLine)
        {
            // No parsing is done, so any body, including an empty one, counts as success; callers
            // read ResponseMessage to judge the outcome.
            ResponseMessage = responseLine;
            return true;
        }
    }
}
