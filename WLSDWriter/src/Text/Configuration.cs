/*
 * Builds the text files the card reads from a WLSDCardSpec and writes them to disk. CONFIG,
 * NETKEY.INI, SSID.INI and USCONFIG.TXT go into the given folder, and a hidden ESP_SD goes into
 * that folder's parent. Each _…Contents method turns spec fields into lines, and _Write stores
 * them. The spec is read only when Save runs, so changes made to it after construction still
 * appear.
 */
namespace WLSDWriter.Text {
    public class Configuration {
        public Configuration(WLSDManagerLib.WLSDCard.WLSDCardSpec cardSpec) {
            _CardSpec = cardSpec;
        }
        # region 設定ファイルの保存
        /// <summary>
        /// Files are written in a fixed order, and a failure stops the ones after it. Only ESP_SD
        /// is left hidden.
        /// </summary>
        public void Save(string dir) {
            _Write(dir + @"\CONFIG", _CONFIGContents(),false);
            _Write(dir + @"\NETKEY.INI", _NETKEYContents(),false);
            _Write(dir + @"\SSID.INI", _SSIDContents(),false);
            _Write(dir + @"\USCONFIG.TXT", _USCONFIGContents(),false);
            // If dir is a drive root, its parent is null and this line throws.
            _Write(_GetParentDir(dir) + @"\ESP_SD", _ESP_SDContents(), true);
        }

