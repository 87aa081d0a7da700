/*
 * Forwards two kinds of notification, an operation command string and a refreshed card spec, to
 * whatever handlers have subscribed to its events. Each public method checks its event for
 * subscribers and invokes it synchronously, passing the argument through unchanged, so a call with
 * no subscribers does nothing.
 */
using WLSDManagerLib.ServiceInterface;

namespace WLSDReceiver.Model.Service
{
    /// <summary>
    /// サービス外部公開クラス
    /// </summary>
    public class WLSDServiceClient : IWLSDServiceClient
    {
        /// <summary>
        /// イベント型
        /// </summary>
        public delegate void EvtOperationCall(string commandText);

        /// <summary>
        /// コールバックイベント
        /// </summary>
        public event EvtOperationCall OnOperationCall;

        /// <summary>
        /// イベント型
        /// </summary>
        public delegate void EvtRenewSettings(WLSDManagerLib.WLSDCard.WLSDCardSpec spec);

        /// <summary>
        /// コールバックイベント
        /// </summary>
        public event EvtRenewSettings OnRenewSettings;

        /// <summary>
        /// 操作通知
        /// </summary>
        public void Operation(string commandText)
        {
            // Without this check, raising an event that has no subscribers would throw a
            // NullReferenceException.
            if (OnOperationCall != null)
            {
                // The handlers run on the caller's thread, and any exception they throw propagates
                // back to the caller of Operation.
                OnOperationCall(commandText);
            }
        }

        /// <summary>
        /// 設定情報更新通知
        /// </summary>
        /// <param name="spec"></param>
        public void RenewSettings(WLSDManagerLib.WLSDCard.WLSDCardSpec spec)
        {
            // The same subscriber guard applies here as in Operation.
            if (OnRenewSettings != null)
            {
                OnRenewSettings(spec);
            }
        }
    }
}
