namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// MessageBox に渡すメッセージの種類
    /// </summary>
    public class MessageBoxModel
    {
        /// <summary>
        /// MessageBox の msgKind（1:注意 2:エラー）
        /// </summary>
        public enum ButtonEnum
        {
            OK_CANCEL = 1,
            YES = 2,
        }
    }

    /// <summary>
    /// MessageBox の msgKind
    /// </summary>
    public static class MessageBoxType
    {
        /// <summary>
        /// エラー
        /// </summary>
        public const int Error = (int)Common.MSG_KIND.MSG_KIND_ERROR;
    }
}
