/*
 * Defines the application settings model saved as CardSpecFolder\WLSDMonitor.xml under
 * CurrentDocFolder, including the card list and department list. Static helpers each load a fresh
 * WLSDCardSettings, read or change one value, and save, with no cached instance, so concurrent
 * callers can overwrite each other's changes. Load returns null when the file is missing or
 * unreadable. StartupOptionState therefore creates a default file first, while ConnectingState,
 * the StartupOptionState getters and FetchWarnMemoryShortageSpan do not and throw in that case.
 * The file also defines WLSDMonitorSetting, whose display properties join its IP and extension
 * arrays, and the XML shapes for card mode settings.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using WLSDManagerLib.Equipment.Xml;
using System.Windows;
using WLSDManagerLib.Equipment.Log;

namespace WLSDManagerLib.WLSDCard
{
    #region WLSD管理アプリケーション用のクラスやメソッド
    /// <summary>
    /// 部署情報クラス
    /// </summary>
    [Serializable]
    public class Department
    {
        /// <summary>
        /// Code is the key that AddDepartment and ExistDepartment search on. Adding the same code
        /// again only replaces Description.
        /// </summary>
        public int Code { get; set; }

        public string Description { get; set; }

        public Department()
        {
        }
    }

    /// <summary>
    /// Card情報クラス
    /// </summary>
    [Serializable]
    public class Card
    {
        /// <summary>
        /// Cards are found in CardList by exact, case-sensitive equality on MacAddress.
        /// ConnectingState sets IsConnecting, and changePropertyWrite sets IsWritten.
        /// </summary>
        public string MacAddress { get; set; }
        public bool IsWritten { get; set; }
        public bool IsConnecting { get; set; }
        public string Capacity { get; set; }
        public string LastReceiveDttm { get; set; }

        /// <summary>
        /// The public parameterless constructor lets XmlSerializer create list items when reading
        /// the file.
        /// </summary>
        public Card()
        {
        }
    }

    [Serializable]
    public class WLSDCardSettings
    {
        public bool IsInitialStart { get; set; }
        /// <summary>
        /// Read back through StartupOptionState.IsDevideByDepartment.
        /// </summary>
        public bool IsDevideByDepartment { get; set; }
        public bool IsInitAutoName { get; set; }
        public string LogStoragePeriod { get; set; }
        /// <summary>
        /// Milliseconds: the default 3 * 60 * 1000 is 180000.
        /// </summary>
        public double WarnMemoryShortageSpan { get; set; }
        public bool DispDevideByDepartment { get; set; }
        public bool DispDetail { get; set; }
        public bool DispAdvancedMode { get; set; }
        public bool DispIsEncryptedCommunication { get; set; }
        public string[] DNSServerIPAddress { get; set; }
        public LogWriter.OutputLevel LogLevel { get; set; }

        /// <summary>
        /// Each list entry is written as a Department element, and CardList below works the same
        /// way with Card.
        /// </summary>
        [XmlArrayItemAttribute(typeof(Department))]
        public List<Department> DepartmentList { get; set; }

        [XmlArrayItemAttribute(typeof(Card))]
        public List<Card> CardList { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public WLSDCardSettings()
        {
            // XmlSerializer also runs this constructor when reading, so these defaults fill any
            // value the file lacks. Errors are swallowed so construction never throws.
            try
            {
                _Init();
            }
            catch (Exception)
            {
                // なにもしない
            }
        }

        /// <summary>
        /// クラス初期化
        /// </summary>
        private void _Init()
        {
            try
            {
                // A freshly created default file, such as the one _CreateStrageDir writes, reports
                // IsInitialStart true.
                this.IsInitialStart = true;
                this.IsDevideByDepartment = false;
                this.IsInitAutoName = true;
                this.LogStoragePeriod = string.Empty;
                this.WarnMemoryShortageSpan = 3 * 60 * 1000; // 初期値3分
                this.DispDevideByDepartment = false;
                this.DispDetail = false;
                this.DispAdvancedMode = false;
                this.DispIsEncryptedCommunication = false;
                this.DNSServerIPAddress = new string[] { @"1.1.1.1" };
                this.LogLevel = LogWriter.OutputLevel.Release;
                this.DepartmentList = new List<Department>();
                this.CardList = new List<Card>();
            }
            catch (Exception)
            {
                // なにもしない
            }
        }

        #region 自クラスメソッドです
        // 接続先情報保存ファイルパス
        private static string _FilePath = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\WLSDMonitor.xml";

        // 接続先情報保存バックアップファイルパス
        private static string _BKFilePath = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\WLSDMonitor_bk.xml";

        /// <summary>
        /// インスタンスにデータを読み込む(static)
        /// </summary>
        /// <returns>インスタンス</returns>
        public static WLSDCardSettings Load()
        {
            // Returns null when the file is missing, when reading throws, or when the parse yields
            // null. Any caller that dereferences the result without checking will throw in those
            // cases.
            WLSDCardSettings retObj = null;
            try
            {
                if (File.Exists(_FilePath))
                {
                    Serializer serializer = new Serializer();
                    retObj = serializer.XmlFileToSerialize<WLSDCardSettings>(_FilePath);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return retObj;
        }

        public static double FetchWarnMemoryShortageSpan()
        {
            // Throws NullReferenceException when Load returns null, for example before the
            // settings file exists.
            return WLSDCardSettings.Load().WarnMemoryShortageSpan;
        }

        /// <summary>
        /// ファイル出力(インスタンスメソッド)
        /// </summary>
        public bool Save()
        {
            try
            {
                Serializer serializer = new Serializer();
                // Overwrites the main file with this instance and returns the serializer's success
                // flag.
                return serializer.SerializeToXmlFile<WLSDCardSettings>(this, _FilePath);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 自身を削除(インスタンスメソッド)
        /// </summary>
        public bool Delete()
        {
            try
            {
                // The read-only attribute is cleared first because FileInfo.Delete throws on
                // read-only files. FileInfo.Delete does not throw for a missing file, so that case
                // returns true.
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(_FilePath);
                if ((fileInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                {
                    fileInfo.Attributes = System.IO.FileAttributes.Normal;
                }
                fileInfo.Delete();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// バックアップ作成(インスタンスメソッド)
        /// </summary>
        public bool CreateBuckUp()
        {
            try
            {
                Serializer serializer = new Serializer();
                // Writes the in-memory instance, not a copy of the file on disk, so the backup
                // also captures unsaved changes.
                return serializer.SerializeToXmlFile<WLSDCardSettings>(this, _BKFilePath);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// バックアップ削除(インスタンスメソッド)
        /// </summary>
        public bool DeleteBuckUp()
        {
            try
            {
                // A missing backup also counts as success.
                if (File.Exists(_BKFilePath))
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(_BKFilePath);
                    if ((fileInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                    {
                        fileInfo.Attributes = System.IO.FileAttributes.Normal;
                    }
                    fileInfo.Delete();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// リストア(インスタンスメソッド)
        /// </summary>
        public bool Restore()
        {
            try
            {
                if (File.Exists(_BKFilePath))
                {
                    // File.Move with two arguments fails when the destination exists, so this only
                    // succeeds after the main file is gone, for example after Delete. Otherwise
                    // the catch returns false and the backup stays. With no backup, it returns
                    // true and changes nothing.
                    File.Move(_BKFilePath, _FilePath);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// カードを追加
        /// </summary>
        public bool AddCard(WLSDCardSpec cardSpec)
        {
            try
            {
                // Adds the card only when its MAC is not already listed, so repeated calls don't
                // duplicate it. The department is upserted on every call, and the return value is
                // the Save result. A null cardSpec or WLSDMonitorSetting throws and gives false.
                string macAddress = cardSpec.WLSDMonitorSetting.MacAddress;
                if (CardList.FindIndex(c => c.MacAddress == macAddress) == -1)
                {
                    Card card = new Card
                    {
                        MacAddress = cardSpec.WLSDMonitorSetting.MacAddress,
                        IsWritten = false,
                        IsConnecting = false,
                        Capacity = string.Empty,
                        LastReceiveDttm = string.Empty,
                    };
                    CardList.Add(card);
                }

                AddDepartment(cardSpec.WLSDMonitorSetting.DepartmentCode, cardSpec.WLSDMonitorSetting.DepartmentDescription);

                return Save();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// カードを削除
        /// </summary>
        public bool DeleteCard(string macAddress)
        {
            try
            {
                // A MAC that is not listed gives index -1, and RemoveAt(-1) throws
                // ArgumentOutOfRangeException. That becomes false with nothing saved.
                int index = CardList.FindIndex(c => c.MacAddress == macAddress);
                CardList.RemoveAt(index);

                return Save();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 部署を追加
        /// </summary>
        public void AddDepartment(int code, string description)
        {
            try
            {
                // Upsert by Code: a new code appends a Department, while an existing one only gets
                // its Description replaced. Nothing is saved here; AddCard saves afterwards.
                int index = DepartmentList.FindIndex(d => d.Code == code);
                if (index == -1)
                {
                    Department department = new Department
                    {
                        Code = code,
                        Description = description
                    };
                    DepartmentList.Add(department);
                }
                else
                {
                    DepartmentList[index].Description = description;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 部署が存在するか判定
        /// </summary>
        public string ExistDepartment(int code)
        {
            // Returns an empty string when the code is unknown, so a department with an empty
            // description looks the same as a missing one.
            var result = DepartmentList.Find(d => d.Code == code);
            if (result is null)
            {
                return string.Empty;
            }

            return result.Description;
        }

        public void changePropertyWrite(string macAddress, bool write)
        {
            // No bounds check or try. An unknown MAC gives -1, and the indexer throws
            // ArgumentOutOfRangeException to the caller. The Save result is ignored.
            int index = CardList.FindIndex(c => c.MacAddress == macAddress);
            CardList[index].IsWritten = write;

            Save();
        }

        #endregion 自クラスメソッドです
    }
    #endregion

    #region WLSDのメニュー等に付ける状態クラスのstaticメソッド
    public static class StartupOptionState
    {
        /// <summary>
        /// 起動オプションを追加
        /// </summary>
        public static void SaveStartupOptions(bool dispDevideByDepartment, bool dispDetail, bool dispAdvancedMode, bool dispIsEncryptedCommunication)
        {
            // Creating the folder and default file first makes Load below return an instance. The
            // four flags are then overwritten and saved, and the Save result is ignored.
            _CreateStrageDir();
            WLSDCardSettings info = WLSDCardSettings.Load();
            info.DispDevideByDepartment = dispDevideByDepartment;
            info.DispDetail = dispDetail;
            info.DispAdvancedMode = dispAdvancedMode;
            info.DispIsEncryptedCommunication = dispIsEncryptedCommunication;
            info.Save();
        }

        public static bool DispDevideByDepartment()
        {
            // These getters skip _CreateStrageDir, so without a settings file Load returns null
            // and they throw.
            return WLSDCardSettings.Load().DispDevideByDepartment;
        }

        public static bool DispDetail()
        {
            return WLSDCardSettings.Load().DispDetail;
        }

        public static bool DispAdvancedMode()
        {
            return WLSDCardSettings.Load().DispAdvancedMode;
        }

        public static bool DispIsEncryptedCommunication()
        {
            return WLSDCardSettings.Load().DispIsEncryptedCommunication;
        }

        /// <summary>
        /// 保存先フォルダが無い場合は作る
        /// </summary>
        private static void _CreateStrageDir()
        {
            // The trailing backslash lets the file name be appended directly below.
            string strageDir = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\";
            // なかったら作る
            if (!System.IO.Directory.Exists(strageDir))
            {
                System.IO.Directory.CreateDirectory(strageDir);
            }

            // Initial時に参照されてしまうのでStateスクリプトがなくて
            // WLSD.xmlがある状況だとInitialと同じになってしまう
            // 放っておいても起動設定保存時に作成されるが念のため
            if (!File.Exists(strageDir + "WLSDMonitor.xml"))
            {
                // Saving a new instance writes the constructor defaults, so IsInitialStart is true
                // in this file.
                WLSDCardSettings info = new WLSDCardSettings();
                info.Save();
            }
        }

        /// <summary>
        /// 部署毎にフォルダ浮き出しチェック状態か否か
        /// </summary>
        /// <returns>true:チェック状態 false:非チェック</returns>
        public static bool IsDevideByDepartment()
        {
            // Unlike the Disp getters, this creates the folder and default file first, so it
            // returns false rather than throwing on a fresh install.
            _CreateStrageDir();
            return WLSDCardSettings.Load().IsDevideByDepartment;
        }
    }

    /// <summary>
    /// LP通信中か否かを調べる機能
    /// </summary>
    public static class ConnectingState
    {
        /// <summary>
        /// LP通信中になった時呼ぶ。
        /// </summary>
        /// <param name="macAddress">MACアドレス</param>
        public static void ConnectingStateOn(string macAddress)
        {
            // Both switches share one helper that reloads, changes one card and saves.
            _SwitchConnectingState(macAddress, true);
        }

        /// <summary>
        /// LP通信を切断した時呼ぶ。
        /// </summary>
        /// <param name="macAddress">MACアドレス</param>
        public static void ConnectingStateOff(string macAddress)
        {
            _SwitchConnectingState(macAddress, false);
        }

        /// <summary>
        /// LP通信を行うべきカードリスト
        /// </summary>
        /// <returns>LP通信を行うべきカードリスト</returns>
        public static List<Card> ConnectingCardList()
        {
            // The returned Card objects come from a freshly loaded instance. Changing them does
            // not affect the file unless that instance is saved, which this method does not do.
            return WLSDCardSettings.Load().CardList.FindAll(c => c.IsConnecting == true);
        }

        /// <summary>
        /// LP要求を行うべき
        /// </summary>
        /// <returns>true:LP要求を行うべき　false:LP要求を行うべきでない</returns>
        public static bool IsConnecting(string macAddress)
        {
            WLSDCardSettings cardSettings = WLSDCardSettings.Load();
            int index = cardSettings.CardList.FindIndex(c => c.MacAddress == macAddress);
            // A card no longer in CardList is not connecting.
            return index >= 0 && cardSettings.CardList[index].IsConnecting;
        }

        /// <summary>
        /// ConnctingStateをスイッチ
        /// </summary>
        private static void _SwitchConnectingState(string macAddress, bool isConnecting)
        {
            WLSDCardSettings cardSettings = WLSDCardSettings.Load();
            int index = cardSettings.CardList.FindIndex(c => c.MacAddress == macAddress);
            // An unknown MAC is ignored and nothing is saved.
            if (index < 0)
            {
                return;
            }
            cardSettings.CardList[index].IsConnecting = isConnecting;
            // The Save result is ignored. Each switch reloads the whole file, so the change only
            // touches the one card's IsConnecting plus whatever was last saved.
            cardSettings.Save();
        }
    }

    // WLSDMonitor\CardSpecフォルダ格納するカード仕様ファイル
    [Serializable()]
    public class WLSDMonitorSetting
    {
        #region プロパティです
        public string Protocol { get; set; }
        public int RequestTimeout { get; set; }
        public int MaxRequestRetry { get; set; }
        public bool IsWarnMemoryShortage { get; set; }
        public int WarningThresholdRatio { get; set; }
        public bool IsEncryptedCommunication { get; set; }
        public bool IsUpdateCheck { get; set; }
        public bool IsLocationSend { get; set; }
        public int IntervalSeconds { get; set; }
        public int WaitTimeUntilDisconnect { get; set; }
        public int NameResolutionInterval { get; set; }
        public int PollingInterval { get; set; }
        public int TimeoutFileSizeThreshold { get; set; }
        public int TimeoutSecsLow { get; set; }
        public int TimeoutSecsHigh { get; set; }
        /// <summary>
        /// AddCard reads MacAddress, DepartmentCode and DepartmentDescription from this class to
        /// build CardList and DepartmentList entries.
        /// </summary>
        public string MacAddress { get; set; }
        public bool IsAutoDownload { get; set; }
        public string CardName { get; set; }
        public string[] IpAddress { get; set; }
        public bool IsUseFixedIPAddress { get; set; }
        public string MonitoringFolderPath { get; set; }
        public string DestinationFolderPath { get; set; }
        public bool IsIncludeSubFolder { get; set; }
        public bool IsKeepSubFolderConstruction { get; set; }
        public bool IsOnlySpecifiedExtensions { get; set; }
        public string[] SpecifiedExtensions { get; set; }
        public LogWriter.OutputLevel LogLevel { get; set; }
        public string CardDescription { get; set; }
        public int DepartmentCode { get; set; }
        public string DepartmentDescription { get; set; }
        public string DepartmentFolder { get; set; }
        public bool IsOnlySpecifiedFolder { get; set; }
        public string ActionMode { get; set; }
        public bool IsTransferToSureFile { get; set; }
        public bool IsAutoName { get; set; }
        public string DNS_Enabled { get; set; }
        public string EquipmentDescription { get; set; }
        public string Equipment_Type { get; set; }
        public string Equipment_WPS { get; set; }

        /// <summary>
        /// These three properties are computed on each read and excluded from the XML.
        /// </summary>
        [XmlIgnore]
        public string CardDetailName
        {
            get
            {
                return _GetCardDetailName();
            }
        }

        [XmlIgnore]
        public string IpAddressStr
        {
            get
            {
                // Joins the elements with dots, so {"a","b","c","d"} gives "a.b.c.d". An empty
                // first element means no address and gives an empty string. A null or empty array
                // throws here, which _GetCardDetailName catches.
                if (IpAddress[0] != string.Empty)
                {
                    return string.Join(".", IpAddress);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        [XmlIgnore]
        public string SpecifiedExtensionsStr
        {
            get
            {
                // Joins the elements with commas, so {"jpg","png"} gives "jpg,png". An empty array
                // or empty first element gives an empty string, and a null array throws.
                if (SpecifiedExtensions.Length != 0 && SpecifiedExtensions[0] != string.Empty)
                {
                    return string.Join(",", SpecifiedExtensions);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        #endregion プロパティです

        #region Private メソッドです
        /// <summary>
        /// Guiで表示する用のName(Name＋IPアドレス)を作成
        /// </summary>
        /// <returns>Guiで表示する用のNameを作成</returns>
        private string _GetCardDetailName()
        {
            // Example: CardName "Cam" with an address gives "Cam (a.b.c.d)", and without one gives
            // "Cam". Any exception from IpAddressStr falls back to the bare CardName.
            try
            {
                if (IpAddressStr == string.Empty)
                {
                    return CardName;
                }
                else
                {
                    return (CardName + " " + "(" + IpAddressStr + ")");
                }
            }
            catch (Exception)
            {
                return CardName;
            }
        }
        #endregion Private メソッドです
    }
    #endregion

    #region カードの情報

    /// <summary>
    /// WLSDカード設定
    /// </summary>
    [Serializable()]
    public class WLSDCardSetting
    {
        /// <summary>
        /// Serialized as two child elements, each named after its property.
        /// </summary>
        [XmlElementAttribute(typeof(WLSDCardMode))]
        public WLSDCardMode WLSDCardMode { get; set; }

        [XmlElementAttribute(typeof(CONFIG))]
        public CONFIG CONFIG { get; set; }
    }

    /// <summary>
    /// WLSDカードモード
    /// </summary>
    [Serializable()]
    public class WLSDCardMode
    {
        /// <summary>
        /// アダプターモード
        /// </summary>
        public string Mode { get; set; }

        public int Limit_RSSI { get; set; }
    }
    #endregion
}
