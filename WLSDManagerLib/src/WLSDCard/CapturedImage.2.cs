/*
 * Keeps the in-memory list of already-imported files (ListItem), which decides whether a file
 * reported by a card was taken in before, and persists it to XML with a backup copy. Callers check
 * a response row with IsCaptured, hash the file with CreateHash and register it with
 * AddCapturedFile, which trims the list through RemoveOld before adding. Load restores ListItem at
 * start-up from the main file or its backup, Save writes it back, and checkCaptureList compares
 * the saved file with memory and the backup. All state is static and shared, and most steps raise
 * an optional event so listeners can follow progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using WLSDManagerLib.Equipment.Log;
using Xml = WLSDManagerLib.Equipment.Xml;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// 撮影済ファイル処理用のクラスです
    /// </summary>
    public static class CapturedImage
    {
        /// <summary>
        /// ファイル読込イベント
        /// </summary>
        public static event EvtLoadFile OnLoadFile = null;

        /// <summary>
        /// イベントハンドラ：撮影済ファイルリストから情報を取得
        /// </summary>
        /// <param name="filePath">取込リストファイルパス</param>
        /// <param name="listCount">リストファイル件数</param>
        public delegate void EvtLoadFile(string filePath, int listCount);
        
        /// <summary>
        /// ファイル保存イベント
        /// </summary>
        public static event EvtSaveFile OnSaveFile = null;

        /// <summary>
        /// イベントハンドラ：撮影済ファイルリストの情報を保存
        /// </summary>
        /// <param name="filePath">取込リストファイルパス</param>
        /// <param name="listCount">リストファイル件数</param>
        public delegate void EvtSaveFile(string filePath, int listCount);

        /// <summary>
        /// ハッシュリスト内検索検出イベント
        /// </summary>
        public static event EvtCaptureKeyFind OnCaptureKeyFind = null;

        /// <summary>
        /// 撮影済ファイルリスト検出イベントハンドラ
        /// </summary>
        /// <param name="key">一致した撮影済ファイルのキー</param>
        public delegate void EvtCaptureKeyFind(string key);

        /// <summary>
        /// 撮影済ファイルの追加イベント
        /// </summary>
        public static event EvtCaptureKeyAdded OnCaptureKeyAdded = null;

        /// <summary>
        /// 撮影済ファイルの追加イベントハンドラ
        /// </summary>
        /// <param name="key">撮影済ファイルリストに追加したキー</param>
        public delegate void EvtCaptureKeyAdded(string key);

        /// <summary>
        /// 重複チェック検索キー重複検出イベント
        /// </summary>
        public static event EvtCaptureKeyAlreadyExist OnCaptureKeyAlreadyExist = null;

        /// <summary>
        /// 重複チェック検索キー重複検出イベントハンドラ
        /// </summary>
        /// <param name="key">撮影済ファイルリストに存在しているキー</param>
        public delegate void EvtCaptureKeyAlreadyExist(string key);

        /// <summary>
        /// 取込リストキー最大件数到達イベント
        /// </summary>
        public static event EvtCaptureKeyFull OnCaptureKeyFull = null;

        /// <summary>
        /// 取込リストキー最大件数到達イベントハンドラ
        /// </summary>
        /// <param name="removedKey">除外したキー</param>
        /// <param name="max">最大件数</param>
        public delegate void EvtCaptureKeyFull(string removedKey, int max);

        /// <summary>
        /// 撮影済ファイルリスト格納リスト
        /// </summary>
        public static List<CapturedImageDetail> ListItem = new List<CapturedImageDetail>();

        /// <summary>
        /// 取込リストキー最大件数
        /// </summary>
        public const int MAX_LIST_COUNT = 100000;

        /// <summary>
        /// 指定キーが既存ハッシュリストにあるかキー検索の上返却
        /// </summary>
        /// <param name="responseRowText">カンマ区切りの文字列</param>
        /// <returns>取込済リスト該当有無</returns>
        private static CapturedImageDetail isExistsList(string responseRowText)
        {
            // Linear scan in list order. The first entry whose row matches under
            // checkResponseRowText wins, whatever its hash. An exception, such as ListItem being
            // null, gives null, the same as no match.
            try
            {
                for (int i = 0; i < ListItem.Count; i++)
                {
                    if (checkResponseRowText(ListItem[i].ResponseRowText, responseRowText))
                    {
                        return ListItem[i];
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 指定キーが既存ハッシュリストにあるかキー検索の上返却
        /// </summary>
        /// <param name="responseRowText">カンマ区切りの文字列</param>
        /// <param name="hash">ファイルHASH値</param>
        /// <returns>取込済リスト該当有無</returns>
        private static CapturedImageDetail isExistsList(string responseRowText, string hash)
        {
            try
            {
                // Like the single-argument overload, but an entry also needs a non-empty stored
                // hash equal to the given one. Two files with the same row fields but different
                // content are therefore not duplicates.
                for (int i = 0; i < ListItem.Count; i++)
                {
                    if (checkResponseRowText(ListItem[i].ResponseRowText, responseRowText) && ListItem[i].Hash != string.Empty && ListItem[i].Hash == hash)
                    {
                        return ListItem[i];
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// カンマ区切りの文字列から先頭6項目を比較して返却
        /// </summary>
        /// <param name="listText">カンマ区切りの文字列1</param>
        /// <param name="transferredText">カンマ区切りの文字列2</param>
        /// <returns>比較結果</returns>
        private static bool checkResponseRowText(string listText, string transferredText)
        {
            try
            {
                // Rows are compared on their first six comma-separated fields, skipping field 3
                // (the hash position), so "a,b,c,h1,d,e" matches "a,b,c,h2,d,e". Fields after the
                // sixth are ignored. A row with fewer than six fields throws
                // IndexOutOfRangeException, and a null text throws too; the catch turns both into
                // no match.
                string[] listTextArray = listText.Split(',');
                string[] transferredTextArray = transferredText.Split(',');

                for (int i = 0; i < 6; i++)
                {
                    // hash値の箇所は比較しないので飛ばす
                    if (i == 3)
                    {
                        continue;
                    }

                    if (listTextArray[i] != transferredTextArray[i])
                    {
                        return false;
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// 取込済リスト該当有無
        /// </summary>
        /// <param name="responseRowText">カンマ区切りの文字列</param>
        /// <returns>true:取込済リスト該当有り、false:取込済リスト該当無し</returns>
        public static bool IsCaptured(string responseRowText)
        {
            try
            {
                // Matching ignores the hash, so a file counts as captured when its row fields
                // agree with any stored entry. OnCaptureKeyFind receives the queried row, not the
                // stored one.
                CapturedImageDetail capturedImageDetail = isExistsList(responseRowText);

                // 既に撮影済みの場合
                if (capturedImageDetail != null)
                {
                    // 撮影済ファイルリスト検出イベント
                    if (OnCaptureKeyFind != null)
                    {
                        OnCaptureKeyFind(responseRowText);
                    }
                    // Trueを返却
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 取込済リストに撮影済ファイルの行情報と、転送先、撮影日時を追加する
        /// </summary>
        /// <param name="responseRowText">取込済リストに追加する日付以外の行情報</param>
        /// <param name="transferredTo">転送先</param>
        /// <param name="capturedDttm">撮影日時</param>
        /// <param name="hash">ハッシュ値</param>
        public static CapturedImageDetail AddCapturedFile(string responseRowText,
                                                          string transferredTo,
                                                          DateTime capturedDttm,
                                                          string hash)
        {
            try
            {
                // ハッシュ値無し情報は追加しない
                if (hash == string.Empty)
                {
                    // An empty hash is what CreateHash returns when the file could not be read, so
                    // unreadable files are never recorded. The caller gets null, the same value as
                    // for a duplicate or a failure.
                    return null;
                }

                // 仮に取込リストに既に一致キーがあった場合、そのまま返却
                CapturedImageDetail existItem = isExistsList(responseRowText, hash);
                // A duplicate needs both matching row fields and the same hash. The event gets the
                // new row text, and null is returned, not the existing entry.
                if (existItem != null)
                {
                    // 重複キー検知イベント
                    if (OnCaptureKeyAlreadyExist != null)
                    {
                        OnCaptureKeyAlreadyExist(responseRowText);
                    }
                    return null;
                }

                // MAX件数を上回らないように除外
                RemoveOld();

                // 撮影済情報を作成
                CapturedImageDetail capturedDetail = new CapturedImageDetail(responseRowText,
                                                                             transferredTo,
                                                                             capturedDttm,
                                                                             hash);

                // 結果に結果行情報を追加
                ListItem.Add(capturedDetail);

                // 撮影済ファイル追加イベント
                if (OnCaptureKeyAdded != null)
                {
                    // The event fires after the entry is in ListItem, so handlers see the new
                    // count. Nothing is written to disk until Save is called.
                    OnCaptureKeyAdded(responseRowText);
                }

                // 追加した結果情報を返却
                return capturedDetail;
            }
            catch
            {
                // Any exception returns null. If a handler of OnCaptureKeyAdded throws, the entry
                // has already been added even though null comes back.
                return null;
            }
        }

        /// <summary>
        /// 取込リストが定数値を上回っている場合は、日付が最も古いものから
        /// 定数値を下回るまで除外する。
        /// </summary>
        public static void RemoveOld()
        {
            // Called before each add in AddCapturedFile, so after the add the list holds at most
            // MAX_LIST_COUNT entries. For example, with 100000 entries one oldest is removed,
            // leaving 99999, and the add brings the count back to 100000.
            try
            {
                while (!(ListItem.Count < MAX_LIST_COUNT))
                {
                    //日付が最も古いものを探す
                    CapturedImageDetail deleteItem = ListItem[0];
                    // Finds the entry with the smallest CapturedDttm by a full scan. On ties the
                    // strict comparison keeps the one nearest the front. Each removal costs one
                    // pass over the list, so trimming k entries costs k passes.
                    for (int i = 1; i < ListItem.Count; i++)
                    {
                        if (ListItem[i].CapturedDttm < deleteItem.CapturedDttm)
                        {
                            deleteItem = ListItem[i];
                        }
                    }
                    // Remove uses the default equality of CapturedImageDetail, which defines no
                    // Equals of its own, so the exact instance found above is removed.
                    ListItem.Remove(deleteItem);
                    // 取込リストキー最大件数到達イベント
                    if (OnCaptureKeyFull != null)
                    {
                        // One event is raised per removed entry, carrying its row text and the
                        // limit.
                        OnCaptureKeyFull(deleteItem.ResponseRowText, MAX_LIST_COUNT);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 撮影済ファイルリストの情報をシリアライズからファイルに取込済リストの情報を更新
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="copyPath">バックアップパス</param>
        public static void Load(string path, string copyPath)
        {
            try
            { 
                // With the main file present, its content is kept only if it deserializes to a
                // non-empty list; otherwise the backup is used.
                if (File.Exists(path))
                {
                    Xml.Serializer serializer = new Xml.Serializer();
                    // Clear empties the previous list object before the reference is replaced, so
                    // any caller still holding that old list sees it emptied.
                    ListItem.Clear();
                    ListItem = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(path);

                    if (ListItem != null && ListItem.Count > 0)
                    {
                        // バックアップファイルを作成
                        if (!File.Exists(copyPath))
                        {
                            // The backup is made from the main file only when none exists yet. An
                            // existing backup therefore keeps its older content, and the count
                            // check below can use it.
                            createBackup(path, copyPath);
                        }

                        List<CapturedImageDetail> checkList = new List<CapturedImageDetail>();
                        checkList.Clear();

                        checkList = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(copyPath);

                        // An unreadable backup is overwritten with a fresh copy of the main file
                        // and read again.
                        if (checkList == null)
                        {
                            // バックアップファイルを作成
                            createBackup(path, copyPath);
                            checkList = new List<CapturedImageDetail>();
                            checkList.Clear();
                            checkList = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(copyPath);
                        }

                        // Any difference in count, in either direction, makes the backup win. For
                        // example, 120 entries in the main file and 118 in the backup leave
                        // ListItem with the backup's 118. Equal counts keep the main file's list
                        // even if the contents differ.
                        if (checkList != null && ListItem.Count != checkList.Count)
                        {
                            ListItem = new List<CapturedImageDetail>(checkList);
                            LogWriter.Write(string.Format("取込リストに異常を検知した為、バックアップファイルからデータを取得しました（ファイル：{0}）。", path));
                        }

                        LogWriter.Write(string.Format("取込リストをロードしました（ファイル：{0} " +
                                            "リスト件数：{1}）。", 
                                            path,
                                            ListItem.Count));
                    }
                    else
                    {
                        // The main file is empty or unreadable here. The backup is used if
                        // present; otherwise the list stays empty.
                        ListItem = new List<CapturedImageDetail>();
                        if (File.Exists(copyPath))
                        {
                            ListItem.Clear();
                            // This read may also give null; the guard after the branches replaces
                            // null with an empty list.
                            ListItem = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(copyPath);
                            LogWriter.Write(string.Format("取込リストに異常を検知した為、バックアップファイルからデータを取得しました（ファイル：{0}）。", path));
                        }
                        else
                        {
                            LogWriter.Write("取込リストに異常があり、バックアップファイルも存在しない為、取込リストを再構築します。");
                        }
                    }
                }
                else
                {
                    // The main file is missing, so the backup is read if it exists.
                    if (File.Exists(copyPath))
                    {
                        Xml.Serializer serializer = new Xml.Serializer();
                        ListItem.Clear();
                        ListItem = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(copyPath);
                        LogWriter.Write(string.Format("取込リストが存在しない為、バックアップファイルからデータを取得しました（ファイル：{0}）。", copyPath));
                    }
                    else
                    {
                        // ListItem keeps whatever it held before this call, which is the empty
                        // initial list at start-up.
                        LogWriter.Write("取込リスト及びバックアップファイルが存在しない為、取込リストを再構築します。");
                    }
                }
                // Any deserialization above that returned null ends here, so after a normal return
                // ListItem is not null.
                if (ListItem == null)
                {
                    ListItem = new List<CapturedImageDetail>();
                    LogWriter.Write("取込リスト及びバックアップファイルに異常があった為、取込リストを再構築します。");
                }
            }
            catch
            {
                // Unlike the rest of this class, a load failure is fatal. It is logged, a blocking
                // message box is shown on the calling thread, and a FileLoadException without the
                // original exception attached is thrown to the caller.
                LogWriter.Write(string.Format("取込リストのロードに失敗しました（ファイル：{0}）。", path));
                MessageBox.Show("重複チェックファイルの読込に失敗しました。アプリケーションを終了します。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                throw new FileLoadException();
            }
        }

        /// <summary>
        /// 取込済リストにある情報をシリアライズしてファイルを作成し保存する
        /// </summary>
        /// <param name="path">パス</param>
        public static void Save(string path)
        {
            try
            {
                // 撮影済みのファイルリストをシリアライズして保存
                Xml.Serializer serializer = new Xml.Serializer();
                // The serializer's return value is not checked, so OnSaveFile fires whenever no
                // exception is thrown. Any exception skips the event and is swallowed.
                serializer.SerializeToXmlFile<List<CapturedImageDetail>>(ListItem, path);

                // Fireイベント
                if (OnSaveFile != null)
                {
                    OnSaveFile(path, ListItem.Count);
                }
            }
            catch { }
        }

        /// <summary>
        /// 保存直後の取込リストをチェック
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="copyPath">バックアップパス</param>
        /// <returns>true:チェックOK、false:チェックNG</returns>
        public static bool checkCaptureList(string path, string copyPath)
        {
            // Meant to run right after Save: the file at path is read back and its count compared
            // with ListItem. A null result from deserialization throws at Count and ends in the
            // catch, giving false.
            try
            {
                // 最初にロードした取込リストをデシリアライズ
                List<CapturedImageDetail> firstList = new List<CapturedImageDetail>();
                firstList.Clear();
                Xml.Serializer serializer = new Xml.Serializer();
                firstList = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(path);
                
                if (firstList.Count != ListItem.Count)
                {
                    return false;
                }
                else
                {
                    // バックアップファイルが存在しない場合は処理を継続
                    if (!File.Exists(copyPath))
                    {
                        // A missing backup, like an unreadable one below, is treated as a pass.
                        return true;
                    }
                    // 現在のリストをデシリアライズ
                    List<CapturedImageDetail> nowltList = new List<CapturedImageDetail>();
                    nowltList.Clear();
                    nowltList = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(copyPath);
                    if (nowltList == null)
                    {
                        return true;
                    }
                    // ロード時の件数とバックアップファイルの件数を比較し、バックアップファイルの方が多かった場合はNG
                    if (firstList.Count < nowltList.Count)
                    {
                        // Only a backup with more entries than the saved file fails. For example,
                        // 100 saved entries against a 105-entry backup gives false, while 100
                        // against 95 gives true.
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch
            {
                // Any exception is logged as a save failure and reported as false.
                LogWriter.Write(string.Format("取込リストの保存に失敗しています。（ファイル：{0}）。", path));
                return false;
            }
        }
        /// <summary>
        /// バックアップファイルを作成
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="copyPath">バックアップパス</param>
        public static void createBackup(string path, string copyPath)
        {
            // File.Copy overwrites an existing backup. A failed copy is swallowed without a log
            // line, so Load may then find the backup missing or stale.
            try
            {
                // 取込リストが保存されたバックアップファイルを作成する。
                File.Copy(path, copyPath, true);
                LogWriter.Write(string.Format("取込リストのバックアップファイルを作成しました。（ファイル：{0}）。", path));

            }
            catch { }
        }

        /// <summary>
        /// 30日より前の日付名フォルダを削除する
        /// </summary>
        /// <param name="term">日数</param>
        public static void DeleteOld(string term)
        {
            // Folders directly under CapturedListFolder whose names parse as yyyyMMdd and fall
            // strictly before today minus 30 days are deleted with all their contents. A folder
            // dated 31 days ago goes, while one dated exactly 30 days ago stays. Other folder
            // names are left alone, and exceptions from listing or deleting reach the caller.
            DateTime tempDate = DateTime.Today;
            DateTime lastDate = DateTime.Today.AddDays(-30);
            // 対象フォルダが存在していない場合は処理を中断
            if (!Directory.Exists(WLSDDefine.CapturedListFolder))
            {
                return;
            }
            //対象フォルダ直下のフォルダ一覧を取る
            string[] dirs = Directory.GetDirectories(WLSDDefine.CapturedListFolder, "*", SearchOption.TopDirectoryOnly);
            foreach (string path in dirs)
            {
                //path=C:\test\20150510
                string dir = Path.GetFileName(path);
                //dir = 20150510
                if (DateTime.TryParseExact(dir, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out tempDate))
                {
                    if (tempDate < lastDate)
                    {
                        Directory.Delete(path, true);
                    }
                }
            }

        }
        /// <summary>
        /// ファイルのハッシュ値を作成する
        /// </summary>
        /// <param name="path">Path</param>
        /// <returns>ハッシュ値</returns>
        public static string CreateHash(string path)
        {
            try
            {
                string fileHash = string.Empty;

                // FileShare.ReadWrite lets the hash be taken while another process still has the
                // file open for writing.
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var hash = new System.Security.Cryptography.SHA1CryptoServiceProvider();
                    var bs = hash.ComputeHash(stream);
                    // The SHA-1 digest becomes 40 lowercase hex digits with no separators. Any
                    // failure, such as a missing or locked file, returns an empty string, which
                    // AddCapturedFile refuses to record.
                    fileHash = BitConverter.ToString(bs).ToLower().Replace("-", "");
                }
                return fileHash;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 撮影日時の古いものから並べるための比較クラス
        /// </summary>
        public class DatetimeComparer : IComparer<CapturedImageDetail>
        {
            /// <summary>
            /// Orders entries by CapturedDttm ascending, oldest first, for use with List.Sort. Null
            /// arguments throw.
            /// </summary>
            public int Compare(CapturedImageDetail x, CapturedImageDetail y)
            {
                if (x.CapturedDttm < y.CapturedDttm)
                {
                    return -1;
                }
                else if (x.CapturedDttm == y.CapturedDttm)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }
    }
}
