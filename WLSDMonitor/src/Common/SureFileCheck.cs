/*
 * Checks whether an external file-management application is installed and separately downloads a
 * version list to compare against it. checkSureFireInstalled reads the installed major and minor
 * version and the import folder from the current user's registry and returns one of the ComDefines
 * SureFileCheck codes. It must run before a download completes, because the found event hands over
 * the _MyVersion it stores. GetHigherVersion only starts an HttpDownload, and the result arrives
 * later through OnFoundUpdateInfo or OnNotFoundUpdateInfo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using WLSDManagerLib.Equipment.Web;
using Microsoft.Win32;
using System.Text;

namespace WLSDMonitor.Common
{

    /// <summary>
    /// WLSD用　SureFileのContorolによるアップデートを促す為のクラス
    /// </summary>
    class SureFileCheck
    {
        /// <summary>
        /// 更新情報のデリゲート
        /// </summary>
        /// <param name="sender">イベント発火者</param>
        /// <param name="myVer">該当PCにインストールされているSureFileの自分のバージョン</param>
        /// <param name="chkVer">最新のSureFileのバージョン</param>
        public delegate void EventFoundUpdateInfo(object sender, VersionInfo myVer, VersionInfo chkVer);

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

        /// <summary>
        /// 取込フォルダのパス情報
        /// </summary>
        public string ImportFolderPath
        {
            get { return _ImportFolderPath; }
            set { _ImportFolderPath = value; }
        }

       
        private VersionInfo _MyVersion;
        private VersionInfo _CheckVersion;
        
        private string _ImportFolderPath;

        /// <summary>SureFileコンストラクタ</summary>
        public SureFileCheck()
        {
        }
        
        /// <summary>
        ///SureFileがインストールされているかを確認する
        /// </summary>
        /// <returns>
        /// 0:インストール済み(OK) 
        /// 1:インストールされていない
        /// 2:バージョンが低い
        /// 3:1、2のケース以外の問題
        /// </returns>
        public int checkSureFireInstalled()
        {
            int ret;

            //初期化
            _MyVersion = new VersionInfo();

            // Cleared first so the import folder path is set only after a check that reaches the
            // CONFIG key.
            this._ImportFolderPath = string.Empty;

            RegistryKey hKey1 = null; ;
            

            try
            {
                hKey1 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\GARRELIX\SureFileIntegrate");

                // A missing product key means the application is not installed, which is code 1.
                if (hKey1 == null)
                {
                    ret = ComDefines.SureFileCheckNotIns;                                   //メジャーバージョン取得ノード（エントリ）が取得できない場合 => インストールされていないと判断する
                    return ret;
                }

                //メジャー、マイナーのバージョン情報を取得する
                hKey1 = hKey1.OpenSubKey("APP");
                
                // Absent values default to an empty string. If the APP subkey itself is missing,
                // GetValue throws and the catch returns code 3.
                _MyVersion.Major = (string)hKey1.GetValue("Major", "");
                _MyVersion.Minor = (string)hKey1.GetValue("Minor", "");

                //バージョン型の変数に取得し、バージョンが4.0より低い場合にはメソッドを終了する
                float current = ConvertToFloat(_MyVersion.Major + "." + _MyVersion.Minor);
                // Both sides are parsed as invariant floats. Example: Major "3" and Minor "9" give
                // 3.9, which is below 4.0, so the result is code 2. Empty values give ".", which
                // fails to parse and becomes 0, so they also give code 2.
                float must = ConvertToFloat(ComDefines.MinVersion);

                if (current < must)
                    ret = ComDefines.SureFileCheckNotVer;                                   //バージョンが最低必要バージョンに満たない場合 => 最低必要バージョン未満と判断する
                else
                {
                    //パスを取得する
                    hKey1 = hKey1.OpenSubKey("CONFIG");

                    // The DefImp value becomes the import folder path, and a missing value leaves
                    // the path null.
                    this._ImportFolderPath = (string)hKey1.GetValue("DefImp");
              
                    ret = ComDefines.SureFileCheckOK;                                    //ここまで到達した場合 => インストール済みと判断する
                }
            }
            catch
            {
                // Any other exception, such as a registry value that is not a string failing the
                // cast, gives code 3.
                ret = ComDefines.SureFileCheckErr;
            }
            finally
            {
                if (hKey1 != null) hKey1.Close();
            }

            return ret;
        }

        /// <summary>
        /// 最新バージョン情報の取得を開始する（結果はイベントで通知する）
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


                // This method returns null whether or not the download starts, so only the events
                // carry results. An exception while setting up the download raises no event at
                // all.
                dl.DownloadToTextStream("http://updates.example/eyespecial/Wversion.lst", Encoding.UTF8, true);

                return null;

            }
            catch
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

                // Lines may end in CRLF, CR alone or LF alone. With CRLF, the LFs are removed
                // first so that splitting on CR leaves no stray characters.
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
                _CheckVersion = new VersionInfo();

                foreach (string s in lineSplit)
                {
                     // Blank lines and lines without exactly five comma-separated fields are
                     // skipped. Each valid line overwrites major and minor, so the last one wins;
                     // for example, "4,2,a,b,c" sets 4 and 2.
                     if (s.Trim() == string.Empty) continue;

                     element = s.Split(',');
                     //要素数が5以外の場合は次の1行へ
                     if (element.Length != 5) continue;

                     _CheckVersion.Major = element[0];
                     _CheckVersion.Minor = element[1];

                }

                if (OnFoundUpdateInfo != null)
                {
                    // Both versions are passed as strings, and comparing them is left to the
                    // handler.
                    OnFoundUpdateInfo(this, _MyVersion, _CheckVersion);
                }
              
            }
            catch (Exception ex)
            {
                // Any exception while decoding or parsing is reported through the not-found event
                // with its message.
                if (OnNotFoundUpdateInfo != null)
                {
                    OnNotFoundUpdateInfo(this, ex.Message);
                }
            }
        }

        /// <summary>
        /// 小数点を考慮したConvert関数
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static float ConvertToFloat(string s)
        {
            float f;

            // InvariantCulture keeps '.' as the decimal separator, whatever culture /EN or /JP
            // selected. Example: "4.0" gives 4.0, and text that does not parse gives 0.
            if (float.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out f))
                return f;

            return 0;
        }

        /// <summary>
        /// バージョン情報
        /// </summary>
        public class VersionInfo
        {
            /// <summary>メジヤー</summary>
            public string Major;
            /// <summary>マイナー</summary>
            public string Minor;

            /// <summary>バージョン情報コンストラクタ</summary>
            public VersionInfo()
            {
                Major = "0";
                Minor = "0";
            }

            /// <summary>バージョン情報コンストラクタ</summary>
            public VersionInfo(string major, string minor)
            {
                Major = major;
                Minor = minor;
            }
        }

    }
}
