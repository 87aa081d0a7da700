/*
 * Owns the application's single tray icon and its context menu, all held in static state that the
 * static constructor creates on first use. The menu opens the main window, runs an update check
 * whose results or errors are shown in cached dialogs, opens a manual file, or shuts the
 * application down. Callers switch the icon between a one-second animated connecting sequence, a
 * gray idle icon, and warning or error icons, and they can show balloon tips. While the shared
 * timer runs, each tick overwrites whatever icon was last set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Threading;
using WLSDMonitor.Forms.View;
using WLSDMonitor.Properties;

namespace WLSDMonitor.Common {
    static class TasktrayIcon {
        #region fields

        /// <summary>
        /// 通知領域のアイコン
        /// </summary>
        private static NotifyIcon _NotifyIcon;

        /// <summary>
        /// 通知領域のアイコンに登録するコンテキストメニュー
        /// </summary>
        private static ContextMenuStrip _ContextMenuStrip;

        /// <summary>
        /// 通知領域にWiFi状態として送出するアイコンのコレクション
        /// </summary>
        private static System.Drawing.Icon[] _TasktrayIcons;

        /// <summary>
        /// 通知領域にWiFi送出中に表示するアイコンのカレントインデックス値
        /// </summary>
        private static int _CurrentTasktrayIconIndex;
        
        /// <summary>
        /// 通知領域のアイコンのアニメーションに伴うタイマー
        /// </summary>
        private static DispatcherTimer _Timer;

        /// <summary>
        /// 最新バージョン情報画面
        /// </summary>
        private static HigherVersion _HigherVersion = null;

        /// <summary>
        ///  バージョン情報の提供元への接続不能エラー画面
        /// </summary>
        private static HigherVersionError _HigherVersionError = null;

        #endregion

        #region static-constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        static TasktrayIcon() {
            // The frame array and the timer are created before the NotifyIcon, but the timer
            // starts disabled, so no tick can reach the icon before it exists.
            _CurrentTasktrayIconIndex = 0;
            _TasktrayIconsにユーザーアイコン登録();

            // アニメーションタイマーの生成
            _タイマー設定();

            // 通知領域のアイコン生成
            _NotifyIcon = new NotifyIcon();
            // マウスのツールチップ
            _NotifyIcon.Text = "WLSDMonitor";
            _NotifyIcon.Visible = true;
            // MouseUp fires for every mouse button, so left and right clicks both open the menu
            // through the handler below.
            _NotifyIcon.MouseUp += _NotifyIcon_MouseUp;

            // コンテキスト メニュー生成
            _ContextMenuStrip = new ContextMenuStrip();
            {
                // メニュー項目「開く」の登録
                var _OpenItem = new ToolStripMenuItem();
                _OpenItem.Text = Resources.MenuOpenContent;
                _ContextMenuStrip.Items.Add(_OpenItem);
                _OpenItem.Click += new EventHandler(_OpenItem_MouseClick);

                // 追加:セパレータ
                _ContextMenuStrip.Items.Add("-");
            }

            {
                // メニュー項目「更新確認」の登録
                var _UpdateCheckItem = new ToolStripMenuItem();
                _UpdateCheckItem.Text = Resources.MenuUpdateCheckContent;
                _ContextMenuStrip.Items.Add(_UpdateCheckItem);
                _UpdateCheckItem.Click += new EventHandler(_UpdateCheckItem_Click);
            }

            {
                // メニュー項目「ヘルプ」の登録
                var _HelpItem = new ToolStripMenuItem();
                _HelpItem.Text = Resources.MenuHelpContent;
                _ContextMenuStrip.Items.Add(_HelpItem);
                _HelpItem.Click += new EventHandler(_HelpItem_Click);
            }

            // 追加:セパレータ
            _ContextMenuStrip.Items.Add("-");

            {
                //メニュー項目「シャットダウン」の登録
                var _ExitItem = new ToolStripMenuItem();
                _ExitItem.Text = Resources.MenuExitContent;
                _ContextMenuStrip.Items.Add(_ExitItem);
                _ExitItem.Click += new EventHandler(_ExitItem_Click);
            }

            //コンテキストメニューの指定
            _NotifyIcon.ContextMenuStrip = _ContextMenuStrip;
        }
        #endregion

        #region _イベントハンドラ static

        #region _通知領域アイコン static

        /// <summary>
        /// 通知領域からのマウスイベントでコンテキストメニューを表示する
        /// </summary>
        private static void _NotifyIcon_MouseUp(object sender, MouseEventArgs e) {
            try {
                // The strip is attached only for the reflected call and detached afterwards; each
                // MouseUp attaches it again first.
                _NotifyIcon.ContextMenuStrip = _ContextMenuStrip;
                // コンテキストメニュー表示リフレクションを取得
                System.Reflection.MethodInfo methodInfo = typeof(NotifyIcon).GetMethod("ShowContextMenu", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                methodInfo.Invoke(_NotifyIcon, null);
                _NotifyIcon.ContextMenuStrip = null;

            } catch {
                // 警告ダイアログ表示がリフレクション等で失敗。
                //無視してNothingとする
            };
        }

        #endregion

		#region _コンテキストメニュー static

		/// <summary>
		/// 「開く」押下時のイベント
		/// </summary>
		private static void _OpenItem_MouseClick(object sender, EventArgs e) {
			try {
				//　最大化するとオートスタート時の位置が変わってしまうので通常表示にする
				System.Windows.Application.Current.MainWindow.Visibility = System.Windows.Visibility.Visible;
				// Visibility is restored first, then the state is set to Normal rather than
				// maximized, and Activate brings the window to the front.
				System.Windows.Application.Current.MainWindow.WindowState = System.Windows.WindowState.Normal;
				System.Windows.Application.Current.MainWindow.Activate();
			} catch {
				//失敗はスルー
			}
		}

        /// <summary>
        /// 「更新確認」押下時のイベント
        /// </summary>
        private static void _UpdateCheckItem_Click(object sender, EventArgs e) {
            try {
                // A new UpdateCheck is created for each click, with both outcomes routed to the
                // handlers below. GetHigherVersion's return value is ignored because results come
                // through the events.
                UpdateCheck up = new UpdateCheck();
                // イベントに関連付け
                up.OnFoundUpdateInfo += new UpdateCheck.EventFoundUpdateInfo(_ChkOnFoundUpdateInfo);
                // イベントに関連付け
                up.OnNotFoundUpdateInfo += new UpdateCheck.EventNotFoundUpdateInfo(_ChkOnNotFoundUpdateInfo);
                up.GetHigherVersion();                
            } catch {
                //失敗はスルー
            }
        }

		/// <summary>
		/// 「ヘルプ」押下時のイベント
		/// </summary>
		private static void _HelpItem_Click(object sender, EventArgs e) {
			try {
				//ヘルプファイルの起動
				string currentProgramm = Environment.GetCommandLineArgs()[0];
				string fullPath = System.IO.Path.GetFullPath(currentProgramm);
				string dir = System.IO.Path.GetDirectoryName(fullPath);
				// The manual is looked up next to the executable named by the first command-line
				// argument. It is opened through the shell only if the file exists; otherwise
				// nothing happens.
				string manualPath = dir + "\\" + Resources.ManualFileName;
				//ヘルプを開く
				if(System.IO.File.Exists(manualPath))
					System.Diagnostics.Process.Start(manualPath);

			} catch {
                //何も行わない
            }
		}

		/// <summary>
		/// 「シャットダウン」押下時のイベント
		/// </summary>
		private static void _ExitItem_Click(object sender, EventArgs e) {
            try {

				// WLSDが異常終了していた時に残留してしまうのでReceiverプロセスを念のため閉じておく
				foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcesses()) {
					// Each kill has its own try, so a process that cannot be killed or has already
					// exited does not stop the loop.
					try { if (p.ProcessName.Equals("WLSDReceiver")) p.Kill(); } catch { }
				}

				if (_NotifyIcon.Icon != null) _NotifyIcon.Icon.Dispose();
                // Disposing the NotifyIcon removes it from the tray before Shutdown runs, and
                // Shutdown leads to OnExit releasing the single-instance mutex.
                _NotifyIcon.Dispose();
                System.Windows.Application.Current.Shutdown();

            } catch {
                //何も行わない
            }
        }

        /// <summary>
        /// 各イベントハンドラ
        /// </summary>
        private static void _ChkOnFoundUpdateInfo(object sender, List<UpdateCheck.VersionInfo> infoList) {
            try {
                // An empty list means no listed version is newer than this assembly, so nothing is
                // shown. Otherwise one HigherVersion window is created on first use and reused by
                // later checks.
                if (infoList.Count > 0) {
                    if(_HigherVersion == null) {
                        _HigherVersion = new HigherVersion();
                    }
                    //画面を更新
                    _HigherVersion.SetHigherVersion(infoList);
                    //画面を表示
                    _HigherVersion.ShowDialog();
                    _HigherVersion.Activate();
                }
            } catch {
                // ここでは、何も行わない
            }
        }

		///<summary> 更新情報取得失敗イベントハンドラ処理メソッド </summary>
		///<param name="innerErrorMessage"> エラーメッセージ文字列 </param>
		private static void _ChkOnNotFoundUpdateInfo(object sender, string innerErrorMessage) {
			// The error text is not shown; every download or parse failure opens the same cached
			// error window.
			_ShowNotFoundUpdateInfo();
		}



		/// <summary>
		/// アップデート通知画面を表示
		/// </summary>
		private static void _ShowNotFoundUpdateInfo() {

			if (_HigherVersionError == null) {
				_HigherVersionError = new HigherVersionError();
			}
			//画面を表示
			_HigherVersionError.ShowDialog();
			//最前面
			_HigherVersionError.Activate();
		}
		#endregion

		#endregion
		#region _System.Windows.Threading.DispatchTimer static

		/// <summary>
		/// ユーザーアイコンコレクション登録処理
		/// </summary>
		private static void _TasktrayIconsにユーザーアイコン登録() {
            _TasktrayIcons = new System.Drawing.Icon[] {
                Resources.TasktrayIcon32x32_Wi_Fi_Blue_1of3,
                Resources.TasktrayIcon32x32_Wi_Fi_Blue_2of3,
                Resources.TasktrayIcon32x32_Wi_Fi_Blue_3of3,
                Resources.TasktrayIcon32x32_Wi_Fi_Blue_All
            };
        }

        /// <summary>
        /// タスクトレイのアニメーションタイマー処理メソッド
        /// </summary>
        private static void _ChangeTasttrayIcon(object sender, EventArgs e) {
            // Frames cycle through indexes 0 to 3. After index 3 is shown, the index becomes 4,
            // which is not below the length of 4, so it wraps to 0 and the next tick shows the
            // first frame again.
            _NotifyIcon.Icon = _TasktrayIcons[_CurrentTasktrayIconIndex];
            _CurrentTasktrayIconIndex++;
            if (false == (_CurrentTasktrayIconIndex < _TasktrayIcons.Length))
                _CurrentTasktrayIconIndex = 0;
        }

        /// <summary>
        /// タイマー設定処理メソッド
        /// </summary>
        private static void _タイマー設定() {
            _Timer = new DispatcherTimer();
            // With one tick per second, the four frames form a four-second loop.
            _Timer.Interval = new TimeSpan(0, 0, 1); // 時間間隔= 1秒
            _Timer.Tick += _ChangeTasttrayIcon; // タイマで実行するメソッドは ChangeTasttrayIconメソッド内
            _Timer.IsEnabled = false;
        }
        #endregion

        #region manager method static

        /// <summary>
        /// タスクトレイアニメ時間設定処理メソッド
        /// </summary>
        private static void _EnTimer() {
            _Timer.Start();
        }

        /// <summary>
        /// タスクトレイアニメ時間設定停止処理メソッド
        /// </summary>
        private static void _SsTimer() {
            _Timer.Stop();
            // Resetting the index makes the next animation start from the first frame.
            _CurrentTasktrayIconIndex = 0;
        }

        /// <summary>
        /// アイコンアニメーションの有り無しを切り替える
        /// </summary>
        public static void ConnectIcon(bool isConnecting) {
            if (isConnecting) {
                //タイマー開始
                _EnTimer();
                _Timer.IsEnabled = true;
            } else {
                // タイマー終了
                _SsTimer();
                _Timer.IsEnabled = false;
                // The gray icon is set after the timer stops, so no later tick replaces it.
                _NotifyIcon.Icon = Resources.TasktrayIcon32x32_Wi_Fi_Gray;
            }
        }

		/// <summary>
		/// 警告アイコン設定
		/// </summary>
		public static void ConnectIconWarning() {
			// This does not stop the timer, so while the connecting animation runs, the next tick
			// replaces this icon within a second; the same applies to the error icon below.
			_NotifyIcon.Icon = Resources.TasktrayIcon32x32_Warning;
		}

		/// <summary>
		/// エラーアイコン設定
		/// </summary>
		public static void ConnectIconErr() {
			_NotifyIcon.Icon = Resources.TasktrayIcon32x32_Err;
		}

		/// <summary>
		/// バルーンチップ表示実装メソッド
		/// </summary>
		/// <param name="icon">アイコン</param>
		/// <param name="title">タイトル文字列</param>
		/// <param name="text">本文文字列</param>
		/// <param name="timeoutMillisec">タイムアウト時間ミリ秒</param>
		public static void ShowBalloonTip(
            ToolTipIcon icon,
            string title,
            string text,
            int timeoutMillisec)
        {
            _NotifyIcon.BalloonTipIcon = icon;
            _NotifyIcon.BalloonTipTitle = title;
            _NotifyIcon.BalloonTipText = text;
            // The icon, title and text are set on the shared NotifyIcon just before display, so
            // each call replaces the previous tip's content.
            _NotifyIcon.ShowBalloonTip(timeoutMillisec);
        }
        #endregion
    }
}
