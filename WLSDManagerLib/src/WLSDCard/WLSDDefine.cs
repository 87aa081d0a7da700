/*
 * Central folder paths. DocFolder is fixed under the user's local application data, while
 * CurrentDocFolder can be redirected, and the receiver log, CapturedList and DoubleCheck paths
 * follow it. The monitor log and Pause.ini always stay under DocFolder. The pause-file helpers
 * create or remove an empty marker file at a given path.
 */
using System;
using System.IO;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// WLSDの保存先フォルダ定義
    /// </summary>
    public static class WLSDDefine
    {
        /// <summary>
        /// WLSDのドキュメントフォルダ（LocalApplicationData\WLSD）
        /// </summary>
        public static readonly string DocFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WLSD");

        /// <summary>
        /// 現在のドキュメントフォルダ（受信処理ではカード毎のフォルダ）
        /// </summary>
        public static string CurrentDocFolder { get; private set; } = DocFolder;

        public static string ReceiverLogFolder { get { return Path.Combine(CurrentDocFolder, "Log"); } }

        public static string MonitorLogFolder { get { return Path.Combine(DocFolder, "Log"); } }

        public static string CapturedListFolder { get { return Path.Combine(CurrentDocFolder, "CapturedList"); } }

        public static string DoubleCheckFolder { get { return Path.Combine(CurrentDocFolder, "DoubleCheck"); } }

        /// <summary>
        /// ドキュメントフォルダを再設定する
        /// </summary>
        public static void ResetDocFolder(string folder)
        {
            // Only the properties built on CurrentDocFolder change; paths callers computed earlier
            // are not updated.
            CurrentDocFolder = folder;
        }

        /// <summary>
        /// 一時停止ファイル（Pause.ini）のパスを取得する
        /// </summary>
        public static string FetchDefSetting()
        {
            return Path.Combine(DocFolder, "Pause.ini");
        }

        public static void CreatePauseFile(string path)
        {
            // The folder is created first so the write can't fail on a missing directory; an
            // existing file is overwritten with empty content.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, string.Empty);
        }

        public static void DeletePauseFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
