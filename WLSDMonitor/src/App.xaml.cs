/*
 * Starts the resident monitor as a single instance and prepares its environment before the main
 * window opens. OnStartup applies an optional /EN or /JP culture and tries to claim a mutex named
 * after the product. If that fails, it wakes the copy already running through WakeupWindow and
 * shuts down. Otherwise it ends leftover WLSDReceiver processes, moves old data folders, deletes
 * the pause file, checks that user settings load and applies the colour theme. OnExit releases the
 * mutex only while the field is non-null, so each early exit that no longer holds it sets the
 * field to null first.
 */
using MaterialDesignColors;
using MaterialDesignThemes.Wpf;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace WLSDMonitor
{
    /// <summary>
    /// WLSD目視検査支援システム 常駐アプリケーションクラス
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Mutex 相互排他
        /// </summary>
        Mutex mutex = new Mutex(false, Common.CurrentAssembly.Product);

        #region ApplicationOverride Method

        /// <summary>
        /// アプリケーション起動イベント処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // 言語の起動パラメーター検索
            foreach (string param in Environment.GetCommandLineArgs())
            {
                // Each argument is trimmed and upper-cased, so /en and /EN match alike; the first
                // argument is the executable path and falls to default. If both /EN and /JP are
                // given, the later one wins because the loop keeps overwriting the culture.
                switch (param.Trim().ToUpper())
                {
                    case "/EN":
                        // Both cultures are set so formatting and resource lookup use the same
                        // language.
                        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                        break;
                    case "/JP":
                        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ja-JP");
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ja-JP");
                        break;
                    default:
                        break;
                }
            }
            
            //mutex発行確認
            if (!mutex.WaitOne(0, false))
            {
                //mutex発行可能でなければ
                //既存アプリケーションの最小化解除と最前面へ持ってくる
                if (!this.WakeupWindow())
                {
                    //既存アプリケーションのウィンドウを表示できない場合は案内を表示する
                    var view = new Forms.View.DoubleBootInfo();
                    // This blocks until the notice is closed, and only then does this second copy
                    // shut down.
                    view.ShowDialog();
                }
                //アプリケーション終了（mutexは持っていないので、OnExitで解放しない）
                mutex.Close();
                // Nulling the field keeps OnExit from calling ReleaseMutex, which throws when the
                // calling thread does not own the mutex.
                mutex = null;
                Current.Shutdown();
                // Returning before base.OnStartup keeps the Startup event from being raised in
                // this second copy.
                return;
            }

            //WLSDReceiverが残っている可能性があるので、強制終了
            foreach (Process ce in Process.GetProcesses())
            {
                // The comparison is exact and case-sensitive, and every matching process that
                // GetProcesses lists is ended.
                if (ce.ProcessName.Equals("WLSDReceiver"))
                {
                    ce.Kill();
                }
            }

            //前バージョンドキュメントルート移動対応 Ver.2.0以下からV3.0以上へのVerUp対応
            var oldWLSDRootPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "WLSD");
            // Only subfolders are moved, and a subfolder whose name already exists under the new
            // root stays where it is. Example: the old root holds A and B and the new root already
            // has B, so A moves, B stays, and the old root is kept because it is not empty.
            if (Directory.Exists(oldWLSDRootPath))
            {
                var oldCheckHistoryPath = new DirectoryInfo(oldWLSDRootPath);
                var newWLSDRootPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WLSD");
                if (!Directory.Exists(newWLSDRootPath))
                {
                    Directory.CreateDirectory(newWLSDRootPath);
                }
                foreach (var child in oldCheckHistoryPath.GetDirectories())
                {
                    var newPath = System.IO.Path.Combine(newWLSDRootPath, child.Name);
                    if (!Directory.Exists(newPath))
                    {
                        child.MoveTo(newPath);
                    }
                }
                //旧フォルダ 空なら削除実施
                if (!Enumerable.Any(Directory.EnumerateFileSystemEntries(oldWLSDRootPath)))
                {
                    // The delete is non-recursive and runs only on an empty folder; an IOException
                    // is ignored so startup continues.
                    try
                    {
                        Directory.Delete(oldWLSDRootPath, false);
                    }
                    catch (IOException)
                    {
                        //なにもしない
                    }
                }
            }

            //Pause.iniがあれば、削除する
            WLSDManagerLib.WLSDCard.WLSDDefine.DeletePauseFile(WLSDManagerLib.WLSDCard.WLSDDefine.FetchDefSetting());

            // ユーザー設定ファイルが読み込めるかを確認する処理
            try
            {
                // Reading these settings forces the user configuration file to load, so a corrupt
                // file surfaces here as ConfigurationErrorsException before anything else uses
                // them.
                var temp = WLSDMonitor.Properties.Settings.Default.MainWindow_Left;
                temp = WLSDMonitor.Properties.Settings.Default.MainWindow_Top;
                temp = WLSDMonitor.Properties.Settings.Default.MainWindow_Width;
                temp = WLSDMonitor.Properties.Settings.Default.MainWindow_Height;
                var temp2 = WLSDMonitor.Properties.Settings.Default.IsDevideByDepartment;
            }
            catch (ConfigurationErrorsException ex)
            {
                string filename = string.Empty;
                try
                {
                    // The file name is taken from the exception, then from its inner exception,
                    // then from the per-user configuration path. If the inner exception is missing
                    // or of another type, the cast fails and the catch below shows the reinstall
                    // message.
                    filename = ex.Filename;
                    if (string.IsNullOrEmpty(filename))
                    {
                        filename = ((ConfigurationErrorsException)ex.InnerException).Filename;
                        if (string.IsNullOrEmpty(filename))
                        {
                            filename = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
                        }
                    }
                    // Once the broken file is deleted, the restarted copy starts from default
                    // settings. The mutex is released before the restart so the new process can
                    // claim it.
                    File.Delete(filename);
                    if (mutex != null)
                    {
                        mutex.ReleaseMutex();
                        mutex.Close();
                        mutex = null;
                    }
                    Current.Shutdown();
                    System.Windows.Forms.Application.Restart();
                    return;
                }
                catch (Exception)
                {
                    MessageBox.Show(WLSDMonitor.Properties.Resources.AppConfigurationErrorContent);
                    //破損しています。再インストールが必要です。
                    Current.Shutdown();
                    return;
                }
            }

            // 色テーマの切り替え
            var swatch = SwatchHelper.Lookup[MaterialDesignColor.Blue500];
            // The same Blue500 swatch serves as both primary and secondary colour on the light
            // base theme.
            var secondaryColor = SwatchHelper.Lookup[MaterialDesignColor.Blue500];
            var theme = Theme.Create(new MaterialDesignLightTheme(), swatch, secondaryColor);
            Resources.SetTheme(theme);
            // base.OnStartup raises the Startup event, so its handlers run only after every check
            // above has passed.
            base.OnStartup(e);
        }

        /// <summary>
        /// 終了イベント処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            //Mutex解放
            if (mutex != null)
            {
                // Reached only while the mutex is still held, because each path that gives it up
                // earlier sets the field to null.
                mutex.ReleaseMutex();
                mutex.Close();
            }
            base.OnExit(e);
        }

        /// <summary>
        /// 既起動アプリケーションの最小化解除と最前列表示
        /// </summary>
        /// <returns>true:成功 false:失敗</returns>
        protected bool WakeupWindow()
        {
            bool result = false;
            Process nowProcess;
            Process existProcess = null;

            //自分のプロセス
            nowProcess = Process.GetCurrentProcess();

            //既に起動している同実プロセスを探す
            foreach (Process prc in Process.GetProcessesByName(nowProcess.ProcessName))
            {
                if (prc.Id != nowProcess.Id) //プロセスIDは違うのに
                {
                    // Another process counts as the running copy only if its executable path also
                    // matches, so a same-named program elsewhere is ignored; the first match is
                    // used.
                    if (prc.MainModule.FileName == nowProcess.MainModule.FileName) //プロセスの実行ファイルパスが同じ
                    {
                        existProcess = prc;
                        break;
                    }
                }
            }

            // The result is false when no copy is found or SetForegroundWindow fails, and
            // OnStartup then shows the double-boot notice instead.
            if (existProcess != null)
            {
                //最小化を戻す
                if (WindowsAPI.IsIconic(existProcess.MainWindowHandle))
                {
                    WindowsAPI.ShowWindowAsync(existProcess.MainWindowHandle, WindowsAPI.ShowWindowEnum.SW_RESTORE);
                }

                //最前面に登場させる
                result = WindowsAPI.SetForegroundWindow(existProcess.MainWindowHandle);
            }
            else
            {
                result = false;
            }

            return result;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The D, P, S and H values from the loaded option file are saved as the startup option
            // state.
            var option = WLSDManagerLib.WLSDCard.WLSDOption.Load();
            WLSDManagerLib.WLSDCard.StartupOptionState.SaveStartupOptions(option.OptionD, option.OptionP,
                                                                          option.OptionS, option.OptionH);

            var screenWidth = SystemParameters.PrimaryScreenWidth;

            WLSDMonitor.Properties.Settings.Default.MainWindow_Top = 30;
            // Places the window 30 units from the top and right edges of the primary screen.
            // Example: a screen width of 1920 and a saved width of 400 give Left = 1920 - 400 - 30
            // = 1490.
            WLSDMonitor.Properties.Settings.Default.MainWindow_Left = screenWidth - WLSDMonitor.Properties.Settings.Default.MainWindow_Width - 30;
        }

        #endregion
    }
}
