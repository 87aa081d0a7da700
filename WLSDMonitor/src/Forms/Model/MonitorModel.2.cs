/*
 * Hosts a named-pipe WCF endpoint that a separate receiver process calls into, and passes each
 * call on to the UI update delegates the view model supplies. StartReciever opens the host at an
 * address ending in the card's MAC address. It then launches WLSDReceiver.exe from the entry
 * assembly's folder, passing that card's spec XML, and watches for the process to exit. Each
 * incoming IProcess call runs on a thread-pool task and pushes values through the delegates.
 * StatusToMonitor answers "exit" once ExitReciever has set _IsExit, and that answer is how a stop
 * request reaches the receiver. When the receiver exits, Process_Exited either restarts it or
 * resets the UI to stopped, and Close only acts on a host that Open has opened.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using WLSDManagerLib.WLSDCard;
using WLSDProcessLib.IPC;
using WLSDMonitor.Common;
using System.Threading.Tasks;
using WLSDProcessLib;

namespace WLSDMonitor.Forms.Model
{
	/// <summary>
	/// カードタブの表示モデルクラス
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public class MonitorModel : IProcess, IDisposable
	{
        /// <summary>
        /// プロパティの更新デリゲート
        /// </summary>
        /// <param name="value">ステータス情報</param>
        public delegate void UpdatePropertyDelegate(string value);

		/// <summary>
		/// プロパティの更新
		/// </summary>
        private UpdatePropertyDelegate _UpdateProperty = null;

        /// <summary>
        /// ボタンの有効／無効の更新デリゲート
        /// </summary>
        /// <param name="value">ボタンを有効/無効</param>
        public delegate void UpdateEnabledDelegate(bool value);

        /// <summary>
        /// ボタンの有効／無効の更新
        /// </summary>
        private UpdateEnabledDelegate _UpdateEnabled = null;

        /// <summary>
        /// スイッチボタンの状態更新デリゲート
        /// </summary>
        /// <param name="Switch">スイッチ</param>
        public delegate void UpdateSwitchDelegate(bool value);

        /// <summary>
        /// スイッチボタンの状態更新
        /// </summary>
        private UpdateSwitchDelegate _UpdateSwitch = null;

        /// <summary>
        /// サムネイルの更新デリゲート
        /// </summary>
        /// <param name="value">サムネイル</param>
        public delegate void UpdateThumbnailDelegate(string value, string ext);

        /// <summary>
        /// サムネイルの更新
        /// </summary>
        private UpdateThumbnailDelegate _UpdateThumbnail = null;

        /// <summary>
        /// 進捗状態の更新デリゲート
        /// </summary>
        /// <param name="value">進捗状態</param>
        public delegate void UpdateProgressDelegate(int value);

        /// <summary>
        /// 進捗状態の更新
        /// </summary>
        private UpdateProgressDelegate _UpdateProgress = null;

        /// <summary>
        /// 空き容量の更新デリゲート
        /// </summary>
        /// <param name="percent">空き容量の残量率</param>
        public delegate void UpdateUsedPercentDelegate(float value);

        /// <summary>
        /// 空き容量率の更新
        /// </summary>
        private UpdateUsedPercentDelegate _UpdateUsedPercent = null;

        /// <summary>
        /// WiFiのRSSI値更新デリゲート
        /// </summary>
        /// <param name="rssi">RSSI値</param>
        public delegate void UpdateRSSIDelegate(string value);

        /// <summary>
        /// WiFiのRSSI値更新
        /// </summary>
        private UpdateRSSIDelegate _UpdateRSSI = null;

        /// <summary>
        /// 基本情報更新デリゲート
        /// </summary>
        /// <param name="value">基本情報</param>
        public delegate void UpdateBasicInfoDelegate(string value);

        /// <summary>
        /// WiFi情報更新デリゲート
        /// </summary>
        /// <param name="value">WiFi情報</param>
        public delegate void UpdateWifiInfoDelegate(string value);
        /// <summary>
        /// 基本情報の更新
        /// </summary>
        private UpdateBasicInfoDelegate _UpdateBasicInfo = null;

        /// <summary>
        /// WiFi情報更新
        /// </summary>
        private UpdateWifiInfoDelegate _UpdateWifiInfo = null;

        /// <summary>
        /// 通信状態更新デリゲート
        /// </summary>
        /// <param name="value">通信状態</param>
        public delegate void UpdateConnectStatusDelegate(int value);

        /// <summary>
        /// 通信状態の更新
        /// </summary>
        private UpdateConnectStatusDelegate _UpdateConnectStatus = null;

        /// <summary>
        /// IPCサーバー
        /// </summary>
        private ServiceHost _Host = null;

        /// <summary>
        /// 開いているかどうか
        /// </summary>
        private bool _IsOpen = false;

        /// <summary>
        /// Exitされたことを表す
        /// </summary>
        private bool _IsExit = false;

        /// <summary>
        /// コンストラクット
        /// </summary>
        public MonitorModel 
            (
            UpdatePropertyDelegate updateProperty, 
            UpdateEnabledDelegate updateEnabled,
            UpdateSwitchDelegate updateSwitch,
            UpdateThumbnailDelegate updateThumbnail,
            UpdateProgressDelegate updateProgress,
            UpdateUsedPercentDelegate updateUsedPercent,
            UpdateRSSIDelegate updateRSSI,
            UpdateBasicInfoDelegate updateBasicInfo,
            UpdateWifiInfoDelegate updateWifiInfo,
            UpdateConnectStatusDelegate updateConnectStatus
            )
		{
			// None of the callbacks is null-checked here or at their call sites, so every later
			// update assumes the caller passed a non-null delegate for each slot; CardInfo passes
			// all ten.
			_UpdateProperty = updateProperty;
            _UpdateEnabled = updateEnabled;
            _UpdateSwitch = updateSwitch;
            _UpdateThumbnail = updateThumbnail;
            _UpdateProgress = updateProgress;
            _UpdateUsedPercent = updateUsedPercent;
            _UpdateRSSI = updateRSSI;
            _UpdateBasicInfo = updateBasicInfo;
            _UpdateWifiInfo = updateWifiInfo;
            _UpdateConnectStatus = updateConnectStatus;
		}

        /// <summary>
        /// Card MAC address for the current receiver session, set by StartReciever and read again
        /// by Process_Exited and ProcessExitDispMessage.
        /// </summary>
        string _MacAddress = string.Empty;

         /// <summary>
         /// IPCサーバーを起動する
         /// </summary>
        public void Open(string macAddress)
        {
            // The host is built around this existing instance, which a ServiceHost given an object
            // requires InstanceContextMode.Single for, so all pipe calls reach this one model and
            // its delegates.
            _Host = new ServiceHost(this, new Uri(Service.GetBaseAddress()));
            // Appending '/' and the MAC address gives each card its own endpoint address under the
            // shared base address, so hosts for different cards do not collide.
            _Host.AddServiceEndpoint(typeof(IProcess), new NetNamedPipeBinding(), Service.GetEndpoint() + '/' + macAddress);
            _Host.Open();
            // Recorded so Close can tell whether there is an opened host to close.
            _IsOpen = true;
        }

        /// <summary>
        /// 開いていたら閉じる
        /// </summary>
        public void Close()
        {
            // Close is reached from Dispose and from both branches of Process_Exited, so the flag
            // keeps a host that was never opened, or is already closed, from being closed again.
            if (_IsOpen)
            {
                _Host.Close();
                _IsOpen = false;
            }
        }

        /// <summary>
        /// 開放
        /// </summary>
        public void Dispose()
        {
            // Only these two callbacks are cleared; the rest stay assigned, and the host is closed
            // through the guarded Close.
            _UpdateProperty = null;
            _UpdateEnabled = null;
            Close();
        }

        /// <summary>
        /// 受信を開始する
        /// </summary>
        public void StartReciever(string macAddress)
        {
            // Stored before anything else because Process_Exited relies on it to decide on, and
            // perform, a restart for the same card.
            _MacAddress = macAddress;

            // Each call creates a fresh ServiceHost; the restart path in Process_Exited closes the
            // previous one first so the same address can be reused.
            Open(macAddress);

            // The receiver executable is expected in the same directory as the running monitor's
            // entry assembly.
            string targetProcessPath = Assembly.GetEntryAssembly().Location;
            string receiverPath = Path.GetDirectoryName(targetProcessPath) +
                                  "\\" +
              		              "WLSDReceiver.exe";

            // Per-card spec file, e.g. MAC "X" resolves to CurrentDocFolder\CardSpecFolder\X.xml.
            string cardSpecFilePath = WLSDDefine.CurrentDocFolder + @"\CardSpecFolder\" + macAddress + ".xml";

            // Cleared so that a new receiver gets "continue" from StatusToMonitor rather than an
            // "exit" left over from a previous stop.
            _IsExit = false;

            // The spec path is wrapped in quotes so a folder containing spaces arrives as a single
            // argument; status 1 (searching) is shown right after launch.
            Process p = Process.Start(receiverPath, $"\"{cardSpecFilePath}\"");
            _UpdateConnectStatus(1); // 検索中
            // Exited is only raised when EnableRaisingEvents is true.
            p.EnableRaisingEvents = true;
            p.Exited += Process_Exited;
            
        }
        /// <summary>
        /// プロセス終了イベントキャッチ
        /// </summary>
        private void Process_Exited(object sender, EventArgs e)
        {
            // Exited is raised on a thread-pool thread; ExitCode can be read here because the
            // process has already ended.
            Process p = (Process)sender;
            int exitCode = p.ExitCode;     // 0 is normal termination

            // プロセスが予期せず終了した場合、再度起動する
            if (ToggleButtonStatus.FetchStatus(_MacAddress) && exitCode != 0)
            {
                // The restart branch runs only when the saved toggle for this card is still on and
                // the exit code is nonzero; the old host is closed first because StartReciever
                // opens a new one at the same address.
                Close();
                StartReciever(_MacAddress);
            } else
            {
                // 終了通知も実施
                if (exitCode == 0)
                    ToggleButtonStatus.SaveStatus(_MacAddress, false);
                // In the stop branch a zero exit code also clears the saved toggle. Status 7
                // (stopped) is then shown and OutputConnectStatusStopping is started without being
                // awaited, so this handler goes on at once.
                _UpdateConnectStatus(7); // 処理を終了
                OutputConnectStatusStopping();
                // The connecting flag is cleared, the switch is turned off (which also restores
                // the saved basic info), and the host is closed.
                ConnectingState.ConnectingStateOff(_MacAddress);
                _UpdateSwitch(false);
                Close();
            }
            
        }

        /// <summary>
        /// 受信を終了する
        /// </summary>
        public void ExitReciever()
        {
            // Only a flag is set here; the receiver finds out on its next StatusToMonitor call,
            // which returns "exit". Status 6 (waiting) stays shown until Process_Exited sets 7.
            _UpdateConnectStatus(6); // 処理終了の完了待ち
            _IsExit = true;
        }

        /// <summary>
        /// Uses binary units with two-decimal rounding: 1,610,612,736 gives 1.5GB, 5,000,000 gives
        /// 4.77MB (5000000/1048576 ≈ 4.768), and 1023 gives "1023B"; the decimal separator follows
        /// the current culture.
        /// </summary>
        private string _FormatSize(long amt)
        {
            if (amt >= Math.Pow(2, 30))
            {
                return Math.Round(amt / Math.Pow(2, 30), 2).ToString() + "GB";
            }
            else if (amt >= Math.Pow(2, 20))
            {
                return Math.Round(amt / Math.Pow(2, 20), 2).ToString() + "MB";
            }
            else if (amt >= Math.Pow(2, 10))
            {
                return Math.Round(amt / Math.Pow(2, 10), 2).ToString() + "KB";
            }
            else
            {
                return amt.ToString() + "B";
            }
        }

        /// <summary>
        /// 非同期の関数の実行
        /// </summary>
        /// <param name="sec">秒</param>
        /// <returns>Task実行が可能か否か</returns>
        Task<string> IProcess.ExecuteAsync(string sec)
        {
            Random r = new Random();
            return Task.Run(
                        () =>
                        {
                            // Buttons are disabled around the Result update, then the input string
                            // is echoed back as the task result.
                            _UpdateEnabled(false);
                            _UpdateProperty(sec);
                            _UpdateEnabled(true);

                            return sec;
                        }
                        );

        }

        /// <summary>
        /// 進捗状態の更新を非同期実行
        /// </summary>
        /// <param name="progress">完了模</param>
        /// <param name="Thumbnail">サムネイル</param>
        /// <returns>イベントハンドラに引き渡された引数</returns>
        Task<string> IProcess.ProgressToMonitor(int progress, string Thumbnail, string ext)
        {
            return Task.Run(
                        () =>
                        {
                            // Progress and thumbnail are pushed first. Below 100 the tray icon
                            // shows connecting, e.g. 40 leaves the bar at 40 with the icon on. At
                            // 100 or more the icon is switched off and the bar is reset to 0. The
                            // result is always an empty string.
                            _UpdateProgress(progress);
                            _UpdateThumbnail(Thumbnail, ext);
                            if (progress < 100)
                            {
                                TasktrayIcon.ConnectIcon(true);
                            } else
                            {
                                TasktrayIcon.ConnectIcon(false);
                                _UpdateProgress(0);
                            }
                            string result = "";
                            return result;
                        }
                        );
        }

        /// <summary>
        /// 受信状態を受け取り、通信状態、空き容量%、基本情報、WiFi情報にステータス情報を反映させる。
        /// また、本Monitorが送受信したプロセスの終了を通知している場合は、"exit"を返却する。
        /// </summary>
        /// <param name="receivingInfo"></param>
        /// <returns></returns>
        Task<string> IProcess.StatusToMonitor(Dictionary<Service.RECEIVING_INFO_KEY, object> receivingInfo)
        {
            return Task.Run(
                () =>
                {
                    // After ExitReciever, every status call returns "exit" without touching the
                    // UI; otherwise the call ends with "continue".
                    if (_IsExit)
                    {
                        return "exit";
                    }
                    else
                    {
                        // 通信状態
                        int connectStatus = (int)receivingInfo[Service.RECEIVING_INFO_KEY.CONNECTSTATUS];
                        _UpdateConnectStatus(connectStatus);

                        // WiFiのRSSIメーター
                        _UpdateRSSI(receivingInfo[Service.RECEIVING_INFO_KEY.RSSI].ToString());

                        // WiFi情報
                        _UpdateWifiInfo(Properties.Resources.ToolTip_Mode + " : " + receivingInfo[Service.RECEIVING_INFO_KEY.MODE].ToString()
                             + "\n" + Properties.Resources.ToolTip_Ssid + " : " + receivingInfo[Service.RECEIVING_INFO_KEY.SSID].ToString()
                             + "\n" + Properties.Resources.ToolTip_MacAddress + " : " + receivingInfo[Service.RECEIVING_INFO_KEY.WIFI_MACADDRESS].ToString()
                             + "\n" + Properties.Resources.ToolTip_RSSI + " : " + receivingInfo[Service.RECEIVING_INFO_KEY.RSSI].ToString() + " % ");

                        // The reported MAC address keys the capacity and last-receive values saved
                        // below.
                        string macAddress = receivingInfo[Service.RECEIVING_INFO_KEY.MACADDRESS].ToString();

                        string ipAddress = receivingInfo[Service.RECEIVING_INFO_KEY.IPADDRESS].ToString();

                        // These casts expect the exact boxed types int, long, float and DateTime;
                        // a missing key or a different type throws inside the task and faults it
                        // instead of returning a string.
                        long totalSize = (long)receivingInfo[Service.RECEIVING_INFO_KEY.SIZE];

                        float percent = (float)receivingInfo[Service.RECEIVING_INFO_KEY.AVAILABLEPERCENT];

                        // Formatted to the minute so it can be compared with the DateTime.MinValue
                        // string below, which uses the same pattern.
                        string lastReceiveDttm = ((DateTime)receivingInfo[Service.RECEIVING_INFO_KEY.LASTRECEIVEDTTM]).ToString("yyyy/MM/dd HH:mm");

                        // 送受信中の時だけ基本情報を更新する
                        if ((connectStatus == 2) || (connectStatus == 3))
                        {
                            // Capacity and basic info are refreshed only while status is 2
                            // (connecting) or 3 (transferring) and the card reports a nonzero
                            // size, so the tooltip keeps its previous text otherwise.
                            if (totalSize != 0)
                            {
                                // Example: total 8,589,934,592 with percent 0.25 gives
                                // 8,589,934,592 − 2,147,483,648 = 6,442,450,944, so capacity reads
                                // "6GB/8GB"; the float product is truncated by the cast to long.
                                long availableSize = (long)(totalSize - totalSize * percent);

                                string totalSizeText = _FormatSize(totalSize);
                                string availableSizeText = _FormatSize(availableSize); ;
                                string capacity = availableSizeText + "/" + totalSizeText;

                                // A last-receive time equal to DateTime.MinValue is shown blank
                                // and not saved, so an earlier saved time is kept.
                                if (lastReceiveDttm == DateTime.MinValue.ToString("yyyy/MM/dd HH:mm"))
                                    lastReceiveDttm = string.Empty;
                                else
                                    BasicInfoState.SaveLastReceiveDttm(macAddress, lastReceiveDttm);

                                // Saved per MAC so CardInfo.SavedBasicInfo can still show capacity
                                // after receiving stops.
                                BasicInfoState.SaveCapacity(macAddress, capacity);

                                // 空き容量%
                                _UpdateUsedPercent(percent);

                                // 基本情報
                                _UpdateBasicInfo(Properties.Resources.ToolTip_MacAddress + " : " + macAddress
                                    + "\n" + Properties.Resources.ToolTip_IpAddress + " : " + ipAddress
                                    + "\n" + Properties.Resources.ToolTip_Capacity + " : " + capacity
                                    + "\n" + Properties.Resources.ToolTip_LastReceiveDttm + " :  " + lastReceiveDttm);
                            }
                        }

                        return "continue";
                    }

                }
            );
        }

        /// <summary>
        /// 通信情報を表示しているUIの初期化を行う。
        /// </summary>
        /// <returns></returns>
        Task<string> IProcess.ExitReceiver()
        {
            return Task.Run(
                        () =>
                        {
                            // Re-enables the buttons and clears both tooltips by passing null.
                            _UpdateEnabled(true);
                            _UpdateBasicInfo(null);
                            _UpdateWifiInfo(null);

                            return "";
                        });
        }

        /// <summary>
        /// 接続状態の更新を非同期実行
        /// </summary>
        private Task OutputConnectStatusStopping()
        {
            return Task.Run(
                () =>
                {
                    // After a fixed 5-second delay status 0 is sent; CardInfo turns that into the
                    // "stopping" text only if the current text is empty or "stopped".
                    Thread.Sleep(5000);
                    _UpdateConnectStatus(0);
                    
                });
        }

        /// <summary>
        /// Receiver.exeなどが例外送出した旨を通知し、UIを初期化する。
        /// </summary>
        /// <returns></returns>
        Task<string> IProcess.ProcessExitDispMessage()
        {
            return Task.Run(() =>
            {
                // Clearing the saved toggle means that if the receiver then exits with a nonzero
                // code, Process_Exited takes the stop branch instead of restarting.
                ToggleButtonStatus.SaveStatus(_MacAddress, false);

                _UpdateEnabled(true);
                _UpdateBasicInfo(null);
                _UpdateWifiInfo(null);
                // The message box runs on its own task, so this call returns "" without waiting
                // for the user to close the dialog.
                Task.Factory.StartNew(() => MessageBox.Show(Properties.Resources.AppInfoErrContent, string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), MessageBoxButton.OK, MessageBoxImage.Error));

                return "";
            }
            );
        }

    }
}
