/*
 * Owns the single notification-area icon for the process. The static constructor runs on first use
 * of the class; it loads the animation frames, creates a one-second DispatcherTimer and builds the
 * context menu. ConnectIcon starts or stops the timer, whose ticks cycle the four blue frames,
 * while the warning, error and balloon methods change the icon directly. Menu items open the main
 * window, run an UpdateCheck whose events open cached version dialogs, open the manual, or end
 * receiver processes and shut the application down. The timer ticks on the dispatcher of the
 * thread that first uses the class.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Reflection;
using WLSDMonitor.Forms.View;

namespace WLSDMonitor.Common
{
    /// <summary>
    /// WLSD目視検査支援システム タスクトレイクラス
    /// </summary>
    static class TasktrayIcon
    {
        #region PrivateFields

        static private NotifyIcon _NotifyIcon;
        static private ContextMenuStrip _ContextMenuStrip;

        static private System.Drawing.Icon[] _TasktrayIcons;
        /// <summary>
        /// Index of the next frame to show; it is reset to 0 whenever the animation stops.
        /// </summary>
        static private int _CurrentTasktrayIconIndex = 0;

        static private System.Windows.Threading.DispatcherTimer _Timer;

        /// <summary>
        /// Each dialog is created once and reused on later update checks.
        /// </summary>
        static private HigherVersion _HigherVersion;
        static private HigherVersionError _HigherVersionError;

        #endregion

        #region SelfClassConstructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        static TasktrayIcon()
        {
            // タスクトレイアイコン
            _TasktrayIcons = new System.Drawing.Icon[] { Properties.Resources.TasktrayIcon32x32_Wi_Fi_Blue_1of3            // blue1
                                , Properties.Resources.TasktrayIcon32x32_Wi_Fi_Blue_2of3         // blue2
                                , Properties.Resources.TasktrayIcon32x32_Wi_Fi_Blue_3of3         // blue3
                                , Properties.Resources.TasktrayIcon32x32_Wi_Fi_Blue_All         // blue4                     
                                                       };

            // タイマー
            _Timer = new System.Windows.Threading.DispatcherTimer();
            // The timer is created disabled and ConnectIcon(true) starts it. Each tick advances
            // one frame, so a full cycle of four frames takes four seconds.
            _Timer.Interval = new System.TimeSpan(0, 0, 1);
            _Timer.Tick += new EventHandler(_ChangeTasttrayIcon);
            _Timer.IsEnabled = false;


            // ------------------------------
            // タスクトレイ初期化
            // ------------------------------

            _NotifyIcon = new NotifyIcon();
            _NotifyIcon.Text = "WLSDMonitor";
            _NotifyIcon.Visible = true;
            _NotifyIcon.MouseUp += new MouseEventHandler(_NotifyIcon_MouseUp);

            _ContextMenuStrip = new ContextMenuStrip();

            ToolStripMenuItem openItem = new ToolStripMenuItem();
            openItem.Text = Properties.Resources.MenuOpenContent;
            _ContextMenuStrip.Items.Add(openItem);
            openItem.Click += new EventHandler(_OpenItem_MouseClick);

            // ToolStrip turns a "-" item into a separator.
            _ContextMenuStrip.Items.Add("-");

            ToolStripMenuItem updateItem = new ToolStripMenuItem();
            updateItem.Text = Properties.Resources.MenuUpdateCheckContent;
            _ContextMenuStrip.Items.Add(updateItem);
            updateItem.Click += new EventHandler(_UpdateCheckItem_Click);

            ToolStripMenuItem helpItem = new ToolStripMenuItem();
            helpItem.Text = Properties.Resources.MenuHelpContent;
            _ContextMenuStrip.Items.Add(helpItem);
            helpItem.Click += new EventHandler(_HelpItem_Click);

            _ContextMenuStrip.Items.Add("-");

            ToolStripMenuItem exitItem = new ToolStripMenuItem();
            exitItem.Text = Properties.Resources.MenuExitContent;
            _ContextMenuStrip.Items.Add(exitItem);
            exitItem.Click += new EventHandler(_ExitItem_Click);

            _NotifyIcon.ContextMenuStrip = _ContextMenuStrip;
        }

        #endregion


        #region PrivateMethod

        /// <summary>
        /// トレイアイコンのマウスアップのイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void _NotifyIcon_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                    // The menu opens for any mouse button, since e.Button is not checked.
                    // ShowContextMenu is non-public, so it is reached by reflection and reads the
                    // attached strip, which is detached again right after. Any failure, such as
                    // the method not being found, is swallowed.
                    _NotifyIcon.ContextMenuStrip = _ContextMenuStrip;

                    //（最終手段）InvokeMember
                    typeof(System.Windows.Forms.NotifyIcon).GetMethod("ShowContextMenu", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_NotifyIcon, null);

                    _NotifyIcon.ContextMenuStrip = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 「WLSD査収システムを開く」のクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void _OpenItem_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Making the window visible, restoring it from minimized and activating it brings
                // back a hidden or minimized main window.
                System.Windows.Application.Current.MainWindow.Visibility = Visibility.Visible;
                System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal; /*最小化解除*/
                System.Windows.Application.Current.MainWindow.Activate();
            }
            catch { }
        }

        /// <summary>
        /// 「アップデート確認」のクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void _UpdateCheckItem_Click(object sender, EventArgs e)
        {
            try
            {
                // A new checker is created on each click, and its events fire when the download
                // finishes rather than before this method returns.
                UpdateCheck chk = new UpdateCheck();
                chk.OnFoundUpdateInfo += new UpdateCheck.EventFoundUpdateInfo(_ChkOnFoundUpdateInfo);
                chk.OnNotFoundUpdateInfo += new UpdateCheck.EventNotFoundUpdateInfo(_ChkOnNotFoundUpdateInfo);
 
                chk.GetHigherVersion();

            }
            catch { }
        }

        /// <summary>
        /// 「ヘルプ」のクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void _HelpItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The manual is looked for next to the executable, using the first command-line
                // argument as the executable's path; nothing happens if the file is absent.
                String strExeFilePath = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Environment.GetCommandLineArgs()[0])) + "\\" + Properties.Resources.ManualFileName;
                if (System.IO.File.Exists(strExeFilePath))
                {
                    System.Diagnostics.Process.Start(strExeFilePath);
                }
            }
            catch { }
        }

        /// <summary>
        /// 「終了」のクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void _ExitItem_Click(object sender, EventArgs e)
        {
            try
            {
                //WLSDReceiverが残っている可能性があるので、強制終了
                foreach (Process ce in Process.GetProcesses())
                {
                    // Each kill has its own try, so one process that cannot be ended stops neither
                    // the others nor the shutdown.
                    try
                    {
                        if (ce.ProcessName.Equals("WLSDReceiver"))
                        {
                            ce.Kill();
                        }
                    }
                    catch { }
                }

                // The NotifyIcon is disposed before Shutdown so it leaves the tray. Shutdown then
                // leads to App.OnExit, which releases the single-instance mutex.
                if (_NotifyIcon.Icon != null)
                {
                    _NotifyIcon.Icon.Dispose();
                }
                _NotifyIcon.Dispose();
                System.Windows.Application.Current.Shutdown();
            }
            catch { }
        }

        private static void _ChkOnFoundUpdateInfo(object sender, System.Collections.Generic.List<UpdateCheck.VersionInfo> infoList)
        {
            try
            {
                // An empty list means no newer version, and then nothing is shown; UpdateCheck
                // raises this event even in that case.
                if (infoList.Count > 0)
                {
                    if (_HigherVersion == null)
                    {
                        _HigherVersion = new HigherVersion();
                    }

                        _HigherVersion.SetHigherVersion(infoList);
                        _HigherVersion.ShowDialog();
                        _HigherVersion.Activate();
                }
            }
            catch { }
        }

        private static void _ChkOnNotFoundUpdateInfo(object sender, string innerErrorMessage)
        {
            // The error text is dropped, so every failure opens the same error dialog.
            _ShowNotFoundUpdateInfo();
        }


        private static void _ShowNotFoundUpdateInfo()
        {
            if (_HigherVersionError == null)
            {
                _HigherVersionError = new HigherVersionError();
            }

            _HigherVersionError.ShowDialog();
            _HigherVersionError.Activate();
        }

        private static void _ChangeTasttrayIcon(object sender, EventArgs e)
        {
            // Shows the current frame, then advances with wrap-around. Example: at index 3 the
            // fourth frame shows and the index becomes 4, which equals the frame count, so it
            // resets to 0.
            _NotifyIcon.Icon = _TasktrayIcons[_CurrentTasktrayIconIndex];
            
            if (++_CurrentTasktrayIconIndex >= _TasktrayIcons.Length)
            {
                _CurrentTasktrayIconIndex = 0;            
            }
        }

        /// <summary>
        /// タイマー設定
        /// </summary>
        private static void _SetupTimer() { _Timer.Start(); }

        private static void _StopTimer()
        {
            _Timer.Stop();
            // Resetting the index makes the next animation start from the first frame.
            _CurrentTasktrayIconIndex = 0;
        }

        #endregion


        #region PublicFunction

        /// <summary>
        /// タイマーでWi-Fi接続状態表示
        /// </summary>
        /// <param name="isConnecting">接続中ならばtrue</param>
        public static void ConnectIcon(bool isConnecting)
        {
            if (isConnecting)
            {
                _SetupTimer();
                _Timer.IsEnabled = true;
            }
            else
            {
                _StopTimer();
                _Timer.IsEnabled = false;
                // Once stopped, the gray icon replaces whichever frame was shown last.
                _NotifyIcon.Icon = Properties.Resources.TasktrayIcon32x32_Wi_Fi_Gray;
            }
        }

        /// <summary>
        /// ×アイコンを表示
        /// </summary>
        public static void ConnectIconWarning()
        {
            _NotifyIcon.Icon = Properties.Resources.TasktrayIcon32x32_Warning;
        }

        /// <summary>
        /// i-アイコンを表示
        /// </summary>
        public static void ConnectIconErr()
        {
            _NotifyIcon.Icon = Properties.Resources.TasktrayIcon32x32_Err;
        }

        /// <summary>
        /// 吹き出し
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="timeoutMillisec"></param>
        public static void ShowBalloonTip(ToolTipIcon icon, string title, string text, int timeoutMillisec)
        {
            _NotifyIcon.BalloonTipIcon = icon;
            _NotifyIcon.BalloonTipTitle = title;
            _NotifyIcon.BalloonTipText = text;
            _NotifyIcon.ShowBalloonTip(timeoutMillisec);
        }
        #endregion
    }
}
