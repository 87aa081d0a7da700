/*
 * Drives a wizard page where the user picks or types an SSID and enters a network key, and
 * validates both before they are written into the config of AddCardMain.CardSpec. The SSID
 * drop-down is filled by scanning every wireless interface through NativeWifi. Each BSS entry's
 * center frequency is turned into a channel, the network an interface is connected to is
 * pre-selected, and a final sentinel entry lets the user rescan. The key box shows asterisks while
 * networkKey keeps the real text, so TextChanged rebuilds the key from each edit and uses flags to
 * ignore the events that its own rewrites raise. _CheckSSID and _CheckAppNetworkKey show errors on
 * the page and return false when input is rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NativeWifi;
using WLSDMonitor.Properties;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// SSID_NetworkKey.xaml の相互作用ロジック
    /// </summary>
    public partial class SSID_NetworkKey : Page
    {
        public Dictionary<string, string> ssidsDic { get; set; }
        public Dictionary<string, string> connectingDic { get; set; }
        /// <summary>
        /// One drop-down entry: ssidKey holds the channel number as text (null for the rescan
        /// sentinel), ssidValue the bare network name and ssidDisp the shown label; for example a
        /// network named Home on channel 6 gives key "6" and label "Home(6ch)".
        /// </summary>
        public class SSIDCh
        {
            // Value„Äú chË°®Ë®ò
            public string ssidKey { get; set; }

            // SSID ÂêçÊú¨‰Ωì
            public string ssidValue { get; set; }

            // SSID ÂêçÔºàchË°®Ë®òÂê´„ÇÄÔºâ
            public string ssidDisp { get; set; }
        }

        /// <summary>
        /// Static, so it is shared by every instance of this page; _Init and _SSIDComboBox_Update
        /// replace it with a fresh sorted list ending in the rescan sentinel, or with an empty list
        /// when the refresh fails outside the scan loop.
        /// </summary>
        public static List<SSIDCh> SSIDList { get; set; }
        /// <summary>
        /// ssid
        /// </summary>
        private string ssid = string.Empty;

        /// <summary>
        /// networkkey
        /// </summary>
        private string networkKey = string.Empty;

        /// <summary>
        /// Set just before the handler deletes typed characters from the box, so the TextChanged
        /// raised by that deletion returns at once and clears it.
        /// </summary>
        private bool _RemoveFlg = false;
        /// <summary>
        /// Set before the code itself writes the box's text (revealing, re-masking or inserting
        /// asterisks), so the next TextChanged is skipped instead of being read as user typing.
        /// </summary>
        private bool _InsertFlg = false;

        /// <summary>
        /// True while the key is shown in plain text; edits then copy the box text straight into
        /// networkKey instead of going through the masking path.
        /// </summary>
        private bool _ShowFlg = false;


        /// <summary>
        /// „Ç≥„É≥„Çπ„Éà„É©„ÇØ„Çø
        /// </summary>
        public SSID_NetworkKey()
        {
            // Must run before _Init, which fills SSIDComboBox and so needs the controls built from
            // the XAML.
            InitializeComponent();
            _Init();
            this.DataContext = AddCardMain.CardSpec;
        }

        /// <summary>
        /// ÊâãÂãïÂÖ•Âäõ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManualSSIDCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Manual entry replaces the drop-down; _CheckSSID then reads SSIDTextBox instead of
            // the selected item.
            SSIDTextBox.Visibility = Visibility.Visible;
            SSIDComboBox.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// ÊâãÂãïÂÖ•ÂäõËß£Èô§
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManualSSIDCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SSIDTextBox.Visibility = Visibility.Hidden;
            SSIDComboBox.Visibility = Visibility.Visible;
        }

        private void ShowNetworkKeyCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The flag is set first so the event raised by putting the real key into the box is
            // not merged into networkKey as typing.
            _InsertFlg = true;
            networkKeyTextBox.Text = AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY; 
            _ShowFlg = true;
        }

        private void ShowNetworkKeyCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _InsertFlg = true;
            // Re-masks with one asterisk per character of the stored key, so a 10-character key
            // shows as ten asterisks.
            networkKeyTextBox.Text = new string('*', AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY.Length); 
            _InsertFlg = false;
            _ShowFlg = false;
        }

        private void networkKeyTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The rewrites further down in this handler raise TextChanged again and come back
            // through here; each flag is cleared by the first event that sees it.
            if (_RemoveFlg)
            {
                _RemoveFlg = false;
                return;
            }
            if (_InsertFlg)
            {
                _InsertFlg = false;
                return;
            }
            // While the key is visible the box holds the real text, so the whole text is copied
            // into the key and the config.
            if (_ShowFlg)
            {
                networkKey = networkKeyTextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
                return;
            }
            int index = networkKeyTextBox.CaretIndex;
            string val = string.Empty;
            // Masked path: the box holds only asterisks, so each change is replayed on networkKey.
            // Example: key "abc" shown as "***", the user types d at the end; the box reads "***d"
            // with the caret at 4, so index is 4-1=3, val is "d", the key becomes "abcd" and the
            // box is rewritten to "****" with the caret at 4.
            foreach (TextChange x in e.Changes)
            {
                if (x.RemovedLength > 0)
                {
                    // A removal at least as long as the stored key (such as select-all then
                    // delete) empties it; otherwise the same range is cut from the real key, since
                    // box and key positions line up one to one.
                    if (x.RemovedLength >= networkKey.Length)
                    {
                        networkKey = string.Empty;
                    }
                    else
                    {
                        // The removed range starts at the offset of the change.
                        networkKey = networkKey.Remove(x.Offset, x.RemovedLength);
                    }
                }


                if (x.AddedLength > 0)
                {
                    // The added characters end at the caret, so their start is the caret minus
                    // their count, floored at zero.
                    index = networkKeyTextBox.CaretIndex - x.AddedLength;
                    if (index < 0)
                    {
                        index = 0;
                    }
                    val = networkKeyTextBox.Text.Substring(index, x.AddedLength);
                    networkKey = networkKey.Insert(index, val);
                    // Each of the two rewrites below raises TextChanged; the flag set before each
                    // makes that nested call return early. The typed characters are swapped for
                    // the same number of asterisks and the caret is put back after them.
                    _RemoveFlg = true;
                    networkKeyTextBox.Text = networkKeyTextBox.Text.Remove(index, x.AddedLength);
                    _InsertFlg = true;
                    networkKeyTextBox.Text = networkKeyTextBox.Text.Insert(index, string.Empty.PadRight(x.AddedLength, '*'));
                    networkKeyTextBox.CaretIndex = index + x.AddedLength;


                }
            }
            // The config receives the rebuilt real key after every change has been replayed.
            AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
        }

        /// <summary>
        /// SSID„ÉÅ„Çß„ÉÉ„ÇØ
        /// </summary>
        /// <returns></returns>
        public bool _CheckSSID()
        {
            ErrFlgSSID.Visibility = Visibility.Hidden;
            ErrMessSSID.Text = string.Empty;
            ErrMessSSID.Visibility = Visibility.Hidden;
            string errMsg = string.Empty;

            // The SSID source follows the manual-entry checkbox: the text box when checked,
            // otherwise the selected drop-down entry, with no selection counting as empty.
            if (ManualSSIDCheckBox.IsChecked.Value)
            {
                // ÊâãÂãïÂÖ•Âäõ
                ssid = SSIDTextBox.Text;
            }
            else
            {
                // SSIDsÊ§úÁ¥¢ combobox 
                SSIDCh x = (SSIDCh)SSIDComboBox.SelectedItem;
                if (x == null)
                {
                    ssid = "";
                }
                else
                {
                    ssid = x.ssidValue;
                }
            }
            // ÊâãÂãïÂÖ•Âäõ„Çí‰øÉ„ÅôÂ†¥Âêà
            if (ssid == Properties.Resources.Update)
            {
                // The rescan sentinel is not a real network, so choosing it is rejected as empty
                // below.
                ssid = "";
            }

            if (string.IsNullOrEmpty(ssid))
            {
                errMsg = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                ErrFlgSSID.Visibility = Visibility.Visible;
                ErrMessSSID.Text = errMsg;
                ErrMessSSID.Visibility = Visibility.Visible;
                return false;
            }
            // Only a non-empty SSID reaches the config; on failure the previous APPSSID is left as
            // it was.
            AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPSSID = ssid;
            return true;
        }

        /// <summary>
        /// ÊúâÁ∑öLANË®≠ÂÆö„Éö„Éº„Ç∏„ÅÆ„ÉÅ„Çß„ÉÉ„ÇØ
        /// </summary>
        /// <returns>true:„ÉÅ„Çß„ÉÉ„ÇØÊ≠£Â∏∏ false:„ÉÅ„Çß„ÉÉ„ÇØ„Ç®„É©„Éº</returns>
        public bool _CheckAppNetworkKey()
        {
            ErrFlgAPPNETWORKKEY.Visibility = Visibility.Hidden;
            ErrMessAPPNETWORKKEY.Text = string.Empty;
            ErrMessAPPNETWORKKEY.Visibility = Visibility.Hidden;

            // Checks run in order and stop at the first failure, showing its message: empty, under
            // 8 characters, over 63, any character that is not single-byte in Shift_JIS, then any
            // whitespace. They test networkKey, the real key, not the masked box text.
            if (string.IsNullOrEmpty(networkKey))
            {
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            // ÊúÄÂ∞èÊ°ÅÊï∞„ÇíË∂Ö„Åà„Å¶„ÅÑ„Çã
            if (networkKey.Length < 8)
            {
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 8);
                ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            // ÊúÄÂ§ßÊ°ÅÊï∞„ÇíË∂Ö„Åà„Å¶„ÅÑ„Çã
            if (networkKey.Length > 63)
            {
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 63);
                ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            // ÂçäËßíËã±Êï∞Ë®òÂè∑‰ª•Â§ñ„ÅÆÊñáÂ≠ó„ÅåÂê´„Åæ„Çå„Å¶„ÅÑ„Çã
            if(Encoding.GetEncoding("Shift_JIS").GetByteCount(networkKey) != networkKey.Length){
                // Reached when the Shift_JIS byte count differs from the character count, meaning
                // some character takes two bytes; "password" is 8 bytes for 8 characters and
                // passes, while one full-width letter adds an extra byte and fails.
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            // „Çπ„Éö„Éº„Çπ„ÅåÂê´„Åæ„Çå„Å¶„ÅÑ„Çã
            if (Regex.IsMatch(networkKey, @"[^\S]"))
            {
                // [^\S] matches any whitespace character, so a key such as "my key 123" is refused
                // here.
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            return true;
        }

        /// <summary>
        /// ÂàùÊúüÂÄ§Ë®≠ÂÆö
        /// </summary>
        private void _Init()
        {
            // Order of work: scan, build the sorted list with the sentinel last, bind it,
            // preselect the connected network, then take over any key already in the config.
            try
            {
                SSIDCh connect = new SSIDCh();
                SSIDList = new List<SSIDCh>();

                // Â≠òÂú®„Åô„Çã„Åô„Åπ„Å¶„ÅÆ WiFi „Ç§„É≥„Çø„Éº„Éï„Çß„Éº„Çπ„ÇíÂèñÂæó
                var client = new WlanClient();
                try
                {
                    // connect is overwritten for every interface, so the connected network of the
                    // last interface enumerated is the one preselected.
                    foreach (WlanClient.WlanInterface wlanIface in client.Interfaces)
                    {
                        // SSID„ÉÅ„Çß„ÉÉ„ÇØ
                        wlanIface.Scan();
                        // connecting
                        string ssidName = string.Empty;
                        try
                        {
                            Wlan.Dot11Ssid dot11Ssid = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
                            // Only the first SSIDLength bytes form the name; the BSS entries below
                            // are decoded in full and stripped of trailing NUL bytes, so the two
                            // forms compare equal.
                            ssidName = new string(Encoding.ASCII.GetChars(dot11Ssid.SSID, 0, (int)dot11Ssid.SSIDLength));
                        }
                        catch
                        {
                            // An interface that is not connected has no current connection.
                        }
                        // ch stays 0 when no BSS entry matches; as no list entry has channel 0,
                        // the preselection below then finds nothing.
                        int ch = 0;
                        foreach (var ssid in wlanIface.GetNetworkBssList())
                        {
                            if (ssidName.Equals(Encoding.ASCII.GetString(ssid.dot11Ssid.SSID).TrimEnd('\0')))
                            {
                                ch = getChannel(ssid.chCenterFrequency);
                                break;
                            }
                        }
                        connect = new SSIDCh
                        {
                            ssidKey = ch.ToString(),
                            ssidValue = ssidName,
                            ssidDisp = ssidName + "(" + ch.ToString() + "ch)"
                        };
                        // Every BSS entry with a name and a known frequency is added; several
                        // access points broadcasting one network on the same channel each add
                        // their own entry, since nothing removes duplicates.
                        foreach (var ssid in wlanIface.GetNetworkBssList())
                        {
                            string name = Encoding.ASCII.GetString(ssid.dot11Ssid.SSID);//=> SSID
                            name = name.TrimEnd('\0');
                            uint centFreq = ssid.chCenterFrequency;
                            int chInt = getChannel(centFreq);
                            if (!string.IsNullOrEmpty(name) && chInt != 0)
                            {
                                SSIDList.Add(new SSIDCh
                                {
                                    // ÊÉÖÂ†±ÂêåÊúü„ÅØchË°®Ë®ò
                                    ssidKey = chInt.ToString(),
                                    ssidValue = name,
                                    ssidDisp = name + "(" + chInt.ToString() + "ch)"
                                });
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure during the scan discards partial results, leaving no
                    // preselection and an empty list, which still gets the sentinel below.
                    connect = new SSIDCh
                    {
                        ssidKey = string.Empty,
                        ssidValue = string.Empty,
                        ssidDisp = string.Empty
                    };
                    SSIDList.Clear();
                }

                // Sorting by name happens before the sentinel is appended, so the rescan entry
                // stays last.
                SSIDList = SSIDList.OrderBy(l => l.ssidValue).ToList<SSIDCh>();
                SSIDList.Add(new SSIDCh
                {
                    // ÊÉÖÂ†±ÂêåÊúü„ÅØchË°®Ë®ò
                    ssidKey = null,
                    ssidValue = Properties.Resources.Update,
                    ssidDisp = Properties.Resources.Update
                });


                ListCollectionView collectionView = new ListCollectionView(SSIDList);
                SSIDComboBox.ItemsSource = collectionView;
                // Preselects the first entry whose channel text and name both equal the connected
                // network's; an empty name (no connection) skips this.
                if (!string.IsNullOrEmpty(connect.ssidKey) && !string.IsNullOrEmpty(connect.ssidValue))
                {
                    foreach (SSIDCh Ssid in SSIDComboBox.ItemsSource)
                    {
                        if (connect.ssidKey.Equals(Ssid.ssidKey) && connect.ssidValue.Equals(Ssid.ssidValue))
                        {
                            SSIDComboBox.SelectedItem = Ssid;
                            break;
                        }
                    }
                }

                // A key already stored in the config becomes networkKey, so _CheckAppNetworkKey
                // sees it without retyping; the flag makes the next TextChanged return early
                // instead of replaying that text as typing.
                if(AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY.Length > 0)
                {
                    networkKey = AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                    _InsertFlg = true;
                }
                

            }
            catch (Exception) // ‰æãÂ§ñÁ§∫Ë≠Ø üî∞
            {
                // If anything fails outside the scan loop, SSIDList becomes an empty list; the
                // drop-down keeps whatever was bound to it before the failure.
                SSIDList = new List<SSIDCh>();
            }
        }

        /// <summary>
        /// Maps a BSS center frequency to a channel number through a fixed table, e.g. 2437000
        /// gives 6 and 2484000 gives 14; any frequency not in the table gives 0, which the list
        /// builders use to drop the entry.
        /// </summary>
        private int getChannel(UInt32 centFreq)
        {
            int retVal = 0;
            switch (centFreq)
            {
                case 2412000:
                    retVal = 1;
                    break;
                case 2417000:
                    retVal = 2;
                    break;
                case 2422000:
                    retVal = 3;
                    break;
                case 2427000:
                    retVal = 4;
                    break;
                case 2432000:
                    retVal = 5;
                    break;
                case 2437000:
                    retVal = 6;
                    break;
                case 2442000:
                    retVal = 7;
                    break;
                case 2447000:
                    retVal = 8;
                    break;
                case 2452000:
                    retVal = 9;
                    break;
                case 2457000:
                    retVal = 10;
                    break;
                case 2462000:
                    retVal = 11;
                    break;
                case 2467000:
                    retVal = 12;
                    break;
                case 2472000:
                    retVal = 13;
                    break;
                case 2484000:
                    retVal = 14;
                    break;
                default:
                    retVal = 0;
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Choosing the sentinel triggers a rescan; the rebinding and preselection inside it raise
        /// this event again, but with null or a real network, so it does not loop.
        /// </summary>
        private void SSIDComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SSIDCh x = (SSIDCh)((ComboBox)sender).SelectedItem;
            if(x == null)
            {
                return;
            }

            if(x.ssidValue == Properties.Resources.Update)
            {
                _SSIDComboBox_Update();
            }
        }

        /// <summary>
        /// ÊÉÖÂ†±ÂêåÊúü
        /// </summary>
        private void _SSIDComboBox_Update()
        {
            // Same scan and list building as _Init, without taking over the stored network key;
            // the new list replaces the drop-down's items.
            try
            {
                SSIDCh connect = new SSIDCh();
                SSIDList = new List<SSIDCh>();

                // Â≠òÂú®„Åô„Çã„Åô„Åπ„Å¶„ÅÆ WiFi „Ç§„É≥„Çø„Éº„Éï„Çß„Éº„Çπ„ÇíÂèñÂæó
                var client = new WlanClient();
                try
                {
                    foreach (WlanClient.WlanInterface wlanIface in client.Interfaces)
                    {
                        // SSID„ÉÅ„Çß„ÉÉ„ÇØ
                        wlanIface.Scan();
                        // connecting
                        string ssidName = string.Empty;
                        try
                        {
                            Wlan.Dot11Ssid dot11Ssid = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
                            ssidName = new string(Encoding.ASCII.GetChars(dot11Ssid.SSID, 0, (int)dot11Ssid.SSIDLength));
                        }
                        catch
                        {
                            // An interface that is not connected has no current connection.
                        }
                        int ch = 0;
                        foreach (var ssid in wlanIface.GetNetworkBssList())
                        {
                            if (ssidName.Equals(Encoding.ASCII.GetString(ssid.dot11Ssid.SSID).TrimEnd('\0')))
                            {
                                ch = getChannel(ssid.chCenterFrequency);
                                break;
                            }
                        }
                        connect = new SSIDCh
                        {
                            ssidKey = ch.ToString(),
                            ssidValue = ssidName,
                            ssidDisp = ssidName + "(" + ch.ToString() + "ch)"
                        };
                        foreach (var ssid in wlanIface.GetNetworkBssList())
                        {
                            string name = Encoding.ASCII.GetString(ssid.dot11Ssid.SSID);//=> SSID
                            name = name.TrimEnd('\0');
                            uint centFreq = ssid.chCenterFrequency;
                            int chInt = getChannel(centFreq);
                            if (!string.IsNullOrEmpty(name) && chInt != 0)
                            {
                                SSIDList.Add(new SSIDCh
                                {
                                    // ÊÉÖÂ†±ÂêåÊúü„ÅØchË°®Ë®ò
                                    ssidKey = chInt.ToString(),
                                    ssidValue = name,
                                    ssidDisp = name + "(" + chInt.ToString() + "ch)"
                                });
                            }
                        }
                    }
                }
                catch
                {
                    connect = new SSIDCh
                    {
                        ssidKey = string.Empty,
                        ssidValue = string.Empty,
                        ssidDisp = string.Empty
                    };
                    SSIDList.Clear();
                }

                SSIDList = SSIDList.OrderBy(l => l.ssidValue).ToList<SSIDCh>();
                SSIDList.Add(new SSIDCh
                {
                    // ÊÉÖÂ†±ÂêåÊúü„ÅØchË°®Ë®ò
                    ssidKey = null,
                    ssidValue = Properties.Resources.Update,
                    ssidDisp = Properties.Resources.Update
                });

                ListCollectionView collectionView = new ListCollectionView(SSIDList);
                SSIDComboBox.ItemsSource = collectionView;
                if (!string.IsNullOrEmpty(connect.ssidKey) && !string.IsNullOrEmpty(connect.ssidValue))
                {
                    foreach (SSIDCh Ssid in SSIDComboBox.ItemsSource)
                    {
                        if (connect.ssidKey.Equals(Ssid.ssidKey) && connect.ssidValue.Equals(Ssid.ssidValue))
                        {
                            SSIDComboBox.SelectedItem = Ssid;
                            break;
                        }
                    }
                }

            }
            catch (Exception) // ‰æãÂ§ñÁ§∫Ë≠Ø üî∞
            {
                SSIDList = new List<SSIDCh>();
            }
        }


    }
}
