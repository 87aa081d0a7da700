/*
 * XML-persisted record of one card's download capacity, last receive time and toggle button state.
 * Load creates the folder and a default file when they are missing, and it deletes and recreates a
 * file that fails to deserialize, so a damaged file is replaced by defaults. Save and Delete
 * report failure as false instead of throwing.
 */
using System;
using System.IO;
using WLSDManagerLib.Equipment.Xml;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// WLSDカード情報のクラスです
    /// </summary>
    [Serializable]
    public class WLSDCardInfo
    {
        /// <summary>
        /// ※ダウンロード容量
        /// </summary>
        public string Capacity { get; set; }
        /// <summary>
        /// ※最終受信日時
        /// </summary>
        public string LastReceiveDttm { get; set; }
        /// <summary>
        /// トグルボタン押下状態
        /// </summary>
        public bool IsToggleButtonOn { get; set; }

        /// <summary>
        /// WLSDカード情報のコンストラクタです
        /// </summary>
        public WLSDCardInfo()
        {
            // The constructor sets defaults, which XML deserialization then overwrites with the
            // values present in the file.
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
        /// ファイルパスからWLSDカード情報オブジェクトをロードします
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>WLSDカード情報オブジェクト</returns>
        public static WLSDCardInfo Load(string path)
        {
            WLSDCardInfo info = null;  // 保存用オブジェクト
            bool isErr = false;
            try
            {
                // For the paths callers build, this is the card's MAC-address folder.
                string dirPath=Path.GetDirectoryName(path);

                // フォルダが無かったら作る
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                // ファイルが無かったら作るよ
                if (!File.Exists(path))
                {
                    // インスタンス生成
                    WLSDCardInfo obj = new WLSDCardInfo();
                    // A default file is written first so the deserialization below has a file to
                    // read.
                    obj.Save(path);

                }

                // WLSDカード情報をXmlからデシリアライズで取得
                Serializer serializer = new Serializer();
                info = serializer.XmlFileToSerialize<WLSDCardInfo>(path);
                // A null result counts as a read failure, just like an exception.
                if(info == null)isErr = true;
            }
            catch
            {
                // エラー
                isErr = true;
            }

            // データが読み込めなかったら作る
            if(isErr == true)
            {
                // ファイルが存在する場合は
                if (File.Exists(path))
                {
                    // xmlファイルが壊れてる場合は削除する
                    File.Delete(path);
                }
                // インスタンス生成
                WLSDCardInfo obj = new WLSDCardInfo();
                // Recovery discards the old content entirely, so a corrupt file loses its saved
                // capacity, receive time and toggle state. This write and the read below run
                // outside any try, so a second failure either throws to the caller or leaves info
                // null.
                obj.Save(path);

                // WLSDカード情報をXmlからデシリアライズで取得
                Serializer serializer = new Serializer();
                info = serializer.XmlFileToSerialize<WLSDCardInfo>(path);
            }
            // WLSDカード情報オブジェクトを戻します
            return info;
        }


        /// <summary>
        /// ファイルパスにWLSDカード情報オブジェクトを保存します
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>保存判定</returns>
        public bool Save(string path)
        {
            try
            {
                // WLSDカード情報をXmlでシリアライズで保存
                Serializer serializer = new Serializer();
                // The serializer's own success flag is returned, and exceptions also map to false.
                return serializer.SerializeToXmlFile(this, path);
            }
            catch
            {
                // 保存失敗
                return false;
            }
        }


        /// <summary>
        /// 設定を削除します
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>削除判定</returns>
        public bool Delete(string path)
        {
            try
            {
                // ファイル情報から読取専用属性を除去
                FileInfo fi = new FileInfo(path);
                // The read-only bit is cleared first because FileInfo.Delete fails on read-only
                // files; setting Normal also drops any other attributes. For a missing file,
                // reading Attributes throws, giving false.
                if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // 読取専用属性を除去
                    fi.Attributes = FileAttributes.Normal;
                }
                // 削除
                fi.Delete();
                return true;
            }
            catch
            {
                // 削除失敗
                return false;
            }
        }

        /// <summary>
        /// WLSDカード情報をデフォルト値で初期化
        /// </summary>
        private void _Init()
        {
            try
            {
                // The text fields start as empty strings rather than null, so the default file
                // written by Load carries empty values to read back.
                Capacity = string.Empty;
                LastReceiveDttm = string.Empty;
                IsToggleButtonOn = false;
            }
            catch
            {
            }
        }
    }
}
