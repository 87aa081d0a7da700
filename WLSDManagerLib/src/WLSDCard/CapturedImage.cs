/*
 * Keeps an in-memory list of captured-image records and saves it as XML, with a backup copy. Each
 * record is keyed by a comma-separated source text plus a SHA-1 content hash. Callers hash a file
 * with CreateHash and pass the hash to AddCapturedFile, which rejects duplicates, drops the oldest
 * entries when the list reaches MAX_LIST_COUNT, and then appends. IsCaptured answers lookups by
 * source text alone. Load rebuilds the shared static ListItem from the main file or its backup,
 * Save writes it out, and checkCaptureList rereads the file to confirm a write. DeleteOld prunes
 * dated subfolders, and the static events let callers observe finds, additions, duplicates,
 * evictions and saves.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using WLSDManagerLib.Equipment.Log;
using WLSDManagerLib.Equipment.Xml;
using System.Security.Cryptography;

namespace WLSDManagerLib.WLSDCard
{
    public static class CapturedImage
    {
        /// <summary>
        /// キャプチャリスト保存先ファイル読み込み完了時に発生するイベント。
        /// イベントハンドラに渡されるデータは以下の通り。
        ///     filePath:保存先ファイルパス
        ///     listCount:リスト内アイテム数
        /// </summary>
        public static event EvtLoadFile OnLoadFile = null;

        /// <summary>
        /// キャプチャリストを保存先ファイルに保存完了時に発生するイベント。
        /// イベントハンドラに渡されるデータは以下の通り。
        ///     filePath:保存先ファイルパス
        ///     listCount:リスト内アイテム数
        /// </summary>
        public static event EvtSaveFile OnSaveFile = null;

        /// <summary>
        /// 指定したキーがキャプチャリスト中に存在した時に発生するイベント
        /// </summary>
        public static event EvtCaptureKeyFind OnCaptureKeyFind = null;

        /// <summary>
        /// キャプチャリスト中にキーを新規登録した際に発生するイベント
        /// </summary>
        public static event EvtCaptureKeyAdded OnCaptureKeyAdded = null;

        /// <summary>
        /// キャプチャリスト中にキーを新規登録しようとしたが、同名のキーが既に登録されていた時に発生するイベント
        /// </summary>
        public static event EvtCaptureKeyAlreadyExist OnCaptureKeyAlreadyExist = null;

        /// <summary>
        /// キャプチャリストがMAX_LIST_COUNTを超え、削除を行った時に発生。
        /// </summary>
        public static event EvtCaptureKeyFull OnCaptureKeyFull = null;
        /// <summary>
        /// Upper bound enforced by RemoveOld before each add. The list is trimmed to MAX_LIST_COUNT
        /// - 1 items, so after AddCapturedFile appends it holds at most MAX_LIST_COUNT.
        /// </summary>
        public const int MAX_LIST_COUNT = 100000;

        /// <summary>
        /// Handler signatures for the static events. Every raise in this class checks the event
        /// with an "is" test first, which is false for null, so raising with no subscribers does
        /// nothing.
        /// </summary>
        public delegate void EvtCaptureKeyAdded(string key);
        public delegate void EvtCaptureKeyAlreadyExist(string key);
        public delegate void EvtCaptureKeyFind(string key);
        /// <summary>
        /// removedKey receives the ResponseRowText of the evicted item, and max receives
        /// MAX_LIST_COUNT.
        /// </summary>
        public delegate void EvtCaptureKeyFull(string removedKey, int max);
        public delegate void EvtLoadFile(string filePath, int listCount);
        public delegate void EvtSaveFile(string filePath, int listCount);

        /// <summary>
        /// キャプチャリスト
        /// </summary>
        public static List<CapturedImageDetail> ListItem = new List<CapturedImageDetail>();

        /// <summary>
        /// 単純昇順ソート用の比較クラス
        /// </summary>
        public class DatetimeComparer : IComparer<CapturedImageDetail>
        {
            /// <summary>
            /// Orders by CapturedDttm ascending, and equal timestamps return 0. Because List.Sort
            /// is not stable, the relative order of such items after a sort is not fixed. A null
            /// argument throws.
            /// </summary>
            public int Compare(CapturedImageDetail x, CapturedImageDetail y)
            {
                if (x.CapturedDttm < y.CapturedDttm)
                    return -1;
                else if (x.CapturedDttm > y.CapturedDttm)
                    return 1;
                else
                    return 0;
            }
        }

        #region 読込
        /// <summary>
        /// 指定したキーがキャプチャリスト中にあるかどうか
        /// </summary>
        /// <param name="responseRowText">送信元情報</param>
        /// <returns>リスト中に存在すればそのアイテム、存在しなければnull</returns>
        private static CapturedImageDetail isExistsList(string responseRowText)
        {
            // Linear scan that returns the first entry whose source text matches field by field
            // through checkResponseRowText, with no hash check. Each lookup splits up to every
            // stored text, and an exception returns null, the same as not found.
            try
            {
                for (int c = 0; c < ListItem.Count; c++)
                {
                    if (checkResponseRowText(ListItem[c].ResponseRowText, responseRowText))
                    {
                        return ListItem[c];
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 指定したキーがキャプチャリスト中にあるかどうか
        /// </summary>
        /// <param name="responseRowText">送信元情報</param>
        /// <returns>リスト中に存在すればそのアイテム、存在しなければnull</returns>
        private static CapturedImageDetail isExistsList(string responseRowText, string hash)
        {
            // Same scan as the one-argument overload, but an entry only counts when its stored
            // Hash is non-empty and equal to hash. An entry whose text matches but whose hash
            // differs is skipped, so the same source text can be stored several times with
            // different content hashes.
            try
            {
                for (int c = 0; c < ListItem.Count; c++)
                {
                    if (checkResponseRowText(ListItem[c].ResponseRowText, responseRowText))
                    {
                        if (ListItem[c].Hash != string.Empty && ListItem[c].Hash == hash)
                        {
                            return ListItem[c];
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Compares the first six comma-separated fields and ignores field index 3, so texts
        /// differing only in the fourth field match. For example, "a,b,c,X,e,f" matches
        /// "a,b,c,Y,e,f", but "a,b,c,X,e,g" does not. Fields after the sixth are never compared. A
        /// null text, or one with fewer than six fields, throws inside the loop, and the catch
        /// turns that into false.
        /// </summary>
        private static bool checkResponseRowText(string listText, string transferredText)
        {
            try
            {
                string[] listArray = listText.Split(',');
                string[] transferredArray = transferredText.Split(',');
                for (int i = 0; i < 6; i++)
                {
                    if (i != 3)
                    {
                        if (listArray[i] != transferredArray[i])
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 指定したキーがキャプチャリスト中にあるかどうか
        /// </summary>
        /// <param name="responseRowText">送信元情報</param>
        /// <returns>true:リスト中に存在 false:リスト中に存在しない</returns>
        public static bool IsCaptured(string responseRowText)
        {
            try
            {
                // Matches on source text only and ignores the hash, so a text stored under any
                // hash counts as captured. OnCaptureKeyFind fires only on a hit, while misses and
                // exceptions return false without an event.
                bool ret = (isExistsList(responseRowText) is CapturedImageDetail);
                if (ret)
                {
                    // OnCaptureKeyFindイベント発火
                    if (OnCaptureKeyFind is EvtCaptureKeyFind)
                    {
                        OnCaptureKeyFind(responseRowText);
                    }
                }
                return ret;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region 新規追加
        /// <summary>
        /// 新しく取込結果ファイルの取込リストに追加する
        /// </summary>
        /// <param name="responseRowText">キー</param>
        /// <param name="transferredTo">移行先ファイルパス</param>
        /// <param name="capturedDttm">取込日時</param>
        /// <returns>新規追加したアイテムを返す</returns>
        public static CapturedImageDetail AddCapturedFile(
            string responseRowText, string transferredTo,
            DateTime capturedDttm, string hash)
        {
            try
            {
                // An empty hash, which is what CreateHash returns on any read failure, is rejected
                // before any lookup. Every entry added through this method therefore has a
                // non-empty Hash.
                if (hash == string.Empty)
                {
                    return null;
                }
                // 既に取込リストに登録されている場合はなにもせず終了
                CapturedImageDetail temp = isExistsList(responseRowText, hash);
                // A duplicate needs both the same source text (per checkResponseRowText) and the
                // same hash. It returns null, the same value returned for an empty hash and for
                // errors, so callers cannot tell these cases apart by the result alone.
                if(temp is CapturedImageDetail)
                {
                    // OnCaptureKeyAlreadyExistイベント発火
                    if (OnCaptureKeyAlreadyExist is EvtCaptureKeyAlreadyExist)
                    {
                        OnCaptureKeyAlreadyExist(responseRowText);
                    }
                    return null;
                }

                // 登録可能件数の超過を防ぐためのメカニズム
                RemoveOld();

                // 取込リストに登録
                CapturedImageDetail item = new CapturedImageDetail(responseRowText, transferredTo, capturedDttm, hash);
                // Eviction runs before the append, so the new item is never itself removed and the
                // size stays at or below MAX_LIST_COUNT. Example: at 100000 entries, RemoveOld
                // drops one to leave 99999, and this add brings it back to 100000.
                ListItem.Add(item);
                // OnCaptureKeyAddedイベント発火
                if (OnCaptureKeyAdded is EvtCaptureKeyAdded)
                {
                    // The handler runs after the item is already in ListItem. If the handler
                    // throws, the catch returns null even though the item stays stored.
                    OnCaptureKeyAdded(responseRowText);
                }
                // Returns the stored instance itself, so changes the caller makes to it also
                // change the list entry.
                return item;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 取込リスト件数に上限を設けるため、古いものから削除する
        /// </summary>
        public static void RemoveOld()
        {
            try
            {
                // Loops while the count is at least MAX_LIST_COUNT, leaving room for exactly one
                // more item. Each pass is a full scan for the earliest CapturedDttm. The strict
                // comparison means that among equal earliest timestamps, the one nearest the front
                // is removed. A list below the limit, including an empty one, is left unchanged.
                while (ListItem.Count >= MAX_LIST_COUNT)
                {
                    // リストの中から
                    CapturedImageDetail removedItem = ListItem[0];
                    // 一番取込日時が古いデータを見つけ
                    for (int c = 1; c < ListItem.Count; c++)
                    {
                        if (ListItem[c].CapturedDttm < removedItem.CapturedDttm)
                        {
                            removedItem = ListItem[c];
                        }
                    }
                    // それを削除する
                    ListItem.Remove(removedItem);
                    // OnCaptureKeyFullイベント発火
                    if (OnCaptureKeyFull is EvtCaptureKeyFull)
                    {
                        // Fires once per evicted item. Any exception here or in the scan ends the
                        // loop through the empty catch, so the list can be left at or above the
                        // limit.
                        OnCaptureKeyFull(removedItem.ResponseRowText, MAX_LIST_COUNT);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 保存と読込
        /// <summary>
        /// 取込結果のファイル取込時に自動生成されたキャプチャリストをファイルからロードする
        /// </summary>
        /// <param name="path">取込リスト格納先ファイルパス</param>
        public static void Load(string path, string copyPath)
        {
            // Outcome order is as follows. A readable non-empty main file wins unless its count
            // differs from the backup's, in which case the backup replaces it. An empty,
            // unreadable or missing main file falls back to the backup, and with neither usable
            // the list starts empty. Example: main holds 10 entries and the backup 12, so ListItem
            // becomes a copy of the 12 backup entries and the substitution is logged.
            try
            {
                if (File.Exists(path))
                {
                    Serializer serializer = new Serializer();
                    // 一旦ListItemを空にする
                    ListItem.Clear();
                    // ルートリスト読込
                    ListItem = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(path);
                    // A file that parses to zero entries is handled like a failed read, so it
                    // sends Load down the backup path.
                    if (ListItem != null && ListItem.Count > 0)
                    {
                        // 正常なのでバックアップファイルが存在しなかったら作成する
                        if (!File.Exists(copyPath))
                        {
                            // The backup is copied only after the main file parsed with at least
                            // one item, so this step never copies an empty or unreadable main file
                            // into a missing backup.
                            createBackup(path, copyPath);
                        }

                        // バックアップの方もチェックする
                        List<CapturedImageDetail> tmpList = new List<CapturedImageDetail>();
                        tmpList.Clear();
                        // If the backup cannot be read, it is recopied from path once and read a
                        // second time.
                        tmpList = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(copyPath);

                        if (tmpList == null)
                        {
                            createBackup(path, copyPath);
                            tmpList = new List<CapturedImageDetail>();
                            tmpList.Clear();
                            tmpList = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(copyPath);
                        }

                        // A count mismatch in either direction makes the backup authoritative. If
                        // the backup is still unreadable after the retry, the main file's list
                        // stays.
                        if (tmpList != null && ListItem.Count != tmpList.Count)
                        {
                            // Copies the backup entries into a new list rather than keeping the
                            // deserialized instance.
                            ListItem = new List<CapturedImageDetail>(tmpList);
                            LogWriter.Write(string.Format("取込リストに異常を検知した為、バックアップファイルからデータを取得しました（ファイル：{0}）。", path));
                        }

                        // ルートリストから取り込む
                        LogWriter.Write(string.Format("取込リストをロードしました（ファイル：{0} リスト件数：{1}）。", path, ListItem.Count));
                    }
                    else
                    {
                        // Reached when the main file exists but parsed to null or to zero items.
                        ListItem = new List<CapturedImageDetail>();
                        if (File.Exists(copyPath))
                        {
                            // ルートリストに何か不具合があるのでバックアップリストから作る
                            ListItem.Clear();
                            // If the backup also parses to null, ListItem stays null until the
                            // check after these branches replaces it.
                            ListItem = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(copyPath);
                            LogWriter.Write(string.Format("取込リストに異常を検知した為、バックアップファイルからデータを取得しました（ファイル：{0}）。", path));
                        }
                        else
                        {
                            // ルートリストとバックアップの両方が無かったり不具合があったら再構築
                            LogWriter.Write("取込リストに異常があり、バックアップファイルも存在しない為、取込リストを再構築します。");
                        }
                    }
                }
                else
                {
                    if (File.Exists(copyPath))
                    {
                        // ルートリストが見つからないので、バックアップから作る
                        Serializer serializer = new Serializer();
                        ListItem.Clear();
                        // Same as above: a null parse here is caught by the null check below.
                        ListItem = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(copyPath);
                        LogWriter.Write(string.Format("取込リストが存在しない為、バックアップファイルからデータを取得しました（ファイル：{0}）。", copyPath));
                    }
                    else
                    {
                        LogWriter.Write("取込リスト及びバックアップファイルが存在しない為、取込リストを再構築します。");
                    }
                }

                // Ensures ListItem is non-null after Load returns normally, so other methods can
                // use Count on it without a check.
                if (ListItem == null)
                {
                    ListItem = new List<CapturedImageDetail>();
                    LogWriter.Write("取込リスト及びバックアップファイルに異常があった為、取込リストを再構築します。");
                }
            }
            catch (Exception)
            {
                LogWriter.Write(string.Format("取込リストのロードに失敗しました（ファイル：{0}）。", path));
                System.Windows.Forms.MessageBox.Show(
                    "重複チェックファイルの読込に失敗しました。アプリケーションを終了します。",
                    "エラー",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Hand);
                // The original exception is not passed on; the caller gets a FileLoadException
                // after the modal message box closes. ListItem may already have been cleared or
                // replaced by then.
                throw new FileLoadException();
            }
        }

        /// <summary>
        /// 取込リストを保存先ファイルに保存する
        /// </summary>
        /// <param name="path">保存先ファイルパス</param>
        public static void Save(string path)
        {
            try
            {
                // Writes the whole list in one serialization. The serializer's result is not
                // inspected, so OnSaveFile fires whenever the call does not throw. Failures are
                // swallowed without a log, and checkCaptureList can confirm the write afterwards.
                Serializer serializer = new Serializer();
                serializer.SerializeToXmlFile<List<CapturedImageDetail>>(
                    ListItem,
                    path);
                // OnSaveFileイベント発火
                if (OnSaveFile is EvtSaveFile)
                {
                    OnSaveFile(path, ListItem.Count);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Verifies a save. It rereads path and requires the same item count as ListItem, and if a
        /// readable backup exists, the backup must not hold more items than the reread file.
        /// Example: memory 50 and file 50 with backup 49 gives true, backup 51 gives false, and
        /// file 48 gives false. An unreadable backup counts as success. A null read of path throws
        /// on Count and is logged as false.
        /// </summary>
        public static bool checkCaptureList(string path, string copyPath)
        {
            try
            {
                // ファイルを再度読み込んで入れ替える(取込リストの検証用)
                List<CapturedImageDetail> tmpList = new List<CapturedImageDetail>();
                Serializer serializer = new Serializer();
                tmpList.Clear();
                tmpList = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(path);

                // ファイルをロードしてListItemに代入する
                if (tmpList.Count != ListItem.Count)
                {
                    // 一致しないのは異常なので取込リストの作成に失敗している
                    return false;
                }

                if (File.Exists(copyPath))
                {
                    List<CapturedImageDetail> tmpListBk = new List<CapturedImageDetail>();
                    tmpListBk.Clear();
                    tmpListBk = serializer.XmlFileToSerialize<List<CapturedImageDetail>>(copyPath);
                    if (tmpListBk == null)
                    {
                        // バックアップが壊れているならそのままルートを正常とみなし、もう一度バックアップを作成してもらうよう
                        // 正常を返す
                        return true;
                    }

                    if (tmpList.Count < tmpListBk.Count)
                    {
                        // ルートよりもバックアップの方が件数が多い場合はファイルの更新に失敗しているため異常を返す
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                LogWriter.Write(string.Format("取込リストの保存に失敗しています。（ファイル：{0}）。", path));
                return false;
            }
        }

        /// <summary>
        /// 取込リストのバックアップファイルを作成する
        /// </summary>
        /// <param name="path">ファイルのフルパス</param>
        /// <param name="copyPath">コピー先</param>
        public static void createBackup(string path, string copyPath)
        {
            try
            {
                // Overwrites copyPath with a byte copy of path. Any failure, such as a missing
                // source, is silent, and Load's follow-up read of copyPath is what detects it.
                File.Copy(path, copyPath, true);
                LogWriter.Write(string.Format("取込リストのバックアップファイルを作成しました。（ファイル：{0}）。", path));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 30日より前の日付フォルダを削除
        /// </summary>
        /// <param name="term"></param>
        public static void DeleteOld(string term)
        {
            DateTime folderDate = DateTime.Today;
            // The cutoff is today minus 30 days, and only folders strictly earlier are deleted. A
            // folder named for 31 days ago is removed, while one for exactly 30 days ago is kept.
            DateTime cutoffDate = DateTime.Today.AddDays(-30);

            // Nothing happens when the capture folder does not exist.
            if (!Directory.Exists(WLSDDefine.CapturedListFolder))
            {
                return;
            }

            foreach (var dir in Directory.GetDirectories(WLSDDefine.CapturedListFolder, "*", SearchOption.TopDirectoryOnly))
            {
                // Only direct subfolders whose whole name parses as yyyyMMdd, using the current
                // culture's provider and no style flags, are considered. A name with extra
                // characters fails to parse and is skipped.
                if (!DateTime.TryParseExact(Path.GetFileName(dir), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out folderDate))
                {
                    continue;
                }

                if (folderDate < cutoffDate)
                {
                    // Recursive delete with no try around it, so a locked file throws out of
                    // DeleteOld and the remaining folders are not processed.
                    Directory.Delete(dir, true);
                }
            }
        }

        /// <summary>
        /// 選択した画像ファイルのSHA-1値を作成
        /// </summary>
        /// <param name="path">パス</param>
        public static string CreateHash(string path)
        {
            try
            {
                string hashSeed = string.Empty;

                // Opens read-only with FileShare.ReadWrite, so a file still open for writing
                // elsewhere can be hashed. The hash then covers whatever content exists at read
                // time.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
                    // SHA-1 of the whole stream, formatted by BitConverter and stripped of dashes,
                    // giving 40 lowercase hex characters. Exceptions from opening or reading
                    // return an empty string, which AddCapturedFile rejects.
                    hashSeed = BitConverter.ToString(sha1.ComputeHash(fs)).ToLower().Replace("-", "");
                }

                return hashSeed;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        #endregion
    }

    /// <summary>
    /// One list record, with each field written as an XML attribute. XmlSerializer builds instances
    /// through the parameterless constructor, so a record read without CapturedDttm gets the load
    /// time. A record without Hash gets an empty string, which the hash-checking isExistsList never
    /// matches.
    /// </summary>
    [Serializable]
    public class CapturedImageDetail
    {
        /// <summary>
        /// 送信元情報
        /// </summary>
        [XmlAttribute()]
        public string ResponseRowText;

        /// <summary>
        /// 取込日時
        /// </summary>
        [XmlAttribute()]
        public System.DateTime CapturedDttm;

        /// <summary>
        /// 移行先ファイルパス
        /// </summary>
        [XmlAttribute()]
        public string TransferredTo;

        /// <summary>
        /// Hash値
        /// </summary>
        [XmlAttribute()]
        public string Hash;

        public CapturedImageDetail()
        {
            this.ResponseRowText = string.Empty;
            this.CapturedDttm = System.DateTime.Now;
            this.TransferredTo = string.Empty;
            this.Hash = string.Empty;
        }

        /// <summary>
        /// Stores the arguments as given with no validation; AddCapturedFile guards against an
        /// empty hash before calling it.
        /// </summary>
        public CapturedImageDetail(
            string responseRowText,
            string transferredTo,
            System.DateTime capturedDttm,
            string hash)
        {
            this.ResponseRowText = responseRowText;
            this.CapturedDttm = capturedDttm;
            this.TransferredTo = transferredTo;
            this.Hash = hash;
        }

        /// <summary>
        /// 取込日時をUTC文字列にして返す(IMSの仕様に合わせてるだけ)
        /// </summary>
        public string CapturedDttmToUTCString()
        {
            // The date and seconds come from CapturedDttm.ToUniversalTime() with the sortable "s"
            // pattern. The six fraction digits and the "zzz" offset are formatted from
            // CapturedDttm itself. The fraction is unchanged by the conversion, and the result has
            // the shape yyyy-MM-ddTHH:mm:ss.ffffff followed by ±hh:mm.
            StringBuilder builder = new StringBuilder();

            builder.Append(CapturedDttm.ToUniversalTime().ToString("s"));
            builder.Append('.');
            builder.Append(CapturedDttm.ToString("ffffff"));
            builder.Append(CapturedDttm.ToString("zzz"));

            return builder.ToString();
        }
    }
}
