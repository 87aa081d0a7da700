/*
 * Base for the vendor command classes: each subclass builds its own request query and parses its
 * own reply, and the shared helper splits a response body into lines.
 */
namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// WLSD APIをIPにリクエストしてレスポンスを得る
    /// </summary>
    public abstract class WLSDApiResponse
    {
        /// <summary>
        /// [Override method] リクエストURLを作る
        /// GETメソッドのリクエストを作成する
        /// </summary>
        public abstract string MakeRequestUrl(string[] param);

        /// <summary>
        /// [Override method] 内視鏡から帰ってきた結果の解析
        /// レスポンスを解析して必要な値にセットする
        /// </summary>
        public abstract bool SetResponse(string httpResponseBody);

        /// <summary>
        /// private member
        /// </summary>
        private string[] RESPONSE_BODY_DELIMITER = { "\r\n" };        // 基本この改行で[1]レスポンスボディ[2]まで分割される。

        /// <summary>
        /// constructor
        /// </summary>
        public WLSDApiResponse()
        {
        }

        /// <summary>
        /// [Protected method] レスポンスを解析してBodyを分割する
        /// </summary>
        protected string[] _SplitLine(string httpResponseBody)
        {
            // Splits only on "\r\n" and drops empty pieces, so "a\r\n\r\nb" gives ["a", "b"],
            // while a lone "\n" stays inside a line. A null body throws.
            return httpResponseBody.Split(RESPONSE_BODY_DELIMITER, System.StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
