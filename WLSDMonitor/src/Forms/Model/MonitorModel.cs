/*
 * Hosts a WCF named-pipe service for one card, identified by its MAC address, and starts a
 * separate WLSDReceiver.exe process that calls back into it through IProcess. StartReciever
 * remembers the MAC address, opens the host and launches the receiver. Each callback then runs on
 * the thread pool and pushes values to the view through the ten delegates given to the
 * constructor. _IsExit lets ExitReciever ask the receiver to stop, and _IsOpen keeps Close
 * idempotent. When the receiver exits with a nonzero code while the saved toggle is still on,
 * Process_Exited closes the host and starts a new receiver.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Reflection;
using System.Threading.Tasks;
using System.ServiceModel;
using WLSDManagerLib.WLSDCard;
using WLSDMonitor.Common;
using WLSDMonitor.Forms.View;
using WLSDProcessLib.IPC;
using WLSDManagerLib.Equipment.Log;

namespace WLSDMonitor.Forms.Model
{
    /// <summary>
    /// Single instance mode is required because Open passes this already-built object to
    /// ServiceHost, so every pipe call reaches the same instance and shares its fields.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class MonitorModel : IProcess, IDisposable
    {
        #region "Fields"
        /// <summary>
        /// A new host is created on every Open, so each restart replaces the previous one.
        /// </summary>
        private ServiceHost _Host;

        /// <summary>
        /// These callbacks are invoked inside Task.Run bodies, so they run on thread-pool threads
        /// rather than the WPF UI thread.
        /// </summary>
        public delegate void UpdatePropertyDelegate(string value);

        public delegate void UpdateEnabledDelegate(bool value);

        public delegate void UpdateSwitchDelegate(bool value);

        public delegate void UpdateThumbnailDelegate(string value, string ext);
        public delegate void UpdateProgressDelegate(int value);
        public delegate void UpdateUsedPercentDelegate(float value);
        public delegate void UpdateRSSIDelegate(string value);
        public delegate void UpdateBasicInfoDelegate(string value);
        public delegate void UpdateWifiInfoDelegate(string value);
        /// <summary>
        /// Receives ComDefines status constants, or the raw CAMERATYPE value forwarded by
        /// StatusToMonitor.
        /// </summary>
        public delegate void UpdateConnectStatusDelegate(int value);

        private UpdatePropertyDelegate _UpdateProperty;

        private UpdateEnabledDelegate _UpdateEnabled;

        private UpdateSwitchDelegate _UpdateSwitch;

        private UpdateThumbnailDelegate _UpdateThumbnail;

        private UpdateProgressDelegate _UpdateProgress;

        private UpdateUsedPercentDelegate _UpdateUsedPercent;

        private UpdateRSSIDelegate _UpdateRSSI;

        private UpdateBasicInfoDelegate _UpdateBasicInfo;

        private UpdateWifiInfoDelegate _UpdateWifiInfo;

        private UpdateConnectStatusDelegate _UpdateConnectStatus;

        /// <summary>
        /// Set only after _Host.Open succeeds, so Close does nothing if Open threw or the host is
        /// already closed.
        /// </summary>
        private bool _IsOpen;

        /// <summary>
        /// Set by ExitReciever and cleared by StartReciever; while it is true, StatusToMonitor
        /// answers "exit" and leaves the view untouched.
        /// </summary>
        private bool _IsExit;

        /// <summary>
        /// Kept so Process_Exited can restart the same card and the certificate and exit handlers
        /// can save its toggle state.
        /// </summary>
        private string _MacAddress = string.Empty;

        #endregion "Fields"

        #region "Constructor"

        /// <summary>
        /// 一般コンストラクタ
        /// </summary>
        /// <param name="updateProperty"></param>
        public MonitorModel(UpdatePropertyDelegate updateProperty, UpdateEnabledDelegate updateEnabled,
            UpdateSwitchDelegate updateSwitch, UpdateThumbnailDelegate updateThumbnail, UpdateProgressDelegate updateProgress, UpdateUsedPercentDelegate updateUsedPercent
            , UpdateRSSIDelegate updateRSSI, UpdateBasicInfoDelegate updateBasicInfo, UpdateWifiInfoDelegate updateWifiInfo, UpdateConnectStatusDelegate updateConnectStatus)
        {
            // No null checks are made, so a null delegate fails only when its callback is first
            // invoked.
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

        #endregion "Constructor"

        #region "Methods"

        /// <summary>
        /// サービスを開始する
        /// </summary>
        /// <param name="macAddress">MACアドレス</param>
        public void Open(string macAddress)
        {
            // The endpoint's relative address gets "/" plus the MAC address appended, so each card
            // gets its own pipe address under the shared base.
            _Host = new ServiceHost(this, new[] { new Uri(Service.GetBaseAddress()) });
            _Host.AddServiceEndpoint(typeof(IProcess), new NetNamedPipeBinding(), Service.GetEndpoint() + "/" + macAddress);
            // If Open throws, _IsOpen stays false and Close will not touch this host.
            _Host.Open();
            _IsOpen = true;
        }

        /// <summary>
        /// サービスを停止する
        /// </summary>
        public void Close()
        {
            // Makes repeated calls harmless; Process_Exited and Dispose can both reach this.
            if (this._IsOpen)
            {
                this._Host.Close();
                this._IsOpen = false;
            }
        }

        /// <summary>
        /// 本体削除時処理
        /// </summary>
        public void Dispose()
        {
            // Only the property and enabled callbacks are cleared here; the host is then closed
            // through the _IsOpen guard.
            _UpdateProperty = null;
            _UpdateEnabled = null;
            Close();
        }

        /// <summary>
        /// 受信処理を開始
        /// </summary>
        /// <param name="macAddress"></param>
        public void StartReciever(string macAddress)
        {
            // Stored before anything else so Process_Exited can restart with the same address.
            _MacAddress = macAddress;
            this.Open(macAddress);
            // The receiver executable is looked up in the entry assembly's directory.
            string fileName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\WLSDReceiver.exe";
            // The receiver is given the per-card spec XML, named after the MAC address.
            string xmlName = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + macAddress + ".xml";
            // Cleared before launch so that status reports from the new receiver are processed.
            _IsExit = false;
            // The XML path is quoted so a folder name with spaces reaches the receiver as a single
            // argument.
            Process process = Process.Start(fileName, "\"" + xmlName + "\"");
            _UpdateConnectStatus(ComDefines.CStatusSearching);
            //プロセス終了を検知する関数が実行されるよう設定
            process.EnableRaisingEvents = true;
            // Without EnableRaisingEvents, Exited would not fire; the handler runs on a background
            // thread.
            process.Exited += Process_Exited;
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            // The exit code decides between an automatic restart, a clean stop, and a plain stop.
            int rc = ((Process)sender).ExitCode;
            // Restarts only when the saved toggle for this card is still on and the receiver
            // failed. The old host is closed first so the new one can register the same pipe
            // address.
            if (ToggleButtonStatus.FetchStatus(_MacAddress) && rc != 0)
            {
                Close();
                this.StartReciever(_MacAddress);
                return;
            }
            
            // A clean exit turns the saved toggle off; a failure with the toggle already off skips
            // this save.
            if(rc == 0)
            {
                ToggleButtonStatus.SaveStatus(this._MacAddress, false);
            }
            _UpdateConnectStatus(ComDefines.CStatusStopped);
            // Not awaited, so "stopping" reaches the view about five seconds after "stopped".
            OutputConnectStatusStopping();
            ConnectingState.ConnectingStateOff(_MacAddress);
            _UpdateSwitch(false);
            this.Close();
        }

        /// <summary>
        /// 受信処理を中止
        /// </summary>
        public void ExitReciever()
        {
            // Only raises the flag; the receiver learns of it on its next StatusToMonitor call,
            // which returns "exit".
            _UpdateConnectStatus(ComDefines.CStatusWaiting);
            _IsExit = true;
        }

        /// <summary>
        /// Uses binary units with two decimals, for example 1,572,864 gives 1.5MB and 512 gives
        /// 512B. The number is formatted with the current culture, and negative values fall through
        /// to the byte branch.
        /// </summary>
        private string _FormatSize(Int64 amt)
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
        #endregion "Methods"

        #region "Implements"

        /// <summary>
        /// IPCプロパティ更新
        /// </summary>
        /// <param name="sec"></param>
        /// <returns></returns>
        Task<string> IProcess.ExecuteAsync(string sec)
        {
            // Disables the view, applies the received string, enables the view again, and returns
            // the same string to the caller.
            return Task.Run(() =>
            {
                _UpdateEnabled(false);
                _UpdateProperty(sec);
                _UpdateEnabled(true);

                return sec;
            });
        }

        /// <summary>
        /// Progress、Thumbnail更新
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="Thumbnail"></param>
        /// <returns></returns>
        Task<string> IProcess.ProgressToMonitor(int progress, string Thumbnail, string ext)
        {
            // Progress below 100 lights the tray connect icon. At 100 or above, the icon is turned
            // off and the bar is reset to 0 after the thumbnail has been shown.
            return Task.Run(() =>
            {
                _UpdateProgress(progress);
                _UpdateThumbnail(Thumbnail, ext);
                if (progress < 100)
                {
                    TasktrayIcon.ConnectIcon(true);
                }
                else
                {
                    TasktrayIcon.ConnectIcon(false);
                    _UpdateProgress(0);
                }
                return "";
            });
        }

        /// <summary>
        /// 各ステータス情報受信
        /// </summary>
        /// <param name="receivingInfo"></param>
        /// <returns></returns>
        Task<string> IProcess.StatusToMonitor(Dictionary<Service.RECEIVING_INFO_KEY, object> receivingInfo)
        {
            // The returned "exit" or "continue" tells the receiver whether the user has asked it
            // to stop.
            return Task.Run(() =>
            {
                //ユーザーからの停止要求時は処理終了
                if (_IsExit)
                {
                    return "exit";
                }

                //接続ステータス更新
                int connectStatus = (int)receivingInfo[Service.RECEIVING_INFO_KEY.CAMERATYPE];
                // Unboxing to int requires the CAMERATYPE entry to hold an int; a missing key or
                // another boxed type throws inside the task.
                _UpdateConnectStatus(connectStatus);

                //電波受信レベル更新
                _UpdateRSSI((receivingInfo[Service.RECEIVING_INFO_KEY.WIFI_RSSI]).ToString());
                
                //ネットワーク情報更新
                _UpdateWifiInfo(string.Format("{1} : {0}\n{3} : {2}\n{5} : {4}\n{7} : {6} % ",
                    receivingInfo[Service.RECEIVING_INFO_KEY.WIFI_MODE].ToString(),
                    Properties.Resources.ToolTip_Mode,
                    receivingInfo[Service.RECEIVING_INFO_KEY.WIFI_SSID].ToString(),
                    Properties.Resources.ToolTip_Ssid,
                    receivingInfo[Service.RECEIVING_INFO_KEY.WIFI_MACADDR].ToString(),
                    Properties.Resources.ToolTip_MacAddress,
                    receivingInfo[Service.RECEIVING_INFO_KEY.WIFI_RSSI].ToString(),
                    Properties.Resources.ToolTip_RSSI
                    ));


                //基本情報更新
                string macAddress = receivingInfo[Service.RECEIVING_INFO_KEY.MACADDRESS].ToString();
                string ipAddress = receivingInfo[Service.RECEIVING_INFO_KEY.IPADDRESS].ToString();
                // These unboxing casts need exactly a boxed long and a boxed float respectively.
                long capacity = (long)receivingInfo[Service.RECEIVING_INFO_KEY.TOTALSIZE];
                float usedPercent = (float)receivingInfo[Service.RECEIVING_INFO_KEY.USEDPERCENT];
                // The same format is used for the MinValue check below, so the comparison stays
                // consistent whatever the culture's date separator is.
                string lastReceiveDttm = ((DateTime)receivingInfo[Service.RECEIVING_INFO_KEY.CREATEDATETIME]).ToString("yyyy/MM/dd HH:mm");

                // Capacity and date are refreshed only while connected or transferring, and only
                // when a nonzero capacity was reported.
                if (connectStatus == ComDefines.CStatusConnected || connectStatus == ComDefines.CStatusTransferring)
                {
                    //部分的な接続以上のときのみ更新
                    if (capacity != 0)
                    {
                        // usedPercent is used as a fraction: 1 GiB at 0.25 leaves 805,306,368
                        // bytes, shown as "768MB/1GB".
                        long remain = (long)(capacity - (capacity * usedPercent));
                        string remainStr = _FormatSize(remain);
                        string capacityStr = _FormatSize(capacity);
                        string remainAndCapacity = remainStr + "/" + capacityStr;
                        // DateTime.MinValue means the receiver has no last-receive time, so a
                        // blank is shown and nothing is saved.
                        if (lastReceiveDttm == DateTime.MinValue.ToString("yyyy/MM/dd HH:mm"))
                        {
                            //取得した最終受信日時に有効な値が設定されていない場合は、空文字をHomeFormに送る
                            lastReceiveDttm = string.Empty;
                        }
                        else
                        {
                            ///最終受信日時をビューにも設定
                            ///（ビューの初期値も最小値ではなく、再起起動時に受信した最終受信日時を設定）
                            BasicInfoState.SaveLastReceiveDttm(macAddress, lastReceiveDttm);
                        }
                        // The remaining and total capacity are saved whether or not a date was
                        // available.
                        BasicInfoState.SaveCapacity(macAddress, remainAndCapacity);

                        _UpdateUsedPercent(usedPercent);
                        _UpdateBasicInfo(string.Format("{1} : {0}\n{3} : {2}\n{5} : {4}\n{7} :  {6}",
                            macAddress,
                            Properties.Resources.ToolTip_MacAddress,
                            ipAddress,
                            Properties.Resources.ToolTip_IpAddress,
                            remainAndCapacity,
                            Properties.Resources.ToolTip_Capacity,
                            lastReceiveDttm,
                            Properties.Resources.ToolTip_LastReceiveDttm
                            ));
                    }
                }
                // Returned even when nothing was updated, so the receiver keeps reporting.
                return "continue";
            });
        }

        /// <summary>
        /// 受信プロセス終了
        /// </summary>
        /// <returns></returns>
        Task<string> IProcess.ExitReceiver()
        {
            // Passing null to the info callbacks clears the network and basic info.
            return Task.Run(() =>
            {
                _UpdateEnabled(true);
                _UpdateBasicInfo(null);
                _UpdateWifiInfo(null);
                return "";
            });
        }

        /// <summary>
        /// Sleeps a pool thread for 5000 ms before posting the stopping status; callers do not wait
        /// for it.
        /// </summary>
        private Task OutputConnectStatusStopping()
        {
            return Task.Run(() =>
            {
                System.Threading.Thread.Sleep(5000);
                _UpdateConnectStatus(ComDefines.CStatusStopping);
            });
        }
        
        /// <summary>
        /// 異常終了メッセージ
        /// </summary>
        /// <returns></returns>
        Task<string> IProcess.ProcessExitDispMessage()
        {
            // Turns the saved toggle off and resets the view. The error box is shown from another
            // task, so this call returns "" without waiting for the user.
            return Task.Run(() =>
            {
                ToggleButtonStatus.SaveStatus(_MacAddress, false);
                _UpdateEnabled(true);
                _UpdateBasicInfo(null);
                _UpdateWifiInfo(null);
                _ = Task.Factory.StartNew(() =>
                {
                    System.Windows.MessageBox.Show(
                        Properties.Resources.AppInfoErrContent,
                        string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title),
                        MessageBoxButton.OK, MessageBoxImage.Stop
                    );
                });
                return "";
            });
        }

        /// <summary>
        /// 証明書エラー（続行／キャンセル）
        /// </summary>
        Task<string> IProcess.CertificateErrorMessage(string cardDescription, CertErrorType errorType)
        {
            // Turns the toggle off, then blocks until the user answers the dialog. It returns "OK"
            // or "Cancel" so the receiver can continue or abort.
            return Task.Run(() =>
            {
                ToggleButtonStatus.SaveStatus(_MacAddress, false);
                _UpdateEnabled(true);
                _UpdateBasicInfo(null);
                _UpdateWifiInfo(null);

                // 原因コードを表示用の文言に変換
                string reasonText = GetReasonText(errorType);

                string message = string.Format(
                    Properties.Resources.CertConfirmBody,
                    cardDescription,
                    reasonText
                );

                bool ok = false;

                
                // Application.Current is logged because the next line dereferences it to reach the
                // UI dispatcher.
                LogWriter.WriteDebug(string.Format("AppCurrentNull={0}", Application.Current == null));
                // The dialog must be created on the UI thread. Invoke is synchronous, so ok is set
                // before it is read below.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var appMsg = new View.MessageBox(string.Format(Properties.Resources.InfoMsgTitleContent, CurrentAssembly.Title),
                                                message, true, ComDefines.MsgKindWarn);
                    appMsg.Owner = Application.Current.MainWindow;
                    appMsg.ShowDialog();
                    // Any result other than OK, including closing the dialog, counts as a cancel.
                    ok = (appMsg.Result == MessageBoxResult.OK);
                });

                if (!ok)
                {
                    return "Cancel";
                }
                return "OK";
            });

        }

        /// <summary>
        /// 証明書エラー（未対応エラー）
        /// </summary>
        Task<string> IProcess.CertificateUnhandledErrorMessage()
        {
            // Shows an error-only dialog and waits for it to close; it returns "OK" whatever the
            // user does.
            return Task.Run(() =>
            {
                ToggleButtonStatus.SaveStatus(_MacAddress, false);
                _UpdateEnabled(true);
                _UpdateBasicInfo(null);
                _UpdateWifiInfo(null);
                LogWriter.WriteDebug(string.Format("AppCurrentNull={0}", Application.Current == null));
                
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var errMsg = new View.MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title),
                                                Properties.Resources.CertUnhandledBody, false, ComDefines.MsgKindErr);
                    errMsg.Owner = Application.Current.MainWindow;
                    errMsg.ShowDialog();
                });
                return "OK";
            });
        }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// Certificate error types not listed here map to an empty string, which leaves the reason
        /// placeholder in the confirmation text blank.
        /// </summary>
        private string GetReasonText(CertErrorType errorType)
        {
            switch (errorType)
            {
                case CertErrorType.UntrustedRoot:
                    return Properties.Resources.Reason_UntrustedRoot;
                case CertErrorType.Expired:
                    return Properties.Resources.Reason_NotTimeValid;
                case CertErrorType.CNMismatch:
                    return Properties.Resources.Reason_NameMismatch;
                default:
                    return "";
            }
        }
        #endregion
    }
}
