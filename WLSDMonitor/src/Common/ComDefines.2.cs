namespace WLSDMonitor.Common
{
    /// <summary>
    /// ブリッジで使用する設定値
    /// </summary>
    class ComDefines
    {
        /// <summary>
        /// この設定以降のバージョンならばシュアファイルと共存が可能
        /// </summary>
        public const string MinVersion = "2.9";

        /// <summary>
        /// アップデーター：シュアファイルインストール済みチェック戻り値：正常
        /// </summary>
        public const int SureFileCheckOK = 0;
        /// <summary>
        /// アップデーター：シュアファイルインストール済みチェック戻り値：シュアファイルがインストールされていない
        /// </summary>
        public const int SureFileCheckNotIns = 1;
        /// <summary>
        /// アップデーター：シュアファイルインストール済みチェック戻り値：シュアファイルのバージョンが不適合
        /// </summary>
        public const int SureFileCheckNotVer = 2;
        /// <summary>
        /// アップデーター：シュアファイルインストール済みチェック戻り値：チェック中にエラーが発生した
        /// </summary>
        public const int SureFileCheckErr = 3;

        /// <summary>
        /// アップデーター更新を知らせるバルーンチップ　ボタン押下：メッセージ種別=情報
        /// </summary>
        public const int MsgKindNone = 0;
        /// <summary>
        /// アップデーター更新を知らせるバルーンチップ　ボタン押下：メッセージ種別=注意
        /// </summary>
        public const int MsgKindWarn = 1;
        /// <summary>
        /// アップデーター更新を知らせるバルーンチップ　ボタン押下：メッセージ種別=エラー
        /// </summary>
        public const int MsgKindErr = 2;

        /// <summary>
        /// アプリケーションステータス：シャットダウン
        /// </summary>
        public const int CStatusStopping = 0;
        /// <summary>
        /// アプリケーションステータス：サーチング
        /// </summary>
        public const int CStatusSearching = 1;
        /// <summary>
        /// アプリケーションステータス：コネクト
        /// </summary>
        public const int CStatusConnected = 2;
        /// <summary>
        /// アプリケーションステータス：トランスファリング
        /// </summary>
        public const int CStatusTransferring = 3;
        /// <summary>
        /// アプリケーションステータス：アイドリング
        /// </summary>
        public const int CStatusIdling = 4;
        /// <summary>
        /// アプリケーションステータス：ディスコネクト
        /// </summary>
        public const int CStatusDisconnected = 5;
        /// <summary>
        /// アプリケーションステータス：エラー
        /// </summary>
        public const int CStatusWaiting = 6;
        /// <summary>
        /// アプリケーションステータス：シャットダウン
        /// </summary>
        public const int CStatusStopped = 7;

    }
}
