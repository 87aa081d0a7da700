/*
 * Stores and reads the per-card toggle button state in that card's WLSDCardInfo.xml, loading and
 * saving the whole record on each call.
 */
namespace WLSDManagerLib.WLSDCard
{
    public static class ToggleButtonStatus
    {
        public static void SaveStatus(string macAddress,bool isOn)
        {
            // Save failures are swallowed. FetchStatus has no such guard and lets Load's errors
            // reach the caller.
            try
            {
                string path = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\" + "WLSDCardInfo.xml";
                WLSDCardInfo buttonStatus = WLSDCardInfo.Load(path);
                buttonStatus.IsToggleButtonOn = isOn;
                buttonStatus.Save(path);
            }
            catch
            {
            }
        }

        public static bool FetchStatus(string macAddress)
        {
            // カード情報のXmlを読み込む
            string path = WLSDDefine.CurrentDocFolder + "\\" + macAddress + "\\" + "WLSDCardInfo.xml";
            WLSDCardInfo buttonStatus = WLSDCardInfo.Load(path);
            return buttonStatus.IsToggleButtonOn;
        }
    }
}
