namespace WLSDMonitor.Forms.View
{
    /// <summary>
    ///     カード設定情報モデル
    /// </summary>
    public class CardSettingInfo
    {
        /// <summary>
        ///     カード説明
        /// </summary>
        public string CardDescription { get; set; }

        /// <summary>
        ///     部門
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        ///     macアドレス
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        ///     無線設定送出ボタンの画像
        /// </summary>
        public string SetUpImage { get; set; }
        /// <summary>
        /// false when the spec's Equipment_WPS is "1"; bound to the wireless-settings send button.
        /// </summary>
        public bool SetUpEnabled { get; set; }

        /// <summary>
        ///     注入量・注入時間送出ボタンの画像
        /// </summary>
        public string WriteParamImage { get; set; }
        /// <summary>
        /// false under the same Equipment_WPS "1" rule; bound to the dose/time send button.
        /// </summary>
        public bool WriteParamEnabled { get; set; }
    }
}
