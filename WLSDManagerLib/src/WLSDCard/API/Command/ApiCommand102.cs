namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// 前回のファイルリスト取得以降に書き込みがあったかの確認
    /// </summary>
    public class ApiCommand102 : WLSDApiResponse
    {
        /// <summary>
        /// 書き込みあり
        /// </summary>
        public bool IsWrite { get; private set; }

        /// <summary>
        /// [Override] リクエストURLを作る
        /// </summary>
        public override string MakeRequestUrl(string[] param)
        {
            return "command.cgi?op=102";
        }

        /// <summary>
        /// [Override] カードから帰ってきた結果の解析（"1"：書き込みあり "0"：なし）
        /// </summary>
        public override bool SetResponse(string responseLine)
        {
            string value = responseLine.Trim();
            IsWrite = value == "1";
            return IsWrite || value == "0";
        }
    }
}
