/*
 * Runs one card receiver inside a hidden WinForms form and writes what the receiver reports to the
 * log. The constructor starts a two-second timer, and each tick checks whether Init has supplied a
 * card spec. Once it has, the tick stops the timer, builds the CardReceiver, subscribes the
 * handlers below to its events and starts the receive loop on a thread-pool task. Most handlers
 * only format a line with the card's detail name and pass it to LogWriter. Thumbnails also go to
 * the service host when a channel exists, and text commands from the host are mapped to Quit,
 * Abort, Suspend or Resume.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

using WLSDManagerLib.ServiceInterface;
using WLSDManagerLib.WLSDCard;
using WLSDManagerLib.WLSDCard.API;
using WLSDManagerLib.WLSDCard.API.Command;
using WLSDManagerLib.Equipment.Log;
using WLSDReceiver.Model.Service;

namespace WLSDReceiver
{
	/// <summary>
	/// WLSD受信チェック用コンソールフォーム
	/// （受信モジュールへ渡したイベントメソッドの内容チェック用）
	/// </summary>
	public class FrmReceiver : Form
	{
		/// <summary>
		/// Docked to fill the client area; the form itself starts minimized, is kept out of the
		/// taskbar and is hidden again in FrmReceiver_Shown.
		/// </summary>
		private System.Windows.Forms.TextBox txtLog;
		// サービスホストアドレス
		protected IWLSDServiceHost _ServiceHost = null;
		// 受信モジュールへの指示を格納するオブジェクト
		protected WLSDCardSpec _WLSDCardSpec = null;
		// 受信射モジュールの設定値
		protected WLSDCardSettings _WLSDCardSettings = null;
		// 受信処理の状態を格納するオブジェクト
		protected WLSDReceiveStatus _ReceiveStat = null;
		// 強制中止指定中フラグ
		protected Boolean _IsEscape = false;
		// 一時停止中フラグ
		protected Boolean _IsSuspend = false;
		// 受信モジュール本体
		protected CardReceiver _Receiver = null;
		// 受信開始遅延用タイマーオブジェクト
		protected System.Timers.Timer _ReceiveStarter = null;
		// 最終遷移メッセージ
		protected String _LastMessage = String.Empty;
		// デザイナ用コンテナ
		private System.ComponentModel.IContainer components = null;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FrmReceiver()
		{
			// Must run first so txtLog and the form properties exist before anything else touches
			// the form.
			InitializeComponent();

			// The spec and settings stay null here; Init supplies them later, and the timer waits
			// for that.
			_WLSDCardSpec = null;
			_WLSDCardSettings = null;
			_ReceiveStat = new WLSDReceiveStatus();
			// The interval is 2000 ms, and AutoReset defaults to true, so Elapsed repeats every
			// two seconds until Stop is called.
			_ReceiveStarter = new System.Timers.Timer(2000);
			_ReceiveStarter.Elapsed += _ReceiveStart;
			// The timer starts before Init can be called, so any tick that happens first finds a
			// null spec and does nothing.
			_ReceiveStarter.Start();
		}

		/// <summary>
		/// Only stores the two references and returns true. It doesn't build the receiver. That
		/// happens on the next timer tick that sees a non-null spec, so the receiver starts up to
		/// about two seconds after this call. Passing a null spec leaves the timer polling.
		/// </summary>
		public Boolean Init(WLSDCardSpec spec, WLSDCardSettings settings)
		{
			try
			{
				_WLSDCardSpec = spec;
				_WLSDCardSettings = settings;

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Timer callback; it keeps returning without effect until _WLSDCardSpec is set, then does
		/// its setup once.
		/// </summary>
		private void _ReceiveStart(object sender, ElapsedEventArgs e)
		{
			// Null means Init hasn't supplied a spec yet; the method returns and the timer fires
			// again two seconds later.
			if(_WLSDCardSpec != null)
			{
				// Stopped before the receiver is built, so later ticks don't create a second
				// receiver.
				_ReceiveStarter.Stop();
				// The receiver gets the same spec and settings objects that Init stored.
				_Receiver = new CardReceiver(_WLSDCardSpec, _WLSDCardSettings);
				// If the receiver reports ERR_ABORT right after construction, the process exits
				// with code 0 before any handler is attached, so no event from that failure
				// reaches these handlers.
				if(_Receiver.ReceivingStat == CardReceiver.EnumReceivingStat.ERR_ABORT)
					Environment.Exit(0);

				// All handlers are subscribed before the receive loop below is started, so events
				// from its first pass are logged. They are raised on the receiver's thread, which
				// is why the exit handlers marshal Close through BeginInvoke. The loop is started
				// with Task.Run using the spec's WaitTimeUntilDisconnect and is not awaited, so
				// this timer thread returns at once.
				_Receiver.OnReceiverExit +=new CardReceiver.EvtReceiverExit(_Receiver_OnReveiverExit);
				_Receiver.OnDownloadWaiting += new CardReceiver.EvtDownloadWaiting(_Receiver_OnDownloadWaiting);
				_Receiver.OnReceiverException += new CardReceiver.EvtReceiverException(_Receiver_OnReceiverException);
				_Receiver.OnDNSResolutionCompleted += new CardReceiver.EvtDNSResolutionCompleted(_Receiver_OnDNSResolutionCompleted);
				_Receiver.OnTryConnecting += new CardReceiver.EvtTryConnecting(_Receiver_OnTryConnecting);
				_Receiver.OnConnectionEstablished += new CardReceiver.EvtConnectionEstablished(_Receiver_OnConnectionEstablished);
				_Receiver.OnConnectionStatChanged += new CardReceiver.EvtConnectionStatChanged(_Receiver_OnConnectionStatChanged);
				_Receiver.OnCardReceiveStart += new CardReceiver.EvtCardReceiveStart(_Receiver_OnCardReceiveStart);
				_Receiver.OnCardReceiveComplete += new CardReceiver.EvtCardReceiveComplete(_Receiver_OnCardReceiveComplete);
				_Receiver.OnCardReceiveAborted += new CardReceiver.EvtCardReceiveAborted(_Receiver_OnCardReceiveAborted);
				_Receiver.OnInquiryStart += new CardReceiver.EvtInquiryStart(_Receiver_OnInquiryStart);
				_Receiver.OnInquiryRetry += new CardReceiver.EvtInquiryRetry(_Receiver_OnInquiryRetry);
				_Receiver.OnInquiryAPIRequestError += new CardReceiver.EvtInquiryAPIRequestError(_Receiver_OnInquiryAPIRequestError);
				_Receiver.OnInquiryAborted += new CardReceiver.EvtInquiryAborted(_Receiver_OnInquiryAborted);
				_Receiver.OnInquiryComplete += new CardReceiver.EvtInquiryComplete(_Receiver_OnInquiryComplete);
				_Receiver.OnNoDownloadFiles += new CardReceiver.EvtNoDownloadFiles(_Receiver_OnNoDownloadFiles);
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
				_Receiver.OnThumbnailDownloaded += new CardReceiver.EvtThumbnailDownloaded(_Receiver_OnThumbnailDownloaded);
				_Receiver.OnThumbnailDownloadFailure += new CardReceiver.EvtThumbnailDownloadFailure(_Receiver_OnThumbnailDownloadFailure);
				_Receiver.OnWaitingTimerStart += new CardReceiver.EvtWaitingTimerStart(_Receiver_OnWaitingTimerStart);
				_Receiver.OnWaitingTimerRefresh += new CardReceiver.EvtWaitingTimerRefresh(_Receiver_OnWaitingTimerRefresh);
				_Receiver.OnNANDMemoryCheckStart += new CardReceiver.EvtNANDMemoryCheckStart(_Receiver_OnNANDMemoryCheckStart);
				_Receiver.OnNANDMemoryWritten += new CardReceiver.EvtNANDMemoryWritten(_Receiver_OnNANDMemoryWritten);
				_Receiver.OnNANDMemoryNotWrite += new CardReceiver.EvtNANDMemoryNotWrite(_Receiver_OnNANDMemoryNotWrite);
				_Receiver.OnNANDMemoryUnknown += new CardReceiver.EvtNANDMemoryUnknown(_Receiver_OnNANDMemoryUnknown);
				_Receiver.OnNANDMemoryCheckComplete += new CardReceiver.EvtNANDMemoryCheckComplete(_Receiver_OnNANDMemoryCheckComplete);
				_Receiver.OnNANDMemoryCheckWaiting += new CardReceiver.EvtNANDMemoryCheckWaiting(_Receiver_OnNANDMemoryCheckWaiting);
				_Receiver.OnDisconnectLANResult += new CardReceiver.EvtDisconnectLANResult(_Receiver_OnDisconnectLANResult);
				_Receiver.OnSendVendorCgiComplete += new CardReceiver.EvtSendVendorCgiComplete(_Receiver_OnSendVendorCgiComplete);
				_Receiver.OnSendVendorCgiFailure += new CardReceiver.EvtSendVendorCgiFailure(_Receiver_OnSendVendorCgiFailure);
				_Receiver.OnSendVendorCgiCanceld += new CardReceiver.EvtSendVendorCgiCanceld(_Receiver_OnSendVendorCgiCanceld);
				// This event's delegate returns a String array to the receiver; the handler below
				// supplies null.
				_Receiver.OnRequestVendorCgiDebugParams += new CardReceiver.EvtRequestVendorCgiDebugParams(_Receiver_OnRequestVendorCgiDebugParams);
				_Receiver.OnCaptureListFileLoad += new CardReceiver.EvtCaptureListFileLoad(_Receiver_OnCaptureListFileLoad);
				_Receiver.OnCaptureListFileSave += new CardReceiver.EvtCaptureListFileSave(_Receiver_OnCaptureListFileSave);
				_Receiver.OnAlreadyCaptured += new CardReceiver.EvtAlreadyCaptured(_Receiver_OnAlreadyCaptured);
				_Receiver.OnCaptureKeyAdded += new CardReceiver.EvtCaptureKeyAdded(_Receiver_OnCaptureKeyAdded);
				_Receiver.OnCaptureKeyAlreadyExist += new CardReceiver.EvtCaptureKeyAlreadyExist(_Receiver_OnCaptureKeyAlreadyExist);
				_Receiver.OnCaptureKeyFull += new CardReceiver.EvtCaptureKeyFull(_Receiver_OnCaptureKeyFull);
				_Receiver.OnPollingStart += new CardReceiver.EvtPollingStart(_Receiver_OnPollingStart);
				_Receiver.OnPollingStatNotice += new CardReceiver.EvtPollingStatNotice(_Receiver_OnPollingStatNotice);
				_Receiver.OnPollingStop += new CardReceiver.EvtPollingStop(_Receiver_OnPollingStop);
				_Receiver.OnPollingException += new CardReceiver.EvtPollingException(_Receiver_OnPollingException);
				_Receiver.OnReceiverShutdown += new CardReceiver.EvtReceiverShutdown(_Receiver_OnReceiverShutdown);
				// Last subscription; after it the receive loop is launched on a thread-pool task.
				_Receiver.OnDebugOutput += new CardReceiver.EvtDebugOutput(_Receiver_OnDebugOutput);

				// 遅延待機必要または遅延待機不要なカードのポーリングループを開始
				Task.Run(() => _Receiver.Receive(_WLSDCardSpec.WLSDMonitorSetting.WaitTimeUntilDisconnect));
			}
		}

		/// <summary>
		/// 受信モジュールの登録処理
		/// </summary>
		private Boolean _RegistReceiver()
		{
			// Opens a duplex WCF channel to the service host and registers the current card spec,
			// returning false on any exception.
			try
			{
				// Callback object for the host; commands the host sends arrive through its
				// OnOperationCall and are routed to callback_OnOperationCall.
				WLSDServiceClient ct = new WLSDServiceClient();
				ct.OnOperationCall += new WLSDServiceClient.EvtOperationCall(callback_OnOperationCall);
				// A duplex factory takes the callback instance so the host can call back into this
				// process over the same channel.
				DuplexChannelFactory<IWLSDServiceHost> factory = new DuplexChannelFactory<IWLSDServiceHost>(ct);
				// A named-pipe binding only reaches a host on the same machine.
				factory.Endpoint.Binding = new System.ServiceModel.NetNamedPipeBinding();
				factory.Endpoint.Contract.ContractType = typeof(IWLSDServiceHost);
				factory.Endpoint.Address = new System.ServiceModel.EndpointAddress("net.pipe://localhost/WLSDService");

				// CreateChannel builds a proxy without contacting the host; WCF opens the channel
				// on the first call, so a missing host surfaces as an exception from Regist below.
				_ServiceHost = factory.CreateChannel();
				if (_ServiceHost != null)
				{
					// Sends whatever spec is stored at the moment, which is still null if Init
					// hasn't run yet.
					_ServiceHost.Regist(_WLSDCardSpec);
					return true;
				}
				return false;

			}
			catch
			{
				// If Regist throws, _ServiceHost already holds the proxy even though false is
				// returned, so the null checks elsewhere will still see a channel.
				return false;
			}
		}

		/// <summary>
		/// カメラ制御APIの種類をタスク名に変換
		/// </summary>
		/// <param name="cgiType"></param>
		/// <returns></returns>
		private String _GetVendorCgiTaskName(VendorCgiType cgiType)
		{
			// Maps a Vendor.cgi operation to the Japanese task label used in log lines.
			switch (cgiType)
			{
				case VendorCgiType.Vendor_cgi_102:
					return @"カメラ基本情報の取得（Vendor.cgi?op=102）";
				case VendorCgiType.Vendor_cgi_207:
					return @"カード空き容量情報の取得（Vendor.cgi?op=207）";
				case VendorCgiType.Vendor_cgi_300:
					return @"カメラ識別情報の取得（Vendor.cgi?op=300）";
				case VendorCgiType.Vendor_cgi_301:
					return @"カメラステータス情報の取得（Vendor.cgi?op=301）";
				case VendorCgiType.Vendor_cgi_302:
					return @"カメラ基本情報の送信（Vendor.cgi?op=302）";
				case VendorCgiType.Vendor_cgi_303:
					return @"カメラ照会情報の要求（Vendor.cgi?op=303）";
				case VendorCgiType.Vendor_cgi_304:
					return @"カメラ照会情報への回答送信（Vendor.cgi?op=304）";
				case VendorCgiType.Vendor_cgi_305:
					return @"無線AP接続状況の取得（Vendor.cgi?op=305）";
			}
			// Any value not listed above gives an empty label, so a success line would read only
			// "[card] に成功しました。".
			return String.Empty;
		}

		#region サービスホストからのコールバック

		/// <summary>
		/// サービスホスト（メインアプリ）からの稼働状況変更指定をコール
		/// </summary>
		/// <param name="commandText"></param>
		private void callback_OnOperationCall(string commandText)
		{
			// ToUpper makes the match case-insensitive, so "quit" and "Quit" both reach the QUIT
			// branch. Text matching no case is ignored, and a null commandText throws
			// NullReferenceException.
			switch (commandText.ToUpper())
			{
				// Each branch forwards straight to the receiver and relies on _Receiver already
				// existing.
				case "QUIT":
					// プロセス終了指定
					_Receiver.Quit();
					break;
				case "ABORT":
					// 処理中断指定
					_Receiver.Abort();
					break;
				case "SUSPEND":
					
					_Receiver.Suspend();
					break;
				case "RESUME":
					_Receiver.Resume();
					break;
			}
		}

		/// <summary>
		/// カード設定の更新
		/// </summary>
		/// <param name="spec"></param>
		private void callback_OnRenewSettings(WLSDCardSpec spec)
		{
			// The field is updated first so the thumbnail handler, which sends _WLSDCardSpec to
			// the host, uses the new spec. Then the receiver is given the same object.
			_WLSDCardSpec = spec;
			_Receiver.ResetCardSpec(spec);
		}

		#endregion


		#region 通知

		/// <summary>
		/// 受信モジュール稼働監視データの送信（サービスホストへの通知）
		/// </summary>
		private void _NoticeReceiver()
		{
			try
			{
				// Any exception is swallowed. A NullReferenceException when no channel was
				// registered is swallowed too, so a receiver that never registered skips reporting
				// without any error.
				_ServiceHost.Report(_ReceiveStat);
			}
			catch
			{ }
		}
		#endregion


		/// <summary>
		/// フォーム表示時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FrmReceiver_Shown(object sender, EventArgs e)
		{
			// 非表示にしておく
			this.Visible = false;
		}

		#region CardReceiverイベントハンドラ

		private void _Receiver_OnReveiverExit()
		{
			// Raised on the receiver's thread; BeginInvoke posts Close to the UI thread and
			// returns at once instead of closing across threads.
			BeginInvoke(new MethodInvoker(Close));
		}

		/// <summary>
		/// 次の更新スケジュールを待っている（またはLANのDisconnectを遅延待機している）
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="waitMilisec"></param>
		private void _Receiver_OnDownloadWaiting(CardReceiver receiver, int waitMilisec)
		{
			// The wait is converted to seconds with integer division: 2500 ms logs as 2, and
			// anything under 1000 ms logs as 0.
			LogWriter.WriteDebug(String.Format(
				"[{0}] 受信処理を待機中...（{1}秒）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, (waitMilisec / 1000)));
		}

		/// <summary>
		/// DNS名前解決の完了
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="message"></param>
		private void _Receiver_OnDNSResolutionCompleted(CardReceiver receiver, string message)
		{
			// Both branches write the same text, so the fixed-IP setting doesn't change the log
			// output.
			if (receiver.CardSpec.WLSDMonitorSetting.IsUseFixedIPAddress)
			{
				LogWriter.Write(
					String.Format("[{0}] DNS名前解決に成功しました。（{1}）",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName, message));
			}
			else
			{
				LogWriter.Write(
					String.Format("[{0}] DNS名前解決に成功しました。（{1}）",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName, message));
			}
		}

		/// <summary>
		/// 接続確認を開始
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnTryConnecting(CardReceiver receiver)
		{
			LogWriter.Write(String.Format("[{0}] 接続確認中...", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// WLSDカードへの接続が確立
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnConnectionEstablished(CardReceiver receiver)
		{
			// Written at debug level, while the connection-check line above goes to the normal
			// log.
			LogWriter.WriteDebug(String.Format(
				"[{0}] WLSDカードへの接続が確立されました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// 通信時のメッセージ
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="message"></param>
		private void _Receiver_OnConnectionStatChanged(CardReceiver receiver, string message)
		{
			// Passes the receiver's message through unchanged, prefixed with the card name.
			LogWriter.WriteDebug(String.Format(
				"[{0}] {1}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, message));
		}

		/// <summary>
		/// 受信処理が開始された場合
		/// </summary>
		private void _Receiver_OnCardReceiveStart(CardReceiver receiver)
		{
			LogWriter.Write(String.Format("[{0}] 受信処理を開始します。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// 受信処理が完了した場合
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnCardReceiveComplete(CardReceiver receiver)
		{
			LogWriter.Write(String.Format("[{0}] 受信処理が完了しました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// Turns the abort reason into text, then always writes two lines: the reason and a generic
		/// "aborted" line.
		/// </summary>
		private void _Receiver_OnCardReceiveAborted(CardReceiver receiver, CardReceiver.EnumReceiveAbortStat status)
		{
			// A status not matched below leaves the message empty, so the first line shows only
			// "[card] " followed by nothing.
			String message = String.Empty;
			switch (status)
			{
				case CardReceiver.EnumReceiveAbortStat.ERR_NODATA_VendorCgi_300:
					message = "カメラ識別情報を取得できないため受信処理を中断します。";
					break;
				case CardReceiver.EnumReceiveAbortStat.ERR_NODATA_VendorCgi_301:
					message = "カメラステータス情報を取得できない受信処理を中断します。";
					break;
				case CardReceiver.EnumReceiveAbortStat.INFO_CARD_ESCAPE:
					message = "受信処理の強制中断指定がありました。";
					break;
			}

			LogWriter.Write(String.Format("[{0}] {1}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, message));
			// Written for every abort status, including unmatched ones.
			LogWriter.Write(String.Format("[{0}] 受信処理が中断されました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// ファイルリスト照会処理開始
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnInquiryStart(CardReceiver receiver)
		{
			LogWriter.Write(String.Format("[{0}] ファイルリストの問合せを開始します。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// ファイルリスト照会のリトライ
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="retryCount"></param>
		private void _Receiver_OnInquiryRetry(CardReceiver receiver, int retryCount)
		{
			LogWriter.Write(String.Format("[{0}] ファイルリストの問合せをリトライします（{1}回目）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, retryCount));
		}
		/// <summary>
		/// ファイルリスト照会中でのエラー発生
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="e"></param>
		private void _Receiver_OnInquiryAPIRequestError(CardReceiver receiver, ExceptionWLSDApiRequestFailed e)
		{
			// The summary goes to the normal log and the exception text goes to the error log;
			// only one level of inner exception is shown.
			LogWriter.Write(String.Format("[{0}] ファイルリストの問合せでエラーがありました", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
			LogWriter.WriteErr(String.Format(" エラーメッセージ：{0}", e.Message));
			if (e.InnerException != null)
			{
				LogWriter.WriteErr(String.Format(" 詳細：{0}", e.InnerException.Message));
			}
		}

		/// <summary>
		/// ファイルリスト照会の中断
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="status"></param>
		private void _Receiver_OnInquiryAborted(CardReceiver receiver, CardReceiver.EnumInquiryAbortStat status)
		{
			// A status not matched below logs just the card name followed by an empty message.
			String message = String.Empty;
			switch (status)
			{
				case CardReceiver.EnumInquiryAbortStat.ERR_ABORT:
					message = "ファイルリスト照会中にエラーが発生しました。ファイルリスト照会処理を中断します。";
					break;
				case CardReceiver.EnumInquiryAbortStat.INFO_AUTOIMPORT_DISABLE:
					message = "自動取込が無効に設定されているためファイルリスト照会処理を中断します。";
					break;
				case CardReceiver.EnumInquiryAbortStat.INFO_OVER_LIMIT_COUNT:
					message = "問合せ再試行回数が最大数に達したためファイルリスト照会処理を中断します。";
					break;
			}
			LogWriter.Write(String.Format("[{0}] {1}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, message));
		}

		/// <summary>
		/// ファイルリスト照会の完了
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnInquiryComplete(CardReceiver receiver)
		{
			// Debug level only; the normal log shows the inquiry start and any abort, retry or
			// no-files line.
			LogWriter.WriteDebug(String.Format("[{0}] WLSDカードへの問合せが完了しました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// ファイルリスト照会完了時にダウンロード対象ファイルがなかった場合
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnNoDownloadFiles(CardReceiver receiver)
		{
			LogWriter.Write(String.Format("[{0}] WLSDカードにはダウンロードする対象ファイルはありません。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}
		/// <summary>
		/// 画像ファイルダウンロードの開始
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnDownloadStart(CardReceiver receiver)
		{
			// The target count is read from the receiver when the event fires and placed at {1}.
			LogWriter.Write(String.Format("[{0}] WLSDカードからの画像ファイルダウンロードを開始します。（対象ファイル数：{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName,receiver.DownloadTargets));
		}

		/// <summary>
		/// 画像ファイルダウンロードの完了
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnDownloadComplete(CardReceiver receiver)
		{
			LogWriter.Write(String.Format("[{0}] WLSDカードからの画像ファイルダウンロードが完了しました。", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
			// A blank line after each completed download separates receive cycles in the log.
			LogWriter.EmptyLine();
		}

		/// <summary>
		/// 画像ファイルのダウンロード開始（ダウンロードを要求した）
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="downloadUrl"></param>
		private void _Receiver_OnFileRequesting(CardReceiver receiver, String downloadUrl)
		{
			// A blank debug line is written before each file request so each file's debug lines
			// form a block.
			LogWriter.EmptyLineDebug();
			LogWriter.WriteDebug(String.Format("[{0}] WLSDカードに画像ファイルダウンロードを要求しています。（URL:{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, downloadUrl));
		}

		/// <summary>
		/// ダウンロード画像ファイルの保存完了
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="savePath"></param>
		private void _Receiver_OnFileRequested(CardReceiver receiver, string savePath)
		{
			// Debug-level record of the temporary save path; the final destination is logged by
			// the save-complete handler below.
			LogWriter.WriteDebug(String.Format("[{0}] ダウンロード画像ファイルを保存しました。（{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, savePath));
		}

		/// <summary>
		/// ダウンロードURLの要求応答でエラー
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="downloadUrl"></param>
		private void _Receiver_OnFileRequestFailure(CardReceiver receiver, string downloadUrl)
		{
			LogWriter.Write(String.Format("[{0}] 画像ファイルダウンロード要求でエラーが発生しました。（URL:{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, downloadUrl));
		}

		/// <summary>
		/// ダウンロード対象ファイルのデータ転送でエラー発生
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnDataTransferFailure(CardReceiver receiver)
		{
			LogWriter.Write(String.Format("[{0}] WLSDカードからの画像ファイルデータ転送中にエラーがありました", receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// ダウンロード対象ファイルの保存完了
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="savePath"></param>
		private void _Receiver_OnDownloadSaveComplete(CardReceiver receiver, string savePath)
		{
			// Normal-level record of the final path where the downloaded image was placed.
			LogWriter.Write(String.Format("[{0}] ダウンロードした画像ファイルを指定の取込み先に保存しました。（{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, savePath));
		}

		/// <summary>
		/// ダウンロード処理中途のファイルを前回のかけら状態から復旧
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="filePath"></param>
		private void _Receiver_OnIncompleteFileRecover(CardReceiver receiver, string filePath)
		{
			// The logged text says the incomplete mid-transfer file at filePath was deleted.
			LogWriter.Write(String.Format("[{0}] 転送中途中の不完全ファイルを削除しました。（{1}）", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, filePath));
		}

		/// <summary>
		/// ダウンロードデータの読込開始
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="totalBytes"></param>
		/// <param name="savePath"></param>
		private void _Receiver_OnResponseReadStart(CardReceiver receiver, long totalBytes, string savePath)
		{
			// Logs the expected size in bytes and the target path before reading starts.
			LogWriter.WriteDebug(String.Format("[{0}] ダウンロードデータの読込を開始します。（サイズ：{1} 保存先：{2}",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName, totalBytes, savePath));
		}

		/// <summary>
		/// ダウンロードデータ読込中
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="totalBytes"></param>
		/// <param name="downloadBytes"></param>
		private void _Receiver_OnResponseReading(CardReceiver receiver, long totalBytes, long downloadBytes)
		{
		}

		/// <summary>
		/// ダウンロードデータの読込み完了
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="savedBytes"></param>
		private void _Receiver_OnResponseReadComplete(CardReceiver receiver, long savedBytes)
		{
			// savedBytes is logged as passed, with the unit "byte" after it.
			LogWriter.WriteDebug(String.Format("[{0}] ダウンロードデータを読込みが完了しファイルに保存しました。（{1}byte）",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName,
				savedBytes));
		}
		/// <summary>
		/// サムネイル画像のダウンロード完了
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="url"></param>
		/// <param name="bmp"></param>
		private void _Receiver_OnThumbnailDownloaded(CardReceiver receiver, String url, Bitmap bmp)
		{

			// Logged at debug level before the bitmap is forwarded.
			LogWriter.WriteDebug(String.Format("[{0}] サムネイル画像のダウンロードが完了しました。（URL:{1}）",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName,
					url));

			// Forwarding happens only after _RegistReceiver has created a channel. The form's
			// stored spec is sent, not receiver.CardSpec, and an exception from RenewThumbnail is
			// not caught here, so it propagates back into the receiver's call of this handler.
			if (_ServiceHost != null)
				_ServiceHost.RenewThumbnail(_WLSDCardSpec, bmp);
		}

		/// <summary>
		/// サムネイル画像のダウンロード失敗
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="url"></param>
		private void _Receiver_OnThumbnailDownloadFailure(CardReceiver receiver, string url)
		{
			// Only the URL is logged; the host receives nothing on failure.
			LogWriter.Write(String.Format("[{0}] サムネイル画像のダウンロードに失敗しました。（URL:{1}）",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName,
					url));
		}

		/// <summary>
		/// LAN切断遅延指定のタイマー設定
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="limitDttm"></param>
		/// <param name="waitSecs"></param>
		private void _Receiver_OnWaitingTimerStart(CardReceiver receiver, DateTime limitDttm, int waitSecs)
		{
			// limitDttm is formatted by String.Format with the current culture's default date and
			// time pattern; waitSecs is already in seconds.
			LogWriter.WriteDebug(String.Format("[{0}] LAN切断の指定時間は「{1}(待機指定時間は{2}秒です)」です。",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName,
					limitDttm,
					waitSecs));
		}

		/// <summary>
		/// カード内ファイルの再ダウンロード検知によるLAN切断タイマーの更新
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="limitDttm"></param>
		private void _Receiver_OnWaitingTimerRefresh(CardReceiver receiver, DateTime limitDttm)
		{
			// The refreshed deadline replaces the one from the timer-start event.
			LogWriter.WriteDebug(String.Format("[{0}] LAN切断の指定時間が「{1}」にリフレッシュされました。",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName,
				limitDttm));
		}

		/// <summary>
		/// 🌟NAND書込み監視処理開始
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnNANDMemoryCheckStart(CardReceiver receiver)
		{
			// The NAND check handlers below log start, waiting, result and completion. Only the
			// written and unknown results go to the normal log.
			LogWriter.WriteDebug(String.Format("[{0}] NANDメモリ書き込みチェック開始します。",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// 🌟NAND書き込みを検知した場合
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnNANDMemoryWritten(CardReceiver receiver)
		{
			// A detected write is logged at normal level, while no write goes only to the debug
			// log.
			LogWriter.Write(String.Format("[{0}] NANDメモリへの書込みがありました。",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// 🌟NAND書き込みを検知しなかった場合
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnNANDMemoryNotWrite(CardReceiver receiver)
		{
			LogWriter.WriteDebug(String.Format("[{0}] NANDメモリへの書込みはありません。",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// NAND書き込みチェックで未対応応答の受信
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnNANDMemoryUnknown(CardReceiver receiver)
		{
			// Normal level, so an unknown state is visible without debug output.
			LogWriter.Write(String.Format("[{0}] NANDメモリへの書込み状態は不明です。",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// 🌟NAND書込み監視終了
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnNANDMemoryCheckComplete(CardReceiver receiver)
		{
			LogWriter.WriteDebug(String.Format("[{0}] NANDメモリへの書込みチェックが完了しました。",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
			// A blank debug line closes each NAND check block.
			LogWriter.EmptyLineDebug();
		}

		/// <summary>
		/// 🌟NAND書込み監視の待機に入った
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="waitMilisec"></param>
		private void _Receiver_OnNANDMemoryCheckWaiting(CardReceiver receiver, int waitMilisec)
		{
			// The wait is logged in milliseconds as received, unlike the download-wait handler,
			// which converts to seconds.
			LogWriter.WriteDebug(String.Format("[{0}] NANDメモリへの書込みチェックを待機します（{1}ミリ秒）",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName, waitMilisec));
		}

		/// <summary>
		/// LAN切断指定タイマーを満了
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="result"></param>
		private void _Receiver_OnDisconnectLANResult(CardReceiver receiver, CardReceiver.EnumDisconectLANResult result)
		{
			// A result not matched below logs just the card name followed by an empty message.
			String message = String.Empty;
			switch (result)
			{
				case CardReceiver.EnumDisconectLANResult.INFO_NORMAL_DISCONNECT:
					message = "WLSDカードの無線LANを切断しました。";
					break;
				case CardReceiver.EnumDisconectLANResult.ERROR_CANT_DISCONNECT:
					message = "WLSDカードの無線LAN切断に失敗しました。";
					break;
				case CardReceiver.EnumDisconectLANResult.ERR_EXCEPTION:
					message = "WLSDカードの無線LAN切断でエラーがありました。";
					break;
			}
			LogWriter.Write(String.Format("[{0}] {1}", receiver.CardSpec.WLSDMonitorSetting.CardDetailName, message));
			// A blank line after the disconnect result marks the end of the card's connection
			// cycle.
			LogWriter.EmptyLine();
		}
		/// <summary>
		/// Vendor.cgiの送信完了
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="cgiType"></param>
		/// <param name="response"></param>
		private void _Receiver_OnSendVendorCgiComplete(CardReceiver receiver, VendorCgiType cgiType, WLSDApiResponse response)
		{
			// Uses the task label from _GetVendorCgiTaskName; an unlisted type gives an empty
			// label.
			LogWriter.WriteDebug(String.Format("[{0}] {1}に成功しました。",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName,
				this._GetVendorCgiTaskName(cgiType)));
		}

		/// <summary>
		/// Vendor.cgiの送信失敗
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="cgiType"></param>
		/// <param name="stat"></param>
		private void _Receiver_OnSendVendorCgiFailure(CardReceiver receiver, VendorCgiType cgiType, System.Net.HttpStatusCode stat)
		{
			// Only the task label is written; the HTTP status passed in does not appear in the
			// line.
			LogWriter.WriteDebug(String.Format("[{0}] {1}に失敗しました。",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName,
				this._GetVendorCgiTaskName(cgiType)));
		}

		/// <summary>
		/// Vendor.cgiの送信中断
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="cgiType"></param>
		/// <param name="stat"></param>
		private void _Receiver_OnSendVendorCgiCanceld(CardReceiver receiver, VendorCgiType cgiType, CardReceiver.EnumVendorCGICancelStat stat)
		{
			// A cancel status not matched below leaves the reason empty, and the second line then
			// reads "原因：" with nothing after it.
			String reason = String.Empty;
			switch (stat)
			{
				case CardReceiver.EnumVendorCGICancelStat.ERROR_CANCELED:
					reason = @"デバッグ画面での入力パラメータ不正です";
					break;
				case CardReceiver.EnumVendorCGICancelStat.NODATA_Vendor_303:
					reason = @"Vendor.cgi?op=303のレスポンスでIDの種類「0」が返されました";
					break;
			}
			// cgiType.ToString gives the enum member name, such as Vendor_cgi_303, not the label
			// from _GetVendorCgiTaskName.
			LogWriter.Write(String.Format("[{0}] Vendor.cgi（{1}）の送信がキャンセルされました。",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName,
				cgiType.ToString()));
			LogWriter.Write(String.Format("[{0}] 原因：{1}",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName,
				reason));
		}

		/// <summary>
		/// Vendor.cgiのポーリングデバッグ入力パラメータ要求
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="cgiType"></param>
		/// <returns></returns>
		private String[] _Receiver_OnRequestVendorCgiDebugParams(CardReceiver receiver, VendorCgiType cgiType)
		{
			// Supplies no debug parameters and returns null to the receiver.
			return null;
		}

		/// <summary>
		/// 例外のキャッチ
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="ex"></param>
		private void _Receiver_OnReceiverException(CardReceiver receiver, Exception ex)
		{
			// All exception details go to the debug log only, so the normal log has no record of
			// these errors.
			LogWriter.WriteDebug(String.Format("[{0}] 受信処理でエラーがありました。{1}",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName, ex.Message));
			LogWriter.WriteDebug(String.Format(" 場所：{0}", ex.Source));
			// Only the first inner exception's message is shown; deeper ones are not walked.
			if (ex.InnerException != null)
			{
				LogWriter.WriteDebug(String.Format(" 詳細：{0}", ex.InnerException.Message));
			}
		}

		#region 取込リスト

		/// <summary>
		/// 取込リストファイルのロード
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="filePath"></param>
		/// <param name="listCount"></param>
		private void _Receiver_OnCaptureListFileLoad(CardReceiver receiver, String filePath, int listCount)
		{
			// Loading is logged at normal level with the file and entry count; saving below is
			// logged at debug level.
			LogWriter.Write(String.Format("[{0}] 取込リストをロードしました（ファイル：{1} リスト件数：{2}）。",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName, filePath, listCount));
		}

		/// <summary>
		/// 取込リストファイルのセーブ
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="filePath"></param>
		/// <param name="listCount"></param>
		private void _Receiver_OnCaptureListFileSave(CardReceiver receiver, String filePath, int listCount)
		{
			LogWriter.WriteDebug(String.Format("[{0}] 取込リストをセーブしました（ファイル：{1} リスト件数：{2}）。",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName, filePath, listCount));
		}

		/// <summary>
		/// 取込済みのファイルを読み飛ばし
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="captureKey"></param>
		private void _Receiver_OnAlreadyCaptured(CardReceiver receiver, String captureKey)
		{
			// The key of a file skipped because the capture list already records it.
			LogWriter.WriteDebug(String.Format("[{0}] 指定ファイルの取込記録が確認されました。(key={1})",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName, captureKey));
		}

		/// <summary>
		/// 取込キーを取込リストに追加
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="captureKey"></param>
		private void _Receiver_OnCaptureKeyAdded(CardReceiver receiver, String captureKey)
		{
			LogWriter.WriteDebug(String.Format("[{0}] 取込リストに情報を追加しました。(key={1})",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName, captureKey));
		}

		/// <summary>
		/// 取込キーを取込リストに追加しようとしたが既存
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="captureKey"></param>
		private void _Receiver_OnCaptureKeyAlreadyExist(CardReceiver receiver, String captureKey)
		{
			// Normal level, unlike the added and already-captured lines, which go only to the
			// debug log.
			LogWriter.Write(String.Format("[{0}] 指定ファイルは既に取込履歴が記録済みのため取込リストへの追加はキャンセルされました。(key={1})",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName, captureKey));
		}

		/// <summary>
		/// 取込リスト最大値に達したため最古の取込み済み情報を削除
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="removedCaptureKey"></param>
		/// <param name="maxCount"></param>
		private void _Receiver_OnCaptureKeyFull(CardReceiver receiver, String removedCaptureKey, int maxCount)
		{
			// Logs the configured maximum and the key removed to make room.
			LogWriter.Write(String.Format("[{0}] 取込リストが上限に達しました。（最大{1}件）。古い情報を削除します（RemovedKey={2}）",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName, maxCount, removedCaptureKey));
		}

		#endregion

		#region ポーリング操作

		/// <summary>
		/// ポーリング開始
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnPollingStart(CardReceiver receiver)
		{
			// Polling start and stop go to the normal log, and intermediate notices go to the
			// debug log.
			LogWriter.Write(String.Format("[{0}] ポーリング：開始しました。",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// ポーリング通知
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="message"></param>
		private void _Receiver_OnPollingStatNotice(CardReceiver receiver, String message)
		{
			LogWriter.WriteDebug(String.Format("[{0}] ポーリング：{1}",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName, message));
		}

		/// <summary>
		/// ポーリング終了
		/// </summary>
		/// <param name="receiver"></param>
		private void _Receiver_OnPollingStop(CardReceiver receiver)
		{
			LogWriter.Write(String.Format("[{0}] ポーリング：停止しました。",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName));
		}

		/// <summary>
		/// ポーリングでの例外発生
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="e"></param>
		private void _Receiver_OnPollingException(CardReceiver receiver, Exception e)
		{
			// Only the exception message is written, with no source or inner detail.
			LogWriter.Write(String.Format("[{0}] ポーリング：エラーがありました（{1}）",
					receiver.CardSpec.WLSDMonitorSetting.CardDetailName, e.Message));
		}
		#endregion

		#region 受信モジュールのシャットダウン


		/// <summary>
		/// Logs the exception message, then closes the form the same way as the exit handler.
		/// </summary>
		private void _Receiver_OnReceiverShutdown(CardReceiver receiver, Exception e)
		{
			LogWriter.Write(
				String.Format("[{0}] 想定外のエラーにより受信モジュールの監視ループを外れました。アプリケーションを終了します。（エラー：{1}）",
				receiver.CardSpec.WLSDMonitorSetting.CardDetailName,
				e.Message));
			// Posted to the UI thread because this event is raised on the receiver's thread.
			this.BeginInvoke(new MethodInvoker(this.Close));
		}
		#endregion


		private void _Receiver_OnDebugOutput(String message)
		{
			// The message is passed as an argument to "{0}" rather than used as the format string,
			// so braces in the receiver's text don't break String.Format.
			LogWriter.WriteDebug(String.Format("{0}", message));
		}

		#endregion


		#region Windows フォーム デザイナーで生成されたコード

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// Designer components are disposed only on explicit disposal; the base Form disposal
			// runs in both cases.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナー サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			this.txtLog = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtLog
			// 
			this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtLog.Location = new System.Drawing.Point(0, 0);
			this.txtLog.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.txtLog.Multiline = true;
			this.txtLog.Name = "txtLog";
			this.txtLog.Size = new System.Drawing.Size(384, 238);
			this.txtLog.TabIndex = 0;
			// 
			// FrmReceiver
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(384, 238);
			this.Controls.Add(this.txtLog);
			this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmReceiver";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "受信";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Shown += new System.EventHandler(this.FrmReceiver_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

	}
}
