namespace WLSDMonitor.Common
{
    /// <summary>
    /// メッセージの種類（ComDefines.MsgKindWarn / MsgKindErr と同じ値）
    /// </summary>
    public enum MSG_KIND
    {
        /// <summary>
        /// 注意
        /// </summary>
        MSG_KIND_WARM = 1,
        /// <summary>
        /// エラー
        /// </summary>
        MSG_KIND_ERROR = 2,
    }
}
