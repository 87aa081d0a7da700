/*
 * View model for one card's tab: it holds the bindable values (status text, meter and WiFi image
 * paths, thumbnail, progress, tooltips, switch and button states) and calls CallPropertyChanged
 * after each change. It builds a MonitorModel with its own private update methods as callbacks, so
 * receiver IPC calls and process-exit events come back in through those methods. The StartReciever
 * command checks the card settings and then starts the model, or asks it to stop. Alongside this
 * it records the toggle and connecting state per MAC address. CardSpec must be set through
 * UpdateCardSpec before the command, Reboot, UpdateUsedPercent, UpdateRSSI or UpdateSwitch(false)
 * run, since each reads it.
 */
using System;
using System.Windows;
using WLSDMonitor.Common;
using WLSDMonitor.Common.MVVM;
using WLSDMonitor.Forms.Model;
using WLSDMonitor.Forms.View;
using WLSDManagerLib.WLSDCard;
using System.Windows.Threading;
using System.Timers;
using System.Diagnostics;

namespace WLSDMonitor.Forms.ViewModel
{
    /// <summary>
    /// カードタブの情報ビューモデルクラス
    /// </summary>
    public class CardInfo : ViewModelBase
    {
        /// <summary>
        /// 表示モデルクラス
        /// </summary>
        private MonitorModel _Model = null;

        /// <summary>
        /// ステータス情報
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// 接続状態
        /// </summary>
        public string connectStatus { get; set; }

        /// <summary>
        /// サムネイル
        /// </summary>
        public string Thumbnail { set; get; }

        /// <summary>
        /// 拡張子
        /// </summary>
        public string Extension { set; get; }

        /// <summary>
        /// 進捗
        /// </summary>
        public int progress { set; get; }

        /// <summary>
        /// 空き容量メーター
        /// </summary>
        public string WLSDMeter { set; get; }

        /// <summary>
        /// WiFiメーター
        /// </summary>
        public string wifiMeter { set; get; }

        /// <summary>
        /// 基本情報
        /// </summary>
        public string basicInfo { set; get; }

        /// <summary>
        /// WiFi情報
        /// </summary>
        public string wifiInfo { set; get; }

        /// <summary>
        /// スイッチボタンの状態(Boolean)
        /// </summary>
        public bool switchBool { set; get; } = false;

        /// <summary>
        /// スイッチボタンの状態(String)
        /// </summary>
        public string switchStr { set; get; } = "Off";

        /// <summary>
        /// 受信が上書きか否か
        /// </summary>
        public bool IsWrite { set; get; } = false;

        /// <summary>
        /// 保存先指定フォルダが正しいか
        /// </summary>
        public bool IsCorrectDestinationFolderPath { set; get; } = false;

        /// <summary>
        /// 設定情報
        /// </summary>
        public WLSDCardSpec CardSpec { set; get; } 

        /// <summary>
        /// プロパティボタン有効/無効
        /// </summary>
        public bool IsPropertyEnabled { get; set; } = true;

        /// <summary>
        /// ボタン有効/無効
        /// </summary>
        public bool IsButtonEnabled { get; set; } = true; 

        /// <summary>
        /// 受信開始コマンド
        /// </summary>
        public DelegateCommand<string> ConnectCommand { get; private set; }

        /// <summary>
        /// 受信開始コマンド(旧)
        /// </summary>
        public DelegateCommand StartRecieverOld { get; private set; }

        /// <summary>
        /// 受信開始コマンド
        /// </summary>
        public DelegateCommand<object> StartReciever { get; private set; }

        /// <summary>
        /// 起動時の注意喚起ウィンドウタイマー
        /// </summary>
        private Timer _WarningTimer = null;

