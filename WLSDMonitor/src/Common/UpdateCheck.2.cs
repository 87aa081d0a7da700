/*
 * Checks for newer releases of this application. It downloads a comma-separated version list and
 * compares each row with the running assembly's major and minor version. GetHigherVersion only
 * starts the download and always returns null. The result arrives later through OnFoundUpdateInfo
 * as a list of newer rows, or through OnNotFoundUpdateInfo with a message when the download or
 * parsing fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace WLSDMonitor.Common
{
    /// <summary>
    /// 更新チェッククラス
    ///  　完了・・・アップデートファイルを取得し、その中のバージョンと現在のアセンブリのバージョンを比較し
    /// 　　　　　　該当があれば、各プロパティに値を格納したVersionクラスを、完了イベントに格納し通知する
    /// 　ダウンロードエラー・・・ユーザーには何も知らせず、完了イベントのみ通知する
    /// </summary>
    public class UpdateCheck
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
            /// プロダクト名
            /// </summary>
            public string ProductNm;
            /// <summary>
            /// 変更日
            /// </summary>
            public string ReleaseDt;
            /// <summary>
            /// 配布先 URL
            /// </summary>
            public string Url;

            public VersionInfo()
            {
                Major = "0";
                Minor = "0";
                ProductNm = string.Empty;
                ReleaseDt = string.Empty;
                Url = string.Empty;
            }

            public VersionInfo(
                string major,
                string minor,
                string productNm,
                string releaseDt,
                string url)
            {
                Major = major;
                Minor = minor;
                ProductNm = productNm;
                ReleaseDt = releaseDt;
                Url = url;
            }
        }

        /// <summary>
        /// バージョン通知メソッド
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Version情報</param>
        public delegate void EventFoundUpdateInfo(object sender, List<VersionInfo> infoList);
        /// <summary>
        /// 完了通知イベント
        /// </summary>
        public event EventFoundUpdateInfo OnFoundUpdateInfo = null;

		/// <summary>
		/// バージョン非通知メソッド
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">Version情報</param>
		public delegate void EventNotFoundUpdateInfo(object sender, string innerErrorMessage);

		/// <summary>
		/// 非通知イベント
		/// </summary>
		public event EventNotFoundUpdateInfo OnNotFoundUpdateInfo = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UpdateCheck()
        {
        }

        // ******** ダウンロード関連 　void ***************************************************************** START ********

        /// <summary>
        /// バージョンメタファイルのダウンロードを行う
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
                    "http://www.vendor.example/eyespecial/WLSDWversion.lst",
                    System.Text.Encoding.UTF8,
                    // バルーンチップが煩いので見送り
                    // ⇒バルーンチップ表示させないのでダイアログでエラーを示す
                    // ⇒定期監視が行われているのでダイアログボックスが重なる可能性が有る
                    // ⇒本日最初の更新確認ならば表示し以降はログファイルへエラー記録とする
                    // ⇒アップデート移管の終了で穏便解決
                    true);

                // Both paths return null, so callers must rely on the events for results.
                return null;
            } catch(Exception) {
                return null;
            }
        }

		/// <summary>
		/// ダウンロードでエラーが発生した
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="innerErrorMessage">内部エラーメッセージ</param>
		private void dl_OnDownloadDataError(object sender, string innerErrorMessage) {
			try {
				// エラー発生イベントを上位へ引き継ぐ
				if (OnNotFoundUpdateInfo != null) {
					// The download error message is forwarded as is, and listener exceptions are
					// swallowed.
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
        void dl_OnDownloadDataComplete(object sender, byte[] stream, bool isCancel) {
            try {
                string[] strLines = null;
                string tmpDt = string.Empty;

                tmpDt = System.Text.Encoding.UTF8.GetString(stream);
                //リスを受信したときに先頭にBOMがついている場合があるので削除しておく
                if (tmpDt.StartsWith("\uFEFF")) {
                    tmpDt = tmpDt.Substring(1);
                }
                // CRLF text loses its LF and is split on CR, while text with only CR or only LF is
                // split on that character. Any other text, such as a single line with no break,
                // leaves strLines null, so the loop throws and the catch raises
                // OnNotFoundUpdateInfo.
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
                // 現在のアセンブリのバージョンを浮動小数に変換する(今は数値取得失敗はないが念のためのテスト)
                double nowVer = 0;
                // 取得したアップデートファイルの中のバージョン情報
                double tgtVer = 0;
                // バージョンメタファイルから得られた比較バージョンを格納するクラスリスト
                List<VersionInfo> retList = new List<VersionInfo>();

                // The invariant culture keeps '.' as the decimal separator whatever culture /EN or
                // /JP selected.
                nowVer = double.Parse((CurrentAssembly.Major).ToString() + "." +
                        (CurrentAssembly.Minor).ToString(), CultureInfo.InvariantCulture);
                // The current version is held as a System.Version of major.minor, so components
                // compare as numbers: 1.10 is newer than 1.9.
                Version nowVersion = new Version((CurrentAssembly.Major).ToString() + "." +
                        (CurrentAssembly.Minor).ToString());

                //  バージョンメタファイルの、内容を行単位で分離し、情報の種類(バージョン メジャー情報や リリース日付等)を取得し、
                // 種類に併せて、格納する
                foreach (string line in strLines) {
                    if (line.Trim() == string.Empty) {
                        continue;
                    }
                    tmpLines = line.Split(',');
                    // Only rows with exactly five fields are read, in the order major, minor,
                    // product name, release date and URL; all other rows are skipped.
                    if (tmpLines.Length == 5) {
                        // バージョンの数値・・・Major,Minorの順に文字列を連結
                         tgtVer = double.Parse(tmpLines[0].Trim() + "." + tmpLines[1].Trim(), CultureInfo.InvariantCulture);
                        // 現在のアセンブリと比較し、新しい・・・即ち現在の数値よりファイルの方が上ならば
                        if (new Version(tmpLines[0].Trim() + "." + tmpLines[1].Trim()) > nowVersion)
                            retList.Add(new VersionInfo(
                                tmpLines[0].Trim(),
                                tmpLines[1].Trim(),
                                tmpLines[2].Trim(),
                                tmpLines[3].Trim(),
                                tmpLines[4].Trim()));
                    }
                }

                // 完了イベントに値を格納
                if (OnFoundUpdateInfo != null) {
                    // The list is sent even when it is empty, which tells listeners the check
                    // succeeded but found nothing newer.
                    OnFoundUpdateInfo(this, retList);
                }
            } catch (Exception ex) {
				if (OnNotFoundUpdateInfo != null) {
					OnNotFoundUpdateInfo(this, ex.Message);
                }
            }
        }

        // ******** ダウンロード関連 　void ***************************************************************** END *********

    }
}//end of namespace
