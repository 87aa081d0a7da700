/*
 * Builds the vendor command 304 query that registers an ID type, ID number and name, and keeps the
 * reply text unparsed.
 */
namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// UserID登録
    /// </summary>
    public class ApiVendor304 : WLSDApiResponse
    {
        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
        public string ResponseMessage { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ApiVendor304() : base()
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
                // TYPE：IDの種類／ID：IDの番号／NAME：患者氏名（漢字）／
                string request = "vendor.cgi?op=304";
                // Only an array of exactly three values adds TYPE, ID and NAME, in that order;
                // null or any other length sends the bare command. The values go into the query
                // exactly as passed.
                if (param != null && param.Length == 3)
                {
                    request = $"vendor.cgi?op=304&TYPE={param[0]}&ID={param[1]}&NAME={param[2]}";
                }
                return request;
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
                // Any reply, including null, is stored and counted as success.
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
