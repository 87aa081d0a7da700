/*
 * Validates the settings-file path passed on the command line, then starts the receiver form. It
 * first loads card settings and opens a monthly "General" log. A missing argument, a missing file
 * or a file that fails to load is logged as an error, and the method then ends. On success, the
 * working folder moves into a subfolder named after the MAC address. Logging is re-initialized at
 * the spec's log level, and FrmReceiver runs only if its Init succeeds.
 */
using System;
using System.Windows.Forms;
using WLSDManagerLib.Equipment.Log;
using WLSDManagerLib.WLSDCard;
using System.IO;
using System.Diagnostics;

namespace WLSDReceiver
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Index 0 is the executable path, so "WLSDReceiver.exe spec.xml" gives length 2 and
            // the settings path is args[1].
            string[] args = Environment.GetCommandLineArgs();
          
            // WinForms requires both settings before the first window is created, so they must
            // stay ahead of FrmReceiver's construction.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //WLSD設定
            WLSDCardSettings card_settings = null;
            //設定読み込み
            card_settings = WLSDCardSettings.Load();
            //初期化
            LogWriter.Init("General", WLSDDefine.DocFolder, string.Empty, LogWriter.OutputTerm.Month, LogWriter.OutputLevel.Info);
            LogWriter.EmptyLine();
            //起動ログ出力
            LogWriter.Write($"{Application.ProductName}が開始されました（プロセスID:{Process.GetCurrentProcess().Id}）／ [起動引数] {String.Join(" ", args)}");

            //設定ファイル情報
            WLSDCardSpec card_spec = null;

            //引数未設定
            if (args.Length <= 1)
            {
                LogWriter.WriteErr("起動引数による設定ファイルの指定がないため受信処理が実行できません。");
                LogWriter.WriteErr("アプリケーションを強制終了します。");
                // No message loop is running yet, so Exit does not end the process itself; Main
                // ends because this branch runs no further code.
                Application.Exit();
            }
            //引数設定
            else
            {
                //設定ファイルパス
                string setting_path = args[1];

                //ファイルの存在確認
                if (!File.Exists(setting_path))
                {
                    LogWriter.WriteErr($"起動引数により指定された設定ファイルが存在しません（{setting_path}）。");
                    LogWriter.WriteErr("アプリケーションを強制終了します。");
                    Application.Exit();
                }
                //存在する
                else
                {
                    //設定ファイルの読み込み
                    card_spec = WLSDCardSpec.Load(setting_path);

                    //読込失敗
                    if (card_spec == null)
                    {
                        LogWriter.WriteErr($"起動引数により指定された設定ファイルを読み込めません（{setting_path}）。");
                        LogWriter.WriteErr("設定ファイルフォーマットを確認してください。");
                        LogWriter.WriteErr("アプリケーションを強制終了します。");
                        Application.Exit();
                    }
                    //読込成功
                    else
                    {
                        //作業フォルダをMACアドレス名フォルダに変更
                        WLSDDefine.ResetDocFolder(Path.Combine( WLSDDefine.DocFolder, card_spec.WLSDMonitorSetting.MacAddress));

                        //ログ出力設定を再展開
                        LogWriter.Init(string.Empty, Path.Combine(new string[] { WLSDDefine.ReceiverLogFolder }), string.Empty, LogWriter.OutputTerm.NoSetting, card_spec.WLSDMonitorSetting.LogLevel);
                        LogWriter.EmptyLine();

                        //起動ログ出力
                        LogWriter.Write(new string('=', 100));
                        LogWriter.Write("WLSD受信処理");
                        LogWriter.Write(new string('=', 100));
                      
                        //設定値情報出力
                        card_spec.PrintLog();

                        //表示
                        FrmReceiver frm_receiver = new FrmReceiver();
                        // If Init returns false, the form is never shown and no normal-end line is
                        // logged.
                        if (frm_receiver.Init(card_spec, card_settings))
                        {
                            Application.Run(frm_receiver);

                            // Reached only after the form closes and Application.Run returns.
                            LogWriter.Write("アプリケーションは正常終了しました。");
                        }
                    }
                }
            }
        }

    }


}
