/*
 * Runs one wireless SD card's receiving session from start to finish. The constructor resets
 * state, loads the capture list and opens a named-pipe channel to a monitor process. Receive then
 * loops until Quit. Each pass checks that the card can be reached and matches the configured MAC,
 * reads the camera's identity and status, lists the card's folders, downloads new files into dated
 * folders, and waits for further card writes before disconnecting. A one-shot timer polls camera
 * status while a pass is active. The shared CapturedImage list records every saved file so later
 * passes skip it. Progress and failures are reported through events and through a status snapshot
 * sent to the monitor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Threading.Tasks;
using WLSDManagerLib.Equipment.Log;
using WLSDManagerLib.Equipment.Util;
using WLSDManagerLib.WLSDCard.API;
using WLSDManagerLib.WLSDCard.API.Command;
using WLSDProcessLib.IPC;
using static WLSDProcessLib.IPC.Service;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// カード受信クラス
    /// </summary>
    /// <remarks>
    /// カード受信でおこなうべき処理を実装して表します。
    /// </remarks>
    public class CardReceiver
    {
        /// <summary>
        /// Phases that Receive moves through on each pass. Starting is set at the top of every
        /// pass. PreCheckOK/NG and StandbyOK/NG record the outcome of the connection and camera
        /// checks. Finished is set when the write-wait loop ends, and only Finished leads to the
        /// card disconnect. Error is set when the constructor or a pass throws.
        /// </summary>
        public enum EnumReceivingStat
        {
            Starting,
            PreCheckOK,
            PreCheckNG,
            StandbyOK,
            StandbyNG,
            ListGetting,
            Receiving,
            Waiting,
            Finished,
            Error,
        }

        /// <summary>
        /// Request flags set by Abort, Suspend, Resume and Quit, usually from another thread. Quit
        /// ends both the Receive loop and the monitor sender loop. The per-file download loop stops
        /// on Abort or Quit. The write-wait loops stop on any value other than None, so Pause also
        /// ends them.
        /// </summary>
        public enum EnumInteruptStat
        {
            None,
            Abort,
            Pause,
            Quit,
        }

        /// <summary>
        /// Reasons passed with OnInquiryAborted. _Inquiry uses InvalidAutoReceive when auto
        /// download is off, ReachedMaxRetry when listing keeps failing, and ErrorHasOccured for any
        /// other exception.
        /// </summary>
        public enum EnumInquiryAbortStat
        {
            ErrorHasOccured,
            ReachedMaxRetry,
            InvalidAutoReceive,
        }

        /// <summary>
        /// Reasons passed with OnCardReceiveAborted. Receive also reports failed basic-info steps
        /// and a missing or changed NNN_num as CameraIdentityCantGet, so that value covers more
        /// than the op 300 request.
        /// </summary>
        public enum EnumReceiveAbortStat
        {
            CameraIdentityCantGet,
            CameraStatusCantGet,
            Interupted,
        }

        /// <summary>
        /// Outcomes reported by _CardDisconnect: Success when the op 100 vendor request returns OK,
        /// Failure for any other HTTP status, and Error when the request throws.
        /// </summary>
        public enum EnumDisconectLANResult
        {
            Success,
            Failure,
            Error,
        }

        /// <summary>
        /// Result of the card write check. Unknown covers both non-OK responses and exceptions.
        /// _PreCheck treats Unknown as "card not reachable" and ends the pre-check without a
        /// connection.
        /// </summary>
        public enum EnumNANDMemoryWriteCheckResult
        {
            Unknown,
            Written,
            NotWritten,
        }

        /// <summary>
        /// Reasons _Execute drops the op 304 request. BadIDKind is used when op 303 reports ID kind
        /// "0". BadDebugInput is used when no parameters come back from
        /// OnRequestVendorCgiDebugParams.
        /// </summary>
        public enum EnumVendorCGICancelStat
        {
            BadDebugInput,
            BadIDKind,
        }

        public delegate void EvtReceiverExit();
        public delegate void EvtDownloadWaiting(CardReceiver receiver, int waitMilisec);
        public delegate void EvtDNSResolutionCompleted(CardReceiver receiver, string message);
        public delegate void EvtTryConnecting(CardReceiver receiver);
        public delegate void EvtConnectionEstablished(CardReceiver receiver);
        public delegate void EvtConnectionStatChanged(CardReceiver receiver, string message);
        public delegate void EvtCardReceiveStart(CardReceiver receiver);
        public delegate void EvtCardReceiveComplete(CardReceiver receiver);
        public delegate void EvtCardReceiveAborted(CardReceiver receiver, EnumReceiveAbortStat abortStatus);
        public delegate void EvtInquiryStart(CardReceiver receiver);
        public delegate void EvtInquiryRetry(CardReceiver receiver, int retryCount);
        public delegate void EvtInquiryAPIRequestError(CardReceiver receiver, ExceptionWLSDApiRequestFailed e);
        public delegate void EvtInquiryAborted(CardReceiver receiver, EnumInquiryAbortStat abortStatus);
        public delegate void EvtInquiryComplete(CardReceiver receiver);
        public delegate void EvtNoDownloadFiles(CardReceiver receiver);
        public delegate void EvtDownloadStart(CardReceiver receiver);
        public delegate void EvtDownloadComplete(CardReceiver receiver);
        public delegate void EvtFileRequesting(CardReceiver receiver, string downloadUrl);
        public delegate void EvtFileRequested(CardReceiver receiver, string savePath);
        public delegate void EvtFileRequestFailure(CardReceiver receiver, string downloadUrl);
        public delegate void EvtDataTransferFailure(CardReceiver receiver);
        public delegate void EvtDownloadSaveComplete(CardReceiver receiver, string savePath);
        public delegate void EvtIncompleteFileRecover(CardReceiver receiver, string filePath);
        /// <summary>
        /// The read-progress events come in this order. The start event gets ContentLength and the
        /// temp file path. The reading event gets the running byte total after every chunk,
        /// including the last zero-length read. The complete event gets the final total, whether or
        /// not it matches the expected size.
        /// </summary>
        public delegate void EvtResponseReadStart(CardReceiver receiver, long totalBytes, string savePath);
        public delegate void EvtResponseReading(CardReceiver receiver, long totalBytes, long downloadBytes);
        public delegate void EvtResponseReadComplete(CardReceiver receiver, long savedBytes);
        public delegate void EvtThumbnailDownloaded(CardReceiver receiver, string url, Bitmap bmp);
        public delegate void EvtThumbnailDownloadFailure(CardReceiver receiver, string url);
        public delegate void EvtWaitingTimerStart(CardReceiver receiver, DateTime limitDttm, int waitSecs);
        public delegate void EvtWaitingTimerRefresh(CardReceiver receiver, DateTime limitDttm);
        public delegate void EvtNANDMemoryCheckStart(CardReceiver receiver);
        public delegate void EvtNANDMemoryNotWrite(CardReceiver receiver);
        public delegate void EvtNANDMemoryWritten(CardReceiver receiver);
        public delegate void EvtNANDMemoryUnknown(CardReceiver receiver);
        public delegate void EvtNANDMemoryCheckComplete(CardReceiver receiver);
        public delegate void EvtNANDMemoryCheckWaiting(CardReceiver receiver, int waitMilisec);
        public delegate void EvtDisconnectLANResult(CardReceiver receiver, EnumDisconectLANResult result);
        public delegate void EvtSendVendorCgiComplete(CardReceiver receiver, VendorCgiType cgiType, API.Command.WLSDApiResponse response);
        public delegate void EvtSendVendorCgiFailure(CardReceiver receiver, VendorCgiType cgiType, HttpStatusCode status);
        public delegate void EvtSendVendorCgiCanceld(CardReceiver receiver, VendorCgiType cgiType, EnumVendorCGICancelStat status);
        /// <summary>
        /// This is the only delegate with a return value. If several handlers are attached, Invoke
        /// returns the last handler's result. If none is attached, _RequestDebugInputParams returns
        /// null, which cancels op 304.
        /// </summary>
        public delegate string[] EvtRequestVendorCgiDebugParams(CardReceiver receiver, VendorCgiType cgiType);
        public delegate void EvtReceiverException(CardReceiver receiver, Exception ex);
        public delegate void EvtCaptureListFileLoad(CardReceiver receiver, string filePath, int listCount);
        public delegate void EvtCaptureListFileSave(CardReceiver receiver, string filePath, int listCount);
        public delegate void EvtAlreadyCaptured(CardReceiver receiver, string captureKey);
        public delegate void EvtCaptureKeyAdded(CardReceiver receiver, string captureKey);
        public delegate void EvtCaptureKeyAlreadyExist(CardReceiver receiver, string captureKey);
        public delegate void EvtCaptureKeyFull(CardReceiver receiver, string removedCaptureKey, int maxCount);
        public delegate void EvtPollingStart(CardReceiver receiver);
        public delegate void EvtPollingStatNotice(CardReceiver receiver, string message);
        public delegate void EvtPollingStop(CardReceiver receiver);
        public delegate void EvtPollingException(CardReceiver receiver, Exception e);
        public delegate void EvtReceiverShutdown(CardReceiver receiver, Exception ex);
        public delegate void EvtDebugOutput(string message);

        /// <summary>
        /// Every event is raised synchronously on the thread that runs the step: the Receive
        /// caller's thread, or a thread-pool thread for polling and for any code after an await in
        /// the monitor senders. A slow handler therefore delays receiving, and handlers that touch
        /// UI must marshal their calls themselves. Each raise tests the event for null first, so
        /// unsubscribed events cost nothing.
        /// </summary>
        public event EvtReceiverExit OnReceiverExit = null;
        public event EvtDownloadWaiting OnDownloadWaiting = null;
        public event EvtDNSResolutionCompleted OnDNSResolutionCompleted = null;
        public event EvtTryConnecting OnTryConnecting = null;
        public event EvtConnectionEstablished OnConnectionEstablished = null;
        public event EvtConnectionStatChanged OnConnectionStatChanged = null;
        public event EvtCardReceiveStart OnCardReceiveStart = null;
        public event EvtCardReceiveComplete OnCardReceiveComplete = null;
        public event EvtCardReceiveAborted OnCardReceiveAborted = null;
        public event EvtInquiryStart OnInquiryStart = null;
        public event EvtInquiryRetry OnInquiryRetry = null;
        public event EvtInquiryAPIRequestError OnInquiryAPIRequestError = null;
        public event EvtInquiryAborted OnInquiryAborted = null;
        public event EvtInquiryComplete OnInquiryComplete = null;
        public event EvtNoDownloadFiles OnNoDownloadFiles = null;
        public event EvtDownloadStart OnDownloadStart = null;
        public event EvtDownloadComplete OnDownloadComplete = null;
        public event EvtFileRequesting OnFileRequesting = null;
        public event EvtFileRequested OnFileRequested = null;
        public event EvtFileRequestFailure OnFileRequestFailure = null;
        public event EvtDataTransferFailure OnDataTransferFailure = null;
        public event EvtDownloadSaveComplete OnDownloadSaveComplete = null;
        public event EvtIncompleteFileRecover OnIncompleteFileRecover = null;
        public event EvtResponseReadStart OnResponseReadStart = null;
        public event EvtResponseReading OnResponseReading = null;
        public event EvtResponseReadComplete OnResponseReadComplete = null;
        public event EvtThumbnailDownloaded OnThumbnailDownloaded = null;
        public event EvtThumbnailDownloadFailure OnThumbnailDownloadFailure = null;
        public event EvtWaitingTimerStart OnWaitingTimerStart = null;
        public event EvtWaitingTimerRefresh OnWaitingTimerRefresh = null;
        public event EvtNANDMemoryCheckStart OnNANDMemoryCheckStart = null;
        public event EvtNANDMemoryNotWrite OnNANDMemoryNotWrite = null;
        public event EvtNANDMemoryWritten OnNANDMemoryWritten = null;
        public event EvtNANDMemoryUnknown OnNANDMemoryUnknown = null;
        public event EvtNANDMemoryCheckComplete OnNANDMemoryCheckComplete = null;
        public event EvtNANDMemoryCheckWaiting OnNANDMemoryCheckWaiting = null;
        public event EvtDisconnectLANResult OnDisconnectLANResult = null;
        public event EvtSendVendorCgiComplete OnSendVendorCgiComplete = null;
        public event EvtSendVendorCgiFailure OnSendVendorCgiFailure = null;
        public event EvtSendVendorCgiCanceld OnSendVendorCgiCanceld = null;
        public event EvtRequestVendorCgiDebugParams OnRequestVendorCgiDebugParams = null;
        public event EvtReceiverException OnReceiverException = null;
        public event EvtCaptureListFileLoad OnCaptureListFileLoad = null;
        public event EvtCaptureListFileSave OnCaptureListFileSave = null;
        public event EvtAlreadyCaptured OnAlreadyCaptured = null;
        public event EvtCaptureKeyAdded OnCaptureKeyAdded = null;
        public event EvtCaptureKeyAlreadyExist OnCaptureKeyAlreadyExist = null;
        public event EvtCaptureKeyFull OnCaptureKeyFull = null;
        public event EvtPollingStart OnPollingStart = null;
        public event EvtPollingStatNotice OnPollingStatNotice = null;
        public event EvtPollingStop OnPollingStop = null;
        public event EvtPollingException OnPollingException = null;
        public event EvtReceiverShutdown OnReceiverShutdown = null;
        public event EvtDebugOutput OnDebugOutput = null;

        /// <summary>
        /// Number of write-check probes _PreCheck makes. With 1, a single Unknown result fails the
        /// pre-check, and Receive then waits a full IntervalSeconds before the next pass tries
        /// again.
        /// </summary>
        private const int MAX_RECONNECTING = 1;
        /// <summary>
        /// Seconds _PreCheck sleeps after a basic-info or capacity request fails. The sleep ends
        /// the single attempt, after which _PreCheck returns false.
        /// </summary>
        private const int RETRY_WAIT_SECS_GET_BASIC_INFO = 3;
        /// <summary>
        /// Firmware version threshold used in _GetAPConnectionStatus. A reported version that sorts
        /// before it under String.CompareTo skips the op 305 query.
        /// </summary>
        private const string WLSD_FIRMWARE_VERSION_LATEST = "VWSHOFU43N";
        /// <summary>
        /// Eye-special types that still need op 305 when the card reports no custom firmware
        /// version. Any other type with an empty version skips the query.
        /// </summary>
        private const string EYESPECIAL_TYPE_ESPC5 = "ESPC5";
        private const string EYESPECIAL_TYPE_ESPC6 = "ESPC6";

        /// <summary>
        /// WCF channel to the monitor process, reached at the service base address plus "/" plus
        /// the card's MAC address. It is null when the channel could not be created, and receiving
        /// then goes on without monitor notices. It is also passed to every APIDispatcher.
        /// </summary>
        private IProcess _Monitor;
        /// <summary>
        /// Timer behind _PollingTask. It is always armed with an infinite period, so it fires once
        /// per arming, and each run re-arms it only after finishing while polling is still wanted.
        /// </summary>
        private System.Threading.Timer PollingTimer;
        /// <summary>
        /// Reused map of monitor fields. SendMoniter_StatusOrder overwrites every key from
        /// moniterInfo and sends the whole map on each status send.
        /// </summary>
        private System.Collections.Generic.Dictionary<RECEIVING_INFO_KEY, object> ReceivingInfo;
        private bool _AppInfoFlg = false;


        /// <summary>
        /// WLSD通信クラスを取得または設定します。
        /// </summary>
        public WLSDConnection Connection { get; private set; }

        /// <summary>
        /// WLSDカード仕様クラスを取得または設定します。
        /// </summary>
        public WLSDCardSpec CardSpec { get; private set; }

        /// <summary>
        /// 機器情報を取得または設定します
        /// </summary>
        public API.Command.ApiVendor102 BasicInfo { get; private set; }

        /// <summary>
        /// アプリケーション情報を取得または設定します
        /// </summary>
        public API.Command.ApiCommand117 AppInfo { get; private set; }

        /// <summary>
        /// カメラ情報を取得または設定します
        /// </summary>
        public API.Command.ApiVendor207 CapacityInfo { get; private set; }

        /// <summary>
        /// カメラ識別情報を取得または設定します。
        /// </summary>
        public API.Command.ApiVendor300 CameraIdentify { get; private set; }

        /// <summary>
        /// カメラステータス情報を取得または設定します。
        /// </summary>
        public API.Command.ApiVendor301 CameraStatus { get; private set; }

        /// <summary>
        /// AP接続状態情報を取得または設定します。
        /// </summary>
        public API.Command.ApiVendor305 APConnectionStatus { get; private set; }

        /// <summary>
        /// WLSDカード設定を取得または設定します。
        /// </summary>
        public WLSDCardSettings CardSettings { get; private set; }

        /// <summary>
        /// ファイル情報リストを取得または設定します。
        /// </summary>
        public System.Collections.Generic.List<API.APIFileInfo> Files { get; private set; }

        /// <summary>
        /// 最終に取得を行った数量を取得または設定します。
        /// </summary>
        public int InquiryCount { get; private set; }

        /// <summary>
        /// 章チェック後のダウンロード対象ファイルの数量を取得または設定します。
        /// </summary>
        public int DownloadTargets { get; private set; }

        /// <summary>
        /// ダウンロードが完了したファイル数を取得または設定します。
        /// </summary>
        public int DownloadFiles { get; private set; }

        /// <summary>
        /// ダウンロード中のファイルサイズを取得または設定します。
        /// </summary>
        public long TargetFileSize { get; private set; }

        /// <summary>
        /// ダウンロード中にダウンロードされたファイルサイズを取得または設定します。
        /// </summary>
        public long TotalSize { get; private set; }

        /// <summary>
        /// ダウンロード中に読込まれたファイルサイズを取得または設定します。
        /// </summary>
        public long ReadSize { get; private set; }

        /// <summary>
        /// カード内に存在する未受信ファイルの数量を取得または設定します。
        /// </summary>
        public int UnReceiveFiles { get; private set; }
        /// <summary>
        /// Target count saved right after each inquiry. _SendProgress divides by it while
        /// UnReceiveFiles counts down. For example, with 4 targets and 1 saved, the progress is
        /// ceil(1/4*100) = 25.
        /// </summary>
        public int MaxUnReceiveFiles { get; private set; }

        /// <summary>
        /// 取得したサムネイル画像を取得または設定します。
        /// </summary>
        public Bitmap ThumbnailImage { get; private set; }

        /// <summary>
        /// 受信処理の現在の状態を取得または設定します。
        /// </summary>
        public EnumReceivingStat ReceivingStat { get; private set; }

        /// <summary>
        /// LANに接続されたことを表す論理値を取得または設定します。
        /// </summary>
        public bool ConnectionEstablish { get; private set; }

        /// <summary>
        /// 受信処理に割り込みをかける状態を取得または設定します。
        /// </summary>
        public EnumInteruptStat Interuption { get; private set; }

        /// <summary>
        /// 受信処理中であることを表す論理値を取得または設定します。
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// ポーリング処理を継続するかを表す論理値を取得または設定します。
        /// </summary>
        public bool IsPollingContinue { get; private set; }

        /// <summary>
        /// カメラステータス情報を1回でも取得したかどうかを表す論理値を取得または設定します。
        /// </summary>
        public bool IsSendVendor301 { get; private set; }

        /// <summary>
        /// Status snapshot filled in by the Get methods as they run and copied into ReceivingInfo
        /// when sent. The status codes set in this class are: 1 before the pre-check, 2 after a
        /// write check that is not Unknown, 3 while a file's thumbnail is fetched, 4 when a wait
        /// round sees no write, and 5 after a successful disconnect.
        /// </summary>
        private WLSDMoniterInfo moniterInfo { get; set; }

        /// <summary>
        /// 撮影日
        /// </summary>
        private string TransferYMD = string.Empty;

        /// <summary>
        /// 撮影済みリストのパスを取得または設定します。
        /// </summary>
        public string CapturedListPath { get; private set; }

        /// <summary>
        /// 撮影済みリストのバックアップのパスを取得または設定します。
        /// </summary>
        public string CapturedCopyPath { get; private set; }

        /// <summary>
        /// 二重チェック情報保存フォルダーを取得または設定します。
        /// </summary>
        public string DoubleCheckPath { get; private set; }

        /// <summary>
        /// 接続エラー情報。初期化
        /// </summary>
        bool connectFlg = true;

        /// <summary>
        /// Initialize new card receiver
        /// </summary>
        public CardReceiver(WLSDCardSpec cardSpec, WLSDCardSettings cardSettings)
        {
            // The timer is created first, so it exists even when _Init throws. No handler can be
            // attached while the constructor runs, so a failure shows only as ReceivingStat being
            // Error. _Init has also called Quit, so a later Receive returns through its finally
            // block without running a pass.
            try
            {
                // Due time and period are both Infinite, so the timer starts stopped until
                // _PollingResume arms it.
                this.PollingTimer = new System.Threading.Timer(this._PollingTask, null,
                    System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                this._Init(cardSpec, cardSettings);
            }
            catch (Exception e)
            {
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException.Invoke(this, e);
                }
                this.ReceivingStat = EnumReceivingStat.Error;
            }
        }

        /// <summary>
        /// Start Card Receiver
        /// </summary>
        public void Receive(int waitTimeUntilDisconnect)
        {
            // A second call while a session runs returns at once. The flag is cleared in the
            // finally block, so the method can run again after it exits.
            if (this.IsRunning) { return; }
            this.IsRunning = true;
            try
            {
                // The first pass skips the interval sleep. Every later pass waits IntervalSeconds
                // first, including one that follows a failed pre-check or an exception; for
                // example, 30 seconds becomes a 30000 ms sleep.
                bool isRetryProc = true;

                // Starts the background status sender. It runs alongside the passes until Quit and
                // sends a snapshot about once a second whenever the previous send has been
                // answered.
                Task.Run(() =>
                {
                    SendMoniter();
                });

                // Only Quit ends the session. Abort and Pause affect the inner loops, but the next
                // pass still starts after the interval.
                while (this.Interuption != EnumInteruptStat.Quit)
                {
                    this.ReceivingStat = EnumReceivingStat.Starting;
                    try
                    {
                        if (!isRetryProc)
                        {
                            if (this.OnDownloadWaiting != null)
                            {
                                this.OnDownloadWaiting.Invoke(this, this.CardSpec.WLSDMonitorSetting.IntervalSeconds * 1000);
                            }
                            System.Threading.Thread.Sleep(this.CardSpec.WLSDMonitorSetting.IntervalSeconds * 1000);
                        }

                        isRetryProc = false;

                        //stat-1.受信前状態と型番の送信
                        moniterInfo.status = 1;
                        if(_Monitor != null)
                            SendMoniter_StatusOrder();

                        // A true result means BasicInfo was just fetched, so the card's MAC can be
                        // compared with the configured one. A mismatch sets PreCheckNG. The pass
                        // then skips the camera steps and the download, stops polling and does not
                        // disconnect.
                        if (this._PreCheck())
                        {
                            if (this.CardSpec.WLSDMonitorSetting.MacAddress == this.BasicInfo.MACAdress)
                            {
                                this.ReceivingStat = EnumReceivingStat.PreCheckOK;
                                if (this.OnConnectionStatChanged != null)
                                {
                                    this.OnConnectionStatChanged.Invoke(this, "接続されました。受信処理を開始します。");
                                }
                            }
                            else
                            {
                                this.ReceivingStat = EnumReceivingStat.PreCheckNG;
                                this.moniterInfo.ClearWifiInfo();
                                if (this.OnConnectionStatChanged != null)
                                {
                                    this.OnConnectionStatChanged.Invoke(this, "登録されたMacアドレスが一致しません。データの受信は行われません。");
                                }
                            }
                        }
                        else
                        {
                            this.ReceivingStat = EnumReceivingStat.PreCheckNG;
                            this.moniterInfo.ClearWifiInfo();
                            if (this.OnConnectionStatChanged != null)
                            {
                                this.OnConnectionStatChanged.Invoke(this, "接続確認ができませんでした。");
                            }
                            // Skips the monitor send, the polling stop and the disconnect. The
                            // next pass sleeps the interval before trying again.
                            continue;
                        }

                        //stat-3.
                        if(_Monitor != null)
                            SendMoniter_StatusOrder();

                        if (this.ReceivingStat == EnumReceivingStat.PreCheckOK)
                        {
                            if (this.OnCardReceiveStart != null)
                            {
                                this.OnCardReceiveStart.Invoke(this);
                            }
                            // Identity (op 300) must come before status (op 301), because
                            // CameraType from the identity decides the later steps. Either failure
                            // ends the pass as StandbyNG without a disconnect.
                            if (!this._GetCameraIdentify())
                            {
                                this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                if (this.OnCardReceiveAborted != null)
                                {
                                    this.OnCardReceiveAborted.Invoke(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                }
                                continue;
                            }
                            if (!this._GetCameraStatus())
                            {
                                this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                if (this.OnCardReceiveAborted != null)
                                {
                                    this.OnCardReceiveAborted.Invoke(this, EnumReceiveAbortStat.CameraStatusCantGet);
                                }
                                continue;
                            }

                            //基本情報の生成を要求
                            if (this.CameraIdentify.CameraType == "06" ||
                                this.CameraIdentify.CameraType == "07" ||
                                this.CameraIdentify.CameraType == "08")
                            {
                                // For camera types 06 to 08, a basic-info generation request is
                                // sent unless the last status already reports it done (flag "1").
                                // A false result ends the pass.
                                if (!this._GetCameraBasicInfo())
                                {
                                    this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                    if (this.OnCardReceiveAborted != null)
                                    {
                                        this.OnCardReceiveAborted.Invoke(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                    }
                                    continue;
                                }
                            }

                            LogWriter.WriteDebug("受信前準備(条件手前)：CameraType = " + this.CameraIdentify.CameraType);
                            // For types 07 and 08 the capture list is keyed by NNN_num, so basic
                            // info must load and that value must not be empty. The list path moves
                            // from the MAC-based file set in _Init to a per-NNN_num file in
                            // DoubleCheckFolder. For example, the value A123 gives A123.xml with
                            // A123.bak as its backup.
                            if (this.CameraIdentify.CameraType == "07" ||
                                this.CameraIdentify.CameraType == "08")
                            {
                                LogWriter.WriteDebug("受信前準備(条件内部)");
                                if (!this._GetBasicInfo())
                                {
                                    this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                    if (this.OnCardReceiveAborted != null)
                                    {
                                        this.OnCardReceiveAborted.Invoke(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                    }
                                    continue;
                                }

                                if (string.IsNullOrEmpty(this.BasicInfo.NNN_num))
                                {
                                    this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                    if (this.OnCardReceiveAborted != null)
                                    {
                                        this.OnCardReceiveAborted.Invoke(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                    }
                                    continue;
                                }

                                this.CapturedListPath = Path.Combine(WLSDDefine.DoubleCheckFolder, string.Format("{0}.xml", this.BasicInfo.NNN_num));
                                this.CapturedCopyPath = Path.ChangeExtension(this.CapturedListPath, "bak");
                                // A missing list file is written empty before Load, so a new
                                // NNN_num starts with an empty history. Clearing ListItem first
                                // keeps entries from the previously loaded list out of the new
                                // file.
                                if (!File.Exists(this.CapturedListPath))
                                {
                                    if (!Directory.Exists(WLSDDefine.DoubleCheckFolder))
                                    {
                                        Directory.CreateDirectory(WLSDDefine.DoubleCheckFolder);
                                    }
                                    CapturedImage.ListItem.Clear();
                                    this._SaveCaptureList(this.CapturedListPath, this.CapturedCopyPath);
                                }
                                CapturedImage.Load(this.CapturedListPath, this.CapturedCopyPath);
                            }
                            // Polling starts only after identity and status are known, because
                            // _GetPollingInterval reads CameraType and ActionFlg.
                            this._Polling(true);

                            this.ReceivingStat = EnumReceivingStat.StandbyOK;
                        }

                        //stat-3.
                        if (_Monitor != null)
                            SendMoniter_StatusOrder();

                        // The date stamp is fixed once per pass. _MarkDownloadTarget and the
                        // thumbnail folder both use it, so a pass that runs past midnight keeps
                        // the earlier date.
                        this.TransferYMD = DateTime.Now.ToString("yyyyMMdd");

                        //ファイルの受信
                        if (this.ReceivingStat == EnumReceivingStat.StandbyOK)
                        {
                            // cameraHasCaptured decides whether the round loop repeats, and only
                            // the write-wait loop sets it. isWritten starts true so the first
                            // round sets a deadline. limitDttm is null until that first
                            // assignment.
                            bool cameraHasCaptured = false;
                            bool isWritten = true;
                            DateTime? limitDttm = null;

                            do
                            {
                                //最新の機器情報を取得
                                LogWriter.WriteDebug("受信(条件手前)：CameraType = " + this.CameraIdentify.CameraType);
                                // For types 07 and 08, basic info is refreshed every round. The
                                // round loop stops if NNN_num is empty or no longer matches the
                                // list file name, so downloads are never recorded in another
                                // serial's list.
                                if (this.CameraIdentify.CameraType == "07" ||
                                    this.CameraIdentify.CameraType == "08")
                                {
                                    LogWriter.WriteDebug("受信(条件内部)");
                                    if (this._GetBasicInfo())
                                    {
                                        if (string.IsNullOrEmpty(this.BasicInfo.NNN_num))
                                        {
                                            this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                            if (this.OnCardReceiveAborted != null)
                                            {
                                                this.OnCardReceiveAborted.Invoke(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                            }
                                            break;
                                        }

                                        //基本情報が変わった場合
                                        if (!Path.GetFileNameWithoutExtension(this.CapturedListPath).Equals(this.BasicInfo.NNN_num))
                                        {
                                            this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                            if (this.OnCardReceiveAborted != null)
                                            {
                                                this.OnCardReceiveAborted.Invoke(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                            }
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        this.ReceivingStat = EnumReceivingStat.StandbyNG;
                                        if (this.OnCardReceiveAborted != null)
                                        {
                                            this.OnCardReceiveAborted.Invoke(this, EnumReceiveAbortStat.CameraIdentityCantGet);
                                        }
                                        break;
                                    }
                                }
                                this.ReceivingStat = EnumReceivingStat.ListGetting;
                                // _Inquiry returns the number of download targets, and that number
                                // seeds both the countdown and the progress denominator. When auto
                                // download is off it returns 0, and the pass only waits.
                                this.UnReceiveFiles = this._Inquiry();
                                this.MaxUnReceiveFiles = this.UnReceiveFiles;
                                if (this.UnReceiveFiles == 0)
                                {
                                    if (this.OnNoDownloadFiles != null)
                                    {
                                        this.OnNoDownloadFiles.Invoke(this);
                                    }
                                }
                                else
                                {
                                    this.ReceivingStat = EnumReceivingStat.Receiving;
                                    this._Execute();
                                    // cameraHasCaptured is still true from the previous round
                                    // here, so card capacity is re-read only on rounds started by
                                    // a detected write or by unsaved files.
                                    if (cameraHasCaptured)
                                    {
                                        // Re-get free bytes of card drive space.
                                        this._GetCapacityInfo();
                                    }

                                }

                                //ダウンロードし終わったら、一定時間無操作なら切断
                                this.ReceivingStat = EnumReceivingStat.Waiting;
                                // A pass restarted only for files left unsaved keeps the deadline it had.
                                if (isWritten) { limitDttm = DateTime.Now.AddSeconds(waitTimeUntilDisconnect); }
                                // Cleared before waiting. The round loop repeats only if the
                                // write-wait loop below sets this flag again.
                                cameraHasCaptured = false;

                                if (this.OnWaitingTimerStart != null)
                                {
                                    this.OnWaitingTimerStart.Invoke(this, limitDttm.Value, waitTimeUntilDisconnect);
                                }

                                //NAND書き込み確認
                                do
                                {
                                    // Each check starts by sleeping PollingInterval seconds, so
                                    // the deadline is tested only between sleeps and a round can
                                    // run past it by up to one interval.
                                    this._WaitingNANDMemoryWriteCheck();

                                    // For older firmware, _GetAPConnectionStatus returns true
                                    // without a request. When op 305 fails, this check is skipped
                                    // and the loop retries after the next sleep.
                                    if(this._GetAPConnectionStatus())
                                    {
                                        // A new round starts when the card reports a write, or
                                        // when files are still unsaved and the deadline has not
                                        // passed. For example, with 5 targets and 2 saved,
                                        // UnReceiveFiles is 3. The round repeats with the same
                                        // deadline, because isWritten is false and the deadline is
                                        // not refreshed.
                                        isWritten = this._IsNANDMemoryWrite() == EnumNANDMemoryWriteCheckResult.Written;
                                        if(isWritten || (this.UnReceiveFiles > 0 && DateTime.Now < limitDttm))
                                        {
                                            cameraHasCaptured = true;
                                            if (this.OnWaitingTimerRefresh != null)
                                            {
                                                this.OnWaitingTimerRefresh.Invoke(this, limitDttm.Value);
                                            }
                                            break;
                                        }
                                        //stat-5.WIFI通信停止
                                        this.moniterInfo.status = 4;
                                    }
                                }
                                while (DateTime.Now < limitDttm && this.Interuption == EnumInteruptStat.None);

                                //timeout || マニュアルモード時撮影成功時
                                if (this.OnNANDMemoryCheckComplete != null)
                                {
                                    // Raised once the wait ends by a detected write, by the
                                    // deadline or by any interruption.
                                    this.OnNANDMemoryCheckComplete.Invoke(this);
                                }
                            }
                            while (cameraHasCaptured && this.Interuption == EnumInteruptStat.None);

                            // Also reached through each break from the round loop, so a pass
                            // stopped by a missing or changed NNN_num ends as Finished too and
                            // disconnects below. The zeroed count is what later op 301 requests
                            // carry.
                            this.UnReceiveFiles = 0;
                            this.ReceivingStat = EnumReceivingStat.Finished;

                        }

                        //stat-7.
                        if (_Monitor != null)
                            SendMoniter_StatusOrder();

                        // Stops polling on every pass that gets this far, so the timer does not
                        // query the camera between passes.
                        this._Polling(false);

                        //完了したらカードとの接続を切断する
                        if (this.ReceivingStat == EnumReceivingStat.Finished)
                        {
                            // Only a Finished pass sends the LAN disconnect. PreCheckNG and
                            // StandbyNG passes leave the card connected.
                            this._CardDisconnect();
                        }

                    }
                    catch (Exception e)
                    {
                        // An exception ends only the current pass. The loop goes on and retries
                        // after the interval.
                        if (this.OnReceiverException != null)
                        {
                            this.OnReceiverException.Invoke(this, e);
                        }
                        this.ReceivingStat = EnumReceivingStat.Error;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches only what escapes outside the per-pass try, such as a failure starting
                // the sender task. Such a failure ends the session.
                if (this.OnReceiverException != null) { this.OnReceiverException.Invoke(this, ex); }
                if (this.OnReceiverShutdown != null) { this.OnReceiverShutdown.Invoke(this, ex); }
            }
            finally
            {
                // Runs however the session ends. It raises OnCardReceiveComplete, clears IsRunning
                // so Receive can be called again, tells the monitor the receiver is exiting and
                // then raises OnReceiverExit.
                if (this.OnCardReceiveComplete != null) { this.OnCardReceiveComplete.Invoke(this); }
                this.IsRunning = false;
                if(_Monitor != null)
                    SendMoniter_ExitReceiver();
                if (this.OnReceiverExit != null) { this.OnReceiverExit.Invoke(); }
            }
        }

        /// <summary>
        /// 受信処理を中断します
        /// </summary>
        public void Abort() { this.Interuption = EnumInteruptStat.Abort; }

        /// <summary>
        /// 受信処理を認知停止させる
        /// </summary>
        public void Suspend() { this.Interuption = EnumInteruptStat.Pause; }

        /// <summary>
        /// 受信処理再開する
        /// </summary>
        public void Resume() { this.Interuption = EnumInteruptStat.None; }

        /// <summary>
        /// 受信処理を終了させる
        /// </summary>
        public void Quit() { this.Interuption = EnumInteruptStat.Quit; }

        /// <summary>
        /// カード受信条件を再設定する
        /// </summary>
        /// <param name="cardSpec"></param>
        public void ResetCardSpec(WLSDCardSpec cardSpec)
        {
            // Swaps in a new spec and resets the counters. Connection.Protocol keeps the value set
            // in _Init, while the address, timeout and retry count are re-read from the new spec
            // by _DNSResolution on the next pass.
            this.CardSpec = cardSpec;
            this.DownloadTargets = 0;
            this.DownloadFiles = 0;
            this.TotalSize = 0;
            this.ReadSize = 0;
        }

        #region Assistant Procedures

        /// <summary>
        /// Resets every counter and flag, builds the MAC-based capture list path, hooks the static
        /// CapturedImage events, loads the list and opens the monitor channel. CapturedImage is
        /// static, so each receiver instance adds its own handlers and forwards events raised by
        /// the shared list.
        /// </summary>
        protected void _Init(WLSDCardSpec cardSpec, WLSDCardSettings cardSettings)
        {
            try
            {
                this.InquiryCount = 0;
                this.DownloadTargets = 0;
                this.DownloadFiles = 0;
                this.TargetFileSize = 0;
                this.TotalSize = 0;
                this.ReadSize = 0;
                this.CardSpec = cardSpec;
                this.Files = new System.Collections.Generic.List<API.APIFileInfo>();

                this.UnReceiveFiles = 0;
                this.ReceivingStat = EnumReceivingStat.Starting;
                this.ThumbnailImage = null;
                this.Connection = new WLSDConnection();
                this.ConnectionEstablish = false;
                this.Interuption = EnumInteruptStat.None;
                this.IsRunning = false;
                this.IsSendVendor301 = false;
                this.moniterInfo = new WLSDMoniterInfo();
                this.ReceivingInfo = new System.Collections.Generic.Dictionary<RECEIVING_INFO_KEY, object>();
                this.CardSettings = cardSettings;
                this.Connection.Protocol = cardSpec.WLSDMonitorSetting.Protocol;

                // The list file name is "captured-" plus the normalized MAC with an .xml
                // extension, and the backup is the same path ending in .bak.
                this.CapturedListPath = Path.Combine(WLSDDefine.CapturedListFolder,
                    string.Format("captured-{0}.xml", TextUtility.NormalizationPathString(cardSpec.WLSDMonitorSetting.MacAddress)));
                this.CapturedCopyPath = System.IO.Path.ChangeExtension(CapturedListPath, "bak");
                CapturedImage.OnLoadFile += new CapturedImage.EvtLoadFile(CapturedImage_OnLoadFile);
                CapturedImage.OnSaveFile += new CapturedImage.EvtSaveFile(CapturedImage_OnSaveFile);
                CapturedImage.OnCaptureKeyFind += new CapturedImage.EvtCaptureKeyFind(CapturedImage_OnCaptureKeyFind);
                CapturedImage.OnCaptureKeyAdded += new CapturedImage.EvtCaptureKeyAdded(CapturedImage_OnCaptureKeyAdded);
                CapturedImage.OnCaptureKeyAlreadyExist += new CapturedImage.EvtCaptureKeyAlreadyExist(CapturedImage_OnCaptureKeyAlreadyExist);
                CapturedImage.OnCaptureKeyFull += new CapturedImage.EvtCaptureKeyFull(CapturedImage_OnCaptureKeyFull);
                CapturedImage.Load(this.CapturedListPath, this.CapturedCopyPath);

                //Monitor設定
                try
                {
                    // CreateChannel does not contact the monitor; the channel opens on the first
                    // call. A monitor that is not running therefore shows up later, as exceptions
                    // inside the send methods, rather than here.
                    this._Monitor = new ChannelFactory<IProcess>(
                        new NetNamedPipeBinding(),
                        new EndpointAddress(Service.GetAddress() + "/" + cardSpec.WLSDMonitorSetting.MacAddress)
                            ).CreateChannel();
                }
                catch (Exception e)
                {
                    // モニターとの通信路が作れない場合は、モニターなしで受信を続ける
                    LogWriter.Write(string.Format("モニターとの通信路を作成できません。モニターへの通知なしで受信します（{0}）", e.Message));
                    this._Monitor = null;
                }
            }
            catch (Exception e)
            {
                // Quit is set before rethrowing, so a later Receive on this instance skips every
                // pass.
                this.Quit();
                throw e;
            }
        }

        /// <summary>
        /// 受信前の最終チェック
        /// </summary>
        /// <returns></returns>
        protected bool _PreCheck()
        {
            // Establishes a connection in this order: resolve the address and initialize
            // Connection, probe the card with a write check, wait NameResolutionInterval, then
            // fetch basic info, app info, capacity and AP status. It returns true only when all of
            // these succeed, and it stores the result in ConnectionEstablish.
            try
            {
                this.ConnectionEstablish = false;
                if (this.OnTryConnecting != null) { this.OnTryConnecting.Invoke(this); }
                if (this._DNSResolution() == false)
                {
                    return this.ConnectionEstablish = false;
                }
                for (int trial = 0; trial < MAX_RECONNECTING; trial++)
                {
                    // The write check serves as a reachability probe: any definite answer, written
                    // or not, counts as the card responding.
                    if (this._IsNANDMemoryWrite() != EnumNANDMemoryWriteCheckResult.Unknown)
                    {
                        //stat-2.受信中にした.
                        moniterInfo.status = 2;
                        System.Threading.Thread.Sleep(this.CardSpec.WLSDMonitorSetting.NameResolutionInterval * 1000);
                        // Runs one attempt only. A failed AP status request jumps past the retry
                        // sleep with continue, a failed basic-info or capacity request sleeps 3
                        // seconds, and both cases end the loop with false.
                        for (int attempt = 0; attempt < 1; attempt++)
                        {
                            //VENDOR=SONY CAM=001 RQID=102
                            if (this._GetBasicInfo())
                            {
                                //VENDOR=SONY CAM=001 RQID=117
                                if (this._GetAppInfo())
                                {
                                    //容量情報取得
                                    if (this._GetCapacityInfo())
                                    {
                                        // Gives the monitor the capture time of the newest list
                                        // entry before the first download of the pass.
                                        if (CapturedImage.ListItem.Count != 0)
                                        {
                                            moniterInfo.createDttm = CapturedImage.ListItem[CapturedImage.ListItem.Count - 1].CapturedDttm;
                                        }

                                        if (!this._GetAPConnectionStatus())
                                        {
                                            continue;
                                        }

                                        if (this.OnConnectionEstablished != null)
                                            this.OnConnectionEstablished.Invoke(this);

                                        return this.ConnectionEstablish = true;
                                    }
                                }
                                else
                                {
                                    // An app info mismatch, or a non-OK op 117 status, is treated
                                    // as fatal. The receiver quits, disconnects the card and asks
                                    // the monitor to show its exit message.
                                    this.Quit();
                                    this._CardDisconnect();
                                    this._Monitor?.ProcessExitDispMessage();
                                    this.ConnectionEstablish = false;
                                    return false;
                                }
                            }
                            System.Threading.Thread.Sleep(RETRY_WAIT_SECS_GET_BASIC_INFO * 1000);
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException.Invoke(this, ex);
                }
                return this.ConnectionEstablish = false;
            }
        }

        /// <summary>
        /// Sends one vendor request whose command is chosen by T; cgyType is used only in the
        /// events. It raises the complete event on OK and the failure event otherwise, and returns
        /// the dispatcher's Response. On an exception it returns null and raises the failure event
        /// with the last status, which is still OK if Request itself threw.
        /// </summary>
        protected T _SendVendorCgi<T>(VendorCgiType cgyType, string[] parameters) where T : API.Command.WLSDApiResponse, new()
        {
            HttpStatusCode status = HttpStatusCode.OK;
            try
            {
                T response = null;
                using (APIDispatcher<T> dispatcher = new APIDispatcher<T>(this.Connection,this._Monitor,this.CardSpec))
                {
                    status = dispatcher.Request(parameters);
                    response = dispatcher.Response;
                    if (status == HttpStatusCode.OK)
                    {
                        if (this.OnSendVendorCgiComplete != null)
                        {
                            this.OnSendVendorCgiComplete.Invoke(this, cgyType, dispatcher.Response);
                        }
                    }
                    else
                    {
                        if (this.OnSendVendorCgiFailure != null)
                        {
                            this.OnSendVendorCgiFailure.Invoke(this, cgyType, status);
                        }
                    }
                }
                return response;
            }
            catch (Exception e)
            {
                if (this.OnSendVendorCgiFailure != null)
                {
                    this.OnSendVendorCgiFailure.Invoke(this, cgyType, status);
                }
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException.Invoke(this, e);
                }
                return null;
            }
        }

        /// <summary>
        /// 接続可能状態を確認します
        /// </summary>
        /// <returns></returns>
        protected bool _DNSResolution()
        {
            // Picks the card's address and initializes Connection with it. With a fixed IP the
            // configured address is used as is. Otherwise the card name is resolved through DNS,
            // and the first address is split on dots into the four IpAddress parts. A resolved
            // address equal to any entry in DNSServerIPAddress fails the check with false. Any
            // exception also returns false.
            try
            {
                string message = string.Empty;

                if (this.CardSpec.WLSDMonitorSetting.IsUseFixedIPAddress == false)
                {
                    System.Net.IPHostEntry entry = System.Net.Dns.GetHostEntry(this.CardSpec.WLSDMonitorSetting.CardName);
                    if (entry.AddressList.Length > 0)
                    {
                        if (entry.AddressList[0] != null)
                        {
                            CardSpec.WLSDMonitorSetting.IpAddress = entry.AddressList[0].ToString().Split('.');
                            bool isInvalidIP = false;
                            if (CardSettings.DNSServerIPAddress.Length > 0)
                            {
                                for (int i = 0; i < CardSettings.DNSServerIPAddress.Length; i++)
                                {
                                    if (CardSpec.WLSDMonitorSetting.IpAddressStr.Equals(CardSettings.DNSServerIPAddress[i]))
                                    {
                                        isInvalidIP = true;
                                        break;
                                    }
                                }
                            }
                            if (isInvalidIP) { return false; }

                            message = string.Format("IPアドレスを特定しました（{0}）", CardSpec.WLSDMonitorSetting.IpAddressStr);
                        }
                        else
                        {
                            // A null first entry blanks all four parts, but the method still goes
                            // on to initialize Connection and returns true.
                            CardSpec.WLSDMonitorSetting.IpAddress[0] =
                                CardSpec.WLSDMonitorSetting.IpAddress[1] =
                                CardSpec.WLSDMonitorSetting.IpAddress[2] =
                                CardSpec.WLSDMonitorSetting.IpAddress[3] = string.Empty;
                        }
                    }
                }
                else
                {
                    message = string.Format("固定IPの利用が指定されています（{0}）", CardSpec.WLSDMonitorSetting.IpAddressStr);
                }

                //プロトコルhttpsの場合、monitorのCardNameプロパティ
                string urlParam = "";

                // With https, requests go to the card name. Otherwise they go to the dotted IP
                // string, which is also what the monitor is told.
                if (CardSpec.WLSDMonitorSetting.Protocol == "https")
                {
                    urlParam = CardSpec.WLSDMonitorSetting.CardName;
                }
                else
                {
                    urlParam = CardSpec.WLSDMonitorSetting.IpAddressStr;
                }

                Connection.Init(urlParam, CardSpec.WLSDMonitorSetting.RequestTimeout, CardSpec.WLSDMonitorSetting.MaxRequestRetry);
                moniterInfo.ipAddress = CardSpec.WLSDMonitorSetting.IpAddressStr;

                if (this.OnDNSResolutionCompleted != null)
                {
                    this.OnDNSResolutionCompleted.Invoke(this, message);
                    //vendor300を一回目は受信使用
                    if (IsSendVendor301)
                    {
                        IsSendVendor301 = false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException.Invoke(this, e);
                }
                return false;
            }
        }

        /// <summary>
        /// 接続を切断します
        /// </summary>
        /// <returns></returns>
        protected bool _CardDisconnect()
        {
            try
            {
                // Sends the op 100 vendor request. Status 5 is recorded only when the card answers
                // OK.
                using (APIDispatcher<API.Command.ApiVendor100> dispatcher = new APIDispatcher<API.Command.ApiVendor100>(this.Connection,this._Monitor,this.CardSpec))
                {
                    if (dispatcher.Request() == HttpStatusCode.OK)
                    {
                        this.moniterInfo.status = 5;
                        if (this.OnDisconnectLANResult != null) { this.OnDisconnectLANResult.Invoke(this, EnumDisconectLANResult.Success); }
                        return true;
                    }
                    else
                    {
                        if (this.OnDisconnectLANResult != null) { this.OnDisconnectLANResult.Invoke(this, EnumDisconectLANResult.Failure); }
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                if (this.OnDisconnectLANResult != null) { this.OnDisconnectLANResult.Invoke(this, EnumDisconectLANResult.Error); }
                if (this.OnReceiverException != null) { this.OnReceiverException.Invoke(this, e); }
                return false;
            }
        }

        /// <summary>
        ///  零.すべてのカメラ共通情報取得
        /// </summary>
        /// <returns></returns>
        protected bool _GetBasicInfo()
        {
            // Replaces BasicInfo on every call, setting it to null on failure. The card MAC sent
            // to the monitor follows that result and is cleared to empty when the request fails.
            this.BasicInfo = this._SendVendorCgi<ApiVendor102>(VendorCgiType.Op102, null);
            if (this.BasicInfo != null)
            {
                moniterInfo.macAdress_card = this.BasicInfo.MACAdress;

                return true;
            }
            else
            {
                moniterInfo.macAdress_card = String.Empty;
                return false;
            }
        }

        /// <summary>
        ///  零.アプリケーション情報取得
        /// </summary>
        /// <returns></returns>
        protected bool _GetAppInfo()
        {
            try
            {
                // Returns true when the card reports no app info or reports the configured
                // APPINFO, and false on a non-OK status or a different value. _PreCheck treats
                // false as fatal.
                using (APIDispatcher<API.Command.ApiCommand117> dispatcher = new APIDispatcher<API.Command.ApiCommand117>(this.Connection,this._Monitor,this.CardSpec))
                {
                    if (dispatcher.Request() != HttpStatusCode.OK)
                    {
                        return false;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(dispatcher.Response.appInfo))
                        {
                            return true;
                        }

                        if (dispatcher.Response.appInfo.Equals(this.CardSpec.WLSDCardSetting.CONFIG.APPINFO))
                        {
                            return true;
                        }

                        return false;
                    }
                }
            }
            catch (ExceptionWLSDApiRequestFailed e)
            {
                //カード側にアプリケーション情報がない場合、エラーなので　チェックしない
                if (e.StatusCode == HttpStatusCode.BadRequest)
                {
                    // A BadRequest means the card has no app info, so the check passes. Other API
                    // failures are rethrown to _PreCheck, which reports them and returns false.
                    return true;
                }
                throw;
            }
        }

        /// <summary>
        /// VENDOR=SONY CAM=001 RQID=300 Vendor Original Command
        /// </summary>
        /// <returns></returns>
        protected bool _GetCameraIdentify()
        {
            this.CameraIdentify = this._SendVendorCgi<API.Command.ApiVendor300>(VendorCgiType.Op300, null);
            return this.CameraIdentify != null;
        }

        /// <summary>
        /// 零.カメラステータス取得
        /// </summary>
        /// <returns></returns>
        protected bool _GetCameraStatus()
        {
            // The first request after a resolution carries no parameters. Later requests pass the
            // current UnReceiveFiles through CreateParameters. The flag is set after every call,
            // successful or not. Both the Receive thread and the polling timer call this method,
            // and both overwrite CameraStatus.
            if (this.IsSendVendor301)
            {
                this.CameraStatus = this._SendVendorCgi<API.Command.ApiVendor301>(VendorCgiType.Op301, API.Command.ApiVendor301.CreateParameters(this.UnReceiveFiles));
            }
            else
            {
                this.CameraStatus = this._SendVendorCgi<API.Command.ApiVendor301>(VendorCgiType.Op301, null);
            }
            if (OnDebugOutput != null && CameraStatus != null)
            {
                OnDebugOutput.Invoke(string.Format("[{0}] Vendor301[動作Flag:{1}、基本情報取得状態:{2}、無線LAN起動管理:{3}、撮影者ID:{4}、Reserved:{5}]", CardSpec.WLSDMonitorSetting.CardDetailName, CameraStatus.ActionFlg, CameraStatus.BasicInfoActiontFlg, CameraStatus.WifiPowerManaging, CameraStatus.UserID, CameraStatus.Reserved));
            }
            this.IsSendVendor301 = true;
            return this.CameraStatus != null;
        }

        /// <summary>
        /// カメラの基本情報（機器情報、カメラ情報）の取得を行います
        /// </summary>
        /// <returns></returns>
        protected bool _GetCameraBasicInfo()
        {
            // When the last status shows basic info already generated (flag "1"), no request is
            // sent. Otherwise op 302 is sent and true is returned without inspecting the response.
            if (CameraStatus != null && CameraStatus.BasicInfoActiontFlg == "1")
            {
                return true;
            }
            //vendor.cgi?op=302コマンドを発行して基本情報生成をリクエスト（撮影成功をトリガに要求して、1要求のみおこなう）
            try
            {
                this._SendVendorCgi<API.Command.ApiVendor302>(VendorCgiType.Op302, null);
                return true;
            }
            catch
            {
                //FWが古くてOP302対応していない場合、エラーになるため、何もしない
                return false;
            }
        }

        /// <summary>
        /// カメラ情報を取得する
        /// </summary>
        public bool _GetCapacityInfo()
        {
            // A successful request gives the monitor the used percentage and total bytes. A
            // failure clears both values.
            this.CapacityInfo = this._SendVendorCgi<API.Command.ApiVendor207>(VendorCgiType.Op207, null);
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
        /// APモードの接続仕様を取得する
        /// </summary>
        public bool _GetAPConnectionStatus()
        {
            //FW最新版未満の場合 or  FW 情報がない & ESPC5 ESPC6  より　前の型番場合
            if ((!String.IsNullOrEmpty(this.BasicInfo.WLSDCustomFWVersion) && this.BasicInfo.WLSDCustomFWVersion.Trim().CompareTo(WLSD_FIRMWARE_VERSION_LATEST) == -1) ||
                (String.IsNullOrEmpty(this.BasicInfo.WLSDCustomFWVersion) && (!this.BasicInfo.EyeSpecial_Type.Equals(EYESPECIAL_TYPE_ESPC5) && !this.BasicInfo.EyeSpecial_Type.Equals(EYESPECIAL_TYPE_ESPC6))))
            {
                return true;
            }
            
            if (OnDebugOutput != null)
            {
                OnDebugOutput.Invoke(string.Format("[{0}] Vendor305開始", CardSpec.WLSDMonitorSetting.CardDetailName));
            }
            this.APConnectionStatus = this._SendVendorCgi<API.Command.ApiVendor305>(VendorCgiType.Op305, null);
            if (OnDebugOutput != null)
            {
                OnDebugOutput.Invoke(string.Format("[{0}] Vendor305終了", CardSpec.WLSDMonitorSetting.CardDetailName));
            }
            // A successful request copies mode, SSID, AP MAC address and RSSI to the monitor
            // snapshot. A failure clears them and returns false.
            if (this.APConnectionStatus != null)
            {
                moniterInfo.SetWifiInfo(this.APConnectionStatus.Mode, this.APConnectionStatus.SSID, this.APConnectionStatus.MacAddress, this.APConnectionStatus.RSSI);
                return true;
            }
            else
            {
                moniterInfo.ClearWifiInfo();
                return false;
            }
        }

        /// <summary>
        /// 零.カードのメモリへの書き込み有無を確認する
        /// </summary>
        protected EnumNANDMemoryWriteCheckResult _IsNANDMemoryWrite()
        {
            // Sends the op 102 command and maps the IsWrite flag to Written or NotWritten. A
            // non-OK status and any exception both give Unknown. Exactly one of the three result
            // events is raised unless the request throws, in which case the exception event is
            // raised instead.
            EnumNANDMemoryWriteCheckResult result = EnumNANDMemoryWriteCheckResult.Unknown;
            if (this.OnNANDMemoryCheckStart != null)
            {
                this.OnNANDMemoryCheckStart.Invoke(this);
            }
            try
            {
                using (APIDispatcher<API.Command.ApiCommand102> dispatcher = new APIDispatcher<API.Command.ApiCommand102>(this.Connection, this._Monitor, this.CardSpec))
                {
                    if (dispatcher.Request() == HttpStatusCode.OK)
                    {
                        result = dispatcher.Response.IsWrite ? EnumNANDMemoryWriteCheckResult.Written : EnumNANDMemoryWriteCheckResult.NotWritten;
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
                        this.OnNANDMemoryWritten.Invoke(this);
                    }
                }
                else if (result == EnumNANDMemoryWriteCheckResult.NotWritten)
                {
                    if (this.OnNANDMemoryNotWrite != null)
                    {
                        this.OnNANDMemoryNotWrite.Invoke(this);
                    }
                }
                else
                {
                    if (this.OnNANDMemoryUnknown != null)
                    {
                        this.OnNANDMemoryUnknown.Invoke(this);
                    }
                }
            }
            catch (Exception e)
            {
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException.Invoke(this, e);
                }
                result = EnumNANDMemoryWriteCheckResult.Unknown;
            }

            return result;
        }

        protected void _WaitingNANDMemoryWriteCheck()
        {
            // Blocks the calling thread for PollingInterval seconds; for example, 5 becomes 5000
            // ms. Handlers are told the wait length beforehand.
            int waitMilisec = this.CardSpec.WLSDMonitorSetting.PollingInterval * 1000;
            if (this.OnNANDMemoryCheckWaiting != null)
            {
                this.OnNANDMemoryCheckWaiting.Invoke(this, waitMilisec);
            }
            System.Threading.Thread.Sleep(waitMilisec);
        }

        protected string[] _RequestDebugInputParams(VendorCgiType vendorCgiType)
        {
            // Asks a subscriber for the op 304 parameters.
            string[] result = null;
            if (this.OnRequestVendorCgiDebugParams != null)
            {
                result = this.OnRequestVendorCgiDebugParams.Invoke(this, vendorCgiType);
            }
            return result;
        }

        /// <summary>
        /// Branches on ActionFlg from the most recent op 301 response, which the polling timer may
        /// have refreshed. For "2" or "3" it sends op 303, stops if the ID kind is "0", and sends
        /// op 304 only when debug parameters are supplied. For any other value it downloads the
        /// marked files. Exceptions are reported and swallowed, so Receive goes on to the wait
        /// phase.
        /// </summary>
        protected virtual void _Execute()
        {
            string[] requestDebug304Params = null;

            try
            {
                //受信処理
                var actionFlgStr = CameraStatus.ActionFlg;
                if (actionFlgStr == "2" || actionFlgStr == "3")
                {
                    var result = this._SendVendorCgi<API.Command.ApiVendor303>(VendorCgiType.Op303, null);
                    if (result.IDKind == "0")
                    {
                        this.OnSendVendorCgiCanceld?.Invoke(this, VendorCgiType.Op304, EnumVendorCGICancelStat.BadIDKind);
                        return;
                    }
                    requestDebug304Params = this._RequestDebugInputParams(VendorCgiType.Op304);//デバック用入力コマンド追加
                    if (requestDebug304Params != null)
                    {
                        this._SendVendorCgi<API.Command.ApiVendor304>(VendorCgiType.Op304, requestDebug304Params);
                    }
                    else
                    {
                        if (this.OnSendVendorCgiCanceld != null)
                        {
                            this.OnSendVendorCgiCanceld.Invoke(this, VendorCgiType.Op304, EnumVendorCGICancelStat.BadDebugInput);
                        }
                        return;
                    }
                }
                else
                {
                    this._DownloadFiles();
                }

            }
            catch (Exception e)
            {
                if (this.OnReceiverException != null)
                {
                    this.OnReceiverException.Invoke(this, e);
                }
            }
        }

        /// <summary>
        /// ファイルの問い合わせを行います。
        /// </summary>
        /// <returns></returns>
        protected int _Inquiry()
        {
            // Lists the monitoring folder and marks download targets, then returns their count.
            // API request failures trigger an immediate retry with no delay until InquiryCount
            // exceeds MaxRequestRetry. For example, with MaxRequestRetry 2 there are three
            // attempts, and the third failure aborts with ReachedMaxRetry and returns 0, since the
            // count was reset at the top.
            string path = string.Empty;

            try
            {
                this.InquiryCount = 0;
                this.DownloadTargets = 0;
                this.Files.Clear();
                if (this.CardSpec.WLSDMonitorSetting.IsAutoDownload == false)
                {
                    if (this.OnInquiryAborted != null) { this.OnInquiryAborted.Invoke(this, EnumInquiryAbortStat.InvalidAutoReceive); }
                    return 0;
                }

                while (true)
                {
                    try
                    {
                        if (this.OnInquiryStart != null) { this.OnInquiryStart.Invoke(this); }
                        path = this.CardSpec.WLSDMonitorSetting.MonitoringFolderPath;
                        // Each attempt starts from an empty list, so entries from a listing that
                        // failed partway are discarded.
                        this.Files.Clear();
                        this._InquiryRecursive(path);
                        this._MarkDownloadTarget();
                        if (this.OnInquiryComplete != null) { this.OnInquiryComplete.Invoke(this); }
                        return this.DownloadTargets;
                    }
                    catch (ExceptionWLSDApiRequestFailed e)
                    {
                        if (this.OnInquiryAPIRequestError != null) { this.OnInquiryAPIRequestError.Invoke(this, e); }
                        this.OnReceiverException?.Invoke(this, e);
                    }

                    this.InquiryCount++;
                    if (this.InquiryCount > this.CardSpec.WLSDMonitorSetting.MaxRequestRetry)
                    {
                        if (this.OnInquiryAborted != null) { this.OnInquiryAborted.Invoke(this, EnumInquiryAbortStat.ReachedMaxRetry); }
                        break;
                    }
                    else
                    {
                        if (this.OnInquiryRetry != null) { this.OnInquiryRetry.Invoke(this, this.InquiryCount); }
                    }
                }
                return this.DownloadTargets;
            }
            catch (Exception e)
            {
                if (this.OnInquiryAborted != null) { this.OnInquiryAborted.Invoke(this, EnumInquiryAbortStat.ErrorHasOccured); }
                if (this.OnReceiverException != null) { this.OnReceiverException.Invoke(this, e); }
                return 0;
            }
        }

        /// <summary>
        /// ポーリング処理を開始/終了します
        /// </summary>
        public void _Polling(bool isStart)
        {
            // Sets the flag before arming or stopping the timer, so a _PollingTask already running
            // sees the new value in its finally block and does not re-arm after a stop.
            this.IsPollingContinue = isStart;
            if (isStart)
            {
                this._PollingResume();
                if (this.OnPollingStart != null) { this.OnPollingStart.Invoke(this); }
            }
            else
            {
                this._PollingSuspend();
                if (this.OnPollingStop != null) { this.OnPollingStop.Invoke(this); }
            }
        }

        /// <summary>
        /// ポーリング処理を再開するメソッド
        /// </summary>
        public void _PollingResume()
        {
            // Arms the timer once, using a due time from the current camera state and an infinite
            // period.
            this.PollingTimer.Change(this._GetPollingInterval(), System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// ポーリング処理を一時停止するメソッド
        /// </summary>
        public void _PollingSuspend()
        {
            this.PollingTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// 次スレッド起動までの時間を返す
        /// </summary>
        /// <returns></returns>
        public int _GetPollingInterval()
        {
            // Camera type 04 uses 1000 ms and type 05 uses 3000 ms. Type 06 uses 1000 ms when
            // ActionFlg is "2" or "3" and 3000 ms otherwise. Any other type uses 1000 ms. Any
            // exception, such as reading from a null CameraIdentify or CameraStatus, falls back to
            // 1000 ms.
            int interval = 1000;
            try
            {
                switch (CameraIdentify.CameraType)
                {
                    case "04":
                        interval = 1000;
                        break;
                    case "05":
                        interval = 3000;
                        break;
                    case "06":
                        switch (this.CameraStatus.ActionFlg)
                        {
                            case "2":
                            case "3":
                                interval = 1000;
                                break;
                            default:
                                interval = 3000;
                                break;
                        }
                        break;
                    default:
                        interval = 1000;
                        break;
                }
            }
            catch
            {
                return interval = 1000;
            }
            return interval;
        }

        /// <summary>
        /// ポーリング処理
        /// </summary>
        /// <param name="state"></param>
        protected void _PollingTask(object state)
        {
            // Runs on a thread-pool thread. It stops the timer first, fetches op 301 status,
            // reports success or failure, and re-arms in finally only while IsPollingContinue is
            // true. Each re-arm recomputes the interval, so a change in ActionFlg takes effect on
            // the next poll.
            bool isSuccessPolling = false;
            this._PollingSuspend();
            try
            {
                isSuccessPolling = this._GetCameraStatus();

                if (this.OnPollingStatNotice != null)
                {
                    if (isSuccessPolling)
                    {
                        this.OnPollingStatNotice.Invoke(this, string.Format("カメラステータス取得（vendor.cgi?op=301発行）成功 [ActionFlg = {0}]", CameraStatus.ActionFlg));
                    }
                    else
                    {
                        this.OnPollingStatNotice.Invoke(this, "カメラステータス取得（vendor.cgi?op=301発行）失敗");
                    }
                }
            }
            catch (Exception e)
            {
                if (this.OnPollingException != null) { OnPollingException.Invoke(this, e); }
            }
            finally
            {
                if (this.IsPollingContinue) { this._PollingResume(); }
            }
        }

        /// <summary>
        /// command.cgi?op=100 にリクエストを送信し、応答から未受信ファイルのリストを生成する。再帰的に動作する。
        /// </summary>
        private void _InquiryRecursive(string parentFolderPath)
        {
            // Lists one folder with the op 100 command. Subfolders are descended into only when
            // IsIncludeSubFolder is set; otherwise their entries are added to Files, where
            // _MarkDownloadTarget filters them out. A non-OK response skips that folder silently.
            // Exceptions propagate to _Inquiry's retry loop.
            using (APIDispatcher<ApiCommand100> api = new APIDispatcher<ApiCommand100>(this.Connection,this._Monitor,this.CardSpec))
            {
                if (api.Request(parentFolderPath) == HttpStatusCode.OK)
                {
                    foreach (API.APIFileInfo f in api.Response.Files)
                    {
                        if (f.Attributes.IsDirectory && this.CardSpec.WLSDMonitorSetting.IsIncludeSubFolder)
                        {
                            this._InquiryRecursive(f.FullPath);
                        }
                        else
                        {
                            this.Files.Add(f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ダウンロードするべきファイルをマークする
        /// </summary>
        /// <returns></returns>
        private bool _MarkDownloadTarget()
        {
            // Sets SavePath and the target flag on each listed file and recounts DownloadTargets.
            // Only valid entries that are not volumes or folders are considered. A file becomes a
            // target only when auto download is on, its extension is in the spec and its raw
            // response row is not already in the capture list.
            try
            {
                this.DownloadTargets = 0;
                foreach (API.APIFileInfo f in this.Files)
                {
                    if (f.IsValid && f.Attributes.IsVolume == false && f.Attributes.IsDirectory == false)
                    {
                        // The base is DestinationFolderPath\MAC. A FullPath of DCIM/100X/A.JPG
                        // becomes base\DCIM\100X\A.JPG when the folder layout is kept, or
                        // base\DCIM\A.JPG otherwise. Every "DCIM" after the base is then replaced
                        // by the pass's yyyyMMdd stamp, giving for example
                        // base\<stamp>\100X\A.JPG.
                        string cardPath = string.Format(@"{0}\{1}", this.CardSpec.WLSDMonitorSetting.DestinationFolderPath, this.CardSpec.WLSDMonitorSetting.MacAddress);
                        if (this.CardSpec.WLSDMonitorSetting.IsKeepSubFolderConstruction)
                        {
                            f.SavePath = cardPath + @"\" + f.FullPath.Replace(@"/", @"\");
                        }
                        else
                        {
                            f.SavePath = cardPath + @"\DCIM\" + f.FileNm.Replace(@"/", @"\");
                        }
                        //撮影日に置換する（保存先フォルダの名前はそのまま）
                        f.SavePath = cardPath + f.SavePath.Substring(cardPath.Length).Replace(@"DCIM", this.TransferYMD);

                        f.IsMatchFormat = this.CardSpec.IsSpecifiedExtensions(f.FileNm);
                        f.IsImported = false;
                        if (CapturedImage.IsCaptured(f.ResponsRowText))
                        {
                            f.IsImported = true;
                        }
                        if (this.CardSpec.WLSDMonitorSetting.IsAutoDownload && f.IsMatchFormat && f.IsImported == false)
                        {
                            f.IsTarget = true;
                            this.DownloadTargets++;
                        }
                        else
                        {
                            f.IsTarget = false;
                        }
                    }
                    else
                    {
                        //下記設定はしない事とする
                        f.SavePath = string.Empty;
                        f.IsMatchFormat = false;
                        f.IsImported = false;
                        f.IsTarget = false;
                    }
                }
                return this.DownloadTargets > 0;
            }
            catch (Exception e)
            {
                if (this.OnReceiverException != null)
                {
                    // Reports a fixed message first and then the original exception, and returns
                    // false. _Inquiry ignores that result and returns the count reached before the
                    // failure.
                    this.OnReceiverException.Invoke(this, new Exception("ダウンロード対象ファイルの判定中にエラーがありました"));
                }
                if (this.OnReceiverException != null) { this.OnReceiverException.Invoke(this, e); }
                return false;
            }
        }

        /// <summary>
        /// ダウンロードを実行する
        /// </summary>
        private void _DownloadFiles()
        {
            // Downloads each target in list order. For every target it fetches and saves a
            // thumbnail, streams the file to a temp path, and, only when the byte count matches,
            // moves the file into place and records it in the capture list. Errors are counted per
            // file. When the count reaches MaxRequestRetry an exception ends the remaining
            // downloads, and OnDownloadComplete is then not raised.
            try
            {
                System.Net.HttpWebRequest webRequest = null;
                string thumbUrl = string.Empty, thumbSavePath = string.Empty;
                string requestUrl = string.Empty;
                bool isReceiveCompleted = false;
                int receiveError = 0;

                this.DownloadFiles = 0;
                if (this.DownloadTargets == 0)
                {
                    if (this.OnNoDownloadFiles != null) { this.OnNoDownloadFiles.Invoke(this); }
                }
                else
                {
                    if (this.OnDownloadStart != null) { this.OnDownloadStart.Invoke(this); }
                }

                foreach (API.APIFileInfo f in this.Files)
                {
                    isReceiveCompleted = false;
                    //受信中断ボタンを押した場合、強制的に中断
                    if (this.Interuption == EnumInteruptStat.Abort || this.Interuption == EnumInteruptStat.Quit)
                    {
                        if (this.OnCardReceiveAborted != null) { this.OnCardReceiveAborted.Invoke(this, EnumReceiveAbortStat.Interupted); }
                        break;
                    }
                    if (f.IsTarget)
                    {
                        if (this.OnFileRequesting != null) { this.OnFileRequesting.Invoke(this, f.FileNm); }
                        //URLの作成
                        try
                        {
                            //プロトコルhttpsの場合、monitorのCardNameプロパティ
                            if (CardSpec.WLSDMonitorSetting.Protocol == "https")
                            {
                                thumbUrl = string.Format("{0}://{1}/thumbnail.cgi?{2}", 
                                                          this.CardSpec.WLSDMonitorSetting.Protocol,
                                                          this.CardSpec.WLSDMonitorSetting.CardName,
                                                          f.FullPath);
                            }
                            else
                            {
                                thumbUrl = string.Format("{0}://{1}/thumbnail.cgi?{2}", 
                                                          this.CardSpec.WLSDMonitorSetting.Protocol,
                                                          this.CardSpec.WLSDMonitorSetting.IpAddressStr, 
                                                          f.FullPath);
                            }
                            LogWriter.WriteDebug("url = " + thumbUrl);
                            //moniter-0. サムネ表示
                            moniterInfo.status = 3;
                            // A thumbnail that cannot be decoded comes back as null and is simply
                            // not saved. Only an exception here counts as an error.
                            this.ThumbnailImage = this._GetImage(thumbUrl);
                            if (this.ThumbnailImage != null && this.OnThumbnailDownloaded != null)
                            {
                                this.OnThumbnailDownloaded.Invoke(this, thumbUrl, this.ThumbnailImage);
                            }
                        }
                        catch (Exception e)
                        {
                            if (this.OnThumbnailDownloadFailure != null) { this.OnThumbnailDownloadFailure.Invoke(this, thumbUrl); }
                            if (this.OnReceiverException != null) { this.OnReceiverException.Invoke(this, e); }
                            receiveError++;
                        }

                        //ダウンロード開始前に、現在時刻を取得しておく。
                        DateTime downloadStartTime = DateTime.Now;

                        //サムネイル保存
                        thumbSavePath = "";
                        // Thumbnails are stored under CapturedListFolder\<pass stamp>. The file
                        // name is the card file's name plus the download start time with colons
                        // removed, keeping the original extension, so repeated downloads of the
                        // same name do not collide.
                        thumbSavePath = string.Format(@"{0}\{1}\{2}"
                            , WLSDDefine.CapturedListFolder
                            , TransferYMD
                            , string.Format("{0}_{1}{2}"
                                , Path.GetFileNameWithoutExtension(f.FileNm)
                                , this._DttmToUTCString(downloadStartTime).Replace(":", String.Empty)
                                , Path.GetExtension(f.FileNm))
                            );
                        if (!Directory.Exists(Path.GetDirectoryName(thumbSavePath)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(thumbSavePath));
                        }

                        if (ThumbnailImage != null)
                            ThumbnailImage.Save(thumbSavePath);
                        // Sent before the file is read, so the monitor can show the thumbnail
                        // immediately. The progress value still reflects files saved before this
                        // one.
                        _SendProgress(Path.GetExtension(f.FileNm), thumbSavePath);
                        // ダウンロードURL部の作成

                        //プロトコルhttpsの場合、monitorのCardNameプロパティ
                        if (CardSpec.WLSDMonitorSetting.Protocol == "https")
                        {
                            requestUrl = string.Format("{0}://{1}/{2}", 
                                                        this.CardSpec.WLSDMonitorSetting.Protocol,
                                                        this.CardSpec.WLSDMonitorSetting.CardName, 
                                                        f.FullPath);
                        }
                        else
                        {
                            requestUrl = string.Format("{0}://{1}/{2}", 
                                                        this.CardSpec.WLSDMonitorSetting.Protocol,
                                                        this.CardSpec.WLSDMonitorSetting.IpAddressStr, 
                                                        f.FullPath);
                        }
                        LogWriter.WriteDebug("url = " + requestUrl);
                        webRequest = System.Net.WebRequest.Create(requestUrl) as System.Net.HttpWebRequest;
                        webRequest.Timeout = this.CardSpec.WLSDMonitorSetting.RequestTimeout;
                        // The body is written to a temp file first, so an interrupted download
                        // never appears under the destination path.
                        string tempPath = System.IO.Path.GetTempFileName();
                        try
                        {
                            using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                            using (System.IO.Stream readStrm = webResponse.GetResponseStream())
                            using (System.IO.FileStream saveStrm = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                            {
                                try
                                {
                                    byte[] buffer = new byte[1024];
                                    this.TotalSize = 0;
                                    this.ReadSize = 0;
                                    this.TargetFileSize = webResponse.ContentLength;
                                    if (this.OnResponseReadStart != null)
                                    {
                                        this.OnResponseReadStart.Invoke(this, this.TargetFileSize, tempPath);
                                    }

                                    // ContentLength divided by 1024 is compared with a threshold
                                    // in KB. For example, 3,000,000 bytes is 2929 KB; with a
                                    // threshold of 2000, TimeoutSecsHigh applies to each read. An
                                    // unknown length of -1 uses TimeoutSecsLow.
                                    if ((this.TargetFileSize / 1024) > this.CardSpec.WLSDMonitorSetting.TimeoutFileSizeThreshold)
                                    {
                                        readStrm.ReadTimeout = this.CardSpec.WLSDMonitorSetting.TimeoutSecsHigh * 1000;
                                    }
                                    else
                                    {
                                        readStrm.ReadTimeout = this.CardSpec.WLSDMonitorSetting.TimeoutSecsLow * 1000;
                                    }
                                    //ダウンロード処理
                                    while (true)
                                    {
                                        // Reads 1 KB at a time until a zero-length read. The
                                        // progress event fires after every read, including the
                                        // final one. DoEvents lets pending Windows Forms messages
                                        // run between chunks.
                                        this.ReadSize = readStrm.Read(buffer, 0, buffer.Length);
                                        this.TotalSize += this.ReadSize;
                                        if (this.OnResponseReading != null)
                                        {
                                            this.OnResponseReading.Invoke(this, this.TargetFileSize, this.TotalSize);
                                        }
                                        if (this.ReadSize == 0) { break; }
                                        saveStrm.Write(buffer, 0, (int)this.ReadSize);
                                        System.Windows.Forms.Application.DoEvents();
                                    }
                                    saveStrm.Flush();
                                    // Counts every read that reaches end of stream, whether or not
                                    // the size matches.
                                    this.DownloadFiles++;
                                    // Completion requires the byte total to equal ContentLength
                                    // exactly. A short stream, or an unknown length of -1, leaves
                                    // the file incomplete, and the temp file and thumbnail are
                                    // then deleted.
                                    if (this.TotalSize == this.TargetFileSize) { isReceiveCompleted = true; }
                                    if (this.OnResponseReadComplete != null)
                                    {
                                        this.OnResponseReadComplete.Invoke(this, this.TotalSize);
                                    }
                                    if (this.OnFileRequested != null) { this.OnFileRequested.Invoke(this, tempPath); }
                                }
                                catch (Exception e)
                                {
                                    if (this.OnDataTransferFailure != null) { this.OnDataTransferFailure.Invoke(this); }
                                    if (this.OnReceiverException != null) { this.OnReceiverException.Invoke(this, e); }
                                }
                                finally
                                {
                                    if (saveStrm != null) { saveStrm.Close(); }
                                    if (readStrm != null) { readStrm.Close(); }
                                    if (webResponse != null) { webResponse.Close(); }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            if (this.OnFileRequestFailure != null) { this.OnFileRequestFailure.Invoke(this, requestUrl); }
                            if (this.OnReceiverException != null) { this.OnReceiverException.Invoke(this, e); }
                            receiveError++;
                        }

                        try
                        {
                            if (isReceiveCompleted)
                            {
                                // The card's creation time is stamped on the file before the move.
                                File.SetCreationTime(tempPath, f.CreateDttm);
                                File.SetLastAccessTime(tempPath, f.CreateDttm);

                                string savePath = FileUtility.NumberingDupFileName(f.SavePath);
                                if (!Directory.Exists(Path.GetDirectoryName(savePath)))
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(savePath));
                                }
                                // The hash is taken before the move, while the temp path still
                                // exists. It is then recorded with the raw response row and the
                                // download start time, which is the key IsCaptured checks on the
                                // next inquiry.
                                string Hash = CapturedImage.CreateHash(tempPath);
                                File.Move(tempPath, savePath);

                                //ダウンロード開始の時刻を反映させる。
                                CapturedImage.AddCapturedFile(f.ResponsRowText, savePath, downloadStartTime, Hash);
                                // The list is saved after every file, so the file on disk already
                                // contains this download before the next one starts. A save that
                                // keeps failing ends the process.
                                this._SaveCaptureList(this.CapturedListPath, this.CapturedCopyPath);

                                if (CapturedImage.ListItem.Count != 0)
                                {
                                    moniterInfo.createDttm = CapturedImage.ListItem[CapturedImage.ListItem.Count - 1].CapturedDttm;
                                }
                                if (this.OnDownloadSaveComplete != null)
                                {
                                    this.OnDownloadSaveComplete.Invoke(this, savePath);
                                }
                                // Counts down only for saved files. A nonzero value after the loop
                                // keeps the write-wait loop starting new rounds until the
                                // deadline.
                                this.UnReceiveFiles--;
                                _SendProgress(Path.GetExtension(savePath), thumbSavePath);
                            }
                            else
                            {
                                if (File.Exists(tempPath))
                                {
                                    File.Delete(tempPath);
                                }
                                //受信が完了できていなかったため、サムネイルを削除する
                                if (thumbSavePath != string.Empty)
                                {
                                    if (File.Exists(thumbSavePath))
                                    {
                                        File.Delete(thumbSavePath);
                                    }
                                }

                                if (this.OnIncompleteFileRecover != null) { this.OnIncompleteFileRecover.Invoke(this, tempPath); }
                            }
                        }
                        catch (FileLoadException ex)
                        {
                            // A FileLoadException goes to the outer catch and ends the remaining
                            // downloads. Any other failure here deletes the temp copy and moves on
                            // to the next file.
                            throw ex;
                            
                        }
                        catch (Exception e)
                        {
                            // The downloaded copy that could not be saved is not left in the temp folder.
                            if (File.Exists(tempPath)) { File.Delete(tempPath); }
                            if (this.OnReceiverException != null) { this.OnReceiverException.Invoke(this, e); }
                        }
                        
                        // Compares this file's error count, which is at most 2 (thumbnail and
                        // body), with MaxRequestRetry. For example, with MaxRequestRetry 2,
                        // failing both ends the whole download. The count is reset before the next
                        // file.
                        if (this.CardSpec.WLSDMonitorSetting.MaxRequestRetry <= receiveError)
                        {
                            throw new Exception("ファイルダウンロードリクエストに応答がないため処理を中断します");
                        }
                        receiveError = 0;
                    }
                }
                if (this.OnDownloadComplete != null)
                {
                    this.OnDownloadComplete.Invoke(this);
                }
            }
            catch (Exception e)
            {
                if (this.OnReceiverException != null) { this.OnReceiverException.Invoke(this, e); }
            }
        }

        /// <summary>
        /// 指定されたURLから画像を取得します。
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <returns></returns>
        private Bitmap _GetImage(string requestUrl)
        {
            try
            {
                // Fetches a thumbnail with the request timeout and returns null on any failure.
                // The decoded bitmap is copied because a Bitmap read from a stream needs that
                // stream for its whole lifetime, and this stream is closed on return.
                System.Net.HttpWebRequest webRequest = System.Net.WebRequest.Create(requestUrl) as System.Net.HttpWebRequest;
                webRequest.Timeout = this.CardSpec.WLSDMonitorSetting.RequestTimeout;
                using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                using (System.IO.Stream readStrm = webResponse.GetResponseStream())
                {
                    try
                    {
                        using (Bitmap src = new Bitmap(readStrm))
                        {
                            return new Bitmap(src);
                        }
                    }
                    catch
                    {
                        return null;
                    }
                    finally
                    {
                        if (readStrm != null) { readStrm.Close(); }
                        if (webResponse != null) { webResponse.Close(); }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// 撮影済みリストを二重チェックの基準ファイルとして保存する。
        /// </summary>
        /// <param name="path">撮影済みリストの保存先</param>
        private void _SaveCaptureList(string path, string copyPath)
        {
            // Saves the list and verifies it against the backup path through checkCaptureList,
            // refreshing the backup only after a check passes. It tries up to 10 times, sleeping 3
            // seconds before each retry, which is 27 seconds of waiting in total. After the last
            // failure it shows an error box, quits, stops polling, disconnects the card and exits
            // the process with code 0.
            int limit = 10;
            for (int count = 0; count < limit; count++)
            {
                if (count > 0)
                {
                    System.Threading.Thread.Sleep(3000);
                }
                CapturedImage.Save(path);

                if (CapturedImage.checkCaptureList(path, copyPath))
                {
                    CapturedImage.createBackup(path, copyPath);
                    return;
                }
            }

            System.Windows.Forms.MessageBox.Show("重複チェックファイルの書込に失敗しました。アプリケーションを終了します。", "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

            this.Interuption = EnumInteruptStat.Quit;
            this._Polling(false);
            this._CardDisconnect();
            System.Environment.Exit(0);
        }

        /// <summary>
        /// 日時をファイル名用の文字列に変換する
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private string _DttmToUTCString(DateTime dt)
        {
            // Joins the UTC time in sortable "s" form, a dot, six fraction digits and the local
            // offset. For example, a local time of 14:30:15.123456 at +09:00 gives
            // 05:30:15.123456+09:00 after the date part, with the caller removing the colons. The
            // offset shown is the local one, even though the time part is UTC.
            return string.Format("{0}.{1}{2}", dt.ToUniversalTime().ToString("s"), dt.ToString("ffffff"), dt.ToString("zzz"));
        }

        /// <summary>
        /// 進捗状況、及びファイル本体情報の送信
        /// </summary>
        /// <param name="ext"></param>
        /// <param name="thumbSavePath"></param>
        void _SendProgress(string ext, string thumbSavePath)
        {
            // Percent of this pass's targets already saved, rounded up. For example, with 4
            // targets and 1 left it is ceil(3/4*100) = 75. It is sent to the monitor only when a
            // channel exists.
            int progressVal = (int)Math.Ceiling((float)(this.MaxUnReceiveFiles - this.UnReceiveFiles) / (float)this.MaxUnReceiveFiles * 100);

            if(_Monitor != null)
                SendMoniter_Progress(progressVal, thumbSavePath, ext);
        }

        /// <summary>
        /// 1週間前のログ、撮影記録を削除する
        /// </summary>
        private void _DeleteOld()
        {
            string dir = "";

            LogWriter.DeleteOld(dir);
            CapturedImage.DeleteOld(dir);
        }

        /// <summary>
        /// These handlers forward events from the static CapturedImage list to this receiver's
        /// events, adding the receiver as sender. Because the list is shared, an event raised while
        /// another receiver works on it is forwarded here as well.
        /// </summary>
        private void CapturedImage_OnLoadFile(string filePath, int listCount)
        {
            if (this.OnCaptureListFileLoad != null)
            {
                this.OnCaptureListFileLoad.Invoke(this, filePath, listCount);
            }
        }

        private void CapturedImage_OnSaveFile(string filePath, int listCount)
        {
            if (this.OnCaptureListFileSave != null)
            {
                this.OnCaptureListFileSave.Invoke(this, filePath, listCount);
            }
        }

        /// <summary>
        /// The key-find event from the list is exposed as OnAlreadyCaptured.
        /// </summary>
        private void CapturedImage_OnCaptureKeyFind(string key)
        {
            if (this.OnAlreadyCaptured != null)
            {
                this.OnAlreadyCaptured.Invoke(this, key);
            }
        }

        private void CapturedImage_OnCaptureKeyAdded(string key)
        {
            if (this.OnCaptureKeyAdded != null)
            {
                this.OnCaptureKeyAdded.Invoke(this, key);
            }
        }

        private void CapturedImage_OnCaptureKeyAlreadyExist(string key)
        {
            if (this.OnCaptureKeyAlreadyExist != null)
            {
                this.OnCaptureKeyAlreadyExist.Invoke(this, key);
            }
        }

        private void CapturedImage_OnCaptureKeyFull(string key, int maxCount)
        {
            if (this.OnCaptureKeyFull != null)
            {
                this.OnCaptureKeyFull.Invoke(this, key, maxCount);
            }
        }
        #endregion

        #region Process Monitor

        /// <summary>
        /// 受信状況の送信
        /// </summary>
        /// <returns></returns>
        public void SendMoniter()
        {
            // Checks every second and sends a status only when connectFlg is true, clearing it
            // first. The flag is set true again only when a reply other than "exit" arrives. While
            // a send is unanswered, or after one fails, this loop sends nothing more. Status sends
            // made directly by Receive still go out.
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
        /// 受信状況の送信
        /// </summary>
        private async void SendMoniter_StatusOrder()
        {
            try
            {
                // Every key is overwritten from the snapshot before sending; the status number is
                // stored under the CAMERATYPE key.
                ReceivingInfo[RECEIVING_INFO_KEY.CAMERATYPE] = moniterInfo.status;
                ReceivingInfo[RECEIVING_INFO_KEY.MACADDRESS] = moniterInfo.macAdress_card;
                ReceivingInfo[RECEIVING_INFO_KEY.IPADDRESS] = moniterInfo.ipAddress;
                ReceivingInfo[RECEIVING_INFO_KEY.USEDPERCENT] = moniterInfo.usedPercent;
                ReceivingInfo[RECEIVING_INFO_KEY.TOTALSIZE] = moniterInfo.totalBytes;
                ReceivingInfo[RECEIVING_INFO_KEY.CREATEDATETIME] = moniterInfo.createDttm;
                ReceivingInfo[RECEIVING_INFO_KEY.WIFI_MODE] = moniterInfo.mode;
                ReceivingInfo[RECEIVING_INFO_KEY.WIFI_SSID] = moniterInfo.ssid;
                ReceivingInfo[RECEIVING_INFO_KEY.WIFI_MACADDR] = moniterInfo.macAddress_ap;
                ReceivingInfo[RECEIVING_INFO_KEY.WIFI_RSSI] = moniterInfo.rssi;

                // The caller does not wait, since the method is async void and Receive continues
                // at once. A reply of "exit" calls Quit, which ends the Receive loop at its next
                // check. Failures, including ones after the await, are caught below and reported
                // only as debug output.
                if((await this._Monitor.StatusToMonitor(ReceivingInfo)).Equals("exit"))
                {
                    Quit();
                }
                else
                {
                    //通信エラー重複通知
                    this.connectFlg = true;
                }

            }

            catch
            {
                this.OnDebugOutput?.Invoke("受信状況の送信失敗");
            }
        }

        /// <summary>
        /// 進捗状況と対象ファイル情報の送信
        /// </summary>
        /// <param name="progressVal"></param>
        /// <param name="thumbSavePath"></param>
        /// <param name="ext"></param>
        private async void SendMoniter_Progress(int progressVal, string thumbSavePath, string ext)
        {
            // Fire-and-forget: _SendProgress returns before the monitor answers.
            await this._Monitor.ProgressToMonitor(progressVal, thumbSavePath, ext);
        }

        /// <summary>
        /// 受信状況終了の送信
        /// </summary>
        private async void SendMoniter_ExitReceiver()
        {
            // Sent from Receive's finally block without waiting, so OnReceiverExit can be raised
            // before the monitor has handled this message.
            await this._Monitor.ExitReceiver();
        }

        #endregion
    }
}
