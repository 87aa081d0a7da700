/*
 * Turns a WLSDCardSpec into the text files written to the card: CONFIG, NETKEY.INI, SSID.INI and
 * USCONFIG.TXT in the given folder, plus a hidden ESP_SD in that folder's parent. Each
 * _...Contents method builds a fixed-size array of lines from the spec's current values. _Write
 * writes those lines one per line in Shift_JIS, replacing any existing file. Save calls _Write for
 * the files in a fixed order.
 */
using System;
using System.IO;
using System.Text;
using WLSDManagerLib.WLSDCard;

namespace WLSDWriter.Text {
    public class Configuration {
        /// <summary>
        /// Values are read only when Save builds the contents, not in the constructor.
        /// </summary>
        WLSDCardSpec _CardSpec;

        public Configuration(WLSDCardSpec cardSpec) {
            _CardSpec = cardSpec;
        }

        /// <summary>
        /// CONFIGファイルの生成・書き込みを行う
        /// </summary>
        public void Save(string dir) {
            _Write(dir + "\\CONFIG", _CONFIGContents(), false);
            _Write(dir + "\\NETKEY.INI", _NETKEYContents(), false);
            _Write(dir + "\\SSID.INI", _SSIDContents(), false);
            _Write(dir + "\\USCONFIG.TXT", _USCONFIGContents(), false);
            // ESP_SD goes one level up from dir. For dir E:\SD_WLAN that is E:\, and this is the
            // only file written hidden.
            _Write(_GetParentDir(dir) + "\\ESP_SD", _ESP_SDContents(), isHidden: true);
        }

        /// <summary>
        /// CONFIGファイルを生成して書き込みを行う
        /// </summary>
        /// <param name="path">ファイルのパス</param>
        /// <param name="lines">CONFIGの内容</param>
        private void _Write(string path, string[] lines, bool isHidden = false) {
            // Any failure is passed on to the caller, so Save stops at the first file that could
            // not be written.
            try {
                // 隠し属性が付いていると書き込めない
                if (File.Exists(path)) {
                    var attr = File.GetAttributes(path);
                    if ((attr & FileAttributes.Hidden) == FileAttributes.Hidden) {
                        File.SetAttributes(path, attr & ~FileAttributes.Hidden);
                    }
                }

                // Append is false, so an existing file is truncated. WriteLine ends every line,
                // including the last, with a line break.
                var sw = new StreamWriter(path, false, Encoding.GetEncoding("shift_jis"));

                // データを行単位に書き込む
                foreach (var line in lines) {
                    sw.WriteLine(line);
                }

                sw.Close();

                // Hidden is set only after Close. On a later run, the check above clears it again
                // before the file is reopened.
                if (isHidden) {
                    var attr = File.GetAttributes(path);

                    File.SetAttributes(path, attr | FileAttributes.Hidden);
                }
            } catch (Exception) { throw; }
        }

