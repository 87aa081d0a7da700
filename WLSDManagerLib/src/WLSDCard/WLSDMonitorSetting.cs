using System;
using System.Linq;
using System.Xml.Serialization;
using WLSDManagerLib.Equipment.Log;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// WLSドカードの設定情報を格納する。
    /// </summary>
    [Serializable]
    public class WLSDMonitorSetting
    {
        /// <summary>
        /// 制御プロトコル
        /// </summary>
        public string Protocol { get; set; }
        /// <summary>
        /// リクエストタイムアウト
        /// </summary>
        public int RequestTimeout { get; set; }
        /// <summary>
        /// リクエスト最大リトライ回数
        /// </summary>
        public int MaxRequestRetry { get; set; }

        /// <summary>
        /// メモリ残容量検出
        /// </summary>
        public bool IsWarnMemoryShortage { get; set; }
        /// <summary>
        /// メモリ残容量が指定の割合を下回った際にクライアントに通知するかどうか
        /// </summary>
        public int WarningThresholdRatio { get; set; }
        /// <summary>
        /// バージョンアップ確認
        /// </summary>
        public bool IsUpdateCheck { get; set; }
        /// <summary>
        /// レスポンスファイルに撮影位置情報を送信
        /// </summary>
        public bool IsLocationSend { get; set; }
        /// <summary>
        /// 通信間隔秒数
        /// </summary>
        public int IntervalSeconds { get; set; }
        /// <summary>
        /// 自動切断待機時間
        /// </summary>
        public int WaitTimeUntilDisconnect { get; set; }
        /// <summary>
        /// 名前解決間隔
        /// </summary>
        public int NameResolutionInterval { get; set; }
        /// <summary>
        /// レスポンスファイルの自動ダウンロード監視間隔
        /// </summary>
        public int PollingInterval { get; set; }
        /// <summary>
        /// タイムアウト閾値使用ファイルサイズ(Byte)
        /// </summary>
        public int TimeoutFileSizeThreshold { get; set; }
        /// <summary>
        /// タイムアウト閾値低
        /// </summary>
        public int TimeoutSecsLow { get; set; }
        /// <summary>
        /// タイムアウト閾値高
        /// </summary>
        public int TimeoutSecsHigh { get; set; }
        /// <summary>
        /// MACアドレス
        /// </summary>
        public string MacAddress { get; set; }
        /// <summary>
        /// ファイル自動ダウンロードするか選択
        /// </summary>
        public bool IsAutoDownload { get; set; }
        /// <summary>
        /// サイト名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// IPアドレスリスト
        /// </summary>
        public string[] IpAddress { get; set; }
        /// <summary>
        /// IPアドレスを固定するか選択
        /// </summary>
        public bool IsUseFixedIPAddress { get; set; }
        /// <summary>
        /// 監視フォルダパス
        /// </summary>
        public string MonitoringFolderPath { get; set; }
        /// <summary>
        /// 転送先フォルダパス
        /// </summary>
        public string DestinationFolderPath { get; set; }
        /// <summary>
        /// 下層フォルダを対象にするか選択
        /// </summary>
        public bool IsIncludeSubFolder { get; set; }
        /// <summary>
        /// フォルダ構造を維持するか選択
        /// </summary>
        public bool IsKeepSubFolderConstruction { get; set; }
        /// <summary>
        /// 特定の拡張子のみ検索するか選択
        /// </summary>
        public bool IsOnlySpecifiedExtensions { get; set; }
        /// <summary>
        /// 取込対象拡張子
        /// </summary>
        public string[] SpecifiedExtensions { get; set; }
        /// <summary>
        /// システムログのレベル
        /// </summary>
        public LogWriter.OutputLevel LogLevel { get; set; }

        /// <summary>
        /// カードの説明
        /// </summary>
        public string CardDescription { get; set; }

        /// <summary>
        /// 部門コード
        /// </summary>
        public int DepartmentCode { get; set; }

        /// <summary>
        /// パネル表示名称
        /// </summary>
        public string DepartmentDescription { get; set; }

        /// <summary>
        /// 部門フォルダ
        /// </summary>
        public string DepartmentFolder { get; set; }

        /// <summary>
        /// 指定フォルダ内のみ処理するかどうか
        /// </summary>
        public bool IsOnlySpecifiedFolder { get; set; }

        /// <summary>
        /// アクションモード
        /// </summary>
        public string ActionMode { get; set; }

        /// <summary>
        /// 完了ファイルを作成するか
        /// </summary>
        public bool IsTransferToSureFile { get; set; }

        /// <summary>
        /// WLSDカード名 自動カード名フラグ
        /// </summary>
        public bool IsAutoName { get; set; }

        /// <summary>
        /// WLSD EA DNS有効化フラグ
        /// </summary>
        public string DNS_Enabled { get; set; }

        /// <summary>
        /// WLSD 機器の説明
        /// </summary>
        public string EquipmentDescription { get; set; }

        /// <summary>
        ///  WLSD機器のEthernetタイプ
        /// </summary>
        public string Equipment_Type { get; set; }

        /// <summary>
        /// WLSD機器EAのWPS(WEP)モード
        /// </summary>
        public string Equipment_WPS { get; set; }

        /// <summary>
        /// ボタンのツールチップに使用する詳細名
        /// </summary>
        [XmlIgnore]
        public string CardDetailName
        {
            get
            {
                return this._GetCardDetailName();
            }
        }
        /// <summary>
        /// IpAddressの文字列表現
        /// </summary>
        [XmlIgnore]
        public string IpAddressStr
        {
            get
            {
                // IpAddress must be non-null with at least one element, or this throws;
                // _GetCardDetailName then falls back to CardName.
                return
                    this.IpAddress[0] == string.Empty
                        ? string.Empty
                        : String.Join(".", this.IpAddress);
            }
        }

        /// <summary>
        /// SpecifiedExtensionsの文字列表現
        /// </summary>
        [XmlIgnore]
        public string SpecifiedExtensionsStr
        {
            get
            {
                // Same rule as IpAddressStr; a null or empty array throws.
                return
                    this.SpecifiedExtensions[0] == string.Empty
                        ? string.Empty
                        : String.Join(",", this.SpecifiedExtensions);
            }
        }

        //-----------------------------------
        // プライベートメソッド

        /// <summary>
        /// ボタンのツールチップの詳細名表示
        /// </summary>
        /// <returns>詳細名</returns>
        private string _GetCardDetailName()
        {
            // Any exception from IpAddressStr is caught here and only the card name is shown.
            try
            {
                // IPアドレスが設定されていない場合、
                if (this.IpAddressStr == string.Empty)
                {
                    // カード名のみを返します
                    return this.CardName;
                }
                // カード名+IPアドレスを返します
                return String.Format("{0} ({1})", this.CardName, this.IpAddressStr);
            }
            catch
            {
                // エラー
                return this.CardName;
            }
        }


    }
}
