using WLSDManagerLib.ServiceInterface;

namespace WLSDReceiver.Model.Service
{
    /// <summary>
    /// 本体サービス側で待機している実装のクラス
    /// </summary>
    public class WLSDServiceClient : IWLSDServiceClient
    {
        /// <summary>
        /// 操作呼び出しイベントデリゲート
        /// </summary>
        /// <param name="commandText"></param>
        public delegate void EvtOperationCall(string commandText);

        /// <summary>
        /// 操作呼び出しイベント
        /// </summary>
        public event EvtOperationCall OnOperationCall = null;

        /// <summary>
        /// 操作呼び出し
        /// </summary>
        public void Operation(string commandText)
        {
            // The null-conditional call means a command that arrives before any handler is
            // attached is dropped without error.
            OnOperationCall?.Invoke(commandText);
        }

        /// <summary>
        /// 設定変更イベントデリゲート
        /// </summary>
        /// <param name="spec"></param>
        public delegate void EvtRenewSettings(WLSDManagerLib.WLSDCard.WLSDCardSpec spec);
        /// <summary>
        /// 設定変更イベント
        /// </summary>
        public event EvtRenewSettings OnRenewSettings = null;

        /// <summary>
        /// 設定変更呼び出し
        /// </summary>
        /// <param name="spec"></param>
        public void RenewSettings(WLSDManagerLib.WLSDCard.WLSDCardSpec spec)
        {
            // A settings update that arrives with no handler attached is dropped in the same way,
            // so handlers should be attached before the service begins calling in.
            OnRenewSettings?.Invoke(spec);
        }
    }
}