        /// <summary>
        /// コンストラクター
        /// </summary>
        public CardInfo()
        {
            // Runs before any model exists; with connectStatus still null, code 0 falls into the
            // default case and shows the "stopping" text.
            UpdateConnectStatus(0);

            // 表示モデルクラスのインスタンスを作成
            _Model = new MonitorModel(UpdateProperty,
                UpdateButtonEnabled,
                UpdateSwitch,
                UpdateThumbnail,
                UpdateProgress,
                UpdateUsedPercent,
                UpdateRSSI,
                UpdateBasicInfo,
                UpdateWifiInfo,
                UpdateConnectStatus);

            // 受信開始コマンドをセット
            StartReciever = new DelegateCommand<object>(delegate (object parameter) {
                    // The MAC address is read from CardSpec on every execution, so the command
                    // follows whatever spec UpdateCardSpec set last.
                    string macAddress = CardSpec.WLSDMonitorSetting.MacAddress;

                    // The parameter is the toggle's requested state as a boxed bool; true means
                    // start, false means stop.
                    if ((bool)parameter)
                    {
                        // Starting is refused when IsWrite is false: an error dialog is shown at
                        // the saved main-window position, then the switch is forced back off and
                        // the button re-enabled.
                        if (IsWrite == false)
                        {
                            View.MessageBox dialog = new View.MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.CardNotWritingErrContent, false, 2);

                            // メッセージダイアログの表示位置をメインウィンドウの中央にセットする
                            dialog.Left = Properties.Settings.Default.MainWindow_Left;
                            dialog.Top = Properties.Settings.Default.MainWindow_Top;
                            dialog.ShowDialog();

                            UpdateSwitch(false);
                            UpdateButtonEnabled(true);
                        }
                        else if (IsCorrectDestinationFolderPath == false)
                        {
                            // Same refusal path when the destination folder check has failed.
                            View.MessageBox dialog = new View.MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.DestinationFolderPathErrContent, false, 2);

                            // メッセージダイアログの表示位置をメインウィンドウの中央にセットする
                            dialog.Left = Properties.Settings.Default.MainWindow_Left;
                            dialog.Top = Properties.Settings.Default.MainWindow_Top;
                            dialog.ShowDialog();

                            UpdateSwitch(false);
                            UpdateButtonEnabled(true);
                        }

                        else
                        {
                            // The model is started first, then the saved toggle set to true
                            // (Process_Exited reads it to decide on restarts).
                            // UpdateUsedPercent(0) shows the 0% meter, but UpdateRSSI("") fails to
                            // parse and so replaces it with the non-active meter and the WiFi
                            // question icon.
                            _Model.StartReciever(macAddress);
                            UpdateSwitch(true);
                            UpdateButtonEnabled(true);
                            ToggleButtonStatus.SaveStatus(macAddress, true);
                            UpdateUsedPercent(0.0f);
                            UpdateRSSI("");
                            ConnectingState.ConnectingStateOn(macAddress);
                        }
                    }
                    else
                    {
                        // Stopping only flags the model. The button stays disabled until the
                        // receiver's ExitReceiver or ProcessExitDispMessage call re-enables it,
                        // and the saved toggle is cleared so an abnormal exit is not restarted.
                        _Model.ExitReciever();
                        UpdateSwitch(false);
                        UpdateButtonEnabled(false);
                        ToggleButtonStatus.SaveStatus(macAddress, false);
                    }

                }, () => true);
        }

        /// <summary>
        /// Registers this instance under its MAC address in application-wide properties, which
        /// Reboot checks.
        /// </summary>
        public void UnLoadCardInfo()
        {
            Application.Current.Properties[CardSpec.WLSDMonitorSetting.MacAddress] = this;
        }

        /// <summary>
        /// Acts only when no instance is registered under this MAC address: it restores the
        /// previous on/off state and returns true, otherwise returns false without changes; casting
        /// a registered object that is not a CardInfo throws.
        /// </summary>
        public bool Reboot()
        {
            string macAddress = CardSpec.WLSDMonitorSetting.MacAddress;
            CardInfo cardInfo = (CardInfo)Application.Current.Properties[macAddress];
            if (cardInfo == null)
            {
                // 前回の状態を確認し、オンであれば復帰
                Boolean isOn = ToggleButtonStatus.FetchStatus(macAddress);
                if (isOn)
                {
                    _Model.StartReciever(macAddress);
                    UpdateSwitch(true);
                    UpdateButtonEnabled(true);
                    UpdateUsedPercent(0.0f);
                    UpdateRSSI("");
                }
                else
                {
                    UpdateSwitch(false);
                    UpdateButtonEnabled(true);
                }

                return true;

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// After replacing the spec, the basic-info tooltip is rebuilt from the values saved for
        /// the new MAC address.
        /// </summary>
        public void UpdateCardSpec(WLSDCardSpec value)
        {
            this.CardSpec = value;
            CallPropertyChanged("CardSpec");

            UpdateBasicInfo(SavedBasicInfo());
        }

        /// <summary>
        /// ステータス情報の更新を行う
        /// </summary>
        private void UpdateProperty(string value)
        {
            Result = value;
            CallPropertyChanged("Result");
        }

        /// <summary>
        /// ステータス情報の更新を行う
        /// </summary>
        private void UpdateThumbnail(string value, string ext)
        {
            this.Thumbnail = value;
            // Extension is empty whenever ext contains "jpg" or "jpeg" in any case; otherwise it
            // is ext with every dot removed, e.g. ".JPG" gives "", ".png" gives "png", and ""
            // gives "".
            this.Extension = !(ext.IndexOf("jpg", StringComparison.OrdinalIgnoreCase) < 0 && ext.IndexOf("jpeg", StringComparison.OrdinalIgnoreCase) < 0) ? "" : ext.Replace(".", "");
            CallPropertyChanged("Thumbnail");
            CallPropertyChanged("Extension");
        }

        /// <summary>
        /// 進捗状態の更新を行う
        /// </summary>
        /// <param name="value"></param>
        private void UpdateProgress(int value)
        {
            this.progress = value;
            CallPropertyChanged("progress");
        }

        /// <summary>
        /// スイッチボタンの状態を変更する
        /// </summary>
        /// <param name="Switch"></param>
        private void UpdateSwitch(bool value)
        {
            // While on, the property button is disabled; switching off re-enables it, clears the
            // thumbnail and restores the saved basic info, which reads CardSpec.
            if (value)
            {
                this.switchBool = true;
                this.switchStr = "On";
                this.IsPropertyEnabled = false;
            }
            else
            {
                this.switchBool = false;
                this.switchStr = "Off";
                this.IsPropertyEnabled = true;
                UpdateThumbnail("", "");

                UpdateBasicInfo(SavedBasicInfo());
            }

            CallPropertyChanged("switchBool");
            CallPropertyChanged("switchStr");
            CallPropertyChanged("IsPropertyEnabled");
        }

        /// <summary>
        /// ボタンの有効／無効を変更する
        /// </summary>
        /// <param name="value">ボタンの有効／無効</param>
        private void UpdateButtonEnabled(bool value)
        {
            this.IsButtonEnabled = value;
            CallPropertyChanged("IsButtonEnabled");
        }

        /// <summary>
        /// 空き容量の更新
        /// </summary>
        /// <param name="percent">空き容量の使用率</param>
        private void UpdateUsedPercent(float value)
        {
            // Starts as the non-active meter and is always replaced by one of the branches below.
            string imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_non_active.png";

            // Equipment type "1" selects the EyeSpecial image set. Values fall into 0.1-wide
            // buckets, e.g. 0.35 gives the 30% image, anything at or above 1 gives 100%, and
            // negative values or NaN fail every range and give non-active.
            if (CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
            {
                if (value >= 0f && value < 0.1f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_0%.png";
                }
                else if (value >= 0.1f && value < 0.2f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_10%.png";
                }
                else if (value >= 0.2f && value < 0.3f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_20%.png";
                }
                else if (value >= 0.3f && value < 0.4f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_30%.png";
                }
                else if (value >= 0.4f && value < 0.5f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_40%.png";
                }
                else if (value >= 0.5f && value < 0.6f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_50%.png";
                }
                else if (value >= 0.6f && value < 0.7f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_60%.png";
                }
                else if (value >= 0.7f && value < 0.8f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_70%.png";
                }
                else if (value >= 0.8f && value < 0.9f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_80%.png";
                }
                else if (value >= 0.9f && value < 1f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_90%.png";
                }
                else if (value >= 1f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_100%.png";
                }
                else
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_non_active.png";
                }

            } else
            {
                if (value >= 0f && value < 0.1f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_0%.png";
                }
                else if (value >= 0.1f && value < 0.2f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_10%.png";
                }
                else if (value >= 0.2f && value < 0.3f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_20%.png";
                }
                else if (value >= 0.3f && value < 0.4f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_30%.png";
                }
                else if (value >= 0.4f && value < 0.5f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_40%.png";
                }
                else if (value >= 0.5f && value < 0.6f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_50%.png";
                }
                else if (value >= 0.6f && value < 0.7f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_60%.png";
                }
                else if (value >= 0.7f && value < 0.8f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_70%.png";
                }
                else if (value >= 0.8f && value < 0.9f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_80%.png";
                }
                else if (value >= 0.9f && value < 1f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_90%.png";
                }
                else if (value >= 1f)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_100%.png";
                }
                else
                {
                    imagePath = "/WLSDMonitor;component/Resources/WLSD Meter_non_active.png";
                }
            }

            UpdateWLSDMeter(imagePath);

            // 注意喚起
            bool isWarnMemoryShortage = CardSpec.WLSDMonitorSetting.IsWarnMemoryShortage;
            // Example: WarningThresholdRatio 20 gives (100 − 20) / 100 = 0.8, so a warning is due
            // once value reaches 0.8.
            float warningThresholdRatioPercent = (float)((100 - CardSpec.WLSDMonitorSetting.WarningThresholdRatio) / 100.0);
            if (isWarnMemoryShortage && warningThresholdRatioPercent <= value)
            {
                // The balloon appears only while no timer exists. The timer removes itself when it
                // elapses, so the next status at or above the threshold warns again; repeats are
                // therefore spaced by the configured span.
                if (_WarningTimer == null)
                {
                    TasktrayIcon.ShowBalloonTip(System.Windows.Forms.ToolTipIcon.Warning,
                        string.Format(Properties.Resources.WarnFreeSpaceNotTitleContent, CardSpec.WLSDMonitorSetting.CardDescription),
                        string.Format(Properties.Resources.WarnFreeSpaceNotMsgContent, CardSpec.WLSDMonitorSetting.CardDescription, CardSpec.WLSDMonitorSetting.WarningThresholdRatio),
                        3000);

                    // System.Timers.Timer takes its interval in milliseconds and raises Elapsed on
                    // a thread-pool thread.
                    _WarningTimer = new Timer(WLSDCardSettings.FetchWarnMemoryShortageSpan());

                    // 残りの空き容量Ｎ％になったことをＮ分おきに、注意喚起する
                    _WarningTimer.Elapsed += new ElapsedEventHandler((sender, e) =>
                    {
                        _WarningTimer.Stop();
                        _WarningTimer = null;
                    });

                    _WarningTimer.Start();
                }
            } else
            {
                // Below the threshold, or with warnings off, any pending timer is dropped so the
                // next crossing warns at once.
                if (_WarningTimer != null)
                {
                    _WarningTimer.Stop();
                    _WarningTimer = null;
                }
            }
        }

        /// <summary>
        /// 空き容量メーターの更新
        /// </summary>
        /// <param name="percent">空き容量の使用率</param>
        public void UpdateWLSDMeter(string value)
        {
            this.WLSDMeter = value;
            CallPropertyChanged("WLSDMeter");
        }

        /// <summary>
        /// RSSI値の更新
        /// </summary>
        /// <param name="rssi">RSSI値</param>
        private void UpdateRSSI(string value)
        {
            string imagePath = "/WLSDMonitor;component/Resources/WiFi question 32x32.png";

            bool result;
            int rssi;
            // Parsed values map as ≤0 → 0of3, 1–30 → 1of3, 31–60 → 2of3, 61–100 → 3of3; e.g. 45
            // gives 2of3.
            result = Int32.TryParse(value, out rssi);
            if (result)
            {
                if (rssi <= 0)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WiFi 0of3 32x32.png";
                }
                else if (rssi > 0 && rssi <= 30)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WiFi 1of3 32x32.png";
                }
                else if (rssi > 30 && rssi <= 60)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WiFi 2of3 32x32.png";
                }
                else if (rssi > 60 && rssi <= 100)
                {
                    imagePath = "/WLSDMonitor;component/Resources/WiFi 3of3 32x32.png";
                }
                else
                {
                    // Above 100, as with text that does not parse, the question icon is shown and
                    // the capacity meter is also reset to non-active; a later UpdateUsedPercent
                    // can replace it again.
                    imagePath = "/WLSDMonitor;component/Resources/WiFi question 32x32.png";
                    if (CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
                    {
                        UpdateWLSDMeter("/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_non_active.png");
                    } else
                    {
                        UpdateWLSDMeter("/WLSDMonitor;component/Resources/WLSD Meter_non_active.png");
                    }
                }
            }
            else
            {
                imagePath = "/WLSDMonitor;component/Resources/WiFi question 32x32.png";
                if (CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
                {
                    UpdateWLSDMeter("/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_non_active.png");
                }
                else
                {
                    UpdateWLSDMeter("/WLSDMonitor;component/Resources/WLSD Meter_non_active.png");
                }
            }

            UpdateWifiMeter(imagePath);
        }

        /// <summary>
        /// WiFiの強度メーターの更新を行う
        /// </summary>
        /// <param name="value"></param>
        private void UpdateWifiMeter(string value)
        {
            this.wifiMeter = value;
            CallPropertyChanged("wifiMeter");
        }

        /// <summary>
        /// 基本情報の更新を行う
        /// </summary>
        /// <param name="value"></param>
        private void UpdateBasicInfo(string value)
        {
            this.basicInfo = value;
            CallPropertyChanged("basicInfo");
        }

        /// <summary>
        /// WiFi情報の更新を行う
        /// </summary>
        /// <param name="value"></param>
        private void UpdateWifiInfo(string value)
        {
            this.wifiInfo = value;
            CallPropertyChanged("wifiInfo");
        }

        /// <summary>
        /// 通信状態の更新を行う
        /// </summary>
        /// <param name="value"></param>
        private void UpdateConnectStatus(int value)
        {
            // Codes 1–7 map to fixed status texts, and code 5 (disconnected) also clears the
            // thumbnail.
            switch (value)
            {
                case 1: // 検索中
                    this.connectStatus = Properties.Resources.ConnectStatusSearchingContent;
                    break;
                case 2: // 接続中
                    this.connectStatus = Properties.Resources.ConnectStatusConnectingContent;
                    break;
                case 3: // 転送中
                    this.connectStatus = Properties.Resources.ConnectStatusTransferringContent;
                    break;
                case 4: // 待機中
                    this.connectStatus = Properties.Resources.ConnectStatusIdlingContent;
                    break;
                case 5: // 切断
                    this.connectStatus = Properties.Resources.ConnectStatusDisconnectedContent;
                    UpdateThumbnail("", "");
                    break;
                case 6: // 受信終了ボタンを押下し、処理終了の完了待ちにする
                    this.connectStatus = Properties.Resources.ConnectStatusWaitingContent;
                    break;
                case 7: // 処理を終了
                    this.connectStatus = Properties.Resources.ConnectStatusStoppedContent;
                    break;
                // Example: after Process_Exited sends 7 ("stopped"), the 0 sent 5 seconds later
                // turns it into "stopping"; a 0 arriving while "searching" or "transferring" is
                // shown leaves that text unchanged.
                default:
                    // 0の場合は通信切断の検知通知や終了通知で。ただ、2秒おきにこのコールバックが呼ばれるため、
                    // 受信終了ボタンを押して、終了検知した場合は、Stoppingの状態を残す。
                    if ((this.connectStatus == null || this.connectStatus == "") || Properties.Resources.ConnectStatusStoppedContent.Equals(this.connectStatus))
                        this.connectStatus = Properties.Resources.ConnectStatusStoppingContent;
                    break;
            }
            CallPropertyChanged("connectStatus");
        }

        /// <summary>
        /// 保存されている基本情報
        /// </summary>
        /// <returns></returns>
        private String SavedBasicInfo()
        {
            // The IP address line is left blank because only capacity and last-receive time are
            // saved per MAC; both come from BasicInfoState.
            string macAddress = CardSpec.WLSDMonitorSetting.MacAddress;
            return Properties.Resources.ToolTip_MacAddress + " : " + macAddress
                 + "\n" + Properties.Resources.ToolTip_IpAddress + " : "
                 + "\n" + Properties.Resources.ToolTip_Capacity + " : " + BasicInfoState.FetchCapacity(macAddress)
                 + "\n" + Properties.Resources.ToolTip_LastReceiveDttm + " :  " + BasicInfoState.FetchLastReceiveDttm(macAddress)
                 ;
        }
    }
}
