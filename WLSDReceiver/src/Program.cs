/*
 * Starts the receiver. It loads the shared settings and opens a monthly general log, then requires
 * the first command-line argument to name an existing, loadable spec file, logging errors and
 * quitting otherwise. It then rewrites the spec's protocol to match its encryption flag and saves
 * it. Next it moves the document folder under the spec's MAC address and reopens logging daily at
 * the spec's level. Finally it runs FrmReceiver only if the form's Init succeeds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using WLSDManagerLib.Equipment.Log;
using WLSDManagerLib.WLSDCard;

namespace WLSDReceiver
{
    /// <summary>
    /// Receiver Program
    /// </summary>
    static class Program
    {
        /// <summary>
        /// メイン
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Element 0 holds the executable path, so for a launch with one argument sargs has
            // length 2 and the spec path is sargs[1].
            string[] sargs;

            // 起動引数を取得
            sargs = Environment.GetCommandLineArgs();
            
            Application.EnableVisualStyles();
            // This must run before any window is created; otherwise WinForms throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);

            // WLSD共通設定のロード
            WLSDCardSettings settings = null;
            // These settings are not checked here; they are only handed to frm.Init later.
            settings = WLSDCardSettings.Load();

            // ログ出力設定の初期化
            LogWriter.Init("General", WLSDDefine.DocFolder, string.Empty, LogWriter.OutputTerm.Monthly, LogWriter.OutputLevel.Debug);

            // The blank line separates successive runs in the general log.
            LogWriter.EmptyLine();
            LogWriter.Write(string.Format("{0}が開始されました（プロセスID:{1}）／ [起動引数] {2}",
                                          Application.ProductName,
                                          Process.GetCurrentProcess().Id,
                                          string.Join(" ", sargs)));

            // WLSD設定ファイルオブジェクト
            WLSDCardSpec spec = null;

            // 1つ目のパラメータは、設定ファイルのパス
            if (sargs.Length <= 1)
            {
                LogWriter.WriteErr("起動引数による設定ファイルの指定がないため受信処理が実行できません。");
                LogWriter.WriteErr("アプリケーションを強制終了します。");
                // No message loop is running yet, so it is the return that actually ends the
                // process.
                Application.Exit();
                return;
            }

            // 設定ファイルを取得
            if (!File.Exists(sargs[1]))
            {
                LogWriter.WriteErr(string.Format("起動引数により指定された設定ファイルが存在しません（{0}）。", sargs[1]));
                LogWriter.WriteErr("アプリケーションを強制終了します。");
                Application.Exit();
                return;
            }

            // WLSD設定ファイルのロード
            if ((spec = WLSDCardSpec.Load(sargs[1])) == null)
            {
                // A null result from Load is treated as a malformed file.
                LogWriter.WriteErr(string.Format("起動引数により指定された設定ファイルを読み込めません（{0}）。", sargs[1]));
                LogWriter.WriteErr("設定ファイルフォーマットを確認してください。");
                LogWriter.WriteErr("アプリケーションを強制終了します。");
                Application.Exit();
                return;
            }

            // 暗号化通信の設定に合わせてプロトコルを修正
            if (spec.WLSDMonitorSetting.IsEncryptedCommunication)
            {
                // Saving writes the corrected protocol back, so the file always agrees with the
                // encryption flag.
                spec.WLSDMonitorSetting.Protocol = @"https";
                spec.Save();
            }
            else
            {
                spec.WLSDMonitorSetting.Protocol = @"http";
                spec.Save();
            }

            // ドキュメントフォルダを再設定する。
            WLSDDefine.ResetDocFolder(Path.Combine(WLSDDefine.DocFolder, spec.WLSDMonitorSetting.MacAddress));

            // ログ出力設定の更新
            LogWriter.Init(string.Empty, WLSDDefine.ReceiverLogFolder, string.Empty, LogWriter.OutputTerm.Daily, spec.WLSDMonitorSetting.LogLevel);
            LogWriter.EmptyLine();
            LogWriter.Write(new string('=', 100));
            LogWriter.Write("WLSD受信処理");
            LogWriter.Write(new string('=', 100));

            // ログ出力
            spec.PrintLog();

            // Form開始
            FrmReceiver frm = new FrmReceiver();
            // If Init returns false, Run is skipped and Main returns without logging the
            // normal-exit message.
            if (frm.Init(spec, settings))
            {
                Application.Run(frm);

                // 終了メッセージ
                LogWriter.Write("アプリケーションは正常終了しました。");
            }
        }
    }
}
