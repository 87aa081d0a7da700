/*
 * Finds released versions newer than the running build by downloading a version list.
 * GetHigherVersion only starts an HttpDownload and returns null. When the download finishes,
 * dl_OnDownloadDataComplete decodes the data as UTF-8 and keeps each six-field line whose
 * major.minor.build exceeds the current assembly's. It then raises OnFoundUpdateInfo with that
 * list, which may be empty. Download errors and any parsing exception go to OnNotFoundUpdateInfo
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using WLSDManagerLib.Equipment.Web;
using System.Text;
using WLSDMonitor.Properties;

namespace WLSDMonitor.Common
{
    /// <summary>
    /// WLSDの更新をチェックするクラス
    /// </summary>
    public class UpdateCheck
    {
        /// <summary>
        /// 更新情報のデリゲート
        /// </summary>
        /// <param name="sender">イベント発火者</param>
        /// <param name="infoList">更新のあるリスト(更新があればnullは返らない)</param>
        public delegate void EventFoundUpdateInfo(object sender, List<VersionInfo> infoList);

        /// <summary>
        /// 更新情報取得失敗のデリゲート
        /// </summary>
        /// <param name="sender">イベント発火者</param>
        /// <param name="innerErrorMessage">取得失敗の発生原因</param>
        public delegate void EventNotFoundUpdateInfo(object sender, string innerErrorMessage);

        /// <summary>更新情報が取得できた時のイベント</summary>
        public event EventFoundUpdateInfo OnFoundUpdateInfo;
        /// <summary>更新情報が取得できなかった時のイベント</summary>
        public event EventNotFoundUpdateInfo OnNotFoundUpdateInfo;

        /// <summary>VersionUpdateCheckコンストラクタ</summary>
        public UpdateCheck()
        {
        }

        /// <summary>
        /// 最上位バージョンの取得を開始する（結果はイベントで通知する）
        /// </summary>
        /// <returns>常にnull</returns>
        public List<VersionInfo> GetHigherVersion()
        {
            try
            {
                //httpからWLSD専用のバージョンチェックファイルをダウンロード
                HttpDownload dl = new HttpDownload();

                //データ読み込み完了イベントハンドラ
                dl.OnDownloadDataComplete += new HttpDownload.EventDownloadDataComplete(dl_OnDownloadDataComplete);
                dl.OnDownloadDataError += new HttpDownload.EventDownloadDataError(dl_OnDownloadDataError);


                // Results arrive only through the events; an exception while starting the download
                // is swallowed and raises neither event.
                dl.DownloadToTextStream("http://updates.example/eyespecial/WLSDWversion.lst", Encoding.UTF8, true);

                return null;

            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 非同期型データダウンロード時にエラーが発生すると呼び出されるイベントハンドラ
        /// </summary>
        /// <param name="sender">HttpDownloadクラス</param>
        /// <param name="innerErrorMessage">失敗原因</param>
        void dl_OnDownloadDataError(object sender, string innerErrorMessage)
        {
            try
            {
                if (OnNotFoundUpdateInfo != null)
                {
                    OnNotFoundUpdateInfo(this, innerErrorMessage);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// データダウンロードに成功すると呼び出されるイベントハンドラ
        /// </summary>
        /// <param name="sender">HttpDownloadクラス</param>
        /// <param name="stream">ダウンロードしたデータ</param>
        void dl_OnDownloadDataComplete(object sender, byte[] stream, bool isCancel)
        {
            try
            {
                //行分割
                string[] lineSplit = null;
                string str = string.Empty;

                str = Encoding.UTF8.GetString(stream);
                // BOM対応
                if (str.StartsWith("\uFEFF", StringComparison.Ordinal))
                {
                    // GetString keeps a leading byte-order mark, which would make double.Parse
                    // reject the first field and fail the whole check. The comparison is ordinal:
                    // a culture comparison ignores U+FEFF and would cut the first character of any text.
                    str = str.Substring(1);
                }

                // Lines may end in CRLF, CR or LF. With CRLF, the LFs are removed first so that
                // splitting on CR leaves clean lines.
                if (str.Contains("\r\n"))
                {
                    str = str.Replace("\n", string.Empty);
                    lineSplit = str.Split('\r');
                }
                else if (str.Contains("\r") && (!str.Contains("\n")))
                {
                    lineSplit = str.Split('\r');
                }
                else if ((!str.Contains("\r")) && (str.Contains("\n")))
                {
                    lineSplit = str.Split('\n');
                }
                else
                {
                    lineSplit = null;
                }

                string[] element = null;
                Version currentVersion = null;
                List<VersionInfo> newList = new List<VersionInfo>();
                // Major, minor and build are compared as separate numbers, so 3.1 build 2 is
                // lower than 3.2 build 0.
                currentVersion = new Version(CurrentAssembly.Major.ToString() + "." + CurrentAssembly.Minor.ToString() + "." + CurrentAssembly.Build.ToString());

                foreach (string s in lineSplit)
                {
                    if (s.Trim() == string.Empty) continue;

                    element = s.Split(',');

                    // A line needs exactly six fields: major, minor, build, product name, release
                    // date and URL. Any other line is skipped.
                    if (element.Length != 6) continue;

                    // Only strictly newer lines are kept. Example: running 3.1.2, the line
                    // "3,2,0,..." gives 3.2.0 and is added, while "3,1,2,..." is equal and
                    // dropped. A non-numeric field makes Version throw, which ends the whole check
                    // through the catch.
                    if (new Version(element[0].Trim() + "." + element[1].Trim() + "." + element[2].Trim()) > currentVersion)
                    {
                        newList.Add(new VersionInfo(element[0].Trim(), element[1].Trim(), element[2].Trim(),
                                                    element[3].Trim(), element[4].Trim(), element[5].Trim()));
                    }

                }

                // The event is raised with an empty list when nothing is newer, so handlers must
                // check Count.
                if (OnFoundUpdateInfo != null)
                {
                    OnFoundUpdateInfo(this, newList);
                }
                
            }
            catch (Exception ex)
            {
                if (OnNotFoundUpdateInfo != null)
                {
                    OnNotFoundUpdateInfo(this, ex.Message);
                }
            }
        }


        /// <summary>バージョン情報【バージョン/製品名/リリース日時/URL】</summary>
        public class VersionInfo
        {
            /// <summary>メジヤー</summary>
            public string Major;
            /// <summary>マイナー</summary>
            public string Minor;
            /// <summary>ビルド</summary>
            public string Build;
            /// <summary>製品名</summary>
            public string ProductNm;
            /// <summary>リリース日時</summary>
            public string ReleaseDt;
            /// <summary>URL</summary>
            public string Url;

            /// <summary>バージョン情報コンストラクタ</summary>
            public VersionInfo()
            {
                Major = "0";
                Minor = "0";
                Build = "0";
                ProductNm = string.Empty;
                ReleaseDt = string.Empty;
                Url = string.Empty;
            }
            /// <summary>バージョン情報コンストラクタ</summary>
            public VersionInfo(string major, string minor, string build, string productNm, string releaseDt, string url)
            {
                Major = major;
                Minor = minor;
                Build = build;
                ProductNm = productNm;
                ReleaseDt = releaseDt;
                Url = url;
            }
        }

    }
}
