/*
 * Holds one card's saved settings as an XML-serializable pair of monitor settings and card
 * settings, and moves them between memory and a per-MAC XML file under the document folder. Load
 * deserializes a file and decrypts the network key in CONFIG. Both Save overloads first run
 * _Adjust, which uppercases the MAC, blanks addresses left to DHCP, derives the card name,
 * protocol and fixed-IP flag, and encrypts the network key. The AES key and IV on both sides come
 * from the MAC and APPINFO, so those two values must not change between saving and loading. The
 * backup methods write, delete or rename a second file beside the main one. The remaining methods
 * log settings, deep-copy an instance or filter file names by extension.
 */
using System;
using System.Xml.Serialization;
using WLSDManagerLib.Equipment.Util;
using WLSDManagerLib.Equipment.Xml;
using WLSDManagerLib.Equipment.Log;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// このクラスによりXML構造及び属性の把握可能。　WLSD
    /// </summary>
    [Serializable()]
    public class WLSDCardSpec
    {
        #region 変数宣言
        /// <summary>
        /// Shared by every instance. MonitorSettingLog prints it as the device number, but nothing
        /// in this class changes it, so callers set it before each call.
        /// </summary>
        public static int logCounter;       // ログを出力するためのカウンタ
        #endregion

        #region プロパティ(XML要素・属性)

        /// <summary>
        /// Serialized as its own XML element. _Init gives it a fresh instance, and its MacAddress
        /// feeds _FilePath, the AES key and the IV.
        /// </summary>
        [XmlElement(typeof(WLSDMonitorSetting))]
        public WLSDMonitorSetting WLSDMonitorSetting { get; set; }
        /// <summary>
        /// Holds the card-side CONFIG and mode. Clone copies it through an XML round trip, so a
        /// copy keeps only what XmlSerializer writes.
        /// </summary>
        [XmlElement(typeof(WLSDCardSetting))]
        public WLSDCardSetting WLSDCardSetting { get; set; }

        /// <summary>
        /// 保存ファイルの絶対パス
        /// </summary>
        [XmlIgnore()]
        private string _FilePath
        {
            // Rebuilt from the current MacAddress on every read, so changing the MAC changes which
            // file Save, Delete and Restore touch. For example, MAC ABCDEF123456 gives
            // CardSpecFolder\ABCDEF123456.xml under CurrentDocFolder.
            get { return WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + WLSDMonitorSetting.MacAddress + ".xml"; }
        }


        /// <summary>
        /// BuckUpファイルの絶対パス
        /// </summary>
        [XmlIgnore()]
        private string _BKFilePath
        {
            // Uses the same folder and MAC as _FilePath with a _bk suffix, so the backup sits
            // beside the main file and Restore can rename one into the other.
            get { return WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + WLSDMonitorSetting.MacAddress + "_bk.xml"; }
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// Every instance starts from the defaults in _Init with all nested objects created,
        /// including one XmlSerializer is about to fill. A failure there is swallowed and leaves
        /// the instance partly set.
        /// </summary>
        public WLSDCardSpec()
        {
            try
            {
                _Init();
            }
            catch
            {
            }
        }

        #region XMLファイルへの保存・読込

        /// <summary>
        /// XMLファイルからシリアライズ情報を復元する（読み込み）
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static WLSDCardSpec Load(string filePath)
        {
            // Stays null when the file is missing, so callers must check the result before using
            // it.
            WLSDCardSpec ret = null;
            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    //MACアドレスより、AESキーとＩＶの値を算出する
                    ret = new Serializer().XmlFileToSerialize<WLSDCardSpec>(filePath);
                    // The decrypting key and IV must come from the same MacAddress and APPINFO
                    // that _Adjust used when saving; both are read from the loaded file. A MAC
                    // shorter than twelve characters, or an APPINFO shorter than sixteen, makes
                    // the derivation throw, and the load returns null.
                    AESEncrypter aes = new AESEncrypter()
                    {
                        IV = _CreateIV(ret.WLSDMonitorSetting.MacAddress),
                        Key = _CreateKEY(ret.WLSDMonitorSetting.MacAddress, ret.WLSDCardSetting.CONFIG.APPINFO),
                    };
                    // After this line the in-memory network key is plain text. A decryption
                    // failure goes to the catch, so the whole load returns null rather than a
                    // half-decrypted object.
                    ret.WLSDCardSetting.CONFIG.APPNETWORKKEY = aes.Decrypt(ret.WLSDCardSetting.CONFIG.APPNETWORKKEY);
                    // タグが存在しない場合に設定する処理　サービス稼働中に登録が行われた場合の処理
                    if (ret.WLSDMonitorSetting.Equipment_Type == null)
                    {
                        // A file without this element leaves it null. "0" is the value WriteLog
                        // and AddCardStatus label as WLSD, and _Adjust treats it as a non-"1"
                        // type, giving the "wl" name prefix.
                        ret.WLSDMonitorSetting.Equipment_Type = "0";
                    }
                    if (ret.WLSDMonitorSetting.Equipment_WPS == null)
                    {
                        // In the same way, sets the WPS flag to "0" when the file has no value for
                        // it.
                        ret.WLSDMonitorSetting.Equipment_WPS = "0";
                    }
                }
            }
            catch (Exception)
            {
                // Deserialization errors, missing nested objects and decryption errors all end in
                // the same null, so callers cannot tell which one happened.
                ret = null;
            }
            // Either the fully loaded and decrypted spec or null.
            return ret;
        }

        /// <summary>
        /// XMLファイルにシリアライズ情報を保存する（上書き保存）
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            // _Adjust runs outside the try, so its exceptions reach the caller. It also rewrites
            // this instance, replacing APPNETWORKKEY with its encrypted form, so after Save the
            // object no longer holds the plain key.
            _Adjust();
            try
            {
                Serializer serializer = new Serializer();
                // Writes to the MAC-based path, read after _Adjust has uppercased the MAC, and
                // passes the serializer's result through.
                return serializer.SerializeToXmlFile<WLSDCardSpec>(this, _FilePath);
            }
            catch (Exception)
            {
                // Serialization errors give false, with no retry.
                return false;
            }
        }

        /// <summary>
        /// XMLファイルにシリアライズ情報を保存する（上書き保存）
        /// </summary>
        /// <returns></returns>
        public bool Save(string filePath)
        {
            // Makes the same adjustments as Save(), including encrypting the network key, so Load
            // can read back a file written here.
            _Adjust();
            try
            {
                Serializer serializer = new Serializer();
                // The caller chooses the path. CreateBuckUp uses this overload with _BKFilePath.
                return serializer.SerializeToXmlFile<WLSDCardSpec>(this, filePath);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// XMLファイルのシリアライズ情報を削除する
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            try
            {
                // Uses the path from the current MacAddress as it stands, without running _Adjust.
                System.IO.FileInfo fInfo = new System.IO.FileInfo(_FilePath);
                // FileInfo.Delete refuses read-only files, so the read-only bit is cleared first.
                // Setting Normal drops the file's other attributes too.
                if ((fInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                {
                    fInfo.Attributes = System.IO.FileAttributes.Normal;
                }
                // FileInfo.Delete does nothing when the file is absent, so a missing file still
                // returns true.
                fInfo.Delete();

                return true;

            }
            catch (Exception)
            {
                // IO or access errors give false; by then the file may already have lost its
                // read-only flag.
                return false;
            }
        }
        /// <summary>
        /// XMLファイルのバックアップを作成する
        /// </summary>
        /// <returns></returns>
        public bool CreateBuckUp()
        {
            // Any exception from Save ends in false here, including one thrown by _Adjust, which
            // Save itself does not catch.
            try
            {
                // Writes through Save(string), so the backup holds the same adjusted, encrypted
                // form as the main file, and this instance is adjusted as a side effect.
                Save(_BKFilePath);

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// XMLファイルのバックアップを削除する
        /// </summary>
        /// <returns></returns>
        public bool DeleteBuckUp()
        {
            try
            {
                // Only an existing backup is touched; with none present the method still returns
                // true.
                if (System.IO.File.Exists(_BKFilePath))
                {
                    System.IO.FileInfo fInfo = new System.IO.FileInfo(_BKFilePath);
                    // A read-only backup is made writable first, as in Delete.
                    if ((fInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                    {
                        fInfo.Attributes = System.IO.FileAttributes.Normal;
                    }
                    fInfo.Delete();
                }

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// XMLファイルを元に戻す
        /// </summary>
        /// <returns></returns>
        public bool Restore()
        {
            try
            {
                // With no backup present nothing changes and true is returned.
                if (System.IO.File.Exists(_BKFilePath))
                {
                    // A rename, not a copy, so the backup disappears. File.Move throws when the
                    // main file still exists, which lands in the catch and returns false, so the
                    // main file has to be removed first.
                    System.IO.File.Move(_BKFilePath, _FilePath);
                }

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// ログ出力処理 : 監視設定
        /// </summary>
        public void PrintLog()
        {
            // Lines are written in order. If WLSDMonitorSetting or a joined array is null, output
            // stops at that line and the exception is discarded.
            try
            {
                LogWriter.Write("【現在の受信モジュール設定】");
                LogWriter.Write(string.Format("{0}:{1}", "　リクエストプロトコル", this.WLSDMonitorSetting.Protocol));
                LogWriter.Write(string.Format("{0}:{1}", "　リクエストタイムアウトミリ秒", this.WLSDMonitorSetting.RequestTimeout));
                LogWriter.Write(string.Format("{0}:{1}", "　問合せリトライ最大回数／1カード", this.WLSDMonitorSetting.MaxRequestRetry));
                LogWriter.Write(string.Format("{0}:{1}", "　空き容量警告を行うかどうか", this.WLSDMonitorSetting.IsWarnMemoryShortage));
                LogWriter.Write(string.Format("{0}:{1}", "　空き容量警告の閾値", this.WLSDMonitorSetting.WarningThresholdRatio));
                LogWriter.Write(string.Format("{0}:{1}", "　HTTPS通信を使用するかどうか", this.WLSDMonitorSetting.IsEncryptedCommunication));
                LogWriter.Write(string.Format("{0}:{1}", "　アップデートチェック", this.WLSDMonitorSetting.IsUpdateCheck));
                LogWriter.Write(string.Format("{0}:{1}", "　位置情報のカメラへの送信", this.WLSDMonitorSetting.IsLocationSend));
                LogWriter.Write(string.Format("{0}:{1}", "　アクセス間隔秒数（秒）", this.WLSDMonitorSetting.IntervalSeconds));
                LogWriter.Write(string.Format("{0}:{1}", "　無線LAN切断までの待機時間（秒）", this.WLSDMonitorSetting.WaitTimeUntilDisconnect));
                LogWriter.Write(string.Format("{0}:{1}", "　名前解決後の待機時間（秒）", this.WLSDMonitorSetting.NameResolutionInterval));
                LogWriter.Write(string.Format("{0}:{1}", "　カメラポーリング間隔（秒）", this.WLSDMonitorSetting.PollingInterval));
                LogWriter.Write(string.Format("{0}:{1}", "　タイムアウト設定のファイルサイズ閾値(KB)", this.WLSDMonitorSetting.TimeoutFileSizeThreshold));
                LogWriter.Write(string.Format("{0}:{1}", "　タイムアウト設定の指定ファイルサイズ以下の待機秒数（下限）", this.WLSDMonitorSetting.TimeoutSecsLow));
                LogWriter.Write(string.Format("{0}:{1}", "　タイムアウト設定の指定ファイルサイズ以下の待機秒数（上限）", this.WLSDMonitorSetting.TimeoutSecsHigh));
                LogWriter.Write(string.Format("{0}:{1}", "　カード名（NetBIOS名）", this.WLSDMonitorSetting.CardName));
                LogWriter.Write(string.Format("{0}:{1}", "　IPアドレス", string.Join(".", this.WLSDMonitorSetting.IpAddress)));
                LogWriter.Write(string.Format("{0}:{1}", "　MACアドレス", this.WLSDMonitorSetting.MacAddress));
                LogWriter.Write(string.Format("{0}:{1}", "　監視フォルダ", this.WLSDMonitorSetting.MonitoringFolderPath));
                LogWriter.Write(string.Format("{0}:{1}", "　転送先フォルダ", this.WLSDMonitorSetting.DestinationFolderPath));
                LogWriter.Write(string.Format("{0}:{1}", "　サブフォルダも転送する", this.WLSDMonitorSetting.IsIncludeSubFolder));
                LogWriter.Write(string.Format("{0}:{1}", "　転送時にサブフォルダ構成をキープする", this.WLSDMonitorSetting.IsKeepSubFolderConstruction));
                LogWriter.Write(string.Format("{0}:{1}", "　指定のファイル形式のみダウンロードする", this.WLSDMonitorSetting.IsOnlySpecifiedExtensions));
                // Extensions are joined with spaces: {"JPG","RAW"} prints JPG RAW, and the default
                // empty list prints nothing after the colon.
                LogWriter.Write(string.Format("{0}:{1}", "　指定のファイル形式", string.Join(" ", this.WLSDMonitorSetting.SpecifiedExtensions)));
                LogWriter.Write(string.Format("{0}:{1}", "　自動ダウンロード", this.WLSDMonitorSetting.IsAutoDownload));
                LogWriter.Write(string.Format("{0}:{1}", "　接続にIPアドレスを利用する", this.WLSDMonitorSetting.IsUseFixedIPAddress));
                LogWriter.Write(string.Format("{0}:{1}", "　ログ出力レベル", this.WLSDMonitorSetting.LogLevel));
                // A blank line separates this block from the next log entry.
                LogWriter.EmptyLine();
            }
            catch
            {

            }
        }

        /// <summary>
        /// 機器情報の出力
        /// </summary>
        public void MonitorSettingLog(Card card)
        {
            // Mixes the description from this spec with values from the live card object and from
            // the card's info file, all under the current logCounter number.
            try
            {
                // No.
                LogWriter.Write(string.Format("【登録されている機器 No.{0}】 ", logCounter));
                // 説明
                LogWriter.Write(string.Format("{0}:{1}", "　機器の説明", this.WLSDMonitorSetting.CardDescription));
                // MACアドレス
                LogWriter.Write(string.Format("{0}:{1}", "　MACアドレス", card.MacAddress));
                // 書き込み状態
                LogWriter.Write(string.Format("{0}:{1}", "　書き込み状態", card.IsWritten));
                // 受信スイッチのOn/Offの状態
                LogWriter.Write(string.Format("{0}:{1}", "　受信スイッチのOn/Offの状態", card.IsConnecting ? "On" : "Off"));

                // Card info lives in a folder named by the card's MAC directly under
                // CurrentDocFolder, not in CardSpecFolder. If this throws, or the result cannot be
                // read, the catch ends the block without its last lines and the blank separator.
                WLSDCardInfo info = WLSDCardInfo.Load(WLSDDefine.CurrentDocFolder + "\\" + card.MacAddress + "\\WLSDCardInfo.xml");
                // 容量(%)
                LogWriter.Write(string.Format("{0}:{1}", "　容量", info.Capacity));
                // 最終受信日時
                LogWriter.Write(string.Format("{0}:{1}", "　最終受信日時", info.LastReceiveDttm));

                LogWriter.EmptyLine();
            }
            catch
            {

            }
        }
        /// <summary>
        /// ログ出力処理 : 機器への書き込み
        /// </summary>
        public void WriteLog()
        {
            try
            {
                // SSID, name and IP strings come from CONFIG, while the DNS choice comes from the
                // monitor settings, the same places _Adjust reads each flag from.
                LogWriter.Write("【機器へ書き込みました。】");
                LogWriter.Write("機器の説明:" + this.WLSDMonitorSetting.CardDescription);

                LogWriter.Write("MACアドレス:" + this.WLSDMonitorSetting.MacAddress);
                LogWriter.Write("APPINFO:" + this.WLSDCardSetting.CONFIG.APPINFO);
                // Only "0" is labelled WLSD; every other value, including null, gets the camera
                // label.
                LogWriter.Write("使用する機器の種類:" + (this.WLSDMonitorSetting.Equipment_Type == "0" ? "WLSD" : "カメラ"));
                LogWriter.Write("通信暗号化の選択:" + this.WLSDMonitorSetting.Protocol);
                LogWriter.Write("SSID:" + this.WLSDCardSetting.CONFIG.APPSSID + " " );
                LogWriter.Write("カード名（NetBIOS名）:" + this.WLSDCardSetting.CONFIG.APPNAME);
                LogWriter.Write("IPアドレスを自動的に取得する:" + this.WLSDCardSetting.CONFIG.DHCP_Enabled);
                LogWriter.Write("IPアドレス:" + this.WLSDCardSetting.CONFIG.IP_AddressStr);
                LogWriter.Write("サブネットマスク:" + this.WLSDCardSetting.CONFIG.Subnet_MaskStr);
                LogWriter.Write("デフォルトゲートウェイ:" + this.WLSDCardSetting.CONFIG.Default_GatewayStr);
                LogWriter.Write("DNSサーバーのアドレスを自動的に取得する:" + this.WLSDMonitorSetting.DNS_Enabled);
                LogWriter.Write("優先DNSサーバー:" + this.WLSDCardSetting.CONFIG.Preferred_DNS_ServerStr);
                LogWriter.Write("代替DNSサーバー:" + this.WLSDCardSetting.CONFIG.Alternate_DNS_ServerStr);
                LogWriter.EmptyLine();
            }
            catch
            {

            }
        }
        /// <summary>
        /// ログ出力処理 : プロパティの変更
        /// </summary>
        public void PropertyStatus()
        {
            try
            {
                // Reads only monitor settings. The threshold ratio is printed with a percent sign
                // and the two time values in seconds.
                LogWriter.Write("【機器のプロパティを変更しました。】");

                LogWriter.Write("機器の説明:" + this.WLSDMonitorSetting.CardDescription);
                LogWriter.Write("MACアドレス:" + this.WLSDMonitorSetting.MacAddress);

                LogWriter.Write(string.Format("空き容量警告を行うかどうか:{0}", this.WLSDMonitorSetting.IsWarnMemoryShortage));
                LogWriter.Write(string.Format("空き容量警告の閾値:{0}％", this.WLSDMonitorSetting.WarningThresholdRatio));
                LogWriter.Write(string.Format("無線LANを停止するまでの時間:{0}秒", this.WLSDMonitorSetting.WaitTimeUntilDisconnect));
                LogWriter.Write(string.Format("通信を暗号化する(HTTPS):{0}", this.WLSDMonitorSetting.IsEncryptedCommunication));
                LogWriter.Write("使用するデバイス:" + this.WLSDMonitorSetting.ActionMode);
                LogWriter.Write(string.Format("Sureファイルに転送する:{0}", this.WLSDMonitorSetting.IsTransferToSureFile));
                LogWriter.Write("指定のフォルダに保存する:" + this.WLSDMonitorSetting.DestinationFolderPath);
                LogWriter.Write(string.Format("カード内のデータ更新を確認する間隔:{0}秒", this.WLSDMonitorSetting.PollingInterval));
                LogWriter.EmptyLine();
            }
            catch
            {

            }
        }

        /// <summary>
        /// ログ出力処理 : 機器の追加
        /// </summary>
        public void AddCardStatus()
        {
            try
            {
                // Logs the same fields from the same sources as WriteLog, without its APPINFO line
                // and under a different heading.
                LogWriter.Write("【機器を追加しました。】");
                LogWriter.Write("機器の説明:" + this.WLSDMonitorSetting.CardDescription);
                LogWriter.Write("MACアドレス:" + this.WLSDMonitorSetting.MacAddress);
                LogWriter.Write("使用する機器の種類:" + (this.WLSDMonitorSetting.Equipment_Type == "0" ? "WLSD" : "カメラ"));
                LogWriter.Write("通信暗号化の選択:" + this.WLSDMonitorSetting.Protocol);
                LogWriter.Write("SSID:" + this.WLSDCardSetting.CONFIG.APPSSID + " ");
                LogWriter.Write("カード名（NetBIOS名）:" + this.WLSDCardSetting.CONFIG.APPNAME);
                LogWriter.Write("IPアドレスを自動的に取得する:" + this.WLSDCardSetting.CONFIG.DHCP_Enabled);
                LogWriter.Write("IPアドレス:" + this.WLSDCardSetting.CONFIG.IP_AddressStr);
                LogWriter.Write("サブネットマスク:" + this.WLSDCardSetting.CONFIG.Subnet_MaskStr);
                LogWriter.Write("デフォルトゲートウェイ:" + this.WLSDCardSetting.CONFIG.Default_GatewayStr);
                LogWriter.Write("DNSサーバーのアドレスを自動的に取得する:" + this.WLSDMonitorSetting.DNS_Enabled);
                LogWriter.Write("優先DNSサーバー:" + this.WLSDCardSetting.CONFIG.Preferred_DNS_ServerStr);
                LogWriter.Write("代替DNSサーバー:" + this.WLSDCardSetting.CONFIG.Alternate_DNS_ServerStr);
                LogWriter.EmptyLine();
            }
            catch
            {

            }
        }

        /// <summary>
        /// ログ出力処理 : 機器の削除
        /// </summary>
        public void IsDeleteStatus()
        {
            try
            {
                LogWriter.Write("【機器を削除しました。】");
                LogWriter.Write("機器の説明:" + this.WLSDMonitorSetting.CardDescription);
                // Formats the department as code(description), for example 12(Sales).
                LogWriter.Write(string.Format("所属コード(所属部署名):{0}({1})",this.WLSDMonitorSetting.DepartmentCode,this.WLSDMonitorSetting.DepartmentDescription));
                LogWriter.Write("MACアドレス:" + this.WLSDMonitorSetting.MacAddress);
                // Uses its own pair of labels for the type: "0" gets the first label, and any
                // other value, including null, gets the second.
                LogWriter.Write("使用する機器の種類:" + (this.WLSDMonitorSetting.Equipment_Type == "0" ? "カード" : "アイスペシャル"));
                LogWriter.Write("IPアドレス:" + this.WLSDCardSetting.CONFIG.IP_AddressStr);
                LogWriter.EmptyLine();
            }
            catch
            {

            }
        }

        /// <summary>
        /// ディープクローン
        /// </summary>
        public WLSDCardSpec Clone()
        {
            // The new instance starts from _Init's defaults, so any monitor field not copied below
            // keeps its default. A field added to WLSDMonitorSetting needs a matching line here.
            WLSDCardSpec clone = new WLSDCardSpec();
            clone.WLSDMonitorSetting.Protocol = this.WLSDMonitorSetting.Protocol;
            clone.WLSDMonitorSetting.RequestTimeout = this.WLSDMonitorSetting.RequestTimeout;
            clone.WLSDMonitorSetting.MaxRequestRetry = this.WLSDMonitorSetting.MaxRequestRetry;
            clone.WLSDMonitorSetting.IsWarnMemoryShortage = this.WLSDMonitorSetting.IsWarnMemoryShortage;
            clone.WLSDMonitorSetting.WarningThresholdRatio = this.WLSDMonitorSetting.WarningThresholdRatio;
            clone.WLSDMonitorSetting.IsEncryptedCommunication = this.WLSDMonitorSetting.IsEncryptedCommunication;
            clone.WLSDMonitorSetting.IsUpdateCheck = this.WLSDMonitorSetting.IsUpdateCheck;
            clone.WLSDMonitorSetting.IsLocationSend = this.WLSDMonitorSetting.IsLocationSend;
            clone.WLSDMonitorSetting.IntervalSeconds = this.WLSDMonitorSetting.IntervalSeconds;
            clone.WLSDMonitorSetting.WaitTimeUntilDisconnect = this.WLSDMonitorSetting.WaitTimeUntilDisconnect;
            clone.WLSDMonitorSetting.NameResolutionInterval = this.WLSDMonitorSetting.NameResolutionInterval;
            clone.WLSDMonitorSetting.PollingInterval = this.WLSDMonitorSetting.PollingInterval;
            clone.WLSDMonitorSetting.TimeoutFileSizeThreshold = this.WLSDMonitorSetting.TimeoutFileSizeThreshold;
            clone.WLSDMonitorSetting.TimeoutSecsLow = this.WLSDMonitorSetting.TimeoutSecsLow;
            clone.WLSDMonitorSetting.TimeoutSecsHigh = this.WLSDMonitorSetting.TimeoutSecsHigh;
            clone.WLSDMonitorSetting.MacAddress = this.WLSDMonitorSetting.MacAddress;
            clone.WLSDMonitorSetting.IsAutoDownload = this.WLSDMonitorSetting.IsAutoDownload;
            clone.WLSDMonitorSetting.CardName = this.WLSDMonitorSetting.CardName;
            clone.WLSDMonitorSetting.IsUseFixedIPAddress = this.WLSDMonitorSetting.IsUseFixedIPAddress;
            clone.WLSDMonitorSetting.MonitoringFolderPath = this.WLSDMonitorSetting.MonitoringFolderPath;
            clone.WLSDMonitorSetting.DestinationFolderPath = this.WLSDMonitorSetting.DestinationFolderPath;
            clone.WLSDMonitorSetting.IsIncludeSubFolder = this.WLSDMonitorSetting.IsIncludeSubFolder;
            clone.WLSDMonitorSetting.IsKeepSubFolderConstruction = this.WLSDMonitorSetting.IsKeepSubFolderConstruction;
            clone.WLSDMonitorSetting.IsOnlySpecifiedExtensions = this.WLSDMonitorSetting.IsOnlySpecifiedExtensions;
            clone.WLSDMonitorSetting.LogLevel = this.WLSDMonitorSetting.LogLevel;
            clone.WLSDMonitorSetting.Equipment_Type = this.WLSDMonitorSetting.Equipment_Type;
            clone.WLSDMonitorSetting.Equipment_WPS = this.WLSDMonitorSetting.Equipment_WPS;
            clone.WLSDMonitorSetting.CardDescription = this.WLSDMonitorSetting.CardDescription;
            clone.WLSDMonitorSetting.DNS_Enabled = this.WLSDMonitorSetting.DNS_Enabled;
            clone.WLSDMonitorSetting.DepartmentCode = this.WLSDMonitorSetting.DepartmentCode;
            clone.WLSDMonitorSetting.DepartmentDescription = this.WLSDMonitorSetting.DepartmentDescription;
            clone.WLSDMonitorSetting.DepartmentFolder = this.WLSDMonitorSetting.DepartmentFolder;
            clone.WLSDMonitorSetting.ActionMode = this.WLSDMonitorSetting.ActionMode;
            clone.WLSDMonitorSetting.IsTransferToSureFile = this.WLSDMonitorSetting.IsTransferToSureFile;
            clone.WLSDMonitorSetting.IsOnlySpecifiedFolder = this.WLSDMonitorSetting.IsOnlySpecifiedFolder;
            clone.WLSDMonitorSetting.IsAutoName = this.WLSDMonitorSetting.IsAutoName;

            // The card settings are deep-copied by serializing to memory and reading the result
            // back, so nested objects such as CONFIG become new instances that share no references
            // with the source.
            XmlSerializer cardSerializer = new XmlSerializer(typeof(WLSDCardSetting));
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                cardSerializer.Serialize(ms, this.WLSDCardSetting);
                // Rewinds the stream so Deserialize reads from the start of what was just written.
                ms.Position = 0;
                clone.WLSDCardSetting = (WLSDCardSetting)cardSerializer.Deserialize(ms);
            }

            // Gives the clone fresh storage and copies each element, so edits to the clone's array
            // do not show in the original. A null IpAddress on the source throws here.
            clone.WLSDMonitorSetting.IpAddress = new string[this.WLSDMonitorSetting.IpAddress.Length];
            for (int i = 0; i < clone.WLSDMonitorSetting.IpAddress.Length; i++)
            {
                clone.WLSDMonitorSetting.IpAddress[i] = this.WLSDMonitorSetting.IpAddress[i];
            }

            // Copies the extension list element by element in the same way; the default empty
            // array yields an empty copy.
            clone.WLSDMonitorSetting.SpecifiedExtensions = new string[this.WLSDMonitorSetting.SpecifiedExtensions.Length];
            for (int i = 0; i < clone.WLSDMonitorSetting.SpecifiedExtensions.Length; i++)
            {
                clone.WLSDMonitorSetting.SpecifiedExtensions[i] = this.WLSDMonitorSetting.SpecifiedExtensions[i];
            }
            return clone;
        }
        /// <summary>
        /// 指定されたファイル名の拡張子が良いかどうかの判定を行う
        /// </summary>
        /// <returns></returns>
        public bool IsSpecifiedExtensions(string downloadFileNm)
        {
            try
            {
                // With filtering off, every file name passes.
                if (this.WLSDMonitorSetting.IsOnlySpecifiedExtensions)
                {
                    // Normalizes the extension to upper case without the dot, so "img_01.jpg"
                    // gives "JPG". A name with no extension gives an empty string, and a null name
                    // makes Replace throw, which the catch turns into false.
                    var ext = System.IO.Path.GetExtension(downloadFileNm).Replace(".", string.Empty).Trim().ToUpper();
                    for (int i = 0; i < this.WLSDMonitorSetting.SpecifiedExtensions.Length; i++)
                    {
                        // The comparison is exact and case-sensitive, so stored extensions must
                        // already be upper case without a dot: "JPG" matches, but "jpg" and ".JPG"
                        // never do.
                        if (ext == this.WLSDMonitorSetting.SpecifiedExtensions[i])
                        {
                            return true;
                        }
                    }
                    // With filtering on and no match, the file is rejected; an empty list rejects
                    // every file.
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 非公開メソッド
        /// <summary>
        /// プロパティの初期化
        /// </summary>
        private void _Init()
        {
            // Creates every nested object before setting values, because the assignments below
            // dereference them.
            try
            {
                // クラスのインスタンスの生成
                this.WLSDMonitorSetting = new WLSDMonitorSetting();
                this.WLSDCardSetting = new WLSDCardSetting();
                this.WLSDCardSetting.WLSDCardMode = new WLSDCardMode();
                // CONFIG must exist before Load decrypts and before _Adjust runs, since both read
                // it without null checks.
                this.WLSDCardSetting.CONFIG = new CONFIG();

                // プロパティ・モジュール監視設定情報情報の初期化
                this.WLSDMonitorSetting.Protocol = "http";
                this.WLSDMonitorSetting.RequestTimeout = 5000;
                this.WLSDMonitorSetting.MaxRequestRetry = 10;
                this.WLSDMonitorSetting.IsWarnMemoryShortage = true;
                this.WLSDMonitorSetting.WarningThresholdRatio = 20;
                this.WLSDMonitorSetting.IsEncryptedCommunication = false;
                this.WLSDMonitorSetting.IsUpdateCheck = false;
                this.WLSDMonitorSetting.IsLocationSend = false;
                this.WLSDMonitorSetting.IntervalSeconds = 5;
                this.WLSDMonitorSetting.WaitTimeUntilDisconnect = 60;
                this.WLSDMonitorSetting.NameResolutionInterval = 6;
                this.WLSDMonitorSetting.PollingInterval = 5;
                this.WLSDMonitorSetting.TimeoutFileSizeThreshold = 300;
                this.WLSDMonitorSetting.TimeoutSecsLow = 5;
                this.WLSDMonitorSetting.TimeoutSecsHigh = 10;
                // An empty MAC is only a starting value. Save throws from _CreateIV until a MAC of
                // at least twelve characters is set.
                this.WLSDMonitorSetting.MacAddress = string.Empty;
                this.WLSDMonitorSetting.IsAutoDownload = true;
                this.WLSDMonitorSetting.CardName = string.Empty;
                // Four null octets; _Adjust later replaces this with the CONFIG.IP_Address array.
                this.WLSDMonitorSetting.IpAddress = new string[4];
                this.WLSDMonitorSetting.IsUseFixedIPAddress = false;
                this.WLSDMonitorSetting.MonitoringFolderPath = "DCIM";
                this.WLSDMonitorSetting.DestinationFolderPath = string.Empty;
                this.WLSDMonitorSetting.IsIncludeSubFolder = true;
                this.WLSDMonitorSetting.IsKeepSubFolderConstruction = false;
                this.WLSDMonitorSetting.IsOnlySpecifiedExtensions = false;
                // While the list is empty, no extension passes once IsOnlySpecifiedExtensions is
                // turned on.
                this.WLSDMonitorSetting.SpecifiedExtensions = new string[0];
                this.WLSDMonitorSetting.LogLevel = LogWriter.OutputLevel.Release;
                this.WLSDMonitorSetting.IsOnlySpecifiedFolder = false;
                this.WLSDMonitorSetting.ActionMode = "DigitalCamera";
                this.WLSDMonitorSetting.IsTransferToSureFile = false;
                this.WLSDMonitorSetting.DepartmentCode = 0;
                this.WLSDMonitorSetting.DepartmentDescription = string.Empty;
                this.WLSDMonitorSetting.DepartmentFolder = string.Empty;
                this.WLSDMonitorSetting.IsAutoName = false;
                // DNS_Enabled lives on the monitor settings while DHCP_Enabled lives on CONFIG;
                // _Adjust compares each with "YES".
                this.WLSDMonitorSetting.DNS_Enabled = "YES";

                // プロパティ・モジュールカード情報情報の初期化
                this.WLSDCardSetting.WLSDCardMode.Mode = "/STA_MODE";
                this.WLSDCardSetting.WLSDCardMode.Limit_RSSI = 50;

                this.WLSDCardSetting.CONFIG.DHCP_Enabled = "YES";
                // Each address field gets four slots, one per octet, the same shape _Adjust writes
                // back when it blanks them.
                this.WLSDCardSetting.CONFIG.IP_Address = new string[4];
                this.WLSDCardSetting.CONFIG.Subnet_Mask = new string[4];
                this.WLSDCardSetting.CONFIG.Default_Gateway = new string[4];
                this.WLSDCardSetting.CONFIG.Preferred_DNS_Server = new string[4];
                this.WLSDCardSetting.CONFIG.Alternate_DNS_Server = new string[4];
                this.WLSDCardSetting.CONFIG.APPCH = 0;
                // APPINFO is one of the two AES key inputs. Left empty, _CreateKEY has no
                // characters to combine and throws, so it must be set before Save.
                this.WLSDCardSetting.CONFIG.APPINFO = string.Empty;
                this.WLSDCardSetting.CONFIG.APPMODE = 0;
                this.WLSDCardSetting.CONFIG.APPNAME = string.Empty;
                // Starts as plain text. _Adjust encrypts it on save, and Load decrypts it.
                this.WLSDCardSetting.CONFIG.APPNETWORKKEY = string.Empty;
                this.WLSDCardSetting.CONFIG.APPSSID = string.Empty;
                this.WLSDCardSetting.CONFIG.COMMANDCGI = "100 - 117";
                this.WLSDCardSetting.CONFIG.DELCGI = "/config.cgi,/upload.cgi";
                this.WLSDCardSetting.CONFIG.DNSMODE = 0;
                this.WLSDCardSetting.CONFIG.EAPCERT = string.Empty;
                this.WLSDCardSetting.CONFIG.EAPPASSWORD = string.Empty;
                this.WLSDCardSetting.CONFIG.EAPTYPE = string.Empty;
                this.WLSDCardSetting.CONFIG.EAPUSER = string.Empty;
                this.WLSDCardSetting.CONFIG.IFMODE = 0;
                this.WLSDCardSetting.CONFIG.LOCK = 1;
                this.WLSDCardSetting.CONFIG.NOISE_CANCEL = 2;
                this.WLSDCardSetting.CONFIG.UPLOAD = 0;
                this.WLSDCardSetting.CONFIG.COMMAND = "userpg";
            }
            catch
            {

            }
        }
        /// <summary>
        /// 監視情報を保存する前に調整する
        /// </summary>
        private void _Adjust()
        {
            // Macの大文字化
            this.WLSDMonitorSetting.MacAddress = this.WLSDMonitorSetting.MacAddress.ToUpper();

            // IPの調整
            if (this.WLSDCardSetting.CONFIG.DHCP_Enabled == "YES")
            {
                // The chained assignment makes all three fields refer to one shared array of four
                // empty strings, so writing an octet through one field changes the others. The
                // same array is then handed to WLSDMonitorSetting.IpAddress below.
                this.WLSDCardSetting.CONFIG.IP_Address
                    = this.WLSDCardSetting.CONFIG.Subnet_Mask
                    = this.WLSDCardSetting.CONFIG.Default_Gateway
                    = new string[] { "", "", "", "", };
            }
            // DNSの調整
            if (this.WLSDMonitorSetting.DNS_Enabled == "YES")
            {
                // Both DNS fields likewise end up sharing one blank four-element array when DNS is
                // automatic.
                this.WLSDCardSetting.CONFIG.Preferred_DNS_Server
                    = this.WLSDCardSetting.CONFIG.Alternate_DNS_Server
                    = new string[] { "", "", "", "", };
            }
            // Compares with string.Empty, so a null APPNAME is not auto-named and leaves CardName
            // null.
            if (this.WLSDCardSetting.CONFIG.APPNAME == string.Empty)
            {
                // Replaces an empty name with a prefix plus the lowercased MAC. Type "0" with MAC
                // ABCDEF123456 gives wlabcdef123456, type "1" gives c5abcdef123456, and IsAutoName
                // records that the name was generated.
                this.WLSDMonitorSetting.IsAutoName = true;
                // application_type  Camera:c5  Card:wl
                if (this.WLSDMonitorSetting.Equipment_Type == "1")
                {
                    // NetBIOS知設定
                    this.WLSDCardSetting.CONFIG.APPNAME = "c5" + this.WLSDMonitorSetting.MacAddress.ToLower();
                }
                else 
                {
                    // NetBIOS知設定
                    this.WLSDCardSetting.CONFIG.APPNAME = "wl" + this.WLSDMonitorSetting.MacAddress.ToLower();
                }
            }
            // NetBIOS名
            this.WLSDMonitorSetting.CardName = this.WLSDCardSetting.CONFIG.APPNAME;
            // IPアドレス
            this.WLSDMonitorSetting.IpAddress = this.WLSDCardSetting.CONFIG.IP_Address;

            // 数値の調整
            if (this.WLSDCardSetting.CONFIG.DHCP_Enabled == "NO")
            {
                // IP手動取得
                this.WLSDMonitorSetting.IsUseFixedIPAddress = true;
            }
            else
            {
                // IP自動取得
                this.WLSDMonitorSetting.IsUseFixedIPAddress = false;
            }
            // Protocol is rederived from IsEncryptedCommunication on every save, so a Protocol
            // value set directly is overwritten.
            if (this.WLSDMonitorSetting.IsEncryptedCommunication)
            {
                this.WLSDMonitorSetting.Protocol = "https";
            }
            else
            {
                this.WLSDMonitorSetting.Protocol = "http";
            }
            // Encryption runs last so the key uses the already uppercased MAC, the same form Load
            // reads back from the file. The IV and key must match the ones Load derives, or
            // decryption there fails.
            AESEncrypter aes = new AESEncrypter()
            {
                IV = _CreateIV(this.WLSDMonitorSetting.MacAddress),
                Key = _CreateKEY(this.WLSDMonitorSetting.MacAddress, this.WLSDCardSetting.CONFIG.APPINFO),
            };
            // Replaces the field in place with ciphertext, which the serializer then writes. Each
            // call encrypts whatever the field holds at that moment.
            this.WLSDCardSetting.CONFIG.APPNETWORKKEY = aes.Encrypt(this.WLSDCardSetting.CONFIG.APPNETWORKKEY);

        }

        /// <summary>
        /// IVの値を生成する
        /// </summary>
        /// <param name="mac"></param>
        /// <returns></returns>
        private static string _CreateIV(string mac)
        {
            // １５桁を決められた文字列に代入する
            string IV = "IV_PLACEHOLDER__";
            // Fills a fixed 16-character template: positions 0, 4, 8 and 12 keep the template's
            // character, and the other twelve take MAC characters in order. The MAC therefore
            // needs at least twelve characters, or Substring throws.
            string cStr = string.Empty; // 一文字ずつ切り出したデータ
            int intIV = 0;
            int intMac = 0;

            // Trace: i=0 equals intMac=0 and is skipped, and intMac becomes 4. Then i=1..3 take
            // mac[0..2], i=4 is skipped, i=5..7 take mac[3..5], and so on until i=13..15 take
            // mac[9..11].
            for (int i = 0; i < 16; i++)
            {
                // intMac marks the next template position to keep and moves forward by four after
                // each skip.
                if (i == intMac)
                {
                    // Macの一文字目を無視するための処理
                    intMac += 4;
                    continue;
                }
                cStr = mac.Substring(intIV, 1);
                // Remove followed by Insert swaps exactly one character, so the length stays 16.
                IV = IV.Remove(i, 1).Insert(i, cStr);
                // intIV counts MAC characters used, apart from i, because skipped positions use
                // none.
                intIV++;
            }
            return IV;
        }

        /// <summary>
        /// キーの値を生成する
        /// </summary>
        /// <param name="mac"></param>
        /// <param name="app"></param>
        /// <returns></returns>
        private static string _CreateKEY(string mac,string app)
        {
            // ３２桁を生成する
            string L_KEY = mac + mac + mac;
            // The left operand repeats the MAC three times and the right one repeats APPINFO
            // twice; only the first 32 characters of each are read. A 12-character MAC gives 36
            // characters and a 16-character APPINFO exactly 32. A MAC under 11 characters or an
            // APPINFO under 16 makes the loop index out of range.
            string R_KEY = app + app;
            // The third operand is a fixed 32-character string combined into every key.
            string X_KEY = "KEY_PLACEHOLDER_0000000000000000";

            // 配列の宣言
            char[] charL_KEY = new char[32];
            char[] charR_KEY = new char[32];
            char[] charX_KEY = new char[32];
            char[] pKEY = new char[32];

            // ToCharArray replaces the 32-slot arrays declared above, so each array takes its
            // source string's length; only the first 32 entries are read.
            charL_KEY = L_KEY.ToCharArray();    // char配列で左辺のキーに代入する
            charR_KEY = R_KEY.ToCharArray();    // char配列で右辺のキーに代入する
            charX_KEY = X_KEY.ToCharArray();    // char配列でXORキーに代入する

            // 最終的なKEYがchar型の配列に格納される
            for (int i = 0; i < 32; i++)
            {
                // Each key character is the XOR of the three inputs' code units: 'A' (0x41) ^ 'B'
                // (0x42) ^ '0' (0x30) gives 0x33, which is '3'. The results can be control or
                // non-ASCII characters.
                pKEY[i] = (char)(charL_KEY[i]^charR_KEY[i]^charX_KEY[i]);
            }
            // AESEncrypter receives the key as this 32-character string.
            return new string(pKEY);    // char型の配列データから文字列のデータに直して渡す
        }

        #endregion
    }
}