        /// <summary>
        /// Overwrites path with one CRLF-terminated line per entry, in Shift-JIS. Any exception
        /// reaches the caller, so Save stops at the first file it could not write.
        /// </summary>
        private void _Write(string path, string[] lines,bool isHidden=false) {
            // Windows refuses to open a hidden file for overwriting, so the Hidden flag is cleared
            // first. The file then stays visible unless isHidden sets the flag again.
            if (System.IO.File.Exists(path)) {
                System.IO.FileAttributes attr = System.IO.File.GetAttributes(path);
                if ((attr & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden) {
                    System.IO.File.SetAttributes(path, attr & ~System.IO.FileAttributes.Hidden);
                }
            }
            // false selects overwrite rather than append.
            System.IO.StreamWriter w = new System.IO.StreamWriter(path, false, System.Text.Encoding.GetEncoding("shift_jis"));
            foreach (string line in lines)
                w.WriteLine(line);
            w.Close();
            if (isHidden) {
                System.IO.FileAttributes attr = System.IO.File.GetAttributes(path);
                System.IO.File.SetAttributes(path, attr | System.IO.FileAttributes.Hidden);
            }
        }
        # endregion
        # region CONFIGファイルの作成
        private string[] _CONFIGContents() {
            return new string[] {
                "[WLANSD]",
                string.Empty,
                string.Format("DHCP_Enabled={0}",_CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled),
                string.Format("IP_Address={0}",_CardSpec.WLSDCardSetting.CONFIG.IP_AddressStr.Equals("0.0.0.0")?"":_CardSpec.WLSDCardSetting.CONFIG.IP_AddressStr ),
                string.Format("Subnet_Mask={0}",_CardSpec.WLSDCardSetting.CONFIG.Subnet_MaskStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Subnet_MaskStr),
                string.Format("Default_Gateway={0}",_CardSpec.WLSDCardSetting.CONFIG.Default_GatewayStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Default_GatewayStr),
                string.Format("Preferred_DNS_Server={0}",_CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_ServerStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_ServerStr),
                string.Format("Alternate_DNS_Server={0}",_CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_ServerStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_ServerStr),
                string.Empty,
                "[Vendor]",
                string.Empty,
                string.Format("APPCH={0}",_CardSpec.WLSDCardSetting.CONFIG.APPCH),
                string.Format("APPINFO={0}",_CardSpec.WLSDCardSetting.CONFIG.APPINFO),
                string.Format("APPMODE={0}",_CardSpec.WLSDCardSetting.CONFIG.APPMODE),
                string.Format("APPNAME={0}",_CardSpec.WLSDCardSetting.CONFIG.APPNAME),
                string.Format("APPNETWORKKEY={0}",_CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY),
                string.Format("APPSSID={0}",_CardSpec.WLSDCardSetting.CONFIG.APPSSID),
                string.Format("COMMANDCGI={0}",_CardSpec.WLSDCardSetting.CONFIG.COMMANDCGI),
                string.Format("DELCGI={0}",_CardSpec.WLSDCardSetting.CONFIG.DELCGI),
                string.Format("DNSMODE={0}",_CardSpec.WLSDCardSetting.CONFIG.DNSMODE),
                string.Format("EAPCERT={0}",_CardSpec.WLSDCardSetting.CONFIG.EAPCERT),
                string.Format("EAPPASSWORD={0}",_CardSpec.WLSDCardSetting.CONFIG.EAPPASSWORD),
                string.Format("EAPTYPE={0}",_CardSpec.WLSDCardSetting.CONFIG.EAPTYPE),
                string.Format("EAPUSER={0}",_CardSpec.WLSDCardSetting.CONFIG.EAPUSER),
                string.Format("IFMODE={0}",_CardSpec.WLSDCardSetting.CONFIG.IFMODE),
                string.Format("LOCK={0}",_CardSpec.WLSDCardSetting.CONFIG.LOCK),
                string.Format("NOISE_CANCEL={0}",_CardSpec.WLSDCardSetting.CONFIG.NOISE_CANCEL),
                string.Format("UPLOAD={0}",_CardSpec.WLSDCardSetting.CONFIG.UPLOAD),
				string.Format("COMMAND={0}",_CardSpec.WLSDCardSetting.CONFIG.COMMAND),
				string.Empty,
            };
        }
        # endregion
        # region NETKEY.INIファイルの作成
        /// <summary>
        /// Example: key "abc" gives "abc,,,,,," (six commas) followed by a blank line.
        /// </summary>
        private string[] _NETKEYContents() {
            return new string[]{
                string.Format("{0},,,,,,",_CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY),
                string.Empty
            };
        }
        # endregion
        # region SSID.INIファイルの作成
        /// <summary>
        /// Example: SSID "net" gives "net," followed by a blank line.
        /// </summary>
        private string[] _SSIDContents() {
            return new string[]{
                string.Format("{0},",_CardSpec.WLSDCardSetting.CONFIG.APPSSID),
                string.Empty
            };
        }
        # endregion
        # region USCONFIG.TXTファイルの作成
        /// <summary>
        /// The first line is the card mode value as it is. With SSID "net" and key "abc", the
        /// second line is "SSID=net,abc,".
        /// </summary>
        private string[] _USCONFIGContents() {
            return new string[]{
                _CardSpec.WLSDCardSetting.WLSDCardMode.Mode,
                string.Format("SSID={0},{1},", _CardSpec.WLSDCardSetting.CONFIG.APPSSID, _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY),
                string.Format("APPNAME={0}",_CardSpec.WLSDCardSetting.CONFIG.APPNAME),
                string.Format("Limit_RSSI={0}",_CardSpec.WLSDCardSetting.WLSDCardMode.Limit_RSSI),
            };
        }
        # endregion
        # region ESP_SDファイルの作成
        /// <summary>
        /// One line of five double-quoted fields in this order: department code, description,
        /// folder, MAC address, card name. Values are inserted as they are.
        /// </summary>
        private string[] _ESP_SDContents() {
            return new string[] {
                string.Format("\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\"",
                _CardSpec.WLSDMonitorSetting.DepartmentCode,
                _CardSpec.WLSDMonitorSetting.DepartmentDescription,
                _CardSpec.WLSDMonitorSetting.DepartmentFolder,
                _CardSpec.WLSDMonitorSetting.MacAddress,
                _CardSpec.WLSDMonitorSetting.CardName)
            };
        }

        #endregion
        # region フィールド、プロパティ定義
        WLSDManagerLib.WLSDCard.WLSDCardSpec _CardSpec;
        # endregion
        /// <summary>
        /// For "E:\SD_WLAN", Parent.FullName is "E:\". Appending "\ESP_SD" gives "E:\\ESP_SD",
        /// which path normalisation resolves to E:\ESP_SD.
        /// </summary>
        private string _GetParentDir(string dir) {
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(dir);
            return dirInfo.Parent.FullName;
        }

    }
}
