/*
 * Holds the settings for the whole application in one XML file: global options, display flags, the
 * department list and the list of known cards. The file sits at a fixed path under
 * CurrentDocFolder, with a second fixed path for a backup. Callers load a fresh instance with
 * Load, change it and call Save, which rewrites the whole file; nothing is cached, so the last
 * Save wins. Delete, CreateBuckUp, DeleteBuckUp and Restore manage the main and backup files and
 * report failure as false. AddCard and DeleteCard save immediately, while AddDepartment only
 * changes the instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using WLSDManagerLib.Equipment.Xml;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// WLSDカードごとに判断したい、各種情報を保持したクラスです。
    /// </summary>
    [Serializable]
    public class WLSDCardSettings
    {
        //-----------------------------------
        // インスタンス変数
        /// <summary>
        /// ファイルパス
        /// </summary>
        private static string _FilePath = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\WLSDMonitor.xml";
        /// <summary>
        /// バックアップファイルパス
        /// </summary>
        private static string _BKFilePath = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\WLSDMonitor_bk.xml";

        /// <summary>
        /// 起動時状態
        /// </summary>
        public bool IsInitialStart { get; set; }
        /// <summary>
        /// 部門毎に利用領域を分けるか否か
        /// </summary>
        public bool IsDevideByDepartment { get; set; }

        /// <summary>
        /// 自動カード名の設定が有効化
        /// </summary>
        public bool IsInitAutoName { get; set; }

        /// <summary>
        /// ログファイル保存期間
        /// </summary>
        public string LogStoragePeriod { get; set; }

        /// <summary>
        /// メモリ残量閾値
        /// </summary>
        public double WarnMemoryShortageSpan { get; set; }

        /// <summary>
        /// 振分先毎のツリー表示状態
        /// </summary>
        public bool DispDevideByDepartment { get; set; }

        /// <summary>
        /// カードの詳細表示可否
        /// </summary>
        public bool DispDetail { get; set; }

        /// <summary>
        /// Advanced mode display flag, written by StartupOptionState.SaveStartupOptions and false
        /// by default.
        /// </summary>
        public bool DispAdvancedMode { get; set; }
        /// <summary>
        /// WLSD EA のDNSサーバのIPアドレス
        /// </summary>
        public string[] DNSServerIPAddress { get; set; }

        /// <summary>
        /// 部署リスト
        /// </summary>
        [XmlArrayItem(typeof(Department))]
        public List<Department> DepartmentList { get; set; }

        /// <summary>
        /// WLSドカードリスト
        /// </summary>
        [XmlArrayItem(typeof(Card))]
        public List<Card> CardList { get; set; }

        //-----------------------------------
        // コンストラクタ
        /// <summary>
        /// WLSD設定クラスのコンストラクタです
        /// </summary>
        public WLSDCardSettings()
        {
            // Defaults are set here both for new instances and for those built by XML
            // deserialization.
            try
            {
                // 初期化
                _Init();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null, not a default instance, when the file does not exist or reading fails; the
        /// backup path is not consulted. Callers that use the result directly, such as
        /// StartupOptionState's getters, throw in that case, while FetchWarnMemoryShortageSpan
        /// falls back to defaults.
        /// </summary>
        public static WLSDCardSettings Load()
        {
            WLSDCardSettings cardSettings = null;
            try
            {
                //ファイルが普通にある場合はファイルから読み込む
                if (File.Exists(_FilePath))
                {
                    Serializer serializer = new Serializer();
                    cardSettings = serializer.XmlFileToSerialize<WLSDCardSettings>(_FilePath);
                }
            }
            catch
            {
                return null;
            }

            return cardSettings;
        }

        /// <summary>
        /// メモリ残量閾値を取得
        /// </summary>
        /// <returns>メモリ残量閾値</returns>
        public static double FetchWarnMemoryShortageSpan()
        {
            WLSDCardSettings cardSettings;
            // With no readable file the value is the constructor default, 10000 * 18 = 180000.
            cardSettings = Load() ?? new WLSDCardSettings();
            // Falls back to the default values when Load returns null.
            return cardSettings.WarnMemoryShortageSpan;
        }
        /// <summary>
        /// WLSDカード情報設定
        /// </summary>
        /// <returns>保存判定</returns>
        public bool Save()
        {
            try
            {
                Serializer serializer = new Serializer();
                // The whole instance, including CardList and DepartmentList, is written over the
                // main file. A failed write returns false rather than throwing.
                return serializer.SerializeToXmlFile(this, _FilePath);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the main settings file after clearing a read-only flag. For a missing file,
        /// reading Attributes throws, which returns false.
        /// </summary>
        public bool Delete()
        {
            try
            {
                // ファイル情報から読取専用属性を除去
                FileInfo fi = new FileInfo(_FilePath);
                if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // 読取専用属性を除去
                    fi.Attributes = FileAttributes.Normal;
                }
                fi.Delete();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes this in-memory instance, not a copy of the file on disk, to the backup path,
        /// overwriting any earlier backup.
        /// </summary>
        public bool CreateBuckUp()
        {
            try
            {
                Serializer serializer = new Serializer();
                return serializer.SerializeToXmlFile(this, _BKFilePath);

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true both when the backup was deleted and when there was none.
        /// </summary>
        public bool DeleteBuckUp()
        {
            try
            {
                if (File.Exists(_BKFilePath))
                {
                    // ファイル情報から読取専用属性を除去
                    FileInfo fi = new FileInfo(_BKFilePath);
                    if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // 読取専用属性を除去
                        fi.Attributes = FileAttributes.Normal;
                    }
                    fi.Delete();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// File.Move does not overwrite, so the main file must already be gone, for example through
        /// Delete; otherwise the move throws and false is returned. With no backup, nothing changes
        /// and true is still returned.
        /// </summary>
        public bool Restore()
        {
            try
            {
                if (File.Exists(_BKFilePath))
                {
                    File.Move(_BKFilePath, _FilePath);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// カードを追加する。
        /// </summary>
        /// <param name="cardSpec">カード仕様</param>
        /// <returns>保存判定</returns>
        public bool AddCard(WLSDCardSpec cardSpec)
        {
            // The department is added or renamed even when the card already exists, and the whole
            // file is then saved. An exception, for example from a null WLSDMonitorSetting or
            // CardList, gives false.
            try
            {
                // カードリストから該当カードを検索
                string macAddress = cardSpec.WLSDMonitorSetting.MacAddress;
                // Cards are matched by exact, case-sensitive MAC address string, so adding the
                // same card again keeps its existing entry and flags.
                int listi = this.CardList.FindIndex(c => c.MacAddress == macAddress);

                // カードリストに無ければ追加
                if (listi == -1)
                {
                    // New cards start neither written nor connecting, with empty capacity and
                    // receive time.
                    Card card = new Card() 
                    { MacAddress = cardSpec.WLSDMonitorSetting.MacAddress,
                      IsWritten = false, 
                      IsConnecting = false, //接続中属性を付ける
                      Capacity = string.Empty,
                      LastReceiveDttm = string.Empty,
                    };
                    this.CardList.Add(card);
                }

                // 部署リストに存在しない場合は追加
                this.AddDepartment(cardSpec.WLSDMonitorSetting.DepartmentCode, cardSpec.WLSDMonitorSetting.DepartmentDescription);

                // xmlに保存
                return this.Save();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// カードリストからカードを削除する。
        /// </summary>
        /// <param name="macAddress">MACアドレス</param>
        /// <returns>保存判定</returns>
        public bool DeleteCard(string macAddress)
        {
            try
            {
                // カードリストの該当カードを除去
                int listi = this.CardList.FindIndex(c => c.MacAddress == macAddress);
                // An unknown MAC address gives index -1, so RemoveAt throws, the catch returns
                // false and nothing is saved.
                this.CardList.RemoveAt(listi);

                // xmlに保存
                return this.Save();
            }
            catch
            {
                return false;

            }
        }

        /// <summary>
        /// 部署リストに登録する。存在する場合は更新する。
        /// </summary>
        /// <param name="code">部署CODE</param>
        /// <param name="description">部署名</param>
        public void AddDepartment(int code, string description)
        {
            // Only the instance is changed, so the caller must Save, as AddCard does. An existing
            // code has its description replaced: adding code 5 under one name and then under
            // another leaves one entry with the second name.
            try
            {
                // この部署が部署リストに存在するか
                int listi = this.DepartmentList.FindIndex(d => d.Code == code);

                // 部署リストに無ければ追加
                if (listi == -1)
                {
                    Department department = new Department() 
                    { Code = code,
                     Description = description
                    };
                    this.DepartmentList.Add(department);
                }
                else
                {
                    //新しい部暑名に上書き
                    this.DepartmentList[listi].Description = description;
                }
            }
            catch { }
        }

        /// <summary>
        /// 部署リストに該当する部署を検索する。
        /// </summary>
        /// <param name="code">部署CODE</param>
        public string ExistDepartment(int code)
        {
            // 該当する値をリストから探す
            Department department = this.DepartmentList.Find(d => d.Code == code);

            // リストが存在しなかった場合は、空で返す
            if (department == null)
            {
                // An empty string stands for no department, so a department whose description is
                // itself empty cannot be told apart from a missing one.
                return string.Empty;    // 部署名が見つからない場合
            }
            else
            {
                return department.Description;
            }
        }

        /// <summary>
        /// カードの書き込みフラグを変更する。
        /// </summary>
        /// <param name="macAddress">MACアドレス</param>
        /// <param name="write">書き込みフラグ</param>
        public void changePropertyWrite(string macAddress, bool write)
        {
            // カードリストから該当カードを取得
            int listi = CardList.FindIndex(c => c.MacAddress == macAddress);
            // There is no guard here. An unknown MAC address gives -1, and the indexer throws
            // ArgumentOutOfRangeException to the caller. The result of Save is ignored.
            Card card = CardList[listi];

            // 書き込みフラグのみ変更
            card.IsWritten = write;

            // xmlに保存
            Save();
        }

        /// <summary>
        /// WLSD設定クラスのメンバー変数をデフォルト値で初期化します
        /// </summary>
        private void _Init()
        {
            try
            {
                // These are the defaults for a first start. WarnMemoryShortageSpan is 10000 * 18 =
                // 180000, and the DNS server list holds a single address.
                IsInitialStart = true;
                IsDevideByDepartment = false;
                IsInitAutoName = true;
                LogStoragePeriod = String.Empty;
                WarnMemoryShortageSpan = (10000 * 18);
                DispDevideByDepartment = false;
                DispDetail = false;
                DispAdvancedMode = false;
                DNSServerIPAddress = new string[] { "1.1.1.1" };
                DepartmentList = new List<Department>();
                CardList = new List<Card>();
            }
            catch
            {
            }
        }
    }
}