        /// <summary>
        /// CONFIGの設定値見出し文を組み立てる
        /// </summary>
        private string[] _CONFIGContents() {
            // The 30 slots hold [WLANSD] network values, a blank line, [Vendor] values and a
            // trailing empty line. The indexes are fixed, so adding a key means resizing the
            // array.
            var contents = new string[30];

            contents[0] = "[WLANSD]";
            contents[1] = string.Empty;
            contents[2] = string.Format("DHCP_Enabled={0}", _CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled);
            contents[3] = string.Format("IP_Address={0}", _CardSpec.WLSDCardSetting.CONFIG.IP_AddressStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.IP_AddressStr);
            contents[4] = string.Format("Subnet_Mask={0}", _CardSpec.WLSDCardSetting.CONFIG.Subnet_MaskStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Subnet_MaskStr);
            contents[5] = string.Format("Default_Gateway={0}", _CardSpec.WLSDCardSetting.CONFIG.Default_GatewayStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Default_GatewayStr);
            contents[6] = string.Format("Preferred_DNS_Server={0}", _CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_ServerStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_ServerStr);
            contents[7] = string.Format("Alternate_DNS_Server={0}", _CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_ServerStr.Equals("0.0.0.0") ? "" : _CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_ServerStr);
            contents[8] = string.Empty;
            contents[9] = "[Vendor]";
            contents[10] = string.Empty;
            contents[11] = string.Format("APPCH={0}", _CardSpec.WLSDCardSetting.CONFIG.APPCH);
            contents[12] = string.Format("APPINFO={0}", _CardSpec.WLSDCardSetting.CONFIG.APPINFO);
            contents[13] = string.Format("APPMODE={0}", _CardSpec.WLSDCardSetting.CONFIG.APPMODE);
            contents[14] = string.Format("APPNAME={0}", _CardSpec.WLSDCardSetting.CONFIG.APPNAME);
            contents[15] = string.Format("APPNETWORKKEY={0}", _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY);
            contents[16] = string.Format("APPSSID={0}", _CardSpec.WLSDCardSetting.CONFIG.APPSSID);
            contents[17] = string.Format("COMMANDCGI={0}", _CardSpec.WLSDCardSetting.CONFIG.COMMANDCGI);
            contents[18] = string.Format("DELCGI={0}", _CardSpec.WLSDCardSetting.CONFIG.DELCGI);
            contents[19] = string.Format("DNSMODE={0}", _CardSpec.WLSDCardSetting.CONFIG.DNSMODE);
            contents[20] = string.Format("EAPCERT={0}", _CardSpec.WLSDCardSetting.CONFIG.EAPCERT);
            contents[21] = string.Format("EAPPASSWORD={0}", _CardSpec.WLSDCardSetting.CONFIG.EAPPASSWORD);
            contents[22] = string.Format("EAPTYPE={0}", _CardSpec.WLSDCardSetting.CONFIG.EAPTYPE);
            contents[23] = string.Format("EAPUSER={0}", _CardSpec.WLSDCardSetting.CONFIG.EAPUSER);
            contents[24] = string.Format("IFMODE={0}", _CardSpec.WLSDCardSetting.CONFIG.IFMODE);
            contents[25] = string.Format("LOCK={0}", _CardSpec.WLSDCardSetting.CONFIG.LOCK);
            contents[26] = string.Format("NOISE_CANCEL={0}", _CardSpec.WLSDCardSetting.CONFIG.NOISE_CANCEL);
            contents[27] = string.Format("UPLOAD={0}", _CardSpec.WLSDCardSetting.CONFIG.UPLOAD);
            contents[28] = string.Format("COMMAND={0}", _CardSpec.WLSDCardSetting.CONFIG.COMMAND);
            contents[29] = string.Empty;

            return contents;
        }

        /// <summary>
        /// NETKEYの設定値見出し文を組み立てる
        /// </summary>
        private string[] _NETKEYContents() {
            var contents = new string[2];

            // The key is followed by six commas, giving seven comma-separated fields with the last
            // six empty, and then a blank line.
            contents[0] = string.Format("{0},,,,,,", _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY);
            contents[1] = string.Empty;

            return contents;
        }

        /// <summary>
        /// SSIDの設定値見出し文を組み立てる
        /// </summary>
        private string[] _SSIDContents() {
            var contents = new string[2];

            // The SSID is followed by a single comma, and then a blank line.
            contents[0] = string.Format("{0},", _CardSpec.WLSDCardSetting.CONFIG.APPSSID);
            contents[1] = string.Empty;

            return contents;
        }

        /// <summary>
        /// USCONFIGの設定値見出し文を組み立てる
        /// </summary>
        private string[] _USCONFIGContents() {
            var contents = new string[4];

            // The first line is the mode string as it is. SSID and key share the second line, each
            // followed by a comma, for example SSID=abc,xyz,.
            contents[0] = _CardSpec.WLSDCardSetting.WLSDCardMode.Mode;
            contents[1] = string.Format("SSID={0},{1},", _CardSpec.WLSDCardSetting.CONFIG.APPSSID, _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY);
            contents[2] = string.Format("APPNAME={0}", _CardSpec.WLSDCardSetting.CONFIG.APPNAME);
            contents[3] = string.Format("Limit_RSSI={0}", _CardSpec.WLSDCardSetting.WLSDCardMode.Limit_RSSI);

            return contents;
        }

        /// <summary>
        /// ESP_SDの設定値見出し文を組み立てる
        /// </summary>
        private string[] _ESP_SDContents() {
            var contents = new string[1];

            // All five values are wrapped in double quotes and separated by commas on a single
            // line.
            contents[0] = string.Format("\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\"",
                    _CardSpec.WLSDMonitorSetting.DepartmentCode,
                    _CardSpec.WLSDMonitorSetting.DepartmentDescription,
                    _CardSpec.WLSDMonitorSetting.DepartmentFolder,
                    _CardSpec.WLSDMonitorSetting.MacAddress,
                    _CardSpec.WLSDMonitorSetting.CardName
                );

            return contents;
        }

        /// <summary>
        /// 親ディレクトリ取得
        /// </summary>
        private string _GetParentDir(string dir) {
            // For a path with no parent, such as a drive root, Parent is null and reading FullName
            // throws NullReferenceException.
            DirectoryInfo dirInfo = new DirectoryInfo(dir);
            DirectoryInfo parentDirInfo = dirInfo.Parent;
            return parentDirInfo.FullName;
        }
    }
}
