/*
 * Loads and saves the four startup option flags as WLSDOption.xml in the document folder. Load
 * never throws: a missing file, a null result or any read error all yield a fresh instance with
 * every flag false.
 */
using System;
using System.IO;
using WLSDManagerLib.Equipment.Xml;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// インストール時に保存される起動オプション（D:部署毎 P:詳細表示 S:詳細設定モード H:暗号化通信）
    /// </summary>
    [Serializable]
    public class WLSDOption
    {
        public bool OptionD { get; set; }
        public bool OptionP { get; set; }
        public bool OptionS { get; set; }
        public bool OptionH { get; set; }

        private static string _FilePath { get { return Path.Combine(WLSDDefine.DocFolder, "WLSDOption.xml"); } }

        /// <summary>
        /// 起動オプションを読み込む（ファイルが無ければ既定値）
        /// </summary>
        public static WLSDOption Load()
        {
            try
            {
                if (File.Exists(_FilePath))
                {
                    return new Serializer().XmlFileToSerialize<WLSDOption>(_FilePath) ?? new WLSDOption();
                }
            }
            catch (Exception)
            {
                // 既定値を返す
            }
            return new WLSDOption();
        }

        public bool Save()
        {
            // Creates the document folder first; errors from creating it propagate, and the return
            // value is whatever the serializer reports.
            Directory.CreateDirectory(WLSDDefine.DocFolder);
            return new Serializer().SerializeToXmlFile<WLSDOption>(this, _FilePath);
        }
    }
}
