/*
 * Runs the application as a single instance. Culture switches from the command line are applied
 * first. A named mutex then decides whether this process continues, or only raises the running
 * window and exits. A continuing instance kills leftover receiver processes, moves data folders
 * from Documents to local AppData, and probes the user settings file; if that file is corrupt, it
 * deletes it and restarts. Only after these steps does it apply the theme and call base.OnStartup,
 * and OnExit releases the mutex it owns.
 */
using System;
using System.Threading;
using System.Windows;
using System.Diagnostics;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using MaterialDesignColors;
using WLSDMonitor.Forms.View;
using MaterialDesignThemes.Wpf;
using System.Globalization;
using WLSDManagerLib.WLSDCard;

namespace WLSDMonitor {
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application {

		/// <summary>
		/// アプリケーションの二重起動防止用
		/// </summary>
		Mutex mutex = new Mutex(false, WLSDMonitor.Common.CurrentAssembly.Product);

		/// <summary>
		/// アプリケーションのオンスタートアップイベントを拾ってアプリ終了までの間配列保存しておく
		/// コマンドライン引数の読込
		/// </summary>
		/// <param name="e"></param>
		protected override void OnStartup(StartupEventArgs e) {
			// Every argument is checked, including the executable path at index 0. Matching
			// ignores case and surrounding spaces, and if both /EN and /JP appear, the later one
			// wins.
			foreach (string s in Environment.GetCommandLineArgs()) {
				string cmds = s.Trim().ToUpper();
				switch (cmds) {
					case "/EN":
						Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
						Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
						break;
					case "/JP":
						Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ja-JP");
						Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ja-JP");
						break;
					default:
						break;
				}
			}

			// WaitOne with a zero timeout tests ownership without blocking; false means another
			// process already holds the mutex named after the assembly product, so this process is
			// a duplicate.
			if (mutex.WaitOne(0, false) == false) {
				// The dialog is shown only when no running window could be brought to the front.
				if (!WakeupWindow()) {
					WLSDMonitor.Forms.View.DoubleBootInfo dbInfo = new WLSDMonitor.Forms.View.DoubleBootInfo();
					dbInfo.ShowDialog();
				}
				// This second instance shuts down once the running window has been raised or the
				// dialog has closed; it does not hold the mutex, so OnExit must not release it.
				mutex.Close();
				mutex = null;
				Application.Current.Shutdown();
				return;
			}
			//他アプリケーションの残留プロセス終了チェック
			foreach (Process p in System.Diagnostics.Process.GetProcesses()) {
				// ProcessName carries no extension and Equals is case-sensitive, so only processes
				// named exactly WLSDReceiver are killed.
				if (p.ProcessName.Equals("WLSDReceiver")) p.Kill();
			}

			//コンフィグ「Documents」→「AppData」フォルダを移管
			//ドキュメントフォルダのパス取得
			string docPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "WLSD");
			if (Directory.Exists(docPath)) {
				DirectoryInfo docDirInfo = new DirectoryInfo(docPath);
				//AppDataフォルダのパス取得　※WLSD非公開フォルダ追加
				var appPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WLSD");
				if (!Directory.Exists(appPath)) {
					//AppDataフォルダ内のアプリ用フォルダ作成
					Directory.CreateDirectory(appPath);
				}
				//ディレクトリのリスト
				var directoryInfos = docDirInfo.GetDirectories();
				// Each subfolder is moved only when AppData has no folder of the same name, so
				// existing AppData data is never overwritten and a clashing folder stays in
				// Documents.
				foreach (var directoryInfo in directoryInfos) {
					var destinationDirName = Path.Combine(appPath, directoryInfo.Name);
					if (!Directory.Exists(destinationDirName)) {
						directoryInfo.MoveTo(destinationDirName);
					}
				}
				//他目的で旧WLSDフォルダを使用している事がないかチェックしてから削除
				if (!Directory.EnumerateFileSystemEntries(docPath).Any()) {
					try {
						Directory.Delete(docPath);
					} catch (IOException) { }
				}
			}

			string logDirectory = WLSDDefine.FetchDefSetting();
			WLSDDefine.DeletePauseFile(logDirectory);

			//正常にコンフィグファイルが開けるかどうかをチェック
			try {
				// The values are read only to force the settings file to load; a corrupt file
				// makes this throw ConfigurationErrorsException.
				double top = WLSDMonitor.Properties.Settings.Default.MainWindow_Left;
				double left = WLSDMonitor.Properties.Settings.Default.MainWindow_Top;
				double width = WLSDMonitor.Properties.Settings.Default.MainWindow_Width;
				double hight = WLSDMonitor.Properties.Settings.Default.MainWindow_Height;
				bool devide = WLSDMonitor.Properties.Settings.Default.IsDevideByDepartment;
			} catch (ConfigurationErrorsException ex) {
				//configlファイルを削除
				string cf = string.Empty;
				try {
					cf = ex.Filename;
					// The failing file name is taken from the exception, then from its inner
					// exception, and last from the per-user configuration path. If the inner
					// exception is null or of another type, the cast fails and the outer catch
					// shows the error message instead.
					if (string.IsNullOrEmpty(cf))
					{
						cf = ((ConfigurationErrorsException)ex.InnerException).Filename;
						if (string.IsNullOrEmpty(cf))
							cf = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
					}
					File.Delete(cf);
					// The mutex is released before restarting so that the new process can acquire
					// it and is not treated as a duplicate.
					if (mutex != null) {
						mutex.ReleaseMutex();
						mutex.Close();
						mutex = null;
					}
					Application.Current.Shutdown();
					System.Windows.Forms.Application.Restart();
					return;

				} catch (Exception) {
					MessageBox.Show(WLSDMonitor.Properties.Resources.AppConfigurationErrorContent);
					Application.Current.Shutdown();
					return;
				}
			}

			//テーマカラー設定
			var primaryColor = SwatchHelper.Lookup[MaterialDesignColor.Blue500];
			var accentColor = SwatchHelper.Lookup[MaterialDesignColor.Blue500];
			var newTheme = Theme.Create(new MaterialDesignLightTheme(), primaryColor, accentColor);
			Resources.SetTheme(newTheme);

			// base.OnStartup raises the Startup event, so it is reached only when every earlier
			// step has let startup continue.
			base.OnStartup(e);
		}
		/// <summary>
		/// アプリケーション終了イベントを拾ってリリースしてMutexオブジェクトを破棄する
		/// </summary>
		/// <param name="e"></param>
		protected override void OnExit(ExitEventArgs e) {
			// The mutex is null here when this process was a duplicate or already released it
			// before a restart, so only the owning instance releases it.
			if (mutex != null) {
				mutex.ReleaseMutex();
				mutex.Close();
			}
			base.OnExit(e);
		}

