/*
 * Checks, through the current user's registry, whether another application is installed at or
 * above ComDefines.MinVersion, and can fetch a remote version list for it. checkSureFireInstalled
 * fills in the installed version and the import folder. It must run before a download completes,
 * because the completion handler passes that stored version to listeners. GetHigherVersion only
 * starts the download; results arrive through OnFoundUpdateInfo with the installed and listed
 * versions, or through OnNotFoundUpdateInfo with an error message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Microsoft.Win32;

namespace WLSDMonitor.Common
{
    /// <summary>
    /// SureFileのインストール状況、バージョンを監視する
    /// </summary>
    class SureFileCheck
    {
        /// <summary>
        /// バージョン管理クラス
        /// </summary>
        public class VersionInfo
        {
            /// <summary>
            /// メジャーバージョン
            /// </summary>
            public string Major;
            /// <summary>
            /// マイナーバージョン
            /// </summary>
            public string Minor;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public VersionInfo()
            {
                // SureFile更新、SureFile未インストール、レジストリ取得エラーのケース
                // ⇒WLSD通常起動、バルーンチップ表示すべき
                Major = "0";
                Minor = "0";
            }

            public VersionInfo(
                string major,
                string minor)
            {
                Major = major;
                Minor = minor;
            }
		}

		/// <summary>
		/// 完了通知メソッド
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">Version情報</param>
		public delegate void EventFoundUpdateInfo(object sender, VersionInfo myVer, VersionInfo chkVer);
		/// <summary>
		/// 完了通知イベント
		/// </summary>
		public event EventFoundUpdateInfo OnFoundUpdateInfo = null;
		/// <summary>
		/// 完了通知メソッド
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">Version情報</param>
		public delegate void EventNotFoundUpdateInfo(object sender, string innerErrorMessage);
		/// <summary>
		/// 完了通知イベント
		/// </summary>
		public event EventNotFoundUpdateInfo OnNotFoundUpdateInfo = null;
		/// <summary>
		/// 自シュアファイルのバージョン情報フィールド
		/// </summary>
		private VersionInfo _MyVersion;
        /// <summary>
        /// 比較シュアファイルのバージョン情報フィールド
        /// </summary>
        private VersionInfo _CheckVersion;

		/// <summary>
		/// シュアファイルのインポートフォルダプロパティ
		/// </summary>
		private string _ImportFolderPath;
		public string ImportFolderPath {
			get { return _ImportFolderPath; }
			set { _ImportFolderPath = value; }
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SureFileCheck()
		{
		}

        /// <summary>
        /// シュアファイルのインストール状況を確認する
        /// </summary>
        /// <returns>ComDefinesの値で返す</returns>
        /// <returns name="Ret 0">シュアファイルのバージョンが適正</returns>
        /// <returns name="Ret 1">シュアファイルがインストールされていない</returns>
        /// <returns name="Ret 2">シュアファイルのバージョンが不適格</returns>
        /// <returns name="Ret 3">検査中にエラーが発生した</returns>
		public int checkSureFireInstalled()
		{
            // The version is reset to 0.0 and the folder to empty on every call, so a failed check
            // keeps no values from an earlier call.
            _MyVersion = new VersionInfo();
            _ImportFolderPath = string.Empty;

			RegistryKey rk = null;

			try {
				// SureFileメイン設定値取得,ルート・レジストリ キー＝Microsoft.Win32.RegistryKey　Versionレジストリ値取得
				rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\GARRELIX\SureFile");
				// A missing root key means the application is not installed and returns
				// SureFileCheckNotIns (1).
				if (rk == null)
					return ComDefines.SureFileCheckNotIns;

				// If the APP subkey is missing, rk becomes null and the next GetValue throws,
				// which the catch turns into SureFileCheckErr (3).
				rk = rk.OpenSubKey("APP");
				_MyVersion.Major = (string)rk.GetValue("Major", string.Empty);
				_MyVersion.Minor = (string)rk.GetValue("Minor", string.Empty);

				// 最小バージョンサフィックスを浮動小数化
				var MinVerI = ConvertToFloat(ComDefines.MinVersion);
				// Major and minor are joined and parsed as one number: Major "3" and Minor "1"
				// give 3.1, which is not below 2.9 and passes. Missing values give ".", which
				// fails to parse, becomes 0, and returns SureFileCheckNotVer (2).
				float myVerI = ConvertToFloat((_MyVersion.Major + "." + _MyVersion.Minor));
				// バージョンチェック(アセンブリ情報値とハードコーディングを比較)
				if (myVerI < MinVerI) {
					// シュアファイルは稼働しているが、旧バージョンのため有意義ではない
					return ComDefines.SureFileCheckNotVer;
				}

				rk = rk.OpenSubKey("CONFIG");
				// The import folder is set only on the success path; when DefImp is absent,
				// GetValue returns null and the folder becomes null.
				_ImportFolderPath = (string)rk.GetValue("DefImp");
				return ComDefines.SureFileCheckOK;

			} catch {
				// Any exception, including a registry value that is not a string, is reported as
				// SureFileCheckErr (3).
				return ComDefines.SureFileCheckErr;
			} finally {
				if (rk != null)
					rk.Close();
			}
		}

        /// <summary>
        /// シュアファイルの最新情報を取得する
        /// </summary>
        /// <returns>ステートが戻り値</returns>
        public List<VersionInfo> GetHigherVersion()
        {
            try {
                // ダウンロードクラスを初期化
                WLSDManagerLib.Equipment.Web.HttpDownload dl = new WLSDManagerLib.Equipment.Web.HttpDownload();
                //　ダウンロード完了イベントに、イベントハンドラを関連付け
                dl.OnDownloadDataComplete += new WLSDManagerLib.Equipment.Web.HttpDownload.EventDownloadDataComplete(dl_OnDownloadDataComplete);
                //　エラーイベントに、イベントハンドラを関連付け
                dl.OnDownloadDataError += new WLSDManagerLib.Equipment.Web.HttpDownload.EventDownloadDataError(dl_OnDownloadDataError);
                //　メタファイルのダウンロード開始
                dl.DownloadToTextStream(
                    "http://www.vendor.example/eyespecial/Wversion.lst",
                    System.Text.Encoding.UTF8,
                    // バルーンチップが煩いので見送り
                    // ⇒バルーンチップ表示させないのでダイアログでエラーを示す
                    // ⇒定期監視が行われているのでダイアログボックスが重なる可能性が有る
                    // ⇒本日最初の更新確認ならば表示し以降はログファイルへエラー記録とする
                    // ⇒アップデート移管の終了で穏便解決
                    true);

                // Both paths return null; version data reaches callers only through the two
                // events.
                return null;
            } catch {
                return null;
            }
        }
        /// <summary>
        /// ダウンロードでエラーが発生した
		/// WLSDは起動に成功しているので、情報を知らせるのみ：バルーンチップで通知
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="innerErrorMessage">内部エラーメッセージ</param>
        private void dl_OnDownloadDataError(object sender, string innerErrorMessage)
        {
            try {
                // エラー発生イベントを上位へ引き継ぐ
                if (OnNotFoundUpdateInfo != null) {
                    // Download errors are passed on unchanged, and exceptions thrown by listeners
                    // are swallowed here.
                    OnNotFoundUpdateInfo(this, innerErrorMessage);
                }
            } catch {
                //  ここでは、何も行わない。
                // 上位で行うことに任せる
            }
        }
        /// <summary>
        /// アップデートファイルの内容からバージョン情報を取得し、比較を行い、必要であれば、完了イベントに
        /// 情報を乗せ、完了通知を行う
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="stream">ダウンロードしたデータ</param>
        /// <param name="isCancel">キャンセルかどうか</param>
        private void dl_OnDownloadDataComplete(object sender, byte[] stream, bool isCancel)
        {
            try {
                string[] strLines = null;
                string tmpDt = string.Empty;

                tmpDt = System.Text.Encoding.UTF8.GetString(stream);
                // CRLF text loses its LF and is split on CR, while text with only CR or only LF is
                // split on that character. Any other text leaves strLines null, so the loop below
                // throws and the catch reports it through OnNotFoundUpdateInfo.
                if (tmpDt.Contains("\r\n")) {
                    tmpDt = tmpDt.Replace("\n", string.Empty);
                    strLines = tmpDt.Split('\r');
                } else if (tmpDt.Contains("\r") && false == tmpDt.Contains("\n")) {
                    strLines = tmpDt.Split('\r');
                } else if (false == tmpDt.Contains("\r") && tmpDt.Contains("\n")) {
                    strLines = tmpDt.Split('\n');
                } else {
					strLines = null;
                }

                string[] tmpLines = null;
                // バージョンメタファイルから得られた比較バージョンを格納するクラス
                _CheckVersion = new VersionInfo();

                //  バージョンメタファイルの、内容を行単位で分離し、情報の種類(バージョン メジャー情報や リリース日付等)を取得し、
                // 種類に併せて、格納する
                foreach (string line in strLines) {
                    if (line.Trim() == string.Empty) {
                        continue;
                    }
                    tmpLines = line.Split(',');
                    // Only rows with exactly five comma-separated fields count, and each such row
                    // overwrites the previous one, so the last five-field row supplies the
                    // compared version. For "3,2,a,b,c", Major becomes "3" and Minor becomes "2".
                    if (tmpLines.Length == 5) {
                        _CheckVersion.Major = tmpLines[0];
                        _CheckVersion.Minor = tmpLines[1];
                    }
                }

                // 完了イベントに値を格納
                if (OnFoundUpdateInfo != null) {
                    // _MyVersion holds the value from the latest checkSureFireInstalled call, or
                    // null if that method was never called.
                    OnFoundUpdateInfo(this, _MyVersion, _CheckVersion);
                }
			} catch(Exception ex) {
				if (OnNotFoundUpdateInfo != null) {
					OnNotFoundUpdateInfo(this, ex.Message);
				}
			}
        }

        /// <summary>
        /// プライベート関数文字列を浮動小数点数に変換する関数
        /// </summary>
        /// <param name="s">文字列</param>
        /// <returns>変換された浮動小数点数。変換に失敗した場合は0を返す</returns>
        private float ConvertToFloat(string s)
        {
            float ret;
            // Parsing uses the invariant culture, so "2.9" reads as 2.9 whatever culture the
            // thread uses; any parse failure yields 0.
            if (float.TryParse(s,
                NumberStyles.Number,
                CultureInfo.InvariantCulture,
                out ret)) {
                return ret;
            } else
                return 0;
        }

    }
}
