/*
 * Acts as the WPF view model for one card's tab. It hands a MonitorModel a set of private update
 * callbacks, so the model pushes connection status, thumbnails, progress, memory use, signal level
 * and info text back; each callback sets a bound property and raises its change notification. The
 * StartReciever command turns reception on or off. It checks two permission flags, saves the
 * switch state per MAC address and writes a log line. UnLoadCardInfo parks the instance in
 * Application.Current.Properties under that MAC, and Reboot only resumes or resets the tab when
 * nothing is parked there. Most callbacks and the command read CardSpec.WLSDMonitorSetting, so
 * CardSpec must be set before they run.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using WLSDManagerLib.Equipment.Log;
using WLSDManagerLib.WLSDCard;
using WLSDMonitor.Common;
using WLSDMonitor.Common.MVVM;
using WLSDMonitor.Forms.Model;
using WLSDMonitor.Forms.View;
using WLSDMonitor.Properties;
using Application = System.Windows.Application;
using MessageBox = WLSDMonitor.Forms.View.MessageBox;
using Settings = WLSDMonitor.Properties.Settings;
using Timer = System.Timers.Timer;

namespace WLSDMonitor.Forms.ViewModel;

public class CardInfo : ViewModelBase
{
    /// <summary>
    /// The first step sets the status text before the model exists; UpdateConnectStatus does not
    /// read CardSpec, which is still null at this point.
    /// </summary>
    public CardInfo()
    {
        UpdateConnectStatus(ComDefines.CStatusStopping);

        // Model
        _Model = new MonitorModel(UpdateProperty, UpdateButtonEnabled, UpdateSwitch, UpdateThumbnail, UpdateProgress,
            UpdateUsedPercent, UpdateRSSI, UpdateBasicInfo, UpdateWifiInfo, UpdateConnectStatus);

        //開始、終了処理 (バインディングでCheckBox2つを弄ると自動でINotifyPropertyChangedしてしまうので、Resultにバインドして対応する
        StartReciever = new DelegateCommand<object>(parameter =>
        {
            // -------------------------------------
            // スイッチボタンを右に倒す場合の入口 
            // -------------------------------------
            var macAddress = CardSpec.WLSDMonitorSetting.MacAddress;
            // このカードの受信SWが「OFF」の場合
            if ((bool)parameter)
            {
                // カードが受信許可になっていない場合
                if (!IsWrite)
                {
                    // The toggle has already moved on the click, so after the error dialog (placed
                    // at the saved main window position) the switch is pushed back to off and the
                    // button is enabled again.
                    new MessageBox(string.Format(Resources.ErrMsgTitleContent, CurrentAssembly.Title),
                        Resources.CardNotWritingErrContent, false, ComDefines.MsgKindErr)
                    {
                        // 配置位置 参照元となるWindowの情報を詰める
                        Left = Settings.Default.MainWindow_Left,
                        Top = Settings.Default.MainWindow_Top
                    }.ShowDialog();

                    // スイッチボタンを左へ倒す（受信を許可しないので）
                    UpdateSwitch(false);

                    // スイッチボタンのdisableを解除する
                    UpdateButtonEnabled(true);

                    // Returning here leaves the model untouched, so reception never starts and
                    // nothing is saved or logged.
                    return;
                }

                // This check runs only after write permission passes, so the user sees at most one
                // error dialog per click.
                if (!IsCorrectDestinationFolderPath)
                {
                    new MessageBox(string.Format(Resources.ErrMsgTitleContent, CurrentAssembly.Title),
                        Resources.DestinationFolderPathErrContent, false, ComDefines.MsgKindErr)
                    {
                        // 配置位置 参照元となるWindowの情報を詰める
                        Left = Settings.Default.MainWindow_Left,
                        Top = Settings.Default.MainWindow_Top
                    }.ShowDialog();

                    // スイッチボタンを左へ倒す（受信を許可しないので）
                    UpdateSwitch(false);

                    // スイッチボタンのdisableを解除する
                    UpdateButtonEnabled(true);

                    return;
                }

                // The model is started only once both checks have passed.
                _Model.StartReciever(macAddress);

                UpdateSwitch(true);
                UpdateButtonEnabled(true);

                // The saved true value is what Reboot later reads through FetchStatus to resume
                // reception on its own.
                ToggleButtonStatus.SaveStatus(macAddress, true);

                // The log text comes from switchStr, so this must follow UpdateSwitch(true) to
                // record "On".
                ToggleSwitchStatus();

                // A value of 0 picks the 0% meter image. With warnings on and
                // WarningThresholdRatio 100, the threshold is 0, so even this reset raises the
                // balloon.
                UpdateUsedPercent(0);

                // An empty string fails int.TryParse, so the wifi icon becomes the question image
                // and the WLSD meter is replaced by the non_active image, overriding the 0% image
                // set just before.
                UpdateRSSI(string.Empty);

                // 接続中に変更する
                ConnectingState.ConnectingStateOn(macAddress);
            }
            else
            {
                // -------------------------------------
                // 直前の通信を完了させて、
                // このクラスのタスクを一旦終了させる。
                // -------------------------------------
                _Model.ExitReciever();

                // UpdateSwitch(false) also clears the thumbnail and restores the saved basic info;
                // unlike the start path, the button is left disabled here.
                UpdateSwitch(false);
                UpdateButtonEnabled(false);


                // Saving false keeps Reboot from restarting reception for this card.
                ToggleButtonStatus.SaveStatus(macAddress, false);

                ToggleSwitchStatus();
            }
        }, () => true);
    }

    /// <summary>
    /// Created once in the constructor and bound to this instance's update callbacks.
    /// </summary>
    private WLSDMonitor.Forms.Model.MonitorModel _Model { get; }
    /// <summary>
    /// Non-null while a low-memory balloon has been shown and its quiet period has not yet elapsed;
    /// it limits how often the balloon repeats.
    /// </summary>
    private Timer _WarningTimer;
    public DelegateCommand<string> ConnectCommand { get; private set; }
    public DelegateCommand StartRecieverOld { get; private set; } // 受信ボタン（旧）
    /// <summary>
    /// The command parameter is the requested switch state and is cast straight to bool, so a
    /// non-bool parameter throws InvalidCastException.
    /// </summary>
    public DelegateCommand<object> StartReciever { get; private set; } // 受信ボタン（新） 
    public string Result { get; set; }
    public string connectStatus { get; set; }
    public string Thumbnail { get; set; }
    public string Extension { get; set; }
    public int progress { get; set; }
    public string WLSDMeter { get; set; }
    public string wifiMeter { get; set; }
    public string basicInfo { get; set; }
    public string wifiInfo { get; set; }
    /// <summary>
    /// switchBool and switchStr are always changed together by UpdateSwitch.
    /// </summary>
    public bool switchBool { get; set; }
    public string switchStr { get; set; } = "Off";
    /// <summary>
    /// Set to false while receiving and to true when stopped, so settings can only be edited on a
    /// stopped tab.
    /// </summary>
    public bool IsPropertyEnabled { get; set; } = true; 
    public bool IsButtonEnabled { get; set; } = true; 

    /// <summary>
    /// Both flags are set from outside this class, and the start command reads them as its gates.
    /// </summary>
    public bool IsWrite { get; set; }
    public bool IsCorrectDestinationFolderPath { get; set; }

    /// <summary>
    /// このMainWindowが管理するカードの情報
    /// </summary>
    public WLSDCardSpec CardSpec { get; set; }

    /// <summary>
    /// After this call Reboot finds a non-null entry for the MAC address and returns false without
    /// touching the tab.
    /// </summary>
    public void UnLoadCardInfo()
    {
        // CardInfoオブジェクトをアプリケーションのプロパティとして保存しておく。
        // （後々MainWindowが再初期化された時にこいつを回収して使う）
        Application.Current.Properties[CardSpec.WLSDMonitorSetting.MacAddress] = this;
    }

    /// <summary>
    /// 「再起動」 
    /// </summary>
    /// <returns></returns>
    public bool Reboot()
    {
        // A missing key yields null, and the cast passes it through; an entry of another type
        // would throw InvalidCastException.
        var macAddress = CardSpec.WLSDMonitorSetting.MacAddress;

        if ((CardInfo)Application.Current.Properties[macAddress] == null)
        {
            // 受信情報を保存した情報を参照し、受信スイッチがONになっていた場合は
            // このタブの受信を自動開始する。
            if (ToggleButtonStatus.FetchStatus(macAddress))
            {
                // Unlike the command, this path does not save the state, write a log line or mark
                // the card as connecting.
                _Model.StartReciever(macAddress);

                UpdateSwitch(true);

                UpdateButtonEnabled(true);

                UpdateUsedPercent(0);

                // 接続が再開される前のタイミングでWifiのRSSIの値色々が取れた情報をクリアする
                UpdateRSSI(string.Empty);
            }
            else
            {
                // UpdateSwitch(false) clears the thumbnail and restores the saved basic info text.
                UpdateSwitch(false);
                UpdateButtonEnabled(true);
            }

            return true;
        }

        // False means a parked instance exists for this card, and nothing is changed.
        return false;
    }

    public void UpdateCardSpec(WLSDCardSpec value)
    {
        // CardSpec is assigned before SavedBasicInfo runs, because that method reads the MAC
        // address from it.
        CardSpec = value;
        CallPropertyChanged(nameof(CardSpec));

        UpdateBasicInfo(SavedBasicInfo());
    }

    #region updateメソッド

    private void UpdateProperty(string value)
    {
        Result = value;
        CallPropertyChanged(nameof(Result));
    }

    /// <summary>
    /// Any extension containing jpg or jpeg gets an empty label; others lose every dot, e.g. ".png"
    /// gives "png" and ".tar.gz" gives "targz". Passing string.Empty clears both properties, and a
    /// null ext throws.
    /// </summary>
    private void UpdateThumbnail(string value, string ext)
    {
        Thumbnail = value;

        // アップデート処理
        if (ext.IndexOf("jpg", StringComparison.OrdinalIgnoreCase) >= 0 ||
            ext.IndexOf("jpeg", StringComparison.OrdinalIgnoreCase) >= 0)
            Extension = "";
        else
            Extension = ext.Replace(".", "");

        CallPropertyChanged(nameof(Thumbnail));
        CallPropertyChanged(nameof(Extension));
    }

    private void UpdateProgress(int value)
    {
        progress = value;
        CallPropertyChanged(nameof(progress));
    }

    /// <summary>
    /// The off branch also clears the thumbnail and rebuilds the basic info, so it requires
    /// CardSpec to be set.
    /// </summary>
    private void UpdateSwitch(bool value)
    {
        if (value)
        {
            switchBool = true;
            switchStr = "On";
            IsPropertyEnabled = false;;
        }
        else
        {
            switchBool = false;
            switchStr = "Off";

            // 受信スイッチをOFFにしたタブは受信時間などの項目を操作可能にする
            IsPropertyEnabled = true;

            // 液晶のアップデート処理（止まった時の処理だけ）
            UpdateThumbnail(string.Empty, string.Empty);
            UpdateBasicInfo(SavedBasicInfo());
        }

        // アップデート処理
        CallPropertyChanged(nameof(switchBool));
        // Notifications are raised after all fields are set, so bindings see a consistent on/off
        // state.
        CallPropertyChanged(nameof(switchStr));
        CallPropertyChanged(nameof(IsPropertyEnabled));
    }

    private void UpdateButtonEnabled(bool value)
    {
        this.IsButtonEnabled = value;
        CallPropertyChanged(nameof(IsButtonEnabled));
    }

    /// <summary>
    /// Picks a meter image from a used fraction in steps of 0.1, e.g. 0.37 gives the 30% image and
    /// 1.2 gives 100%. Negative values and NaN fail every range check and get the non_active image.
    /// Equipment_Type "1" selects the EyeSpecial image set.
    /// </summary>
    private void UpdateUsedPercent(float value)
    {
        var meterPath = string.Empty;

        #region meterpath

        if (CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
        {
            if (value >= 0f && value < 0.1f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_0%.png";
            else if (value >= 0.1f && value < 0.2f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_10%.png";
            else if (value >= 0.2f && value < 0.3f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_20%.png";
            else if (value >= 0.3f && value < 0.4f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_30%.png";
            else if (value >= 0.4f && value < 0.5f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_40%.png";
            else if (value >= 0.5f && value < 0.6f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_50%.png";
            else if (value >= 0.6f && value < 0.7f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_60%.png";
            else if (value >= 0.7f && value < 0.8f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_70%.png";
            else if (value >= 0.8f && value < 0.9f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_80%.png";
            else if (value >= 0.9f && value < 1f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_90%.png";
            else if (value >= 1f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_100%.png";
            else
                meterPath = "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_non_active.png";
        }
        else
        {
            if (value >= 0f && value < 0.1f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_0%.png";
            else if (value >= 0.1f && value < 0.2f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_10%.png";
            else if (value >= 0.2f && value < 0.3f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_20%.png";
            else if (value >= 0.3f && value < 0.4f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_30%.png";
            else if (value >= 0.4f && value < 0.5f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_40%.png";
            else if (value >= 0.5f && value < 0.6f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_50%.png";
            else if (value >= 0.6f && value < 0.7f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_60%.png";
            else if (value >= 0.7f && value < 0.8f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_70%.png";
            else if (value >= 0.8f && value < 0.9f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_80%.png";
            else if (value >= 0.9f && value < 1f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_90%.png";
            else if (value >= 1f)
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_100%.png";
            else
                meterPath = "/WLSDMonitor;component/Resources/WLSD Meter_non_active.png";
        }

        #endregion

        UpdateWLSDMeter(meterPath);

        var isWarnMemory = CardSpec.WLSDMonitorSetting.IsWarnMemoryShortage;
        // The threshold is the used fraction at which free space falls to the set ratio, e.g. a
        // ratio of 20 gives (100 - 20) / 100 = 0.8, so a value of 0.85 warns. Dividing by a double
        // keeps the fraction even if the ratio is an integer.
        var threshold = (float)((100 - CardSpec.WLSDMonitorSetting.WarningThresholdRatio) / 100.00000);
        // メモリスペースの警告表示フラグ
        // 下の条件に合致した場合に通知するロジック
        if (isWarnMemory && threshold <= value)
        {
            // The balloon is shown only when no timer is running; the timer interval from
            // FetchWarnMemoryShortageSpan is in milliseconds and sets the quiet period before the
            // next balloon can appear.
            if (_WarningTimer == null)
            {
                TasktrayIcon.ShowBalloonTip(ToolTipIcon.Warning,
                    string.Format(Resources.WarnFreeSpaceNotTitleContent, CardSpec.WLSDMonitorSetting.CardDescription),
                    string.Format(Resources.WarnFreeSpaceNotMsgContent, CardSpec.WLSDMonitorSetting.CardDescription,
                        CardSpec.WLSDMonitorSetting.WarningThresholdRatio), 3000);
                // Elapsed fires on a thread-pool thread and clears the field there, so the next
                // update above the threshold shows the balloon again.
                _WarningTimer = new Timer(WLSDCardSettings.FetchWarnMemoryShortageSpan());
                // 指定した時間が経過したら処理する内容
                _WarningTimer.Elapsed += (sender, e) =>
                {
                    _WarningTimer.Stop();
                    _WarningTimer = null;
                };
                _WarningTimer.Start();
            }
        }
        else if (_WarningTimer != null)
        {
            // Dropping below the threshold or turning warnings off ends the quiet period, so the
            // next crossing warns at once.
            _WarningTimer.Stop();
            _WarningTimer = null;
        }
    }

    public void UpdateWLSDMeter(string value)
    {
        WLSDMeter = value;
        CallPropertyChanged(nameof(WLSDMeter));
    }

    /// <summary>
    /// Maps a numeric level to an icon: 0 or less gives 0of3, 1–30 gives 1of3, 31–60 gives 2of3,
    /// and 61–100 gives 3of3. For example "45" gives 2of3 and "-70" gives 0of3. Values above 100 or
    /// non-numeric text give the question icon and also force the WLSD meter to its non_active
    /// image.
    /// </summary>
    private void UpdateRSSI(string value)
    {
        // 取得できない、エラー、範囲外の場合
        var defaultPath = "/WLSDMonitor;component/Resources/WiFi question 32x32.png";
        var meterPath = defaultPath;

        if (int.TryParse(value, out var val)) // 入力された文字列が数値か判断
        {
            // 信号レベルが0以下
            if (val <= 0)
            {
                meterPath =
                    "/WLSDMonitor;component/Resources/WiFi 0of3 32x32.png";
            }
            else if (0 < val && val <= 30)
            {
                meterPath =
                    "/WLSDMonitor;component/Resources/WiFi 1of3 32x32.png";
            }
            else if (30 < val && val <= 60)
            {
                meterPath =
                    "/WLSDMonitor;component/Resources/WiFi 2of3 32x32.png";
            }
            else if (60 < val && val <= 100)
            {
                meterPath =
                    "/WLSDMonitor;component/Resources/WiFi 3of3 32x32.png";
            }
            else
            {
                // 数値未確定の場合、RSSIのメーターを出さないのでメーターもアンキの状態にする
                meterPath = defaultPath;

                if (CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
                    UpdateWLSDMeter(
                        "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_non_active.png");
                else
                    UpdateWLSDMeter(
                        "/WLSDMonitor;component/Resources/WLSD Meter_non_active.png");
            }
        }
        else
        {
            // 数値未確定の場合、RSSIのメーターを出さないのでメーターもアンキの状態にする
            meterPath = defaultPath;

            if (CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
            {
                UpdateWLSDMeter(
                    "/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_non_active.png");
            }
            else
            {
                UpdateWLSDMeter(
                    "/WLSDMonitor;component/Resources/WLSD Meter_non_active.png");
            }
        }

        // The wifi icon is always updated last, after any change to the WLSD meter.
        UpdateWifiMeter(meterPath);
    }

    private void UpdateWifiMeter(string value)
    {
        wifiMeter = value;
        CallPropertyChanged(nameof(wifiMeter));
    }

    /// <summary>
    /// MonitorModelから呼ばれる
    /// </summary>
    /// <param name="value"></param>
    private void UpdateBasicInfo(string value)
    {
        basicInfo = value;
        CallPropertyChanged(nameof(basicInfo));
    }

    private void UpdateWifiInfo(string value)
    {
        wifiInfo = value;
        CallPropertyChanged(nameof(wifiInfo));
    }

    /// <summary>
    /// 接続状態の更新  
    /// </summary>
    /// <param name="value"></param>
    private void UpdateConnectStatus(int value)
    {
        // Maps a status code to localized text; only the disconnected case also clears the
        // thumbnail.
        switch (value)
        {
            // 待機、アイドリング中、通信中、停止した時
            // 1・・・Searching   
            // 2・・・Connecting  
            // 3・・・Transfering
            // 4・・・Idling 
            // 5・・・Disconnect 
            // 6・・・Waiting
            // 7・・・Stopped
            // default ・・・Stopping
            case ComDefines.CStatusSearching:
                connectStatus = Resources.ConnectStatusSearchingContent;
                break;
            case ComDefines.CStatusConnected:
                connectStatus = Resources.ConnectStatusConnectingContent;
                break;
            case ComDefines.CStatusTransferring:
                connectStatus = Resources.ConnectStatusTransferringContent;
                break;
            case ComDefines.CStatusIdling:
                connectStatus = Resources.ConnectStatusIdlingContent;
                break;
            case ComDefines.CStatusDisconnected:
                connectStatus = Resources.ConnectStatusDisconnectedContent;
                UpdateThumbnail(string.Empty, string.Empty);
                break;
            case ComDefines.CStatusWaiting:
                connectStatus = Resources.ConnectStatusWaitingContent;
                break;
            case ComDefines.CStatusStopped:
                connectStatus = Resources.ConnectStatusStoppedContent;
                break;

            default:
                // An unknown code replaces the text only when it is empty or shows Stopped, so
                // other current statuses stay visible.
                if (string.IsNullOrEmpty(connectStatus) || Resources.ConnectStatusStoppedContent.Equals(connectStatus))
                    connectStatus = Resources.ConnectStatusStoppingContent; // 停止処理中
                break;
        }

        // Change notification is raised even when the text did not change.
        CallPropertyChanged(nameof(connectStatus));
    }

    /// <summary>
    /// Builds the tooltip-style info text from values stored per MAC address in BasicInfoState; the
    /// IP address line is always left empty.
    /// </summary>
    private string SavedBasicInfo()
    {
        var macAddress = CardSpec.WLSDMonitorSetting.MacAddress;

        return $"{Resources.ToolTip_MacAddress} : {macAddress}\n" +
               $"{Resources.ToolTip_IpAddress} : \n" +
               $"{Resources.ToolTip_Capacity} : {BasicInfoState.FetchCapacity(macAddress)}\n" +
               $"{Resources.ToolTip_LastReceiveDttm} :  {BasicInfoState.FetchLastReceiveDttm(macAddress)}";
    }

    #endregion

    /// <summary>
    /// Reads switchStr, so it must be called after UpdateSwitch. Any logging exception is
    /// swallowed, so the command finishes either way.
    /// </summary>
    private void ToggleSwitchStatus()
    {
        // ログ出力
        try
        {
            LogWriter.Write("[" + CardSpec.WLSDMonitorSetting.MacAddress + "]受信スイッチを["
                                                                          + switchStr +
                                                                          "]に切り替えました。");
            LogWriter.EmptyLine();
        }
        catch
        {
            //ログ出力できなかった場合でもここでは何もしない。
        }
    }
}
