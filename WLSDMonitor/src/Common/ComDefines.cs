using System;

namespace WLSDMonitor.Common
{
    /// <summary>
    /// Shared library for COM
    /// </summary>
    class ComDefines
    {
        #region Public Constants
        /// <summary>
        /// Minimum version
        /// </summary>
        public const string MinVersion = "4.0";
        #endregion

        #region Public Classes
        /// <summary>
        /// File Check
        /// </summary>
        public const int SureFileCheckOK = 0;
        /// <summary>
        /// Incomplete installation
        /// </summary>
        public const int SureFileCheckNotIns = 1;
        /// <summary>
        /// Old Version
        /// </summary>
        public const int SureFileCheckNotVer = 2;
        /// <summary>
        /// Other Error
        /// </summary>
        public const int SureFileCheckErr = 3;
        //--------------------------------------------
        /// <summary>
        /// 指定なし
        /// </summary>
        public const int MsgKindNone = 0;
        /// <summary>
        /// 注意
        /// </summary>
        public const int MsgKindWarn = 1;
        /// <summary>
        /// エラー
        /// </summary>
        public const int MsgKindErr = 2;
        //--------------------------------------------
        /// <summary>
        /// 停止中
        /// </summary>
        public const int CStatusStopping = 0;
        /// <summary>
        /// 探索中
        /// </summary>
        public const int CStatusSearching = 1;
        /// <summary>
        /// 接続済
        /// </summary>
        public const int CStatusConnected = 2;
        /// <summary>
        /// 転送中
        /// </summary>
        public const int CStatusTransferring = 3;
        /// <summary>
        /// 受信完了
        /// </summary>
        public const int CStatusIdling = 4;
        /// <summary>
        /// 切断
        /// </summary>
        public const int CStatusDisconnected = 5;
        /// <summary>
        /// 待機中
        /// </summary>
        public const int CStatusWaiting = 6;
        /// <summary>
        /// STOP画面で停止中
        /// </summary>
        public const int CStatusStopped = 7;
        #endregion
    }
}
