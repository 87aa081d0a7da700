/*
 * Pulls image files from a wireless SD card over HTTP and saves them on the PC, in repeated cycles
 * until told to quit. Receive drives each cycle on the caller's thread. It resolves the card's
 * address, checks the card with vendor.cgi requests and starts a one-shot timer that re-polls the
 * camera status. It then lists the monitored folders, downloads files not yet in the CapturedImage
 * list and waits for new writes before releasing the card. State goes out through the events and,
 * over a named-pipe WCF channel, to a monitor endpoint whose reply "exit" ends the loop. The
 * receive thread, the polling timer and the SendMoniter task share CameraStatus, UnReceiveFiles,
 * moniterInfo and Interuption, and Abort, Suspend, Resume and Quit act only by setting
 * Interuption.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Drawing;
using WLSDManagerLib.Equipment.Log;
using WLSDManagerLib.WLSDCard.API;
using WLSDManagerLib.WLSDCard.API.Command;
using WLSDProcessLib.IPC;
using System.ServiceModel;
using WLSDManagerLib.Equipment.Util;
using System.Threading;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// WLSDカードからデータを取得する機能
    /// </summary>
    /// <remarks>
    /// クラスの使用方法
    /// インスタンスを生成し、イベントハンドラを登録したのち、Receiveメソッドを呼び出して処理を開始する
    /// </remarks>
    public class CardReceiver
    {
        #region 定数定義       
        /// <summary>
        /// 再取得試行回数
        /// </summary>
        private const Int32 MAX_RECONNECTING = 1;

        /// <summary>
        /// リトライ間隔（秒数）
        /// </summary>
        private const Int32 RETRY_WAIT_SECS_GET_BASIC_INFO = 3;

        /// <summary>
        /// 無線LAN自動接続機能をサポートする最初のファームウェアバージョン
        /// </summary>
        private const string WLSD_FIRMWARE_VERSION_LATEST = "VWSHOFU43N";
        
        /// <summary>
        /// IOデータ組込モデル判定
        /// </summary>
        private const string EYESPECIAL_TYPE_ESPC5 = "ESPC5";

        /// <summary>
        /// Named-pipe WCF channel built in _Init from Service.GetAddress() plus the card's MAC
        /// address. It stays null if _Init failed before creating it, which is why the sends in
        /// Receive and _SendProgress check it first. Status, progress and exit notices all go
        /// through it.
        /// </summary>
        private IProcess _Monitor;

        /// <summary>
        /// Reused for every status send: SendMoniter_StatusOrder overwrites each key from
        /// moniterInfo and then passes this same dictionary to the monitor.
        /// </summary>
        private Dictionary<Service.RECEIVING_INFO_KEY, object> ReceivingInfo;      
        #endregion

        #region プロパティ定義
        /// <summary>
        /// Connection（カードへのアクセスオブジェクトを取得する）
        /// </summary>
        public WLSDConnection Connection { get; private set;}

        /// <summary>
        /// CardSpec（カード仕様を取得する）
        /// </summary>
        public WLSDCardSpec CardSpec { get; private set; }

        /// <summary>
        /// BasicInfo（基本情報を取得する）
        /// </summary>
        public ApiVendor102 BasicInfo { get; private set; }

        /// <summary>
        /// AppInfo（基本情報を取得する）
        /// </summary>
        public ApiCommand117 AppInfo { get; private set; }

        /// <summary>
        /// CapacityInfo（基本情報を取得する）
        /// </summary>
        public ApiVendor207 CapacityInfo { get; private set; }

        /// <summary>
        /// CameraIdentify（機種情報を取得する）
        /// </summary>
        public ApiVendor300 CameraIdentify { get; private set; }

        /// <summary>
        /// CameraStatus
        /// </summary>
        public ApiVendor301 CameraStatus { get; private set; }

        /// <summary>
        /// APConnectionStatus
        /// </summary>
        public ApiVendor305 APConnectionStatus { get; private set; }

        /// <summary>
        /// CardSettings（アップロード先設定を取得する）
        /// </summary>
        public WLSDCardSettings CardSettings { get; private set; }

        /// <summary>
        /// Files（インポート対象のファイル一覧を取得する）
        /// </summary>
        public List<APIFileInfo> Files { get; private set; }
  
        /// <summary>
        /// InquiryCount（リクエスト回数を取得する）
        /// </summary>
        public Int32 InquiryCount { get; private set; }

        /// <summary>
        /// DownloadTargets（インポート対象件数を取得する）
        /// </summary>
        public Int32 DownloadTargets { get; private set; }

        /// <summary>
        /// DownloadFiles（インポートした件数を取得する）
        /// </summary>
        public Int32 DownloadFiles { get; private set; }

        /// <summary>
        /// TargetFileSize（送信中ファイルのサイズ（バイト）を取得する）
        /// </summary>
        public Int64 TargetFileSize { get; private set; }

        /// <summary>
        /// TotalSize（送信済みデータ量（バイト）を取得する）
        /// </summary>
        public Int64 TotalSize { get; private set; }

        /// <summary>
        /// ReadSize（送信したデータ量（バイト）を取得する）
        /// </summary>
        public Int64 ReadSize { get; private set; }

        /// <summary>
        /// UnReceiveFiles（未受信のファイル数を取得する）
        /// </summary>
        public Int32 UnReceiveFiles { get; private set; }

        /// <summary>
        /// MaxUnReceiveFiles（（受信処理中の） 最大受信ファイル数を取得する）
        /// </summary>
        public Int32 MaxUnReceiveFiles { get; private set; }

        /// <summary>
        /// ThumbnailImage（サムネイルイメージを取得する）
        /// </summary>
        public Bitmap ThumbnailImage { get; private set; }

        /// <summary>
        /// 受信進捗状況（取り込み状況を取得する）
        /// </summary>
        public EnumReceivingStat ReceivingStat { get; private set; }

        /// <summary>
        /// 接続情報（接続状況を取得する）
        /// </summary>
        public bool ConnectionEstablish { get; private set; }

        /// <summary>
        /// 受信割込状態（我々起因の割込による終了ステータスを取得する）
        /// </summary>
        public EnumInteruptStat Interuption { get; private set; }

        /// <summary>
        /// IsRunning（本インスタンスが実行中かどうかを返却する）
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Set by _Polling. _PollingTask reads it in its finally block and re-arms the one-shot
        /// timer only while it is true, so clearing it stops polling after any callback that is
        /// already running.
        /// </summary>
        public bool IsPollingContinue { get; private set; }

        /// <summary>
        /// _GetCameraStatus sets this true after every call, whatever the result, so later op 301
        /// requests carry the UnReceiveFiles parameters. _DNSResolution sets it back to false, but
        /// only when an OnDNSResolutionCompleted handler is registered.
        /// </summary>
        public bool IsSendVendor301 { get; private set; }

        /// <summary>
        /// Snapshot of values for the monitor. status gets the numbers 1 to 5 at fixed points of a
        /// cycle, and the card, capacity, Wi-Fi and last-capture fields are filled by the Get
        /// methods.
        /// </summary>
        private WLSDMoniterInfo moniterInfo { get; set; }

        /// <summary>
        /// Path of the capture list used for duplicate checks. _Init sets it from the MAC address,
        /// and for camera type "07" Receive replaces it with a file named after BasicInfo.NNN_num
        /// in the double-check folder.
        /// </summary>
        public string CapturedListPath { get; private set; }

        /// <summary>
        /// Always the list path with its extension changed to bak. It is handed with the list path
        /// to CapturedImage.Load, checkCaptureList and createBackup.
        /// </summary>
        public string CapturedCopyPath { get; private set; }

        public string DoubleCheckPath { get; private set; }
        #endregion

        #region 列挙型定義
        /// <summary>
        /// 進捗状況
        /// </summary>
        public enum EnumReceivingStat : int
        {
            /// <summary>
            /// Receive moves through these in one cycle: Starting, then PreCheckOK or PreCheckNG,
            /// then StandbyOK or StandbyNG, then ListGetting, Receiving, Waiting and Finished.
            /// Error is set when an exception reaches the catch in the constructor or in the
            /// receive loop.
            /// </summary>
            Starting = 0
            , PreCheckOK = 1
            , PreCheckNG = 2
            , StandbyOK = 3
            , StandbyNG = 4
            , ListGetting = 5
            , Receiving = 6
            , Waiting = 7
            , Finished = 8
            , Error = 9
        }

        /// <summary>
        /// 割込状態
        /// </summary>
        public enum EnumInteruptStat : int
        {
            /// <summary>
            /// Only Quit ends the Receive loop. Abort also stops the per-file download loop. Any
            /// value other than None ends the waiting loops after a pass, so Pause ends the current
            /// cycle early but the next cycle still starts.
            /// </summary>
            None = 0
            , Abort = 1
            , Pause = 2
            , Quit = 3
        }

        /// <summary>
        /// NAND memory書込確認結果
        /// </summary>
        public enum EnumNANDMemoryWriteCheckResult : int
        {
            /// <summary>
            /// Unknown covers both a non-OK reply and an exception from the command 102 request, so
            /// it means the card could not be asked, not that nothing was written.
            /// </summary>
            Unknown = 0
            , Written = 1
            , NotWritten = 2
        }
        #endregion

        #region イベント定義

        /// <summary>
        /// OnReceiverExit（全処理の終了を通知する）
        /// </summary>
        public event EvtReceiverExit OnReceiverExit = null;

        #region オーバーラップしたリクエスト発行抑止制御
        /// <summary>
        /// OnDownloadWaiting（抑止制御待機を通知する）
        /// </summary>
        public event EvtDownloadWaiting OnDownloadWaiting = null;
        #endregion

        #region DNS解決
        /// <summary>
        /// OnDNSResolutionCompleted()（名前解決に成功した旨を通知する）
        /// </summary>
        public event EvtDNSResolutionCompleted OnDNSResolutionCompleted = null;
        #endregion

        #region 接続要求（WLANで発生する可能性のある処理）
        /// <summary>
        /// OnTryConnecting()（接続試行中であることを通知する）
        /// </summary>
        public event EvtTryConnecting OnTryConnecting = null;

        /// <summary>
        /// OnConnectionEstablished()（接続完了を通知する）
        /// </summary>
        public event EvtConnectionEstablished OnConnectionEstablished = null;

        /// <summary>
        /// OnConnectionStatChanged()（接続状況を通知する。主に結果通知が対象。）
        /// </summary>
        public event EvtConnectionStatChanged OnConnectionStatChanged = null;
        #endregion

        #region CARD受信メッセンジャー
        /// <summary>
        /// OnCardReceiveStart()（受信処理の開始を通知する）
        /// </summary>
        public event EvtCardReceiveStart OnCardReceiveStart = null;

        /// <summary>
        /// OnCardReceiveComplete()（受信処理の終了を通知する）
        /// </summary>
        public event EvtCardReceiveComplete OnCardReceiveComplete = null;

        /// <summary>
        /// OnCardReceiveAborted()（受信処理が中断された旨を通知する）
        /// </summary>
        public event EvtCardReceiveAborted OnCardReceiveAborted = null;
        #endregion

        #region ファイルリスト取得要求
        /// <summary>
        /// OnInquiryStart
        /// </summary>
        public event EvtInquiryStart OnInquiryStart = null;

        /// <summary>
        /// OnInquiryRetry
        /// </summary>
        public event EvtInquiryRetry OnInquiryRetry = null;

        /// <summary>
        /// OnInquiryAPIRequestError
        /// </summary>
        public event EvtInquiryAPIRequestError OnInquiryAPIRequestError = null;

        /// <summary>
        /// OnInquiryAborted
        /// </summary>
        public event EvtInquiryAborted OnInquiryAborted = null;

        /// <summary>
        /// OnInquiryComplete
        /// </summary>
        public event EvtInquiryComplete OnInquiryComplete = null;

        /// <summary>
        /// OnNoDownloadFiles
        /// </summary>
        public event EvtNoDownloadFiles OnNoDownloadFiles = null;
        #endregion

        #region ファイル受信要求（DOWNLOAD）
        /// <summary>
        /// OnDownloadStart
        /// </summary>
        public event EvtDownloadStart OnDownloadStart = null;

        /// <summary>
        /// OnDownloadComplete
        /// </summary>
        public event EvtDownloadComplete OnDownloadComplete = null;
        #endregion

        #region ファイル保持処理
        /// <summary>
        /// OnFileRequesting
        /// </summary>
        public event EvtFileRequesting OnFileRequesting = null;

        /// <summary>
        /// OnFileRequested
        /// </summary>
        public event EvtFileRequested OnFileRequested = null;

        /// <summary>
        /// OnFileRequestFailure
        /// </summary>
        public event EvtFileRequestFailure OnFileRequestFailure = null;

        /// <summary>
        /// OnDataTransferFailure
        /// </summary>
        public event EvtDataTransferFailure OnDataTransferFailure = null;

        /// <summary>
        /// OnDownloadSaveComplete
        /// </summary>
        public event EvtDownloadSaveComplete OnDownloadSaveComplete = null;
        #endregion

        #region データ回収処理
        /// <summary>
        /// OnIncompleteFileRecover
        /// </summary>
        public event EvtIncompleteFileRecover OnIncompleteFileRecover = null;

        /// <summary>
        /// OnResponseReadStart
        /// </summary>
        public event EvtResponseReadStart OnResponseReadStart = null;

        /// <summary>
        /// OnResponseReading
        /// </summary>
        public event EvtResponseReading OnResponseReading = null;

        /// <summary>
        /// OnResponseReadComplete
        /// </summary>
        public event EvtResponseReadComplete OnResponseReadComplete = null;
        #endregion

        #region サムネイル
        /// <summary>
        /// OnThumbnailDownloaded
        /// </summary>
        public event EvtThumbnailDownloaded OnThumbnailDownloaded = null;

        /// <summary>
        /// OnThumbnailDownloadFailure
        /// </summary>
        public event EvtThumbnailDownloadFailure OnThumbnailDownloadFailure = null;
        #endregion

        #region 次回受信までの時間計測処理
        /// <summary>
        /// OnWaitingStart()（待機中であることを画面通知する）
        /// </summary>
        public event EvtWaitingTimerStart OnWaitingTimerStart = null;

        /// <summary>
        /// OnWaitingTimerRefresh()（待機時間の再走を通知する）
        /// </summary>
        public event EvtWaitingTimerRefresh OnWaitingTimerRefresh = null;
        #endregion

        #region NAND memory処理
        /// <summary>
        /// OnNANDMemoryCheckStart()
        /// </summary>
        public event EvtNANDMemoryCheckStart OnNANDMemoryCheckStart = null;

        /// <summary>
        /// OnNANDMemoryNotWrite()
        /// </summary>
        public event EvtNANDMemoryNotWrite OnNANDMemoryNotWrite = null;

        /// <summary>
        /// OnNANDMemoryWritten()
        /// </summary>
        public event EvtNANDMemoryWritten OnNANDMemoryWritten = null;

        /// <summary>
        /// OnNANDMemoryUnknown()
        /// </summary>
        public event EvtNANDMemoryUnknown OnNANDMemoryUnknown = null;

        /// <summary>
        /// OnNANDMemoryCheckComplete()
        /// </summary>
        public event EvtNANDMemoryCheckComplete OnNANDMemoryCheckComplete = null;

        /// <summary>
        /// OnNANDMemoryCheckWaiting
        /// </summary>
        public event EvtNANDMemoryCheckWaiting OnNANDMemoryCheckWaiting = null;
        #endregion

        #region vendor.cgi処理
        /// <summary>
        /// OnDisconnectLANResult（カードとの接続を切る結果を通知する）
        /// </summary>
        public event EvtDisconnectLANResult OnDisconnectLANResult = null;

        /// <summary>
        /// OnSendVendorCgiComplete（vendor.cgi送信完了通知）
        /// </summary>
        public event EvtSendVendorCgiComplete OnSendVendorCgiComplete = null;

        /// <summary>
        /// OnSendVendorCgiFailure（vendor.cgi送信失敗）
        /// </summary>
        public event EvtSendVendorCgiFailure OnSendVendorCgiFailure = null;

        /// <summary>
        /// OnSendVendorCgiCanceld（vendor.cgi送信の抑止）
        /// </summary>
        public event EvtSendVendorCgiCanceld OnSendVendorCgiCanceld = null;

        /// <summary>
        /// OnRequestVendorCgiDebugParams（vendor.cgi送信時のデバッグ用パラメータ要求）
        /// </summary>
        public event EvtRequestVendorCgiDebugParams OnRequestVendorCgiDebugParams = null;
        #endregion

        /// <summary>
        /// OnReceiverException（処理中に何か例外が発生した通知。通知された場合は、abortを実行する）
        /// </summary>
        public event EvtReceiverException OnReceiverException = null;
        #endregion

        #region キャプチャリストにイベント定義
        public event EvtCaptureListFileLoad OnCaptureListFileLoad = null;

        public event EvtCaptureListFileSave OnCaptureListFileSave = null;

        public event EvtAlreadyCaptured OnAlreadyCaptured = null;

        public event EvtCaptureKeyAdded OnCaptureKeyAdded = null;

        public event EvtCaptureKeyAlreadyExist OnCaptureKeyAlreadyExist = null;

        public event EvtCaptureKeyFull OnCaptureKeyFull = null;
        #endregion

        #region ポーリングでのイベント定義
        /// <summary>
        /// OnPollingStart（ポーリングの開始を通知する）
        /// </summary>
        public event EvtPollingStart OnPollingStart = null;

        /// <summary>
        /// OnPollingStatNotice（ポーリングでのステータス通知）
        /// </summary>
        public event EvtPollingStatNotice OnPollingStatNotice = null;

        /// <summary>
        /// OnPollingStop（ポーリングの停止を通知する）
        /// </summary>
        public event EvtPollingStop OnPollingStop = null;

        /// <summary>
        /// OnPollingException（ポーリングでの例外発生通知）
        /// </summary>
        public event EvtPollingException OnPollingException = null;
        #endregion

        /// <summary>
        /// OnReceiverShutdown（Applicationからの強制中断要求を受けた旨を通知する）
        /// </summary>
        public event EvtReceiverShutdown OnReceiverShutdown = null;

        /// <summary>
        /// OnDebugOutput
        /// </summary>
        public event EvtDebugOutput OnDebugOutput = null;

        #region GUIニモニック変換用デリゲート定義
        /// <summary>
        /// Reason passed with OnCardReceiveAborted. CameraIdentityCantGet is also used when op 302,
        /// the basic info, the NNN_num value or the double-check list path fails its checks, not
        /// only when op 300 fails.
        /// </summary>
        public enum EnumReceiveAbortStat : int
        {
            CameraIdentityCantGet = 0
            , CameraStatusCantGet = 1
            , Interupted = 2
        }

        /// <summary>
        /// Reason passed with OnInquiryAborted: an unexpected exception, retries used up after API
        /// request failures, or automatic download switched off in the monitor settings.
        /// </summary>
        public enum EnumInquiryAbortStat : int
        {
            ErrorHasOccured = 0
            , ReachedMaxRetry = 1
            , InvalidAutoReceive = 2
        }

        /// <summary>
        /// Result of the op 100 request in _CardDisconnect: Success for HTTP OK, Failure for any
        /// other status, Error when the request throws.
        /// </summary>
        public enum EnumDisconectLANResult : int
        {
            Success = 0
            , Failure = 1
            , Error = 2
        }

        /// <summary>
        /// Why _Execute did not send op 304: BadIDKind when op 303 reports IDKind "0",
        /// BadDebugInput when no parameters came back from OnRequestVendorCgiDebugParams.
        /// </summary>
        public enum EnumVendorCGICancelStat : int
        {
            BadDebugInput = 0
            , BadIDKind = 1
        }

        /// <summary>
        /// Event signatures. Every one except EvtDebugOutput and EvtReceiverExit passes the raising
        /// receiver first, so one handler can serve several receivers.
        /// </summary>
        public delegate void EvtAlreadyCaptured(CardReceiver receiver, string captureKey);
        public delegate void EvtCaptureKeyAdded(CardReceiver receiver, string captureKey);
        public delegate void EvtCaptureKeyAlreadyExist(CardReceiver receiver, string captureKey);
        /// <summary>
        /// removedCaptureKey and maxCount come from CapturedImage's OnCaptureKeyFull and are passed
        /// on unchanged by CapturedImage_OnCaptureKeyFull.
        /// </summary>
        public delegate void EvtCaptureKeyFull(CardReceiver receiver, string removedCaptureKey, int maxCount);
        public delegate void EvtCaptureListFileLoad(CardReceiver receiver, string filePath, int listCount);
        public delegate void EvtCaptureListFileSave(CardReceiver receiver, string filePath, int listCount);
        public delegate void EvtCardReceiveAborted(CardReceiver receiver, EnumReceiveAbortStat abortStatus);
        public delegate void EvtCardReceiveComplete(CardReceiver receiver);
        public delegate void EvtCardReceiveStart(CardReceiver receiver);
        public delegate void EvtConnectionEstablished(CardReceiver receiver);
        public delegate void EvtConnectionStatChanged(CardReceiver receiver, string message);
        public delegate void EvtDNSResolutionCompleted(CardReceiver receiver, string message);
        public delegate void EvtDataTransferFailure(CardReceiver receiver);
        public delegate void EvtDebugOutput(string message);
        public delegate void EvtDisconnectLANResult(CardReceiver receiver, EnumDisconectLANResult result);
        public delegate void EvtDownloadComplete(CardReceiver receiver);
        public delegate void EvtDownloadSaveComplete(CardReceiver receiver, string savePath);
        public delegate void EvtDownloadStart(CardReceiver receiver);
        /// <summary>
        /// waitMilisec is the cycle interval in milliseconds, IntervalSeconds times 1000. It is
        /// raised just before Receive sleeps for that long.
        /// </summary>
        public delegate void EvtDownloadWaiting(CardReceiver receiver, int waitMilisec);
        public delegate void EvtFileRequestFailure(CardReceiver receiver, string downloadUrl);
        public delegate void EvtFileRequested(CardReceiver receiver, string savePath);
        public delegate void EvtFileRequesting(CardReceiver receiver, string downloadUrl);
        public delegate void EvtIncompleteFileRecover(CardReceiver receiver, string filePath);
        public delegate void EvtInquiryAPIRequestError(CardReceiver receiver, ExceptionWLSDApiRequestFailed e);
        public delegate void EvtInquiryAborted(CardReceiver receiver, EnumInquiryAbortStat abortStatus);
        public delegate void EvtInquiryComplete(CardReceiver receiver);
        public delegate void EvtInquiryRetry(CardReceiver receiver, int retryCount);
        public delegate void EvtInquiryStart(CardReceiver receiver);
        public delegate void EvtNANDMemoryCheckComplete(CardReceiver receiver);
        public delegate void EvtNANDMemoryCheckStart(CardReceiver receiver);
        public delegate void EvtNANDMemoryCheckWaiting(CardReceiver receiver, int waitMilisec);
        public delegate void EvtNANDMemoryNotWrite(CardReceiver receiver);
        public delegate void EvtNANDMemoryUnknown(CardReceiver receiver);
        public delegate void EvtNANDMemoryWritten(CardReceiver receiver);
        public delegate void EvtNoDownloadFiles(CardReceiver receiver);
        public delegate void EvtPollingException(CardReceiver receiver, Exception e);
        public delegate void EvtPollingStart(CardReceiver receiver);
        public delegate void EvtPollingStatNotice(CardReceiver receiver, string message);
        public delegate void EvtPollingStop(CardReceiver receiver);
        public delegate void EvtReceiverException(CardReceiver receiver, Exception ex);
        public delegate void EvtReceiverExit();
        public delegate void EvtReceiverShutdown(CardReceiver receiver, Exception ex);
        /// <summary>
        /// The only event that returns a value. _RequestDebugInputParams uses the string array as
        /// op 304 parameters, and a null result, or no handler at all, cancels the op 304 send.
        /// With several handlers, only the last handler's return value is used.
        /// </summary>
        public delegate string[] EvtRequestVendorCgiDebugParams(CardReceiver receiver, VendorCgiType cgiType);
        public delegate void EvtResponseReadComplete(CardReceiver receiver, long savedBytes);
        public delegate void EvtResponseReadStart(CardReceiver receiver, long totalBytes, string savePath);
        public delegate void EvtResponseReading(CardReceiver receiver, long totalBytes, long downloadBytes);
        public delegate void EvtSendVendorCgiCanceld(CardReceiver receiver, VendorCgiType cgiType, EnumVendorCGICancelStat status);
        public delegate void EvtSendVendorCgiComplete(CardReceiver receiver, VendorCgiType cgiType, WLSDApiResponse response);
        public delegate void EvtSendVendorCgiFailure(CardReceiver receiver, VendorCgiType cgiType, HttpStatusCode status);
        public delegate void EvtThumbnailDownloadFailure(CardReceiver receiver, string url);
        public delegate void EvtThumbnailDownloaded(CardReceiver receiver, string url, Bitmap bmp);
        public delegate void EvtTryConnecting(CardReceiver receiver);
        /// <summary>
        /// limitDttm is the disconnect deadline dt computed in Receive. OnWaitingTimerStart also
        /// gets the full wait in seconds.
        /// </summary>
        public delegate void EvtWaitingTimerRefresh(CardReceiver receiver, DateTime limitDttm);
        public delegate void EvtWaitingTimerStart(CardReceiver receiver, DateTime limitDttm, int waitSecs);
        #endregion

        /// <summary>
        /// Created in the constructor with due time and period both Timeout.Infinite, so it is idle
        /// until _PollingResume. It fires at most once per Change call because the period stays
        /// infinite everywhere it is set.
        /// </summary>
        private System.Threading.Timer PollingTimer = null;
        
        /// <summary>
        /// Transfer date as yyyyMMdd, set once per cycle before listing. It replaces DCIM in save
        /// paths and names the thumbnail subfolder, so all passes of one cycle share a date even if
        /// the cycle runs past midnight.
        /// </summary>
        private string TransferYMD = string.Empty;

        /// <summary>
        /// Gate for SendMoniter. It is cleared before a status send and set again by
        /// SendMoniter_StatusOrder only after a reply other than "exit", so that loop has at most
        /// one of its own sends waiting.
        /// </summary>
        private bool connectFlg = true;

        private bool _AppInfoFlg = false;

        #region 定義：インスタンス関連メソッド
        // コンストラクタ
        /// <summary>
        /// CardReceiver（本クラスのインスタンスを新規作成する）
        /// </summary>
        /// <param name="cardSpec">対象カード</param>
        /// <param name="cardSettings">取り込み先設定</param>
        public CardReceiver(WLSDCardSpec cardSpec, WLSDCardSettings cardSettings)
        {
            // The timer is created before _Init, so PollingTimer exists even when _Init throws. A
            // failure here is reported and leaves ReceivingStat at Error, but the object is still
            // returned to the caller.
            try
            {
                this.PollingTimer = new System.Threading.Timer(_PollingTask, null, Timeout.Infinite, Timeout.Infinite);
                this._Init(cardSpec, cardSettings);
            }
            catch (Exception e)
            {
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException(this, e);
                }

                this.ReceivingStat = EnumReceivingStat.Error;
            }
        }

        // リスト取得 / ダウンロード処理のスタート
        /// <summary>
        /// Receive（本インスタンスの受信処理を開始する）
        /// </summary>
        /// ※受信周期で繰り返し再開する必要がある
        public void Receive(int waitTimeUntilDisconnect)
        {
            // Re-entry guard: a second call while a loop is running returns at once. Receive
            // blocks its caller until Quit, so the caller decides which thread it ties up.
            if (this.IsRunning)
                return;

            this.IsRunning = true;

            try
            {
                bool first = true;

                // The status sender runs on the thread pool for the whole life of this call and
                // stops by itself once Interuption becomes Quit.
                Task.Run(() => SendMoniter());

                // Only Quit ends this loop. It can come from Quit(), from _PreCheck when the app
                // info does not match, from _SaveCaptureList, or from the monitor replying "exit".
                while (this.Interuption != EnumInteruptStat.Quit)
                {
                    this.ReceivingStat = EnumReceivingStat.Starting; 

                    try
                    {
                        // There is no pause before the first cycle. Every later cycle first sleeps
                        // IntervalSeconds; for example, 30 seconds gives a 30000 ms wait, which is
                        // reported through OnDownloadWaiting.
                        if (!first)
                        {
                            if(OnDownloadWaiting != null)
                            {
                                OnDownloadWaiting(this, this.CardSpec.WLSDMonitorSetting.IntervalSeconds * 1000);
                            }
                            System.Threading.Thread.Sleep(this.CardSpec.WLSDMonitorSetting.IntervalSeconds * 1000);                      
                        }
                        first = false;

                        // Status 1 is sent before the pre-check, so the monitor sees the new cycle
                        // even when the card cannot be reached.
                        moniterInfo.status = 1;
                        if (_Monitor != null)
                            SendMoniter_StatusOrder();

                        // 無線接続か？
                        if (_PreCheck())
                        {
                            // A reachable card must also match the MAC address registered for this
                            // receiver. On a mismatch the state becomes PreCheckNG, but there is
                            // no continue here. The cycle falls through the StandbyOK and Finished
                            // checks without downloading or disconnecting.
                            if (this.CardSpec.WLSDMonitorSetting.MacAddress == this.BasicInfo.MACAdress)
                            {
                                this.ReceivingStat = EnumReceivingStat.PreCheckOK;
                                if (this.OnConnectionStatChanged != null)
                                {
                                    this.OnConnectionStatChanged(this, "接続されました。受信処理を開始します。");
                                }
                            }
                            else
                            {
                                this.ReceivingStat = EnumReceivingStat.PreCheckNG;
                                moniterInfo.ClearWifiInfo();
                                if (this.OnConnectionStatChanged != null)
                                {
                                    this.OnConnectionStatChanged(this, "登録されたMacアドレスが一致しません。データの受信は行われません。");
                                }
                            }
                        }
                        else
                        {
                            // No connection: the Wi-Fi fields are cleared for the monitor and the
                            // loop goes straight to the next cycle, skipping the polling stop
                            // below.
                            this.ReceivingStat = EnumReceivingStat.PreCheckNG;
                            moniterInfo.ClearWifiInfo();
                            if (this.OnConnectionStatChanged != null)
                            {
                                this.OnConnectionStatChanged(this, "接続確認ができませんでした。");
                            }
                            continue;
                        }

                        if (_Monitor != null)
                            SendMoniter_StatusOrder();

                        // The camera queries and the poll timer start run only after a matching
                        // MAC address. Each failed query sets StandbyNG and continues to the next
                        // cycle.
                        if (this.ReceivingStat == EnumReceivingStat.PreCheckOK)
                        {
                            // カメラ受信可能か？
                            if (this.OnCardReceiveStart != null)
                            {
                                this.OnCardReceiveStart(this);
                            }

                            // ポーリング開始前：カメラ機種情報取得
                            if (!this._GetCameraIdentify())
                            {
                                this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                if (this.OnCardReceiveAborted != null)
                                {
                                    this.OnCardReceiveAborted(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                }
                                continue;
                            }

                            // The first op 301 of a cycle is sent without parameters only if
                            // _DNSResolution has reset IsSendVendor301. Its ActionFlg later
                            // decides between op 303/304 and downloading in _Execute.
                            if (!this._GetCameraStatus())
                            {
                                this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                if (this.OnCardReceiveAborted != null)
                                {
                                    this.OnCardReceiveAborted(this, EnumReceiveAbortStat.CameraStatusCantGet);
                                }
                                continue;
                            }

                            // Types "06" and "07" also need op 302, unless the status just fetched
                            // already reports BasicInfoActiontFlg "1".
                            if (this.CameraIdentify.CameraType == "06" || this.CameraIdentify.CameraType == "07")
                            {
                                if (!this._GetCameraBasicInfo())
                                {
                                    this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                    if (this.OnCardReceiveAborted != null)
                                    {
                                        this.OnCardReceiveAborted(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                    }
                                    continue;
                                }
                            }

                            // Type "07" keeps a separate duplicate-check list for each NNN_num, so
                            // IsCaptured checks in this cycle run against the list for that ID.
                            if(this.CameraIdentify.CameraType == "07")
                            {
                                if (!this._GetBasicInfo())
                                {
                                    this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                    if (this.OnCardReceiveAborted != null)
                                    {
                                        this.OnCardReceiveAborted(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                    }
                                    continue;
                                }

                                // An empty NNN_num cannot name a list file, so the cycle is
                                // abandoned.
                                if (string.IsNullOrEmpty(this.BasicInfo.NNN_num))
                                {
                                    this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                    if (this.OnCardReceiveAborted != null)
                                    {
                                        this.OnCardReceiveAborted(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                    }
                                    continue;
                                }


                                // The ID becomes part of a file name, so the resolved path must
                                // stay inside DoubleCheckFolder. An ID such as "..\x" would
                                // resolve outside it and is rejected.
                                string doubleCheckListPath = Path.Combine(WLSDDefine.DoubleCheckFolder, string.Format("{0}.xml", this.BasicInfo.NNN_num));
                                if (!_IsUnderDirectory(doubleCheckListPath, WLSDDefine.DoubleCheckFolder))
                                {
                                    this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                    if (this.OnCardReceiveAborted != null)
                                    {
                                        this.OnCardReceiveAborted(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                    }
                                    continue;
                                }

                                this.CapturedListPath = doubleCheckListPath;
                                this.CapturedCopyPath = Path.ChangeExtension(this.CapturedListPath, "bak");

                                // A missing list file is first created empty, so the Load below
                                // finds a file. Clearing the shared list first keeps entries from
                                // a previous ID out of the new file.
                                if (!File.Exists(this.CapturedListPath))
                                {
                                    if (!Directory.Exists(WLSDDefine.DoubleCheckFolder))
                                        Directory.CreateDirectory(WLSDDefine.DoubleCheckFolder);

                                    // リストクリアしてから登録
                                    CapturedImage.ListItem.Clear();
                                    _SaveCaptureList(this.CapturedListPath, this.CapturedCopyPath);
                                }

                                // リストをロード
                                CapturedImage.Load(this.CapturedListPath, this.CapturedCopyPath);
                            }

                            // Polling starts only after the camera is identified, because
                            // _GetPollingInterval picks the period from CameraType and ActionFlg.
                            _Polling(true);

                            this.ReceivingStat = EnumReceivingStat.StandbyOK;
                        }

                        if (_Monitor != null)
                            SendMoniter_StatusOrder();

                        // 取り込み処理
                        TransferYMD = DateTime.Now.ToString("yyyyMMdd");

                        // Download phase. Each pass lists files, downloads them and then waits. A
                        // pass repeats while new writes are seen, or while unsaved files remain
                        // before the deadline.
                        if (this.ReceivingStat == EnumReceivingStat.StandbyOK)
                        {
                            // flg marks a repeated pass. The waiting loop sets it, and it makes
                            // the next pass refresh capacity after downloading.
                            bool flg = false;
                            // Starts true so the first pass sets a deadline. After that it holds
                            // the last NAND check result.
                            bool isWritten = true;
                            // Disconnect deadline. It keeps its old value when a pass repeats only
                            // because files remain unsaved.
                            Nullable<DateTime> dt = null;

                            do
                            {
                                // For type "07" the ID is fetched again on every pass and must
                                // still equal the loaded list's file name; a changed or empty ID
                                // ends the passes. The break leaves the do loop, and the lines
                                // after it still set Finished, so the card is released just as
                                // after a normal pass.
                                if (this.CameraIdentify.CameraType == "07")
                                {
                                    // 撮影院ID取得
                                    if (_GetBasicInfo())
                                    {
                                        if (string.IsNullOrEmpty(BasicInfo.NNN_num))
                                        {
                                            this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                            if (this.OnCardReceiveAborted != null)
                                            {
                                                this.OnCardReceiveAborted(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                            }
                                            break;
                                        }

                                        // 重複チェック用ファイルを準備
                                        string fileNm = Path.GetFileNameWithoutExtension(this.CapturedListPath);
                                        if (!fileNm.Equals(BasicInfo.NNN_num))
                                        {
                                            this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                            if (this.OnCardReceiveAborted != null)
                                            {
                                                this.OnCardReceiveAborted(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                            }
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                        if (this.OnCardReceiveAborted != null)
                                        {
                                            this.OnCardReceiveAborted(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                        }
                                        break;
                                    }
                                }

                                this.ReceivingStat = EnumReceivingStat.ListGetting;
                                // _Inquiry returns the number of target files. This count is also
                                // the baseline for progress, since _SendProgress measures against
                                // MaxUnReceiveFiles.
                                this.UnReceiveFiles = _Inquiry();
                                this.MaxUnReceiveFiles = this.UnReceiveFiles;
                                if (this.UnReceiveFiles == 0)
                                {
                                    if (this.OnNoDownloadFiles != null)
                                    {
                                        this.OnNoDownloadFiles(this);
                                    }
                                }
                                else
                                {
                                    this.ReceivingStat = EnumReceivingStat.Receiving;
                                    // _Execute either downloads or, when ActionFlg is "2" or "3",
                                    // sends op 303/304 instead. In that case UnReceiveFiles keeps
                                    // its count, which keeps passes repeating until the deadline.
                                    _Execute();

                                    // Only on a repeated pass: the capacity read in _PreCheck is
                                    // refreshed after new files have been taken.
                                    if (flg)
                                        _GetCapacityInfo();
                                }

                                this.ReceivingStat = EnumReceivingStat.Waiting;

                                // A pass after new writes gives waitTimeUntilDisconnect seconds to
                                // detect more; a pass restarted only for unsaved files keeps the
                                // deadline it had. If none arrive, the card is released and the
                                // cycle ends.
                                if (isWritten)
                                    dt = new Nullable<DateTime>(DateTime.Now.AddSeconds(waitTimeUntilDisconnect));
                                // Cleared so that only a fresh reason found in the waiting loop
                                // repeats the pass. For example, with waitTimeUntilDisconnect 60
                                // and no further writes, the loop below keeps checking until 60
                                // seconds after the deadline was set and then ends the cycle.
                                flg = false;

                                if (this.OnWaitingTimerStart != null)
                                {
                                    this.OnWaitingTimerStart(this, dt.Value, waitTimeUntilDisconnect);
                                }

                                // Each check first sleeps PollingInterval seconds; 10 seconds
                                // against a 60-second deadline gives about six checks. A failed op
                                // 305 skips the check and goes to the loop condition, so the
                                // deadline still applies.
                                do
                                {
                                    #region NAND memory書込待機
                                    _WaitingNANDMemoryWriteCheck();
                                    // 接続状態をみれるのは11.7以降
                                    if(!_GetAPConnectionStatus())
                                    {
                                        continue;
                                    }

                                    // UnReceiveFiles > 0 means some targets were not saved this
                                    // pass. That alone restarts the list-and-download pass until
                                    // the deadline.
                                    isWritten = _IsNANDMemoryWrite() == EnumNANDMemoryWriteCheckResult.Written;
                                    if (isWritten || (UnReceiveFiles > 0 && DateTime.Now < dt))
                                    {
                                        flg = true;
                                        if (OnWaitingTimerRefresh != null)
                                        {
                                            OnWaitingTimerRefresh(this, dt.Value);
                                        }
                                        break;
                                    }
                                    // Status 4 is reported only while the checks find nothing to
                                    // do.
                                    moniterInfo.status = 4;
                                    #endregion
                                }
                                while (DateTime.Now < dt && this.Interuption == EnumInteruptStat.None);

                                // Raised once per pass, whether the wait ended by deadline, by
                                // interruption or with a new reason to repeat.
                                if (this.OnNANDMemoryCheckComplete  != null)
                                {
                                    this.OnNANDMemoryCheckComplete(this);
                                }
                            }
                            while (flg && this.Interuption == EnumInteruptStat.None);

                            // Anything still unsaved is dropped from the count here. The next
                            // cycle's inquiry lists it again, because it was never added to the
                            // capture list.
                            this.UnReceiveFiles = 0;
                            this.ReceivingStat = EnumReceivingStat.Finished;
                        }

                        if (_Monitor != null)
                            SendMoniter_StatusOrder();

                        // ポーリングの停止
                        _Polling(false); 

                        // ポーリングで発行フラグが立っている可能性があるので、
                        // 正常に完了した場合は、カメラステータスをリセットする。
                        // ※処理フロー的に、最初のOpen直後に受けたステータスを覚えているので、引き続き実施しても問題はない。
                        if (this.ReceivingStat == EnumReceivingStat.Finished)
                        {
                            // The card is released only after a completed phase. A cycle ending in
                            // PreCheckNG, StandbyNG or Error leaves the card connection as it is.
                            _CardDisconnect();
                        }

                    }
                    catch (Exception e)
                    {
                        // An exception in one cycle is reported and marks Error, but the while
                        // loop goes on with the next cycle after the usual interval.
                        if (this.OnReceiverException != null)
                        {
                            this.OnReceiverException(this, e);
                        }

                        this.ReceivingStat = EnumReceivingStat.Error;
                    }
                }
            }
            
            catch (Exception e)
            {
                // Reached only by exceptions outside the per-cycle try, such as one thrown by a
                // handler inside that try's catch. The receiver then shuts down.
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException(this, e);
                }
                if (this.OnReceiverShutdown != null)
                {
                    this.OnReceiverShutdown(this, e);
                }
            }
            finally
            {
                // Runs on every exit. IsRunning is cleared before the monitor and OnReceiverExit
                // are told.
                if (this.OnCardReceiveComplete != null)
                {
                    this.OnCardReceiveComplete(this);
                }

                this.IsRunning = false;
                if (_Monitor != null)
                    SendMoniter_ExitReceiver();

                // 終了通知
                if (this.OnReceiverExit != null)
                {
                    this.OnReceiverExit();
                }
            }
        }

        // リスト取得 / ダウンロード処理の中止
        /// <summary>
        /// Abort（処理を中断する）
        /// </summary>
        public void Abort()
        {
            // Abort only sets the flag. The download loop checks it before each file, and the
            // waiting loops check it too, so a file already being read finishes first.
            this.Interuption = EnumInteruptStat.Abort;
        }

        /// <summary>
        /// Suspend（処理を一時停止する）
        /// </summary>
        public void Suspend()
        {
            // Pause is not tested on its own anywhere here. Like any value other than None it ends
            // the waiting loops, while downloads in progress continue.
            this.Interuption = EnumInteruptStat.Pause;
        }

        /// <summary>
        /// Resume（処理を再開する）
        /// </summary>
        public void Resume()
        {
            // Setting None lets the waiting loops and repeated passes run again from the next
            // check on.
            this.Interuption = this.Interuption = EnumInteruptStat.None;
        }

        /// <summary>
        /// Quit（処理を完全に終了する）
        /// </summary>
        public void Quit()
        {
            // Quit ends Receive's loop at its next check and also stops SendMoniter. A cycle
            // already running is cut short only where Interuption is tested.
            this.Interuption = EnumInteruptStat.Quit;
        }

        /// <summary>
        /// ResetCardSpec（カード仕様をリセットする）
        /// </summary>
        public void ResetCardSpec(WLSDCardSpec cardSpec)
        {
            // Replaces the settings used from the next read on. The counters are reset, but Files,
            // the capture list path and the monitor channel keep the values built from the first
            // card spec.
            this.CardSpec = cardSpec;
            this.DownloadTargets = 0;
            this.DownloadFiles = 0;
            this.TotalSize = 0;
            this.ReadSize = 0;
        }

        #endregion

        #region 定義：内部メソッド

        // 初期化処理
        /// <summary>
        /// _Init（インスタンス初期化処理）
        /// </summary>
        protected void _Init(WLSDCardSpec cardSpec, WLSDCardSettings cardSettings)
        {
            try
            {
                // Counters start at zero, and Interuption None with IsRunning false lets Receive
                // run.
                this.InquiryCount = 0;
                this.DownloadTargets = 0;
                this.DownloadFiles = 0;
                this.TargetFileSize = 0;
                this.TotalSize = 0;
                this.ReadSize = 0;
                this.CardSpec = cardSpec;
                this.Files = new List<APIFileInfo>();
                this.UnReceiveFiles = 0;
                this.ReceivingStat = EnumReceivingStat.Starting;
                this.ThumbnailImage = null;
                // The connection is given an address only later, by Connection.Init in
                // _DNSResolution.
                this.Connection = new WLSDConnection();
                this.ConnectionEstablish = false;
                this.Interuption = EnumInteruptStat.None;
                this.IsRunning = false;
                this.IsSendVendor301 = false;
                this.moniterInfo = new WLSDMoniterInfo();
                this.ReceivingInfo = new Dictionary<Service.RECEIVING_INFO_KEY, object>();
                this.CardSettings = cardSettings;

                // The list file name comes from the MAC address after
                // TextUtility.NormalizationPathString and is placed in CapturedListFolder. The bak
                // copy sits next to it.
                this.CapturedListPath = Path.Combine(WLSDDefine.CapturedListFolder, string.Format("captured-{0}.xml", TextUtility.NormalizationPathString(cardSpec.WLSDMonitorSetting.MacAddress)));
                this.CapturedCopyPath = Path.ChangeExtension(this.CapturedListPath, "bak");

                #region 取込中一覧処理のイベント登録
                // CapturedImage is used through its type name, so these handlers attach to shared
                // events, and each receiver created adds its own set.
                CapturedImage.OnLoadFile += new CapturedImage.EvtLoadFile(CapturedImage_OnLoadFile);
                CapturedImage.OnSaveFile += new CapturedImage.EvtSaveFile(CapturedImage_OnSaveFile);
                CapturedImage.OnCaptureKeyFind += new CapturedImage.EvtCaptureKeyFind(CapturedImage_OnCaptureKeyFind);
                CapturedImage.OnCaptureKeyAdded += new CapturedImage.EvtCaptureKeyAdded(CapturedImage_OnCaptureKeyAdded);
                CapturedImage.OnCaptureKeyAlreadyExist += new CapturedImage.EvtCaptureKeyAlreadyExist(CapturedImage_OnCaptureKeyAlreadyExist);
                CapturedImage.OnCaptureKeyFull += new CapturedImage.EvtCaptureKeyFull(CapturedImage_OnCaptureKeyFull);
                #endregion

                // Loaded here so that the first inquiry can mark files already captured. Type "07"
                // cameras later switch to their own list.
                CapturedImage.Load(this.CapturedListPath, this.CapturedCopyPath);


                // The endpoint address ends with the MAC address, so each card gets its own pipe
                // address under Service.GetAddress().
                _Monitor = new ChannelFactory<IProcess>(
                    new NetNamedPipeBinding(),
                    new EndpointAddress(Service.GetAddress() + "/" + cardSpec.WLSDMonitorSetting.MacAddress)
                    ).CreateChannel();

            }
            catch (Exception e)
            {
                // A failure sets Quit, so a later Receive call ends at once, then rethrows to the
                // constructor's catch.
                this.Quit();
                throw e;
            }
        }

        /// <summary>
        /// _PreCheck（接続前の確認をする）
        /// </summary>
        protected bool _PreCheck()
        {
            try
            {
                // Cleared first so that ConnectionEstablish is true only when this call succeeds.
                this.ConnectionEstablish = false;

                if (this.OnTryConnecting != null)
                {
                    this.OnTryConnecting(this);
                }

                // 名前解決
                if (!_DNSResolution())
                {
                    // Without an address, nothing else can be requested.
                    return (this.ConnectionEstablish = false);
                }

                // NAND memory書込有無確認
                for (int retryCounter = 0; retryCounter < MAX_RECONNECTING; retryCounter++)
                {
                    // With MAX_RECONNECTING at 1 both loops run once, so a pre-check makes a
                    // single attempt. Unknown skips the attempt entirely. Written and NotWritten
                    // both count as a reply, and the card then gets NameResolutionInterval seconds
                    // before the info requests.
                    if (_IsNANDMemoryWrite() != EnumNANDMemoryWriteCheckResult.Unknown)
                    {
                        moniterInfo.status = 2;
                        System.Threading.Thread.Sleep(this.CardSpec.WLSDMonitorSetting.NameResolutionInterval * 1000);

                        // 再取得
                        for (int i = 0; i < MAX_RECONNECTING; i++)
                        {
                            // Basic info, app info and capacity must all succeed, in that order. A
                            // failed basic-info or capacity request falls through to the retry
                            // wait, while a failed AP status check skips that wait.
                            if (_GetBasicInfo())
                            {
                                if (_GetAppInfo())
                                {
                                    if (_GetCapacityInfo())
                                    {
                                        // The monitor's last capture time is taken from the newest
                                        // entry in the capture list, if it has any entries.
                                        if(CapturedImage.ListItem.Count != 0)
                                            moniterInfo.createDttm = CapturedImage.ListItem[CapturedImage.ListItem.Count - 1].CapturedDttm;
                                        if(!_GetAPConnectionStatus())
                                        {
                                            continue;
                                        }

                                        if (this.OnConnectionEstablished != null)
                                        {
                                            this.OnConnectionEstablished(this);
                                        }
                                        return (this.ConnectionEstablish = true);
                                    }
                                }
                                else
                                {
                                    // An app info mismatch ends the whole receiver: Quit is set,
                                    // the card is released and ProcessExitDispMessage is called on
                                    // the monitor.
                                    this.Quit();
                                    _CardDisconnect();
                                    _Monitor.ProcessExitDispMessage();
                                    return false;
                                }
                            }

                            // リトライ待機
                            Thread.Sleep(RETRY_WAIT_SECS_GET_BASIC_INFO * 1000);
                        }
                    }
                }

                // Reached when the NAND check gave Unknown or the single attempt failed.
                return false;
            }
            catch (Exception e)
            {
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException(this, e);
                }

                // Exceptions, including API failures rethrown by _GetAppInfo, count as no
                // connection.
                return (this.ConnectionEstablish = false);
            }            
        }

        /// <summary>
        /// _SendVendorCgi（Vendor.cgiフォーマットを発行する）
        /// </summary>
        protected T _SendVendorCgi<T>(VendorCgiType cgyType,string[] parameters) where T: WLSDApiResponse ,new()
        {
            // Declared outside the try so the catch can report it. If Request throws, it still
            // holds OK.
            HttpStatusCode result = HttpStatusCode.OK;
            try
            {
                T response = default(T);
                // The dispatcher is disposed after each call. Response is returned whatever the
                // status, so callers' null checks only see what the dispatcher left there.
                using (var disp = new APIDispatcher<T>(this.Connection))
                {
                    result = disp.Request(parameters);
                    response = disp.Response;
                    if(result == HttpStatusCode.OK)
                    {
                        if(this.OnSendVendorCgiComplete != null)
                        {
                            this.OnSendVendorCgiComplete(this, cgyType, disp.Response);
                        }
                    }   
                    else
                    {
                        if(this.OnSendVendorCgiFailure != null)
                        {
                            this.OnSendVendorCgiFailure(this, cgyType, result);
                        }
                    }
                }
                return response;
            }
            catch (Exception e)
            {
                if (this.OnSendVendorCgiFailure != null)
                {
                    this.OnSendVendorCgiFailure(this, cgyType, result);
                }
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException(this, e);
                }
                // For a reference-type response this is null, which the Get methods treat as
                // failure.
                T ret = default(T);
                return ret;
            }
        }
       

        /// <summary>
        /// _DNSResolution（DNS解決する）
        /// </summary>
        protected bool _DNSResolution()
        {
            try
            {
                string msg = string.Empty;
                // With a fixed IP, the stored address is used as it is. Otherwise the card name is
                // looked up, and the first returned address is split on dots into the IpAddress
                // parts.
                if (!this.CardSpec.WLSDMonitorSetting.IsUseFixedIPAddress)
                {
                    // DNS解決
                    IPHostEntry ipHost = Dns.GetHostEntry(this.CardSpec.WLSDMonitorSetting.CardName);
                    // An empty address list leaves the previous address in place, and the
                    // connection is initialised with it.
                    if (ipHost.AddressList.Length != 0)
                    {
                        if (ipHost.AddressList[0] != null)
                        {
                            this.CardSpec.WLSDMonitorSetting.IpAddress = ipHost.AddressList[0].ToString().Split('.');

                            // 撮影装置と同じIPアドレスが降ってきた場合は
                            // DNSサーバから誤って返却されたものとみなし、エラーとする
                            bool chkFlg = false;
                            // If the card name resolves to an address configured as a DNS server,
                            // the answer is treated as wrong and false is returned. The parts are
                            // already overwritten, but Connection is not re-initialised.
                            if (this.CardSettings.DNSServerIPAddress.Length != 0)
                            {
                                for (int i = 0; i < this.CardSettings.DNSServerIPAddress.Length; i++)
                                {
                                    if (this.CardSpec.WLSDMonitorSetting.IpAddressStr.Equals(this.CardSettings.DNSServerIPAddress[i]))
                                    {
                                        chkFlg = true;
                                        break;
                                    }
                                }
                            }

                            if (chkFlg)
                            {
                                return false;
                            }
                            msg =  string.Format("IPアドレスを特定しました（{0}）", this.CardSpec.WLSDMonitorSetting.IpAddressStr); 
                        }
                        else
                        {
                            // A null first entry clears all four parts, and the method still goes
                            // on to initialise the connection with them.
                            this.CardSpec.WLSDMonitorSetting.IpAddress[0]
                                = this.CardSpec.WLSDMonitorSetting.IpAddress[1]
                                = this.CardSpec.WLSDMonitorSetting.IpAddress[2]
                                = this.CardSpec.WLSDMonitorSetting.IpAddress[3]
                                = string.Empty;
                        }
                    }
                }
                else
                {
                    msg = string.Format("固定IPの利用が指定されています（{0}）", this.CardSpec.WLSDMonitorSetting.IpAddressStr);
                }

                // Connectionにリクエスト先を登録する
                this.Connection.Init(this.CardSpec.WLSDMonitorSetting.IpAddressStr, this.CardSpec.WLSDMonitorSetting.RequestTimeout, this.CardSpec.WLSDMonitorSetting.MaxRequestRetry);

                // The monitor gets the address actually used for requests.
                moniterInfo.ipAddress = this.CardSpec.WLSDMonitorSetting.IpAddressStr;

                if (this.OnDNSResolutionCompleted != null)
                {
                    this.OnDNSResolutionCompleted(this,msg);
                    // Resets op 301 to its parameterless first form for the next status query.
                    // This happens only inside this handler check, so without an
                    // OnDNSResolutionCompleted subscriber the flag stays set.
                    if (this.IsSendVendor301)
                        this.IsSendVendor301 = false;
                }

                return true;
            }
            catch (Exception e)
            {
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException(this, e);
                }

                // Dns.GetHostEntry throws when the name cannot be resolved, which ends up here as
                // false.
                return false;
            }
        }

        /// <summary>
        /// CardDisconnect（切断する）
        /// </summary>
        protected bool _CardDisconnect()
        {
            try
            {
                // カードとのコネクションを開放
                using (var req = new APIDispatcher<ApiVendor100>(this.Connection))
                {
                    // op 100 asks the card to release the connection. Only HTTP OK counts as
                    // success, and it also sets monitor status 5.
                    if (req.Request() == HttpStatusCode.OK)
                    {
                        moniterInfo.status = 5;
                        if(this.OnDisconnectLANResult != null)
                        {
                            this.OnDisconnectLANResult(this, EnumDisconectLANResult.Success);
                        }
                        return true;
                    }
                    else
                    {
                        if (this.OnDisconnectLANResult != null)
                        {
                            this.OnDisconnectLANResult(this, EnumDisconectLANResult.Failure);
                        }
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                if (this.OnDisconnectLANResult != null)
                {
                    this.OnDisconnectLANResult(this, EnumDisconectLANResult.Error);
                }

                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException(this, e);
                }
                return false;
            }
        }

        /// <summary>
        /// _GetBasicInfo（カード情報を取得する）
        /// </summary>
        protected bool _GetBasicInfo()
        {
            this.BasicInfo = this._SendVendorCgi<ApiVendor102>(VendorCgiType.Op102, null);
            if (this.BasicInfo != null)
            {
                moniterInfo.macAdress_card = this.BasicInfo.MACAdress;
                return true;
            }
            else
            {
                // A failed request clears the card MAC in moniterInfo, so the monitor shows no
                // stale value.
                moniterInfo.macAdress_card = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Decides whether the card is free for this receiver. An empty appInfo with HTTP OK is
        /// true, and a value equal to CONFIG.APPINFO is true. Any other value or status is false,
        /// which makes _PreCheck quit. A BadRequest API exception also counts as true; other API
        /// exceptions go up to _PreCheck's catch.
        /// </summary>
        protected bool _GetAppInfo()
        {
            try
            {
                using (var req = new APIDispatcher<ApiCommand117>(this.Connection))
                {
                    if (req.Request() == HttpStatusCode.OK)
                    {
                        // 見掛け上成功してる場合は、取引用アプリケーション未起動中と判定する
                        if (string.IsNullOrEmpty(req.Response.appInfo))
                        {
                            return true;
                        }

                        // 想定する取引用アプリケーションだと判定する
                        if (req.Response.appInfo.Equals(this.CardSpec.WLSDCardSetting.CONFIG.APPINFO))
                        {
                            return true;
                        }
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (ExceptionWLSDApiRequestFailed ex)
            {
                if (ex.StatusCode == HttpStatusCode.BadRequest) return true;
                throw;
            }           
        }

        /// <summary>
        /// Result of op 300. Null means the camera type is unknown and the cycle stops.
        /// </summary>
        protected bool _GetCameraIdentify()
        {
            this.CameraIdentify = this._SendVendorCgi<ApiVendor300>(VendorCgiType.Op300, null);
            return this.CameraIdentify != null;
        }

        /// <summary>
        /// Called both from Receive and from the polling timer, so CameraStatus may be replaced
        /// between the reads in _Execute and _GetPollingInterval.
        /// </summary>
        protected bool _GetCameraStatus()
        {
            if(this.IsSendVendor301)
                this.CameraStatus = this._SendVendorCgi<ApiVendor301>(VendorCgiType.Op301, ApiVendor301.CreateParameters(UnReceiveFiles));
            else
                this.CameraStatus = this._SendVendorCgi<ApiVendor301>(VendorCgiType.Op301, null);
            // Written only for a successful reply, prefixed with the card's display name.
            if (this.OnDebugOutput != null && this.CameraStatus != null)
            {
                this.OnDebugOutput(string.Format("[{0}] Vendor301[動作Flag:{1}、基本情報取得状態:{2}、無線LAN起動管理:{3}、撮影者ID:{4}、Reserved:{5}]"
                    , this.CardSpec.WLSDMonitorSetting.CardDetailName
                    , this.CameraStatus.ActionFlg
                    , this.CameraStatus.BasicInfoActiontFlg
                    , this.CameraStatus.WifiPowerManaging
                    , this.CameraStatus.UserID
                    , this.CameraStatus.Reserved
                    ));
            }
            // Set even when the request failed, so all later queries send the UnReceiveFiles
            // parameters until _DNSResolution resets the flag.
            this.IsSendVendor301 = true;
            return this.CameraStatus != null;
        }

        /// <summary>
        /// Skips op 302 when the current status already shows BasicInfoActiontFlg "1". The op 302
        /// response is not checked; only an exception escaping _SendVendorCgi makes this false.
        /// </summary>
        protected bool _GetCameraBasicInfo()
        {
            if (this.CameraStatus != null && this.CameraStatus.BasicInfoActiontFlg == "1")
                return true;

            try
            {
                this._SendVendorCgi<ApiVendor302>(VendorCgiType.Op302, null);
                return true;
            }catch
            {
                return false;
            }
        }

        /// <summary>
        /// Called by _PreCheck on connect and by Receive on repeated passes. Success passes
        /// UsedPercent and TotalBytes to the monitor info; failure clears them.
        /// </summary>
        public bool _GetCapacityInfo()
        {
            this.CapacityInfo = this._SendVendorCgi<ApiVendor207>(VendorCgiType.Op207, null);
            if (this.CapacityInfo != null)
            {
                moniterInfo.SetCardCapacity(this.CapacityInfo.UsedPercent, this.CapacityInfo.TotalBytes);
                return true;
            }
            else
            {
                moniterInfo.ClearCardCapacity();
                return false;
            }
        }

        /// <summary>
        /// Op 305 is skipped, returning true, when the trimmed WLSDCustomFWVersion compares as -1
        /// against WLSD_FIRMWARE_VERSION_LATEST. It is also skipped when no version is given and
        /// EyeSpecial_Type is not ESPC5. An ESPC5 card with no version, or any card whose version
        /// compares at or after that constant, gets the request. Since &amp;&amp; binds tighter
        /// than ||, these are the two cases.
        /// </summary>
        public bool _GetAPConnectionStatus()
        {
            if (!string.IsNullOrEmpty(this.BasicInfo.WLSDCustomFWVersion) && this.BasicInfo.WLSDCustomFWVersion.Trim().
                CompareTo(WLSD_FIRMWARE_VERSION_LATEST) == -1 || string.IsNullOrEmpty(this.BasicInfo.WLSDCustomFWVersion) &&
                !this.BasicInfo.EyeSpecial_Type.Equals(EYESPECIAL_TYPE_ESPC5))
                return true;
            else
            {
                if (this.OnDebugOutput != null)
                {
                    this.OnDebugOutput(string.Format("[{0}] Vendor305開始", this.CardSpec.WLSDMonitorSetting.CardDetailName));
                }
                this.APConnectionStatus = this._SendVendorCgi<ApiVendor305>(VendorCgiType.Op305, null);
                if (this.OnDebugOutput != null)
                {
                    this.OnDebugOutput(string.Format("[{0}] Vendor305終了", this.CardSpec.WLSDMonitorSetting.CardDetailName));
                }
                // Success copies mode, SSID, access point MAC and RSSI into the monitor info. A
                // null reply clears them and returns false, and the caller then skips its current
                // step.
                if (this.APConnectionStatus != null)
                {
                    moniterInfo.SetWifiInfo(this.APConnectionStatus.Mode, this.APConnectionStatus.SSID,
                        this.APConnectionStatus.MacAddress, this.APConnectionStatus.RSSI);
                    return true;
                }
                else
                {
                    moniterInfo.ClearWifiInfo();
                    return false;
                }
            }
        }

        /// <summary>
        /// _IsNANDMemoryWrite（NAND memoryの書込状態を確認する）
        /// </summary>
        protected EnumNANDMemoryWriteCheckResult _IsNANDMemoryWrite()
        {
            // Starts as Unknown, so any path that does not reach a reply returns Unknown.
            EnumNANDMemoryWriteCheckResult result = EnumNANDMemoryWriteCheckResult.Unknown;

            if (this.OnNANDMemoryCheckStart != null)
            {
                this.OnNANDMemoryCheckStart(this);
            }

            try
            {
                using (var disp = new APIDispatcher<ApiCommand102>(this.Connection))
                {
                    if (disp.Request() == HttpStatusCode.OK)
                    {
                        // The card's IsWrite flag decides between Written and NotWritten, and the
                        // matching one of three events is raised.
                        result = disp.Response.IsWrite
                            ? EnumNANDMemoryWriteCheckResult.Written
                            : EnumNANDMemoryWriteCheckResult.NotWritten;
                    }
                    else
                    {
                        result = EnumNANDMemoryWriteCheckResult.Unknown;
                    }
                }

                if (result == EnumNANDMemoryWriteCheckResult.Written)
                {
                    if (this.OnNANDMemoryWritten != null)
                    {
                        this.OnNANDMemoryWritten(this);
                    }
                }
                else if (result == EnumNANDMemoryWriteCheckResult.NotWritten)
                {
                    if (this.OnNANDMemoryNotWrite != null)
                    {
                        this.OnNANDMemoryNotWrite(this);
                    }
                }
                else
                {
                    if (this.OnNANDMemoryUnknown != null)
                    {
                        this.OnNANDMemoryUnknown(this);
                    }
                }
            }
            catch (Exception e)
            {
                // 処理継続とする
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException(this, e);
                }
                // Errors here do not stop the cycle; callers just see Unknown.
                return (result = EnumNANDMemoryWriteCheckResult.Unknown);
            }
            return result;
        }

        /// <summary>
        /// _WaitingNANDMemoryWriteCheck（NAND memoryの書込状態待機を行う）
        /// </summary>
        /// ※設定値で指定された時間だけスレッド停止する
        /// ※スレッド停止時、CPU画面連動の無線LAN通信が発生せず、
        /// ※これを定期的に行わないと無線LAN接続が切れるため在り、利用注意
        protected void _WaitingNANDMemoryWriteCheck()
        {
            // Sleeps the whole PollingInterval on the receive thread; for example, 5 seconds gives
            // 5000 ms. The polling timer keeps running in the meantime.
            int intervalMsecs = this.CardSpec.WLSDMonitorSetting.PollingInterval * 1000;

            if(this.OnNANDMemoryCheckWaiting != null)
            {
                this.OnNANDMemoryCheckWaiting(this, intervalMsecs);
            }

            System.Threading.Thread.Sleep(intervalMsecs);
        }

        /// <summary>
        /// Returns null when no handler is registered, which _Execute treats as a cancelled op 304.
        /// </summary>
        protected string[] _RequestDebugInputParams(VendorCgiType vendorCgiType)
        {
            string[] results = null;
            if(this.OnRequestVendorCgiDebugParams != null)
            {
                results = this.OnRequestVendorCgiDebugParams(this, vendorCgiType);
            }
            return results;
        }

        /// <summary>
        /// _Execute（LANコネクションを経由して、リスト取得 / ダウンロードする）
        /// </summary>
        protected virtual void _Execute()
        {
            string[] parameters = null;

            try
            {
                // Reads the latest CameraStatus, which the polling timer may have refreshed since
                // Receive fetched it. ActionFlg "2" or "3" means there is no download on this
                // pass.
                switch (this.CameraStatus.ActionFlg)
                {
                    case "2":
                    case "3":
                        // ユーザー操作のC-Mode / P-Mode中は、文書番号入力を予定しているため
                        // IDKind=0であれば、入力させないとする
                        var id = this._SendVendorCgi<ApiVendor303>(VendorCgiType.Op303, null);
                        // If op 303 fails, id is null and reading IDKind throws; the catch below
                        // reports it.
                        if (id.IDKind == "0")
                        {
                            if (this.OnSendVendorCgiCanceld != null)
                            {
                                this.OnSendVendorCgiCanceld(this, VendorCgiType.Op304, EnumVendorCGICancelStat.BadIDKind);
                            }
                            return;
                        }

                        parameters = this._RequestDebugInputParams(VendorCgiType.Op304);
                        if (parameters != null)
                        {
                            this._SendVendorCgi<ApiVendor304>(VendorCgiType.Op304, parameters);
                        }
                        else
                        {
                            if (this.OnSendVendorCgiCanceld != null)
                            {
                                this.OnSendVendorCgiCanceld(this, VendorCgiType.Op304, EnumVendorCGICancelStat.BadDebugInput);
                            }
                        }

                        break;
                    // Any other ActionFlg value downloads the files that _Inquiry marked.
                    default:
                        this._DownloadFiles();
                        break;
                }
            }
            catch (Exception e)
            {
                // Errors are only reported; Receive goes on to the waiting loop.
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException(this, e);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// _Inquiry（一致ファイルの検索要求を行う）
        /// </summary>
        protected Int32 _Inquiry()
        {
            try
            {
                // Counters and the list are reset up front, so a disabled or failed inquiry
                // returns 0 with no stale targets.
                this.InquiryCount = 0;
                this.DownloadTargets = 0;
                this.Files.Clear();

                // With automatic download off, nothing is listed at all.
                if (!this.CardSpec.WLSDMonitorSetting.IsAutoDownload)
                {
                    if(this.OnInquiryAborted != null)
                    {
                        this.OnInquiryAborted(this, EnumInquiryAbortStat.InvalidAutoReceive);
                    }
                    return 0;
                }

                // Each pass re-walks the folder tree from the root and starts from an empty Files
                // list. The loop gives
                // up once InquiryCount exceeds MaxRequestRetry, which allows MaxRequestRetry + 1
                // attempts in all.
                while(true)
                {
                    try
                    {
                        // Cleared again on each attempt, because a failed walk may already have
                        // added entries. For example, MaxRequestRetry 2 gives attempts at
                        // InquiryCount 0, 1 and 2; after the third failure the count is 3 and the
                        // inquiry gives up.
                        this.Files.Clear();
                        if(this.OnInquiryStart != null)
                        {
                            this.OnInquiryStart(this);
                        }

                        // Only ExceptionWLSDApiRequestFailed is retried. Any other exception
                        // leaves the loop for the outer catch, which reports ErrorHasOccured and
                        // returns 0.
                        _InquiryRecursive(this.CardSpec.WLSDMonitorSetting.MonitoringFolderPath);
                        _MarkDownloadTarget();
                        if(this.OnInquiryComplete != null)
                        {
                            this.OnInquiryComplete(this);
                        }
                        // DownloadTargets counts the files marked for download, not the files
                        // listed. If _MarkDownloadTarget fails partway through, it still returns
                        // normally, and this is the count reached so far.
                        return this.DownloadTargets;
                    }
                    catch(ExceptionWLSDApiRequestFailed ex)
                    {
                        if(this.OnInquiryAPIRequestError != null)
                        {
                            this.OnInquiryAPIRequestError(this, ex);
                        }

                        if (this.OnReceiverException != null)
                        {
                            this.OnReceiverException(this, ex);
                        }
                    }
                    
                    this.InquiryCount++;
                    if (this.InquiryCount > this.CardSpec.WLSDMonitorSetting.MaxRequestRetry)
                    {
                        if (this.OnInquiryAborted != null)
                        {
                            this.OnInquiryAborted(this, EnumInquiryAbortStat.ReachedMaxRetry);
                        }
                        break;
                    }
                    else
                    {
                        if(this.OnInquiryRetry != null)
                        {
                            this.OnInquiryRetry(this, this.InquiryCount);
                        }
                    }
                }
                // After giving up, DownloadTargets is still the 0 set above, because
                // _MarkDownloadTarget did not run.
                return this.DownloadTargets;
            }
            catch(Exception ex)
            {
                if(this.OnInquiryAborted != null)
                {
                    this.OnInquiryAborted(this, EnumInquiryAbortStat.ErrorHasOccured);
                }
                if(this.OnReceiverException != null)
                {
                    this.OnReceiverException(this, ex);
                }
                return 0;
            }    
        }

        /// <summary>
        /// ポーリングの設定を実施する
        /// </summary>
        /// <param name="isStart"></param>
        public void _Polling(bool isStart)
        {
            // The flag is set before the timer changes, so a callback finishing just after a stop
            // sees false and does not re-arm.
            this.IsPollingContinue = isStart;
            if(isStart)
            {
                _PollingResume();
                if(this.OnPollingStart != null)
                {
                    this.OnPollingStart(this);
                }
            }
            else
            {
                _PollingSuspend();
                if(this.OnPollingStop != null)
                {
                    this.OnPollingStop(this);
                }
            }
        }

        public void _PollingResume()
        {
            // One-shot: the due time comes from _GetPollingInterval and there is no period.
            // _PollingTask re-arms the timer after each run.
            this.PollingTimer.Change(this._GetPollingInterval(), Timeout.Infinite);
        }

        public void _PollingSuspend()
        {
            // Both values infinite stop the timer. A callback already running still finishes.
            this.PollingTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// ポーリング周期の算出ロジック
        /// </summary>
        /// <returns></returns>
        public int _GetPollingInterval()
        {
            // Result in milliseconds. CameraType "05" gives 3000. "06" gives 1000 while ActionFlg
            // is "2" or "3", and 3000 otherwise. "04" and all other types give 1000. A null
            // CameraIdentify or CameraStatus throws and also yields 1000.
            int result = 1000;
            try
            {
                switch (this.CameraIdentify.CameraType)
                {
                    case "04":
                        result = 1000;
                        break;
                    case "05":
                        result = 3000;
                        break;
                    case "06":
                        switch (this.CameraStatus.ActionFlg)
                        {
                            case "2":
                            case "3":
                                result = 1000;
                                break;
                            default:
                                result = 3000;
                                break;
                        }
                        break;
                    default:
                        result = 1000;
                        break;
                }
            }
            catch
            {
                return result = 1000;
            }

            return result;
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. Stopping the timer first means no second
        /// callback starts while op 301 is in flight. The finally re-arms it only while
        /// IsPollingContinue is true, so a failed query still keeps polling.
        /// </summary>
        protected void _PollingTask(Object state)
        {
            bool result = false;

            _PollingSuspend();

            try
            {
                // カメラステータスを取得する
                result = this._GetCameraStatus();
                // ActionFlg is read for the notice only after a successful query.
                if (this.OnPollingStatNotice != null)
                {
                    if(result)
                        this.OnPollingStatNotice(this, string.Format("カメラステータス取得（vendor.cgi?op=301発行）成功 [ActionFlg = {0}]", this.CameraStatus.ActionFlg));
                    else
                        this.OnPollingStatNotice(this, "カメラステータス取得（vendor.cgi?op=301発行）失敗");
                }
      
            }
            catch(Exception e)
            {
                if(this.OnPollingException != null)
                {
                    this.OnPollingException(this, e);
                }
            }
            finally
            {
                if(this.IsPollingContinue)
                    _PollingResume();
            }
        }

        /// <summary>
        /// _InquiryRecursive（再帰処理を使って検索要求を行う）
        /// </summary>
        private void _InquiryRecursive(string parentFolderPath)
        {
            // One command 100 request per folder. A non-OK reply skips that folder without notice,
            // while a request exception goes up to _Inquiry's retry loop.
            using (var req = new APIDispatcher<ApiCommand100>(this.Connection))
            {
                if (req.Request(parentFolderPath) == HttpStatusCode.OK)
                {
                    foreach (APIFileInfo fileInfo in req.Response.Files)
                    {
                        // With IsIncludeSubFolder off, directory entries are added to Files as
                        // well; _MarkDownloadTarget then excludes them.
                        if (fileInfo.Attributes.IsDirectory && this.CardSpec.WLSDMonitorSetting.IsIncludeSubFolder)
                        {
                            // ディレクトリならばその中も調査する
                            _InquiryRecursive(fileInfo.FullPath);
                        }
                        else
                        {
                            // ファイルならばリストに追加する
                            this.Files.Add(fileInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// _MarkDownloadTarget（取込対象マークを付与し、取り込み予定の件数を記憶する）
        /// </summary>
        private bool _MarkDownloadTarget()
        {
            try
            {
                // Recounted from zero on each call. The loop sets IsTarget and SavePath on every
                // entry, so no value from an earlier pass remains.
                this.DownloadTargets = 0;

                foreach (APIFileInfo fileInfo in this.Files)
                {
                    // Only valid entries that are neither a volume nor a directory can become
                    // targets.
                    if (fileInfo.IsValid && !fileInfo.Attributes.IsVolume && !fileInfo.Attributes.IsDirectory)
                    {
                        // ダウンロード先のPCでのファイルパスを決定する
                        string saveTargetDirectory = string.Format("{0}\\{1}", this.CardSpec.WLSDMonitorSetting.DestinationFolderPath, this.CardSpec.WLSDMonitorSetting.MacAddress);

                        // With IsKeepSubFolderConstruction, the card path's slashes become
                        // backslashes under DestinationFolderPath\MacAddress. Without it, each
                        // file goes into a DCIM folder there by its name alone, so equal names
                        // from different card folders map to the same path before saving.
                        if (this.CardSpec.WLSDMonitorSetting.IsKeepSubFolderConstruction)
                        {
                            // ダウンロード先フォルダを作る必要がある
                            fileInfo.SavePath = saveTargetDirectory + "\\" + fileInfo.FullPath.Replace("/", "\\");
                        }
                        else
                        {
                            // 単一フォルダにファイルを集約する
                            fileInfo.SavePath = saveTargetDirectory + "\\DCIM\\" + fileInfo.FileNm.Replace("/", "\\");
                        }
                        // Every "DCIM" below the destination folder becomes the transfer date
                        // (yyyyMMdd), including one taken from the card's own folder names; the
                        // destination folder's own name is kept.
                        fileInfo.SavePath = saveTargetDirectory + fileInfo.SavePath.Substring(saveTargetDirectory.Length).Replace("DCIM", this.TransferYMD);

                        // 保存先フォルダの外を指すパスはダウンロード対象としない
                        if (!_IsUnderDirectory(fileInfo.SavePath, saveTargetDirectory))
                        {
                            // Rejected paths get the same cleared values as entries that are not
                            // files.
                            fileInfo.SavePath = string.Empty;
                            fileInfo.IsMatchFormat = false;
                            fileInfo.IsImported = false;
                            fileInfo.IsTarget = false;
                            continue;
                        }

                        // ダウンロード要否を決める
                        fileInfo.IsMatchFormat = this.CardSpec.IsSpecifiedExtensions(fileInfo.FileNm);
                        fileInfo.IsImported = false;
                        // Whether a file is already captured is decided by its raw listing row
                        // text, the same key AddCapturedFile stores after a save.
                        if (CapturedImage.IsCaptured(fileInfo.ResponsRowText))
                            fileInfo.IsImported = true;

                        // A file is a target only when automatic download is on, its extension is
                        // one of the configured ones and it has not been captured yet.
                        if (this.CardSpec.WLSDMonitorSetting.IsAutoDownload && fileInfo.IsMatchFormat && !fileInfo.IsImported)
                        {
                            fileInfo.IsTarget = true;
                            this.DownloadTargets++;
                        }
                        else
                        {
                            fileInfo.IsTarget = false;
                        }
                    }
                    else
                    {
                        // ダウンロード対象とはしない
                        fileInfo.SavePath = string.Empty;
                        fileInfo.IsMatchFormat = false;
                        fileInfo.IsImported = false;
                        fileInfo.IsTarget = false;
                    }
                }
                // True when at least one target was marked.
                return this.DownloadTargets > 0;
            }
            catch (Exception e)
            {
                if(this.OnReceiverException != null)
                {
                    // Two exceptions are reported: first a general message, then the original
                    // exception.
                    this.OnReceiverException(this, new Exception(string.Format("ダウンロード対象ファイルの判定中にエラーがありました")));
                }

                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException(this, e);
                }
                return false;
            }
        }



        /// <summary>
        /// _DownloadFiles（ダウンロード対象と検索で一致した対象ファイルのダウンロードを実施する）
        /// </summary>
        private void _DownloadFiles()
        {
            try
            {
                HttpWebRequest request = null;
                string requestUrl = string.Empty;
                string tempPath = string.Empty;
                string thumbRequestUrl = string.Empty;
                bool imgTransCompleteFlg = false;
                int transErrCount = 0;
                // Counts files fully read in this call, including files later discarded as
                // incomplete.
                this.DownloadFiles = 0;

                // The no-files event can fire here too, although in Receive's flow this method
                // runs only when targets were found.
                if (this.DownloadTargets == 0)
                {
                    if (this.OnNoDownloadFiles != null)
                    {
                        this.OnNoDownloadFiles(this);
                    }
                }
                else
                {
                    if (this.OnDownloadStart != null)
                    {
                        this.OnDownloadStart(this);
                    }
                }

                foreach (APIFileInfo fileInfo in this.Files)
                {
                    imgTransCompleteFlg = false;
                    // Abort or Quit is checked before each file, so the file being read finishes
                    // or fails first.
                    if (this.Interuption == EnumInteruptStat.Abort || this.Interuption == EnumInteruptStat.Quit)
                    {
                        if (this.OnCardReceiveAborted != null)
                        {
                            this.OnCardReceiveAborted(this, EnumReceiveAbortStat.Interupted);
                        }
                        break;
                    }

                    if (!fileInfo.IsTarget)
                    {
                        continue;
                    }

                    if (this.OnFileRequesting != null)
                    {
                        this.OnFileRequesting(this, fileInfo.FileNm);
                    }

                    DateTime reqDate;
                    string thumbSavePath;

                    #region ダウンロードサムネイル処理
                    // _GetImage returns null instead of throwing, so a missing thumbnail just
                    // skips OnThumbnailDownloaded. This catch sees only failures from the rest of
                    // the block, such as a throwing handler, and counts them in transErrCount.
                    try
                    {
                        thumbRequestUrl = string.Format("{0}://{1}/thumbnail.cgi?{2}", this.CardSpec.WLSDMonitorSetting.Protocol, this.CardSpec.WLSDMonitorSetting.IpAddressStr, fileInfo.FullPath);
                        // Status 3 is reported while a file is being transferred.
                        moniterInfo.status = 3;
                        ThumbnailImage = _GetImage(thumbRequestUrl);
                        if(ThumbnailImage != null)
                        {
                            if (this.OnThumbnailDownloaded != null)
                            {
                                this.OnThumbnailDownloaded(this, thumbRequestUrl, ThumbnailImage);
                            }
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        if (this.OnThumbnailDownloadFailure != null)
                        {
                            this.OnThumbnailDownloadFailure(this, thumbRequestUrl);
                        }

                        if (this.OnReceiverException != null)
                        {
                            this.OnReceiverException(this, ex);
                        }
                        transErrCount++;
                    }

                    reqDate = DateTime.Now;
                    thumbSavePath = "";
                    // The thumbnail goes to CapturedListFolder\TransferYMD under the file's own
                    // name plus the request time from _DttmToUTCString with colons removed,
                    // keeping the original extension.
                    thumbSavePath = string.Format("{0}\\{1}\\{2}", WLSDDefine.CapturedListFolder, TransferYMD, string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(fileInfo.FileNm), _DttmToUTCString(reqDate).Replace(":", string.Empty), Path.GetExtension(fileInfo.FileNm)));
                    if (!Directory.Exists(Path.GetDirectoryName(thumbSavePath)))
                        Directory.CreateDirectory(Path.GetDirectoryName(thumbSavePath));

                    #endregion

                    // With no thumbnail nothing is written, but the path is still sent with the
                    // first progress message.
                    if (ThumbnailImage != null)
                        ThumbnailImage.Save(thumbSavePath);
                    //画像データ取時の転送進捗処理
                    _SendProgress(Path.GetExtension(fileInfo.FileNm), thumbSavePath);

                    // The file itself is fetched by its card path, on the same host and with the
                    // same protocol as the thumbnail.
                    requestUrl = string.Format("{0}://{1}/{2}", this.CardSpec.WLSDMonitorSetting.Protocol, this.CardSpec.WLSDMonitorSetting.IpAddressStr, fileInfo.FullPath);
                    request = (HttpWebRequest)WebRequest.Create(requestUrl);
                    request.Timeout= this.CardSpec.WLSDMonitorSetting.RequestTimeout;

                    // Data goes to a fresh temp file first and reaches SavePath only when
                    // complete, so a partial download does not appear in the destination.
                    tempPath = Path.GetTempFileName();
                    try
                    {
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                        using (Stream webStream = response.GetResponseStream())
                        using (FileStream fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                        {
                            try
                            {
                                byte[] buffer = new byte[1024];
                                this.TotalSize = 0;
                                this.ReadSize = 0;
                                // ContentLength is -1 when the reply has no length header.
                                // TotalSize cannot go below zero, so the totals cannot match and
                                // the file is handled as incomplete.
                                this.TargetFileSize = response.ContentLength;

                                if (this.OnResponseReadStart != null)
                                {
                                    this.OnResponseReadStart(this, this.TargetFileSize, tempPath);
                                }

                                // The read timeout depends on the size in KB. For example,
                                // 3,000,000 bytes gives 2929 after integer division; against a
                                // threshold of 2000 that is larger, so TimeoutSecsHigh applies.
                                // Otherwise TimeoutSecsLow applies.
                                if ((this.TargetFileSize / 1024) > this.CardSpec.WLSDMonitorSetting.TimeoutFileSizeThreshold)
                                    webStream.ReadTimeout = this.CardSpec.WLSDMonitorSetting.TimeoutSecsHigh * 1000;
                                else
                                    webStream.ReadTimeout = this.CardSpec.WLSDMonitorSetting.TimeoutSecsLow * 1000;

                                while (true)
                                {
                                    // A 1024-byte buffer is filled until Read returns 0, and each
                                    // read is reported to OnResponseReading with the running
                                    // total.
                                    this.ReadSize = webStream.Read(buffer, 0, buffer.Length);
                                    this.TotalSize += this.ReadSize;

                                    if (this.OnResponseReading != null)
                                    {
                                        this.OnResponseReading(this, this.TargetFileSize, this.TotalSize);
                                    }

                                    if (this.ReadSize == 0)
                                    {
                                        // ストリームがのこっていなければブレイクする
                                        break;
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // If a write fails, its bytes are taken off TotalSize,
                                            // so the total falls short of TargetFileSize and the
                                            // file is later discarded as incomplete.
                                            fileStream.Write(buffer, 0, (Int32)this.ReadSize);
                                            // Processes pending window messages on the current
                                            // thread, which matters when Receive runs on a UI
                                            // thread.
                                            Application.DoEvents();
                                        }catch(Exception)
                                        {
                                            // スリープ状態から復帰時のここでの通信異常は、抑制する
                                            this.TotalSize -= this.ReadSize;
                                        }
                                    }                                                                                               
                                }

                                fileStream.Flush();
                                this.DownloadFiles++;

                                // Only an exact byte match with ContentLength counts as a
                                // completed transfer.
                                if (this.TotalSize == this.TargetFileSize)
                                {
                                    imgTransCompleteFlg = true;
                                }

                                if (this.OnResponseReadComplete != null)
                                {
                                    this.OnResponseReadComplete(this, this.TotalSize);
                                }
                                if (this.OnFileRequested != null)
                                {
                                    // OnFileRequested gets the temp path, not the final save path.
                                    this.OnFileRequested(this, tempPath);
                                }
                            }
                            catch (Exception e)
                            {
                                if (this.OnDataTransferFailure != null)
                                {
                                    this.OnDataTransferFailure(this);
                                }

                                if (this.OnReceiverException != null)
                                {
                                    this.OnReceiverException(this, e);
                                }
                            }
                            finally
                            {
                                if (fileStream != null)
                                    fileStream.Close();
                                if (webStream != null)
                                    webStream.Close();
                                if (response != null)
                                    response.Close();
                            }
                        }                       
                    }
                    catch (Exception ex)
                    {
                        // Request failures, including timeouts from GetResponse, are counted in
                        // transErrCount.
                        if (this.OnFileRequestFailure != null)
                        {
                            this.OnFileRequestFailure(this, requestUrl);
                        }

                        if (this.OnReceiverException != null)
                        {
                            this.OnReceiverException(this, ex);
                        }
                        transErrCount++;
                    }
                    finally
                    {
                        try
                        {
                            // This finally decides what happens to the file even after an
                            // exception. A complete download is moved and recorded; anything else
                            // is deleted together with its thumbnail.
                            if (imgTransCompleteFlg)
                            {
                                // The card's CreateDttm is set as the creation and last access
                                // time of the temp file before the move.
                                File.SetCreationTime(tempPath, fileInfo.CreateDttm);
                                File.SetLastAccessTime(tempPath, fileInfo.CreateDttm);

                                // これまでにダウンロードしたファイル名との重複しないファイルパスを生成し、新規名称に変更してからコピーする
                                string savePath = FileUtility.NumberingDupFileName(fileInfo.SavePath);
                                if (!Directory.Exists(Path.GetDirectoryName(savePath)))
                                    Directory.CreateDirectory(Path.GetDirectoryName(savePath));

                                // The hash is taken from the temp file before the move. The entry
                                // records the listing row text, final path, request time and hash,
                                // and the list is saved after every file rather than once at the
                                // end.
                                string fileHash = CapturedImage.CreateHash(tempPath);
                                File.Move(tempPath, savePath);
                                CapturedImageDetail capturedImageDetail = CapturedImage.AddCapturedFile(fileInfo.ResponsRowText, savePath, reqDate, fileHash);


                                _SaveCaptureList(this.CapturedListPath, this.CapturedCopyPath);  // ファイル入力処理
                                if (CapturedImage.ListItem.Count != 0)
                                    moniterInfo.createDttm = CapturedImage.ListItem[CapturedImage.ListItem.Count - 1].CapturedDttm;
                                    
                                if (this.OnDownloadSaveComplete != null)
                                {
                                    this.OnDownloadSaveComplete(this, savePath);
                                }


                                // Counts down toward zero as files are saved. _SendProgress and
                                // the waiting loop in Receive read it.
                                UnReceiveFiles--;
                                //画像データ取得時の転送処理の進捗
                                _SendProgress(Path.GetExtension(savePath), thumbSavePath);
                            }
                            else
                            {
                                // Incomplete data is removed. OnIncompleteFileRecover gets the
                                // temp path after the file has been deleted.
                                if (File.Exists(tempPath))
                                    File.Delete(tempPath);

                                if (File.Exists(thumbSavePath))
                                    File.Delete(thumbSavePath);

                                if (this.OnIncompleteFileRecover != null)
                                {
                                    this.OnIncompleteFileRecover(this, tempPath);
                                }
                            }
                        }
                        catch (FileLoadException fl)
                        {
                            // A FileLoadException leaves this finally for the method's outer
                            // catch, which skips the remaining files. Other errors are only
                            // reported.
                            throw fl;
                        }
                        catch (Exception e)
                        {
                            // The downloaded copy that could not be saved is not left in the temp folder.
                            if (File.Exists(tempPath))
                                File.Delete(tempPath);

                            if (this.OnReceiverException != null)
                            {
                                this.OnReceiverException(this, e);
                            }
                        }

                        // 失敗回数が最大リトライ回数に達した場合は処理を中断する
                        if (this.CardSpec.WLSDMonitorSetting.MaxRequestRetry <= transErrCount)
                        {
                            // transErrCount holds only this file's failures, at most two, because
                            // it is reset after each file. MaxRequestRetry 1 stops on any failure,
                            // 2 only when both thumbnail and file fail, and 3 or more never stops.
                            // A value of 0 or less stops after the first target even without
                            // errors. The throw leaves the loop and skips OnDownloadComplete.
                            throw new Exception("ファイルダウンロードリクエストに応答がないため処理を中断します");                            
                        }
                        transErrCount = 0;
                    }
                }

                if (this.OnDownloadComplete != null)
                {
                    this.OnDownloadComplete(this);
                }
            }
            catch (Exception e)
            {
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException(this, e);
                }
            }
        }

        /// <summary>
        /// The base C:\A becomes C:\A\ before comparing, so C:\A\x\y.jpg passes. C:\AB\y.jpg fails,
        /// and so does C:\A\..\B\y.jpg, which resolves to C:\B\y.jpg. Case is ignored, and a path
        /// that GetFullPath rejects counts as outside.
        /// </summary>
        private static bool _IsUnderDirectory(string path, string baseDirectory)
        {
            try
            {
                string basePath = Path.GetFullPath(baseDirectory).TrimEnd('\\', '/') + "\\";
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Any failure, from the request through decoding, gives null rather than an exception.
        /// </summary>
        private Bitmap _GetImage(string requestUrl)
        {
            try
            {
                Bitmap img = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
                request.Timeout = this.CardSpec.WLSDMonitorSetting.RequestTimeout;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream webStream = response.GetResponseStream())
                {
                    try
                    {
                        using (Bitmap src = new Bitmap(webStream))
                        {
                            // A Bitmap built from a stream needs that stream for its whole
                            // lifetime, so the image is copied into a new Bitmap before the stream
                            // closes.
                            img = new Bitmap(src);
                        }
                        return img;
                    }
                    catch
                    {
                        return null;
                    }
                    finally
                    {
                        if (webStream != null)
                            webStream.Close();
                        if (response != null)
                            response.Close();
                    }
                }               
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Up to 10 saves with 3 seconds between them, so at most about 27 seconds of waiting. A
        /// save counts only when checkCaptureList accepts it against the copy, and the backup is
        /// then refreshed. If all attempts fail, a message box is shown, the card is released and
        /// the process ends through Environment.Exit.
        /// </summary>
        private void _SaveCaptureList(string path, string copyPath)
        {
           const int maxTrials = 10;
           for (Int32 trial = 0; trial < maxTrials; trial++)
           {
               if (trial > 0)
                    System.Threading.Thread.Sleep(3000);

                CapturedImage.Save(path);

                if (CapturedImage.checkCaptureList(path, copyPath))
                {
                    CapturedImage.createBackup(path, copyPath);
                    return;
                }
            }

            MessageBox.Show("重複チェックファイルの書込に失敗しました。アプリケーションを終了します。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            this.Interuption = EnumInteruptStat.Quit;
           _Polling(false);
           _CardDisconnect();
            System.Environment.Exit(0);
        }

        /// <summary>
        /// _DttmToUTCString（受け取った<c>datetime</c>型の値をUTC変換してISO8601形式の文字列で返却する）
        /// </summary>
        private string _DttmToUTCString(DateTime dt)
        {
            // Gives the UTC date and time in the sortable "s" form, then the fraction to
            // microseconds and the offset taken from the local value, as
            // yyyy-MM-ddTHH:mm:ss.ffffff+hh:mm. Callers remove the colons for file names.
            return string.Format("{0}.{1}{2}", dt.ToUniversalTime().ToString("s"), dt.ToString("ffffff"), dt.ToString("zzz"));
        }

        private void _SendProgress(string ext,string thumbSavePath)
        {
            // For example, MaxUnReceiveFiles 3 with one file saved gives (3 - 2) / 3 = 0.333, or
            // 33.3 percent, rounded up to 34. In the flow shown, _DownloadFiles runs only after
            // _Inquiry found at least one target, so the divisor is not 0.
            float progressFloat = (float)(this.MaxUnReceiveFiles - this.UnReceiveFiles) / (float)(this.MaxUnReceiveFiles);
            float progressPercent = progressFloat * 100;
            int progressVal = (int)Math.Ceiling(progressPercent);
            if (_Monitor != null)
                SendMoniter_Progress(progressVal, thumbSavePath, ext);
        }

        /// <summary>
        /// 古いログ、およびキャプチャリストを削除する
        /// </summary>
        private void _DeleteOld()
        {
            // Both cleanup calls get the same logDir value.
            string logDir = "";
            LogWriter.DeleteOld(logDir);
            CapturedImage.DeleteOld(logDir);
        }
        #endregion

        #region 取り込み中一覧イベントの内部処理
        /// <summary>
        /// These six handlers forward CapturedImage's events with this receiver attached, so
        /// subscribers can tell which receiver raised them.
        /// </summary>
        private void CapturedImage_OnLoadFile(string filePath, int listCount)
        {
            if (this.OnCaptureListFileLoad != null)
            {
                this.OnCaptureListFileLoad(this, filePath, listCount);
            }
        }

        private void CapturedImage_OnSaveFile(string filePath, int listCount)
        {
            if (this.OnCaptureListFileSave != null)
            {
                this.OnCaptureListFileSave(this, filePath, listCount);
            }
        }

        private void CapturedImage_OnCaptureKeyFind(string key)
        {
            if (this.OnAlreadyCaptured != null)
            {
                this.OnAlreadyCaptured(this, key);
            }
        }

        private void CapturedImage_OnCaptureKeyAdded(string key)
        {
            if (this.OnCaptureKeyAdded != null)
            {
                this.OnCaptureKeyAdded(this, key);
            }
        }

        private void CapturedImage_OnCaptureKeyAlreadyExist(string key)
        {
            if (this.OnCaptureKeyAlreadyExist != null)
            {
                this.OnCaptureKeyAlreadyExist(this, key);
            }
        }

        private void CapturedImage_OnCaptureKeyFull(string key, int maxCount)
        {
            if (this.OnCaptureKeyFull != null)
            {
                this.OnCaptureKeyFull(this, key, maxCount);
            }
        }

        #endregion

        #region ポップアップによるカードの強制中断処理
        /// <summary>
        /// Runs on a pool thread started by Receive. Every second it sends a status update if this
        /// loop's previous one has been answered. After a failed send, connectFlg stays false and
        /// this loop sends nothing more, while Receive's own calls go on.
        /// </summary>
        public void SendMoniter()
        {
            while (this.Interuption != EnumInteruptStat.Quit)
            {
                System.Threading.Thread.Sleep(1000);
                if (connectFlg)
                {
                    connectFlg = false;
                    SendMoniter_StatusOrder();
                }
            }
        }

        /// <summary>
        /// async void: callers carry on at once without waiting for the reply. The reply "exit"
        /// calls Quit. Any failure, including a null reply, only writes a debug line.
        /// </summary>
        private async void SendMoniter_StatusOrder()
        {
            try
            {
                ReceivingInfo[Service.RECEIVING_INFO_KEY.PROCESS_STATUS] = moniterInfo.status;
                ReceivingInfo[Service.RECEIVING_INFO_KEY.CARD_MACADDRESS] = moniterInfo.macAdress_card;
                ReceivingInfo[Service.RECEIVING_INFO_KEY.IP_ADDRESS] = moniterInfo.ipAddress;
                ReceivingInfo[Service.RECEIVING_INFO_KEY.PERCENT_CARD_CAPACITY] = moniterInfo.usedPercent;
                ReceivingInfo[Service.RECEIVING_INFO_KEY.BYTE_CARD_CAPACITY] = moniterInfo.totalBytes;
                ReceivingInfo[Service.RECEIVING_INFO_KEY.DOTNETDATETIME_CAPTURE] = moniterInfo.createDttm;
                ReceivingInfo[Service.RECEIVING_INFO_KEY.APCONNECTION_MODE] = moniterInfo.mode;
                ReceivingInfo[Service.RECEIVING_INFO_KEY.AP_SSID] = moniterInfo.ssid;
                ReceivingInfo[Service.RECEIVING_INFO_KEY.AP_MACADDRESS] = moniterInfo.macAddress_ap;
                ReceivingInfo[Service.RECEIVING_INFO_KEY.AP_RSSI] = moniterInfo.rssi;
                string order = await _Monitor.StatusToMonitor(ReceivingInfo);
                if (order.Equals("exit")) { Quit(); }
                else { connectFlg = true; }
            }
            catch
            {
                if (this.OnDebugOutput != null)
                {
                    this.OnDebugOutput("受信状況の送信失敗");
                }
            }
        }

        /// <summary>
        /// Sends without the caller waiting: the progress percent, thumbnail path and extension go
        /// to the monitor.
        /// </summary>
        private async void SendMoniter_Progress(int progressVal, string thumbSavePath, string ext)
        {
            await _Monitor.ProgressToMonitor(progressVal, thumbSavePath, ext);
        }

        /// <summary>
        /// Tells the monitor this receiver has finished. It is called from Receive's finally, and
        /// Receive does not wait for it.
        /// </summary>
        private async void  SendMoniter_ExitReceiver()
        {
            await _Monitor.ExitReceiver();
        }
        #endregion
    }
}
