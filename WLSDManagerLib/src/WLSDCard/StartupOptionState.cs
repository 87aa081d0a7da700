/*
 * Reads and saves the start-up display options (grouping by department, detail view, advanced
 * mode) and the split-by-department flag in the shared WLSDCardSettings file. Each call loads the
 * settings anew, and saving writes back the whole object just loaded, changing only the three
 * display flags.
 */
using System.IO;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// このクラスは、WLSDカード制御のデータを保存する。
    /// </summary>
    public static class StartupOptionState
    {
        /// <summary>
        /// 起動時状態を保存
        /// </summary>
        /// <param name="dispDevideByDepartment">振分先毎のツリー表示状態</param>
        /// <param name="dispDetail">カードの詳細表示可否</param>
        /// <param name="dispAdvancedMode">詳細モード表示可否</param>
        public static void SaveStartupOptions(bool dispDevideByDepartment, bool dispDetail, bool dispAdvancedMode)
        {
            // The storage folder and a default settings file must exist before Load, because Load
            // returns null when the file is missing.
            _CreateStrageDir();
            WLSDCardSettings setting = WLSDCardSettings.Load();
            setting.DispDevideByDepartment = dispDevideByDepartment;
            setting.DispDetail = dispDetail;
            setting.DispAdvancedMode = dispAdvancedMode;
            setting.Save();
        }

        /// <summary>
        /// 振分先毎のツリー表示状態を取得する。
        /// </summary>
        /// <returns>振分先毎のツリー表示状態</returns>
        public static bool DispDevideByDepartment()
        {
            // There is no storage check here. When the settings file is absent, Load returns null
            // and reading the flag throws NullReferenceException.
            WLSDCardSettings setting = WLSDCardSettings.Load();
            return setting.DispDevideByDepartment;
        }

        /// <summary>
        /// カードの詳細表示可否を取得する。
        /// </summary>
        /// <returns>カードの詳細表示可否</returns>
        public static bool DispDetail()
        {
            WLSDCardSettings setting = WLSDCardSettings.Load();
            return setting.DispDetail;
        }

        /// <summary>
        /// 詳細モード表示可否を取得する。
        /// </summary>
        /// <returns>詳細モード表示可否</returns>
        public static bool DispAdvancedMode()
        {
            WLSDCardSettings setting = WLSDCardSettings.Load();
            return setting.DispAdvancedMode;
        }

        /// <summary>
        /// 格納場所を作る
        /// </summary>
        private static void _CreateStrageDir()
        {
            // This folder and file name match the path WLSDCardSettings reads and writes.
            string fullpath = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\";
            //フォルダが存在してなかったら作る
            if (!Directory.Exists(fullpath))
            {
                Directory.CreateDirectory(fullpath);
            }

            //ファイルが存在してなかったら作る。
            string fileName = fullpath + "WLSDMonitor.xml";
            if (!File.Exists(fileName))
            {
                // A new WLSDCardSettings saves its constructor defaults to that fixed path, so a
                // first start reads false for all three display flags and for the
                // split-by-department flag.
                WLSDCardSettings setting = new WLSDCardSettings();
                setting.Save();
            }
        }

        /// <summary>
        /// 部門毎に利用領域を分けるか否かを取得する。
        /// </summary>
        /// <returns>部門毎に利用領域を分けるか否か</returns>
        public static bool IsDevideByDepartment()
        {
            // 格納場所を作る
            _CreateStrageDir();

            // WLSD設定を読み込む
            WLSDCardSettings setting = WLSDCardSettings.Load();
            return setting.IsDevideByDepartment;
        }
    }
}