		/// <summary>
		/// すでに起動しているアプリケーションウィンドウをアクティブにする
		/// </summary>
		/// <returns>bool型</returns>
		protected bool WakeupWindow() {
			bool ret = false;
			Process currentProcess, targetProcess = null;

			//同じアプリケーション名のアプリケーションを取得
			currentProcess = Process.GetCurrentProcess();
			Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);

			//自分以外の同じアプリケーションを検索
			foreach (var p in processes) {
				if (p.Id != currentProcess.Id) {
					// Processes are matched by executable path as well as by name, so a same-named
					// program from another folder is not raised.
					if (p.MainModule.FileName == currentProcess.MainModule.FileName) {
						targetProcess = p;
						break;
					}
				}
			}

			//起動しているアプリケーションを見つけた
			if (targetProcess != null) {
				//アプリケーションが最小化していたら元に戻す
				if (WindowsAPI.IsIconic(targetProcess.MainWindowHandle)) {
					WindowsAPI.ShowWindowAsync(
						targetProcess.MainWindowHandle,
						WindowsAPI.ShowWindowEnum.SW_RESTORE);
				}
				//アクティブにする
				ret = WindowsAPI.SetForegroundWindow(targetProcess.MainWindowHandle);
			} else {
				//起動しているアプリケーションが見つからなかった
				ret = false;
			}

			return ret;
		}

		private void Application_Startup(object sender, StartupEventArgs e) {

			WLSDOption oneWLSDOption = WLSDOption.Load();
			StartupOptionState.SaveStartupOptions(oneWLSDOption.OptionD, oneWLSDOption.OptionP, oneWLSDOption.OptionS);

			// Top is fixed at 30, and Left puts the window's right edge 30 units from the right of
			// the primary screen. For a 1920-wide screen and a 400-wide window, Left = 1920 - 400
			// - 30 = 1490.
			double ww = SystemParameters.PrimaryScreenWidth;
			WLSDMonitor.Properties.Settings.Default.MainWindow_Top = 30.0;
			//画面右上固定オフセット計算
			WLSDMonitor.Properties.Settings.Default.MainWindow_Left = ww - WLSDMonitor.Properties.Settings.Default.MainWindow_Width - 30.0;
		}
	}
}
