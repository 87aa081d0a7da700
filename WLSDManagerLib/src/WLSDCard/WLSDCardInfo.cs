/*
 * Stores per-card state in an XML file at CurrentDocFolder\<macAddress>\WLSDCardInfo.xml: a
 * capacity text, a last-receive time text and a toggle flag. Each static accessor in
 * BasicInfoState and ToggleButtonStatus builds that path and calls WLSDCardInfo.Load. Write
 * accessors then change one property and save, so every call rereads the file and the last writer
 * wins. Load creates the folder and a default file when missing, and replaces an unreadable file
 * with defaults.
 */
namespace WLSDManagerLib.WLSDCard
{
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using WLSDManagerLib.Equipment.Xml;

    [Serializable]
    public class WLSDCardInfo
    {
        public string Capacity { get; set; }

        public string LastReceiveDttm { get; set; }

        public bool IsToggleButtonOn { get; set; }

        /// <summary>
        /// XmlSerializer also calls this constructor, so anything absent from the file keeps an
        /// empty string or false. Initialization errors are swallowed so construction itself does
        /// not throw.
        /// </summary>
        public WLSDCardInfo()
        {
            try
            {
                _Init();
            }
            catch (Exception)
            {
                // なにもしない
            }
        }

        public static WLSDCardInfo Load(string path)
        {
            WLSDCardInfo retv = null;
            bool errorFlag = false;

            try
            {
                // Creating the folder and a default file first means the read below always has a
                // file to parse. A card seen for the first time therefore starts with empty
                // strings and IsToggleButtonOn false.
                string folderPath = System.IO.Path.GetDirectoryName(path);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                if (!File.Exists(path))
                {
                    WLSDCardInfo info = new WLSDCardInfo();
                    info.Save(path);
                }

                Serializer serializer = new Serializer();
                retv = serializer.XmlFileToSerialize<WLSDCardInfo>(path);
                if (retv == null)
                {
                    // ファイル出力時にエラーだし,エラーメッセージだしてもムダ
                    errorFlag = true;
                }
            }
            catch (Exception)
            {
                // ファイル出力時にエラーだし,エラーメッセージだしてもムダ
                errorFlag = true;
            }

            // A null parse or any exception deletes the file and writes defaults, so stored values
            // are reset rather than repaired. This recovery is outside the try, so its exceptions
            // propagate, and retv can still be null.
            if (errorFlag == true)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                WLSDCardInfo info = new WLSDCardInfo();
                info.Save(path);

                Serializer serializer = new Serializer();
                retv = serializer.XmlFileToSerialize<WLSDCardInfo>(path);
            }

            return retv;
        }

        /// <summary>
        /// ファイル保存
        /// </summary>
        public bool Save(string path)
        {
            try
            {
                Serializer serializer = new Serializer();
                // Returns the serializer's own success flag, and an exception also becomes false.
                return serializer.SerializeToXmlFile(this, path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// ファイル削除
        /// </summary>
        public bool Delete(string path)
        {
            try
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
                // The read-only attribute is cleared first because FileInfo.Delete throws on
                // read-only files.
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
        /// クラス初期化
        /// </summary>
        private void _Init()
        {
            try
            {
                this.Capacity = string.Empty;
                this.LastReceiveDttm = string.Empty;
                this.IsToggleButtonOn = false;
            }
            catch (Exception)
            {
                // なにもしない
            }
        }
    }

    public static class BasicInfoState
    {
        public static void SaveCapacity(string macAddress, string capacity)
        {
            try
            {
                // Load-modify-save with all errors swallowed, so a failed load or save leaves the
                // previous value without any signal to the caller.
                string filePath = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\WLSDCardInfo.xml";
                WLSDCardInfo info = WLSDCardInfo.Load(filePath);
                info.Capacity = capacity;
                info.Save(filePath);
            }
            catch (Exception)
            {
                // なにもしない
            }
        }

        public static void SaveLastReceiveDttm(string macAddress, string lastReceiveDttm)
        {
            try
            {
                string filePath = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\WLSDCardInfo.xml";
                WLSDCardInfo info = WLSDCardInfo.Load(filePath);
                info.LastReceiveDttm = lastReceiveDttm;
                info.Save(filePath);
            }
            catch (Exception)
            {
                // なにもしない
            }
        }

        public static string FetchCapacity(string macAddress)
        {
            string filePath = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\WLSDCardInfo.xml";
            // Not wrapped in try. An exception from Load's recovery, or a null result from it,
            // reaches the caller as an exception.
            return WLSDCardInfo.Load(filePath).Capacity;
        }

        public static string FetchLastReceiveDttm(string macAddress)
        {
            string filePath = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\WLSDCardInfo.xml";
            return WLSDCardInfo.Load(filePath).LastReceiveDttm;
        }
    }
    public static class ToggleButtonStatus
    {
        public static void SaveStatus(string macAddress, bool isOn)
        {
            try
            {
                string filePath = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\WLSDCardInfo.xml";
                // Same load-modify-save pattern as BasicInfoState, sharing the one file, so it
                // keeps Capacity and LastReceiveDttm as they were read.
                WLSDCardInfo info = WLSDCardInfo.Load(filePath);
                info.IsToggleButtonOn = isOn;
                info.Save(filePath);
            }
            catch (Exception)
            {
                // なにもしない
            }
        }

        public static bool FetchStatus(string macAddress)
        {
            string filePath = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\WLSDCardInfo.xml";
            // Throws to the caller under the same conditions as FetchCapacity.
            return WLSDCardInfo.Load(filePath).IsToggleButtonOn;
        }
    }
}
