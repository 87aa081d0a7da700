namespace WLSDManagerLib.WLSDCard.API
{
    /// <summary>
    /// メーカ独自CGI種別
    /// </summary>
    /// <remarks>実行順での昇順で定義すること</remarks>
    public enum VendorCgiType
    {
        /// <summary>
        /// Keep members in ascending execution order; the values are implicit, so inserting a
        /// member out of place shifts every later value.
        /// </summary>
        Op102,          // 静止画取得CGI
        Op117,          // 静止画取得CGI 他機種
        Op207,

        #region AVCハードウェアエンコーダー機能追加対応 2013.08.30

        Op300,              // エンコードアドレス取得
        Op301,              // エンコード開始
        Op302,              // エンコード停止
        Op303,              // 再接続
        Op304,              // エンコードアドレス設定・開始
        Op305,              // 再設定
        #endregion
    }
}
