using System.IO;
using WLSDManagerLib.WLSDCard;

namespace WLSD.Tests
{
    /// <summary>
    /// One temporary document folder for the whole test run: the settings classes fix their
    /// file paths from WLSDDefine.CurrentDocFolder the first time they are used.
    /// </summary>
    internal static class TestDoc
    {
        public static readonly string Folder = _Create();

        private static string _Create()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wlsd-tests-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "CardSpecFolder"));
            WLSDDefine.ResetDocFolder(folder);
            return folder;
        }

        public static WLSDCardSpec NewSpec(string mac)
        {
            var spec = new WLSDCardSpec();
            spec.WLSDMonitorSetting.MacAddress = mac;
            spec.WLSDCardSetting.CONFIG.APPINFO = "0123456789ABCDEF";
            spec.WLSDCardSetting.CONFIG.APPNETWORKKEY = "secret-key-1";
            return spec;
        }
    }
}
