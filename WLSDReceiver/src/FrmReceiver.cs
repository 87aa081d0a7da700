/*
 * Runs a hidden window that hosts one background receiver for a WLSD card and turns the receiver's
 * events into log lines. The constructor starts a 2-second timer that keeps firing until Init has
 * stored a card spec. The first tick after that stops the timer, builds a CardReceiver, ends the
 * process if the receiver reports Error, subscribes the receiver's events to the handlers here,
 * and runs Receive on a pool task. Nearly every handler formats a line prefixed with the card's
 * detail name and passes it to LogWriter. The thumbnail handler also forwards the bitmap to the
 * service host over a named-pipe duplex channel, and the exit and shutdown events close the form
 * through BeginInvoke. Text commands from the service controller (quit, abort, suspend, resume)
 * are mapped onto receiver calls.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.ServiceModel;
using WLSDManagerLib;
using WLSDManagerLib.WLSDCard;
using WLSDManagerLib.Equipment.Log;
using WLSDManagerLib.WLSDCard.API;
using WLSDManagerLib.WLSDCard.API.Command;
using WLSDReceiver.Model.Service;
using WLSDManagerLib.ServiceInterface;

namespace WLSDReceiver
{
    public partial class FrmReceiver : Form
    {
        protected string _LastMessage = string.Empty;
        
        /// <summary>
        /// Duplex channel to the service controller, assigned only by _RegistReceiver. It stays
        /// null until then, which is why the thumbnail handler checks it before calling
        /// RenewThumbnail.
        /// </summary>
        protected IWLSDServiceHost _ServiceHost;
        
        /// <summary>
        /// Null from construction until Init runs. The starter timer polls this field, so a
        /// non-null value is what lets reception begin.
        /// </summary>
        protected WLSDCardSpec          _WLSDCardSpec;
        protected WLSDCardSettings      _WLSDCardSettings;
        /// <summary>
        /// Status object handed to the service host by _NoticeReceiver. It is created in the
        /// constructor so a report never sends a null instance.
        /// </summary>
        protected WLSDReceiveStatus     _ReceiveStat;
        
        protected bool _IsEscape;
        protected bool _IsSuspend;
        
        /// <summary>
        /// Created on the first timer tick after a spec is present. The service callbacks call
        /// methods on it directly, so a command that arrives before that tick would dereference
        /// null.
        /// </summary>
        protected CardReceiver _Receiver;
        /// <summary>
        /// Repeating trigger that waits for Init. It is stopped inside _ReceiveStart once a spec is
        /// available.
        /// </summary>
        protected System.Timers.Timer _ReceiveStarter;


        public FrmReceiver()
        {
            // Builds txtLog and applies the designer settings: the form starts minimized, has no
            // icon and has no taskbar entry.
            InitializeComponent();

            //-------------------------------
            // 受信処理の初期化（まだ開始しない）
            //-------------------------------
            _WLSDCardSpec        = null;
            _WLSDCardSettings    = null;

            // Created empty here, then reported as-is by _NoticeReceiver whenever that method is
            // called.
            _ReceiveStat = new WLSDReceiveStatus();
            
            //-------------------------------
            // 受信処理の起動トリガー
            //-------------------------------
            _ReceiveStarter         = new System.Timers.Timer(2000);    //2秒間
            // System.Timers.Timer raises Elapsed on a thread-pool thread rather than the UI
            // thread, so _ReceiveStart and everything it starts run off the form's thread.
            _ReceiveStarter.Elapsed += new System.Timers.ElapsedEventHandler(_ReceiveStart);
            // AutoReset is left at its default of true, so the tick repeats every 2000 ms until
            // _ReceiveStart sees a spec and calls Stop. Reception therefore begins up to about 2
            // seconds after Init.
            _ReceiveStarter.Start();
        }


        /// <summary>
        /// ウィンドウの初期化
        /// </summary>
        public bool Init(WLSDCardSpec spec, WLSDCardSettings settings)
        {
            // Stores the spec and settings only; no connection is attempted here. The next timer
            // tick picks them up and creates the receiver.
            try
            {
                _WLSDCardSpec = spec;
                _WLSDCardSettings = settings;
                // Two plain field assignments follow the try, so the caller receives true once
                // both values are stored.
                return true;
            }
            catch
            {
                return false;
            }

        }

        #region ●受信スレッド制御系

         /// <summary>
         /// Timer callback. A tick that finds no spec does nothing and simply waits for the next
         /// interval.
         /// </summary>
         private void _ReceiveStart(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A null spec means Init has not run yet, so this tick leaves the timer running and
            // the next tick checks again.
            if (_WLSDCardSpec != null)
            {
                // The timer is stopped before the receiver is built so that later ticks do not
                // construct a second CardReceiver for the same card.
                _ReceiveStarter.Stop();

                // Settings are passed exactly as Init stored them. The receiver's state is
                // inspected immediately after construction.
                _Receiver = new CardReceiver(_WLSDCardSpec, _WLSDCardSettings);

                //Senderとしてカードの情報が取得できない場合受信処理へ移動しない
                if (_Receiver.ReceivingStat == CardReceiver.EnumReceivingStat.Error)
                {
                    // Environment.Exit ends the whole process with exit code 0 at once, without
                    // closing the form through the normal path. The return on the next line is
                    // never reached.
                    Environment.Exit(0);
                    return;
                }

                //-----------------------
                // イベント登録
                //-----------------------
                //受信スレッドの終了通知
                _Receiver.OnReceiverExit += new CardReceiver.EvtReceiverExit(_Receiver_OnReveiverExit);
                //受信処理の待機開始（DNS名前解決の待機）
                _Receiver.OnDownloadWaiting += new CardReceiver.EvtDownloadWaiting(_Receiver_OnDownloadWaiting);
                //受信処理でエラーがあった場合（レイヤ通信のエラーは別イベントへ）
                _Receiver.OnReceiverException += new CardReceiver.EvtReceiverException(_Receiver_OnReceiverException);
                //接続
                _Receiver.OnDNSResolutionCompleted += new CardReceiver.EvtDNSResolutionCompleted(_Receiver_OnDNSResolutionCompleted);
                // Connection-phase events. Each handler writes one log line keyed by
                // CardSpec.WLSDMonitorSetting.CardDetailName.
                _Receiver.OnTryConnecting += new CardReceiver.EvtTryConnecting(_Receiver_OnTryConnecting);
                _Receiver.OnConnectionEstablished += new CardReceiver.EvtConnectionEstablished(_Receiver_OnConnectionEstablished);
                _Receiver.OnConnectionStatChanged += new CardReceiver.EvtConnectionStatChanged(_Receiver_OnConnectionStatChanged);
                //受信処理
                _Receiver.OnCardReceiveStart += new CardReceiver.EvtCardReceiveStart(_Receiver_OnCardReceiveStart);
                // Receive start, complete and abort. The abort handler maps its status enum to a
                // reason text before logging.
                _Receiver.OnCardReceiveComplete += new CardReceiver.EvtCardReceiveComplete(_Receiver_OnCardReceiveComplete);
                _Receiver.OnCardReceiveAborted += new CardReceiver.EvtCardReceiveAborted(_Receiver_OnCardReceiveAborted);
                //未転送ファイルリスト照会
                _Receiver.OnInquiryStart += new CardReceiver.EvtInquiryStart(_Receiver_OnInquiryStart);
                // Inquiry events cover retries, API request errors, aborts and completion of the
                // file-list query.
                _Receiver.OnInquiryRetry += new CardReceiver.EvtInquiryRetry(_Receiver_OnInquiryRetry);
                _Receiver.OnInquiryAPIRequestError += new CardReceiver.EvtInquiryAPIRequestError(_Receiver_OnInquiryAPIRequestError);
                _Receiver.OnInquiryAborted += new CardReceiver.EvtInquiryAborted(_Receiver_OnInquiryAborted);
                _Receiver.OnInquiryComplete += new CardReceiver.EvtInquiryComplete(_Receiver_OnInquiryComplete);

                //ファイル転送
                _Receiver.OnNoDownloadFiles += new CardReceiver.EvtNoDownloadFiles(_Receiver_OnNoDownloadFiles);
                // File-transfer events, from the overall download start through per-file requests,
                // saving, recovery and response reading.
                _Receiver.OnDownloadStart += new CardReceiver.EvtDownloadStart(_Receiver_OnDownloadStart);
                _Receiver.OnDownloadComplete += new CardReceiver.EvtDownloadComplete(_Receiver_OnDownloadComplete);
                _Receiver.OnFileRequesting += new CardReceiver.EvtFileRequesting(_Receiver_OnFileRequesting);
                _Receiver.OnFileRequested += new CardReceiver.EvtFileRequested(_Receiver_OnFileRequested);
                _Receiver.OnFileRequestFailure += new CardReceiver.EvtFileRequestFailure(_Receiver_OnFileRequestFailure);
                _Receiver.OnDataTransferFailure += new CardReceiver.EvtDataTransferFailure(_Receiver_OnDataTransferFailure);
                _Receiver.OnDownloadSaveComplete += new CardReceiver.EvtDownloadSaveComplete(_Receiver_OnDownloadSaveComplete);
                _Receiver.OnIncompleteFileRecover += new CardReceiver.EvtIncompleteFileRecover(_Receiver_OnIncompleteFileRecover);
                _Receiver.OnResponseReadStart += new CardReceiver.EvtResponseReadStart(_Receiver_OnResponseReadStart);
                _Receiver.OnResponseReading += new CardReceiver.EvtResponseReading(_Receiver_OnResponseReading);
                _Receiver.OnResponseReadComplete += new CardReceiver.EvtResponseReadComplete(_Receiver_OnResponseReadComplete);

                //サムネイル画像
                _Receiver.OnThumbnailDownloaded += new CardReceiver.EvtThumbnailDownloaded(_Receiver_OnThumbnailDownloaded);
                // A failed thumbnail download only logs the URL; nothing is forwarded to the
                // service host in that case.
                _Receiver.OnThumbnailDownloadFailure += new CardReceiver.EvtThumbnailDownloadFailure(_Receiver_OnThumbnailDownloadFailure);

                //受信処理の終了待機
                _Receiver.OnWaitingTimerStart += new CardReceiver.EvtWaitingTimerStart(_Receiver_OnWaitingTimerStart);
                _Receiver.OnWaitingTimerRefresh += new CardReceiver.EvtWaitingTimerRefresh(_Receiver_OnWaitingTimerRefresh);

                //NANDメモリ書込みチェック
                _Receiver.OnNANDMemoryCheckStart += new CardReceiver.EvtNANDMemoryCheckStart(_Receiver_OnNANDMemoryCheckStart);
                // The NAND write-check outcomes (written, not written, unknown) each go to their
                // own handler with a different log call.
                _Receiver.OnNANDMemoryWritten += new CardReceiver.EvtNANDMemoryWritten(_Receiver_OnNANDMemoryWritten);
                _Receiver.OnNANDMemoryNotWrite += new CardReceiver.EvtNANDMemoryNotWrite(_Receiver_OnNANDMemoryNotWrite);
                _Receiver.OnNANDMemoryUnknown += new CardReceiver.EvtNANDMemoryUnknown(_Receiver_OnNANDMemoryUnknown);
                _Receiver.OnNANDMemoryCheckComplete += new CardReceiver.EvtNANDMemoryCheckComplete(_Receiver_OnNANDMemoryCheckComplete);
                _Receiver.OnNANDMemoryCheckWaiting += new CardReceiver.EvtNANDMemoryCheckWaiting(_Receiver_OnNANDMemoryCheckWaiting);

                //LAN切断
                _Receiver.OnDisconnectLANResult += new CardReceiver.EvtDisconnectLANResult(_Receiver_OnDisconnectLANResult);

                //CGIプロトコル送信
                _Receiver.OnSendVendorCgiComplete += new CardReceiver.EvtSendVendorCgiComplete(_Receiver_OnSendVendorCgiComplete);
                // Vendor CGI events. _GetVendorCgiTaskName supplies the readable task name used in
                // the complete and failure logs.
                _Receiver.OnSendVendorCgiFailure += new CardReceiver.EvtSendVendorCgiFailure(_Receiver_OnSendVendorCgiFailure);
                _Receiver.OnSendVendorCgiCanceld += new CardReceiver.EvtSendVendorCgiCanceld(_Receiver_OnSendVendorCgiCanceld);
                // This event expects a string array back from its handler, unlike the void events
                // around it.
                _Receiver.OnRequestVendorCgiDebugParams += new CardReceiver.EvtRequestVendorCgiDebugParams(_Receiver_OnRequestVendorCgiDebugParams);

                //ファイル取込記録系
                _Receiver.OnCaptureListFileLoad += new CardReceiver.EvtCaptureListFileLoad(_Receiver_OnCaptureListFileLoad);
                // Capture-list events report loads, saves, duplicate keys and evictions when the
                // list is full.
                _Receiver.OnCaptureListFileSave += new CardReceiver.EvtCaptureListFileSave(_Receiver_OnCaptureListFileSave);

                _Receiver.OnAlreadyCaptured += new CardReceiver.EvtAlreadyCaptured(_Receiver_OnAlreadyCaptured);
                _Receiver.OnCaptureKeyAdded += new CardReceiver.EvtCaptureKeyAdded(_Receiver_OnCaptureKeyAdded);
                _Receiver.OnCaptureKeyAlreadyExist += new CardReceiver.EvtCaptureKeyAlreadyExist(_Receiver_OnCaptureKeyAlreadyExist);
                _Receiver.OnCaptureKeyFull += new CardReceiver.EvtCaptureKeyFull(_Receiver_OnCaptureKeyFull);

                //ポーリング停止中のエラー
                _Receiver.OnPollingStart += new CardReceiver.EvtPollingStart(_Receiver_OnPollingStart);
                // Polling lifecycle events: start, status notices, stop and exceptions.
                _Receiver.OnPollingStatNotice += new CardReceiver.EvtPollingStatNotice(_Receiver_OnPollingStatNotice);
                _Receiver.OnPollingStop += new CardReceiver.EvtPollingStop(_Receiver_OnPollingStop);
                _Receiver.OnPollingException += new CardReceiver.EvtPollingException(_Receiver_OnPollingException);

                //受信モジュールの監視結果
                _Receiver.OnReceiverShutdown += new CardReceiver.EvtReceiverShutdown(_Receiver_OnReceiverShutdown);


                //-----------------------
                // デバッグ出力
                //-----------------------
                //受信モジュールのデバッグ
                _Receiver.OnDebugOutput += new CardReceiver.EvtDebugOutput(_Receiver_OnDebugOutput);


                //データ受信処理をバックグラウンドで開始
                Task.Run(
                    () =>
                    {
                        // Receive runs on a pool task, so this timer callback returns at once. The
                        // lambda reads WaitTimeUntilDisconnect from _WLSDCardSpec when the task
                        // actually starts. The event subscriptions above come first so that events
                        // raised early in Receive already have handlers.
                        _Receiver.Receive(_WLSDCardSpec.WLSDMonitorSetting.WaitTimeUntilDisconnect);
                    }
                );
            }
        }

       

        #endregion

        #region ●WLSD受信モジュール制御系


        /// <summary>
        /// 受信モジュールをサービスコントローラに通知
        /// </summary>
        private bool _RegistReceiver()
        {
            // Any exception while building the channel or calling Regist is swallowed, and the
            // method returns false.
            try
            {
                // Callback object for the duplex contract. Its OnOperationCall event is routed to
                // callback_OnOperationCall, so commands from the controller reach the receiver
                // through it.
                var handler = new WLSDServiceClient();
                handler.OnOperationCall += new WLSDServiceClient.EvtOperationCall(
                    callback_OnOperationCall
                );

                // The handler is given to the factory as the callback instance, which is what lets
                // the service call back into this process.
                var factory = new DuplexChannelFactory<IWLSDServiceHost>(handler);
                
                factory.Endpoint.Binding = new NetNamedPipeBinding();
                factory.Endpoint.Contract.ContractType = typeof(IWLSDServiceHost);
                // Local named-pipe endpoint. The service host must be listening on this same
                // address for CreateChannel and Regist to succeed.
                factory.Endpoint.Address = new EndpointAddress("net.pipe://localhost/WLSDService");
                _ServiceHost = factory.CreateChannel();

                if (_ServiceHost != null)
                {
                    // Registration sends the current spec. If Init has not run yet, the value sent
                    // is null.
                    _ServiceHost.Regist(_WLSDCardSpec);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// VendorCgiのタイプに応じて実行している処理の名称を返す
        /// （タスクトレイアイコン表示用）
        /// </summary>
        private string _GetVendorCgiTaskName(WLSDManagerLib.WLSDCard.API.VendorCgiType cgiType)
        {
            // Maps the supported Vendor.cgi operations to Japanese labels used in log lines.
            switch (cgiType)
            {
                case WLSDManagerLib.WLSDCard.API.VendorCgiType.Op102:
                    return "カメラ基本情報の取得（Vendor.cgi?op=102）";

                case WLSDManagerLib.WLSDCard.API.VendorCgiType.Op207:
                    return "カード空き容量情報の取得（Vendor.cgi?op=207）";

                case WLSDManagerLib.WLSDCard.API.VendorCgiType.Op300:
                    return "カメラ識別情報の取得（Vendor.cgi?op=300）";

                case WLSDManagerLib.WLSDCard.API.VendorCgiType.Op301:
                    return "カメラステータス情報の取得（Vendor.cgi?op=301）";

                case WLSDManagerLib.WLSDCard.API.VendorCgiType.Op302:
                    return "カメラ基本情報の送信（Vendor.cgi?op=302）";

                case WLSDManagerLib.WLSDCard.API.VendorCgiType.Op303:
                    return "カメラ照会情報の要求（Vendor.cgi?op=303）";

                case WLSDManagerLib.WLSDCard.API.VendorCgiType.Op304:
                    return "カメラ照会情報への回答送信（Vendor.cgi?op=304）";

                case WLSDManagerLib.WLSDCard.API.VendorCgiType.Op305:
                    return "無線AP接続状況の取得（Vendor.cgi?op=305）";

                default:
                    // Unlisted types produce an empty label, so the log line reads just "[card]
                    // に成功しました。" with no task name.
                    return string.Empty;
            }
        }

        /// <summary>
        /// サービスコントローラからウィンドウ操作を受け取る
        /// </summary>
        private void callback_OnOperationCall(string commandText)
        {
            // Upper-casing makes the match case-insensitive, so "quit", "Quit" and "QUIT" all
            // reach the QUIT case. A null commandText would throw here before the switch is
            // reached.
            string cmdUpperString = commandText.ToUpper();

            switch (cmdUpperString)
            {
                // Each case forwards to the receiver created in _ReceiveStart. The receiver must
                // already exist when a command arrives.
                case "QUIT":
                    _Receiver.Quit();
                    break;

                case "ABORT":
                    _Receiver.Abort();
                    break;

                case "SUSPEND":
                    _Receiver.Suspend();
                    break;
                    
                case "RESUME":
                    _Receiver.Resume();
                    break;
                    
                // Unrecognised commands are ignored without logging anything.
                default:
                    break;
            }

        }

        /// <summary>
        /// 受信対象のカードの設定
        /// </summary>
        private void callback_OnRenewSettings(WLSDCardSpec spec)
        {
            // The form's own copy is replaced first, so later thumbnail reports sent through
            // RenewThumbnail use the new spec.
            _WLSDCardSpec = spec;
            // Passes the same spec to the live receiver so it adopts the new card settings.
            _Receiver.ResetCardSpec(spec);
        }

        private void _NoticeReceiver()
        {
            try
            {
                // Any failure is swallowed, including a NullReferenceException when _ServiceHost
                // has not been set by _RegistReceiver.
                _ServiceHost.Report(_ReceiveStat);
            }
            catch (Exception)
            { }
        }

        private void FrmReceiver_Shown(object sender, EventArgs e)
        {
            // Hides the window as soon as it appears. The form then only provides the message loop
            // and the Close target used by the exit handlers.
            this.Visible = false;
        }

        #endregion

        #region ●WLSDCardReceiverイベント系＿基本イベント
        private void _Receiver_OnReveiverExit()
        {
            // Close is queued onto the UI thread with BeginInvoke because this event can be raised
            // from the background task running Receive. The handler returns without waiting for
            // the close to finish.
            BeginInvoke(new MethodInvoker(Close));
        }

        private void _Receiver_OnDownloadWaiting(CardReceiver receiver, int waitMilisec)
        {
            // The milliseconds are integer-divided to whole seconds. For example, 2500 ms logs as
            // 2 and 999 ms logs as 0.
            LogWriter.WriteDebug(string.Format("[{0}] 受信処理を待機中...（{1}秒）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, waitMilisec / 1000));
        }

        private void _Receiver_OnDNSResolutionCompleted(CardReceiver receiver, string message)
        {
            if (!receiver.CardSpec.WLSDMonitorSetting.IsUseFixedIPAddress)
            {
                LogWriter.Write(string.Format("[{0}] DNS名前解決に成功しました。（{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, message));
            }
            else
            {
                LogWriter.Write(string.Format("[{0}] DNS名前解決に成功しました。（{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, message));
            }

        }

        private void _Receiver_OnTryConnecting(CardReceiver receiver)
        {
            LogWriter.Write(string.Format("[{0}] 接続確認中...", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnConnectionEstablished(CardReceiver receiver)
        {
            LogWriter.WriteDebug(string.Format("[{0}] WLSDカードへの接続が確立されました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnConnectionStatChanged(CardReceiver receiver, string message)
        {
            // The message text from the receiver is logged unchanged after the card-name prefix.
            LogWriter.WriteDebug(string.Format("[{0}] {1}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, message));
        }
        #endregion

        #region ●WLSDCardRecevier _Receiver_イベント系＿受信処理イベント
        private void _Receiver_OnCardReceiveStart(CardReceiver receiver)
        {
            LogWriter.Write(string.Format("[{0}] 受信処理を開始します。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnCardReceiveComplete(CardReceiver receiver)
        {
            LogWriter.Write(string.Format("[{0}] 受信処理が完了しました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnCardReceiveAborted(CardReceiver receiver, CardReceiver.EnumReceiveAbortStat status)
        {
            string msg = string.Empty;

            // Statuses other than the three listed leave msg empty, so the first log line is just
            // "[card] ". The generic aborted line is still written after it.
            switch (status)
            {
                case CardReceiver.EnumReceiveAbortStat.CameraIdentityCantGet:
                    msg = "カメラ識別情報を取得できないため受信処理を中断します。";
                    break;

                case CardReceiver.EnumReceiveAbortStat.CameraStatusCantGet:
                    msg = "カメラステータス情報を取得できない受信処理を中断します。";
                    break;

                case CardReceiver.EnumReceiveAbortStat.Interupted:
                    msg = "受信処理の強制中断指定がありました。";
                    break;

                default:
                    break;
            }

            LogWriter.Write(string.Format("[{0}] {1}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, msg));

            LogWriter.Write(string.Format("[{0}] 受信処理が中断されました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnInquiryStart(CardReceiver receiver)
        {
            LogWriter.Write(string.Format("[{0}] ファイルリストの問合せを開始します。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnInquiryRetry(CardReceiver receiver, int retryCount)
        {
            // retryCount is logged exactly as received, as the count shown before 回目.
            LogWriter.Write(string.Format("[{0}] ファイルリストの問合せをリトライします（{1}回目）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, retryCount.ToString()));
        }

        private void _Receiver_OnInquiryAPIRequestError(CardReceiver receiver, ExceptionWLSDApiRequestFailed e)
        {
            LogWriter.Write(string.Format("[{0}] ファイルリストの問合せでエラーがありました", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
            // The main message is written with WriteErr. The next check adds one level of
            // InnerException and goes no deeper.
            LogWriter.WriteErr(string.Format(" エラーメッセージ：{0}", e.Message));
            
            if (e.InnerException != null)
            {
                LogWriter.WriteErr(string.Format(" 詳細：{0}", e.InnerException.Message));
            }
        }

        private void _Receiver_OnInquiryAborted(CardReceiver receiver, CardReceiver.EnumInquiryAbortStat status)
        {
            string msg =string.Empty;

            // As in the receive-abort handler, an unlisted status logs only the card prefix with
            // an empty message.
            switch (status)
            {
                //問合せTransferQueryRequestでエラーが発生した場合
                case CardReceiver.EnumInquiryAbortStat.ErrorHasOccured:
                    msg = "ファイルリスト照会中にエラーが発生しました。ファイルリスト照会処理を中断します。";
                    break;

                //自動取込設定が無効な場合
                case CardReceiver.EnumInquiryAbortStat.InvalidAutoReceive:
                    msg = "自動取込が無効に設定されているためファイルリスト照会処理を中断します。";
                    break;

                //問合せ再試行の条件を満たさなかった場合（リトライ可能回数外になったor接続先「起動画面」「管理カード」のどちらかでない）
                case CardReceiver.EnumInquiryAbortStat.ReachedMaxRetry:
                    msg = "問合せ再試行回数が最大数に達したためファイルリスト照会処理を中断します。";
                    break;

                default:
                    break;
            }

            LogWriter.Write(string.Format("[{0}] {1}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, msg));

        }

        private void _Receiver_OnInquiryComplete(CardReceiver receiver)
        {
            LogWriter.WriteDebug(string.Format("[{0}] WLSDカードへの問合せが完了しました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));

        }

        private void _Receiver_OnNoDownloadFiles(CardReceiver receiver)
        {
            LogWriter.Write(string.Format("[{0}] WLSDカードにはダウンロードする対象ファイルはありません。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnDownloadStart(CardReceiver receiver)
        {
            // DownloadTargets is read from the receiver when this event fires and is formatted
            // into the {1} slot.
            LogWriter.Write(string.Format("[{0}] WLSDカードからの画像ファイルダウンロードを開始します。（対象ファイル数：{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, receiver.DownloadTargets));
        }

        private void _Receiver_OnDownloadComplete(CardReceiver receiver)
        {
            LogWriter.Write(string.Format("[{0}] WLSDカードからの画像ファイルダウンロードが完了しました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
            // The blank line after the completion message separates one download run from the next
            // in the log.
            LogWriter.EmptyLine();
        }

        private void _Receiver_OnFileRequesting(CardReceiver receiver, string downloadUrl)
        {
            // A debug-level blank line is written before each file request, so every file's debug
            // lines start as a separate block.
            LogWriter.EmptyLineDebug();
            LogWriter.WriteDebug(string.Format("[{0}] WLSDカードに画像ファイルダウンロードを要求しています。（URL:{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, downloadUrl));
        }

        private void _Receiver_OnFileRequested(CardReceiver receiver, string savePath)
        {
            LogWriter.WriteDebug(string.Format("[{0}] ダウンロード画像ファイルを保存しました。（{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, savePath));
        }

        private void _Receiver_OnFileRequestFailure(CardReceiver receiver, string downloadUrl)
        {
            // Only the failing URL is logged; no exception detail reaches this handler.
            LogWriter.Write(string.Format("[{0}] 画像ファイルダウンロード要求でエラーが発生しました。（URL:{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, downloadUrl));
        }

        private void _Receiver_OnDataTransferFailure(CardReceiver receiver)
        {
            LogWriter.Write(string.Format("[{0}] WLSDカードからの画像ファイルデータ転送中にエラーがありました", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnDownloadSaveComplete(CardReceiver receiver, string savePath)
        {
            LogWriter.Write(string.Format("[{0}] ダウンロードした画像ファイルを指定の取込み先に保存しました。（{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, savePath));
        }

        private void _Receiver_OnIncompleteFileRecover(CardReceiver receiver, string filePath)
        {
            // filePath is the partially transferred file that was deleted, logged for
            // traceability.
            LogWriter.Write(string.Format("[{0}] 転送中途中の不完全ファイルを削除しました。（{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, filePath));
        }

        private void _Receiver_OnResponseReadStart(CardReceiver receiver, long totalBytes, string savePath)
        {
            // totalBytes is logged as the raw number with no unit conversion.
            LogWriter.WriteDebug(string.Format("[{0}] ダウンロードデータの読込を開始します。（サイズ：{1} 保存先：{2}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, totalBytes, savePath));
        }

        /// <summary>
        /// The handler is subscribed, but its body is empty, so per-chunk progress produces no log
        /// output.
        /// </summary>
        private void _Receiver_OnResponseReading(CardReceiver receiver, long totalBytes, long downloadBytes)
        {

        }

        private void _Receiver_OnResponseReadComplete(CardReceiver receiver, long savedBytes)
        {
            // savedBytes is logged as a raw byte count followed by "byte".
            LogWriter.WriteDebug(string.Format("[{0}] ダウンロードデータを読込みが完了しファイルに保存しました。（{1}byte）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, savedBytes));
        }

        private void _Receiver_OnThumbnailDownloaded(CardReceiver receiver, string url, System.Drawing.Bitmap bmp)
        {
            LogWriter.WriteDebug(string.Format("[{0}] サムネイル画像のダウンロードが完了しました。（URL:{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, url));
            
            // When the host channel exists, the bitmap is sent with the form's current spec rather
            // than receiver.CardSpec. Without a channel, only the debug line is written.
            if (_ServiceHost != null)
            {
                _ServiceHost.RenewThumbnail(_WLSDCardSpec, bmp);
            }
        }

        private void _Receiver_OnThumbnailDownloadFailure(CardReceiver receiver, string url)
        {
            LogWriter.Write(string.Format("[{0}] サムネイル画像のダウンロードに失敗しました。（URL:{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, url));
        }

        private void _Receiver_OnWaitingTimerStart(CardReceiver receiver, DateTime limitDttm, int waitSecs)
        {
            // limitDttm uses the default DateTime formatting of the current culture. waitSecs is
            // logged in seconds as given.
            LogWriter.WriteDebug(string.Format("[{0}] LAN切断の指定時間は「{1}(待機指定時間は{2}秒です)」です。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, limitDttm, waitSecs));
        }

        private void _Receiver_OnWaitingTimerRefresh(CardReceiver receiver, DateTime limitDttm)
        {
            // Only the new deadline is logged; the wait length does not appear in refresh events.
            LogWriter.WriteDebug(string.Format("[{0}] LAN切断の指定時間が「{1}」にリフレッシュされました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, limitDttm));
        }

        private void _Receiver_OnNANDMemoryCheckStart(CardReceiver receiver)
        {
            LogWriter.WriteDebug(string.Format("[{0}] NANDメモリ書き込みチェック開始します。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnNANDMemoryWritten(CardReceiver receiver)
        {
            // A detected write is logged with Write, while the no-write case below uses
            // WriteDebug.
            LogWriter.Write(string.Format("[{0}] NANDメモリへの書込みがありました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnNANDMemoryNotWrite(CardReceiver receiver)
        {
            LogWriter.WriteDebug(string.Format("[{0}] NANDメモリへの書込みはありません。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnNANDMemoryUnknown(CardReceiver receiver)
        {
            LogWriter.Write(string.Format("[{0}] NANDメモリへの書込み状態は不明です。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnNANDMemoryCheckComplete(CardReceiver receiver)
        {
            LogWriter.WriteDebug(string.Format("[{0}] NANDメモリへの書込みチェックが完了しました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
            // The blank debug line closes the write-check block in the debug log.
            LogWriter.EmptyLineDebug();
        }

        private void _Receiver_OnNANDMemoryCheckWaiting(CardReceiver receiver, int waitMilisec)
        {
            // Unlike the download-wait handler, the value here is logged in milliseconds without
            // any division.
            LogWriter.WriteDebug(string.Format("[{0}] NANDメモリへの書込みチェックを待機します（{1}ミリ秒）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, waitMilisec));
        }

        private void _Receiver_OnDisconnectLANResult(CardReceiver receiver, CardReceiver.EnumDisconectLANResult result)
        {
            string msg = string.Empty;

            // Results outside the three listed cases log the card prefix with an empty message.
            // The blank line is written in every case.
            switch (result)
            {
                case CardReceiver.EnumDisconectLANResult.Success:
                    msg = "WLSDカードの無線LANを切断しました。";
                    break;

                case CardReceiver.EnumDisconectLANResult.Failure:
                    msg = "WLSDカードの無線LAN切断に失敗しました。";
                    break;

                case CardReceiver.EnumDisconectLANResult.Error:
                    msg = "WLSDカードの無線LAN切断でエラーがありました。";
                    break;
                    
                default:
                    break;
            }

            LogWriter.Write(string.Format("[{0}] {1}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, msg));
            LogWriter.EmptyLine();
        }

        private void _Receiver_OnSendVendorCgiComplete(CardReceiver receiver, VendorCgiType cgiType, WLSDApiResponse response)
        {
            // The response object is not inspected. Only the task name for cgiType is logged.
            LogWriter.WriteDebug(string.Format("[{0}] {1}に成功しました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, _GetVendorCgiTaskName(cgiType)));
        }

        private void _Receiver_OnSendVendorCgiFailure(CardReceiver receiver, VendorCgiType cgiType, System.Net.HttpStatusCode stat)
        {
            // The HTTP status code is received but not included in the log line.
            LogWriter.WriteDebug(string.Format("[{0}] {1}に失敗しました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, _GetVendorCgiTaskName(cgiType)));
        }

        private void _Receiver_OnSendVendorCgiCanceld(CardReceiver receiver, WLSDManagerLib.WLSDCard.API.VendorCgiType cgiType, CardReceiver.EnumVendorCGICancelStat stat)
        {
            string reason = string.Empty;

            // A cancel status that is not listed leaves reason empty, so the second line ends with
            // "原因：" followed by nothing.
            switch (stat)
            {
                case CardReceiver.EnumVendorCGICancelStat.BadDebugInput:
                    reason = "デバッグ画面での入力パラメータ不正です";
                    break;

                case CardReceiver.EnumVendorCGICancelStat.BadIDKind:
                    reason = "Vendor.cgi?op=303のレスポンスでIDの種類「0」が返されました";
                    break;

                default:
                    break;
            }

            // cgiType.ToString() writes the enum member name, for example Op303, instead of the
            // Japanese label.
            LogWriter.Write(string.Format("[{0}] Vendor.cgi（{1}）の送信がキャンセルされました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, cgiType.ToString()));
            LogWriter.Write(string.Format("[{0}] 原因：{1}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, reason));
        }

        private string[] _Receiver_OnRequestVendorCgiDebugParams(CardReceiver receiver, WLSDManagerLib.WLSDCard.API.VendorCgiType cgiType)
        {
            // Returns null for every cgiType, so this form supplies no debug parameters to the
            // receiver.
            return null;
        }

        private void _Receiver_OnReceiverException(CardReceiver receiver, Exception ex)
        {
            // Exceptions from the receive process are written only through WriteDebug. Message,
            // Source and one level of InnerException each get their own line.
            LogWriter.WriteDebug(string.Format("[{0}] 受信処理でエラーがありました。{1}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, ex.Message));
            LogWriter.WriteDebug(string.Format(" 場所：{0}", ex.Source));

            if (ex.InnerException != null)
            {
                LogWriter.WriteDebug(string.Format(" 詳細：{0}", ex.InnerException.Message));
            }
        }
        #endregion

        #region ●WLSDCardRecevier _Receiver_イベント系＿ファイル取込記録



        /// <summary>
        /// 取込み記録ファイルへのロードが終わった
        /// </summary>
        private void _Receiver_OnCaptureListFileLoad(CardReceiver receiver, string filePath, int listCount)
        {
            // listCount is the number of entries loaded from filePath.
            LogWriter.Write(string.Format("[{0}] 取込リストをロードしました（ファイル：{1} リスト件数：{2}）。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, filePath, listCount.ToString()));
        }

        /// <summary>
        /// 取込み記録ファイルへのセーブが終わった
        /// </summary>
        private void _Receiver_OnCaptureListFileSave(CardReceiver receiver, string filePath, int listCount)
        {
            LogWriter.WriteDebug(string.Format("[{0}] 取込リストをセーブしました（ファイル：{1} リスト件数：{2}）。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, filePath, listCount.ToString()));
        }

        private void _Receiver_OnAlreadyCaptured(CardReceiver receiver, string captureKey)
        {
            // captureKey identifies a file that already has a capture record.
            LogWriter.WriteDebug(string.Format("[{0}] 指定ファイルの取込記録が確認されました。(key={1})", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, captureKey));
        }

        private void _Receiver_OnCaptureKeyAdded(CardReceiver receiver, string captureKey)
        {
            LogWriter.WriteDebug(string.Format("[{0}] 取込リストに情報を追加しました。(key={1})", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, captureKey));
        }

        private void _Receiver_OnCaptureKeyAlreadyExist(CardReceiver receiver, string captureKey)
        {
            // A duplicate key is logged with Write, while a successful addition is logged with
            // WriteDebug.
            LogWriter.Write(string.Format("[{0}] 指定ファイルは既に取込履歴が記録済みのため取込リストへの追加はキャンセルされました。(key={1})", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, captureKey));
        }

        /// <summary>
        /// 取込み記録に上限に達したので削除した場合
        /// </summary>
        private void _Receiver_OnCaptureKeyFull(CardReceiver receiver, string removedCaptureKey, int maxCount)
        {
            // maxCount is the list's limit and removedCaptureKey is the entry that was dropped to
            // make room.
            LogWriter.Write(string.Format("[{0}] 取込リストが上限に達しました。（最大{1}件）。古い情報を削除します（RemovedKey={2}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, maxCount, removedCaptureKey));
        }
        #endregion

        #region ●WLSDCardRecevier _Receiver_イベント系＿ポーリング

        private void _Receiver_OnPollingStart(CardReceiver receiver)
        {
            LogWriter.Write(string.Format("[{0}] ポーリング：開始しました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }

        private void _Receiver_OnPollingStatNotice(CardReceiver receiver, string message)
        {
            // Polling status text from the receiver is written unchanged after the "ポーリング："
            // prefix.
            LogWriter.WriteDebug(string.Format("[{0}] ポーリング：{1}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, message));
        }

        private void _Receiver_OnPollingStop(CardReceiver receiver)
        {
            LogWriter.Write(string.Format("[{0}] ポーリング：停止しました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
        }
        
        private void _Receiver_OnPollingException(CardReceiver receiver, Exception e)
        {
            // Only the exception's Message is logged. No inner exception or source is included
            // here.
            LogWriter.Write(string.Format("[{0}] ポーリング：エラーがありました（{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, e.Message));
        }
        #endregion

        #region ●WLSDCardRecevier _Receiver_イベント系＿受信スレッドの監視結果

        private void _Receiver_OnReceiverShutdown(CardReceiver receiver, Exception e)
        {
            // The log line states the application will end. The actual close is queued on the next
            // line.
            LogWriter.Write(string.Format("[{0}] 想定外のエラーにより受信モジュールの監視ループを外れました。アプリケーションを終了します。（エラー：{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, e.Message));
            // Queued onto the UI thread with BeginInvoke, the same way as the normal receiver-exit
            // path.
            BeginInvoke(new MethodInvoker(Close));
        }

        #endregion

        private void _Receiver_OnDebugOutput(string message)
        {
            // The receiver's debug text is written unchanged, with no card-name prefix.
            LogWriter.WriteDebug(message);
        }

    }
}
