namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// カードへの接続情報
    /// </summary>
    public class WLSDConnection
    {
        /// <summary>
        /// プロトコル（http / https）
        /// </summary>
        public string Protocol { get; set; }

        /// <summary>
        /// 接続先（IPアドレスまたはカード名）
        /// </summary>
        public string Host { get; private set; }

        /// <summary>
        /// リクエストのタイムアウト（ミリ秒）
        /// </summary>
        public int Timeout { get; private set; }

        /// <summary>
        /// リクエストのリトライ回数
        /// </summary>
        public int MaxRetry { get; private set; }

        public WLSDConnection()
        {
            Protocol = "http";
            Host = string.Empty;
        }

        /// <summary>
        /// 接続先の初期化
        /// </summary>
        public void Init(string host, int timeout, int maxRetry)
        {
            Host = host;
            Timeout = timeout;
            MaxRetry = maxRetry;
        }
    }
}
