/*
 * Exposes the version numbers and descriptive attributes of the assembly that contains this class,
 * read through reflection. The version getters call GetName on the cached Assembly on every read
 * and join its parts into strings of four, three or two fields. Each attribute getter looks up one
 * assembly-level attribute every time it is read. Nothing changes after the static field is set.
 */
using System.Reflection;

namespace WLSDManagerLib.Equipment.Util
{
    /// <summary>
    /// All members are static. They read the assembly in which this class is compiled, not the
    /// application's entry assembly.
    /// </summary>
    public static class CurrentAssembly
    {
        /// <summary>
        /// 現在のアセンブリ
        /// </summary>
        static Assembly asm = Assembly.GetExecutingAssembly();
        /// <summary>
        /// アセンブリのバージョン番号の文字列
        /// </summary>
        public static string VersionStr
        {
            get { return Major.ToString() + "." + Minor.ToString() + "." + Build.ToString() + "." + Revision.ToString(); }
        }
        /// <summary>
        /// アセンブリのバージョン番号の文字列
        /// </summary>
        public static string VersionMiddleStr
        {
            get { return Major.ToString() + "." + Minor.ToString() + "." + Build.ToString(); }
        }
        /// <summary>
        /// Major and minor only, joined by a dot.
        /// </summary>
        public static string VersionShortStr
        {
            get { return Major.ToString() + "." + Minor.ToString(); }
        }
        /// <summary>
        /// アセンブリのメジャーバージョンを表す整数(一番上のバージョン番号)
        /// </summary>
        public static int Major
        {
            // Each read builds a new AssemblyName, so the four parts are fetched separately rather
            // than from one shared object.
            get { return asm.GetName().Version.Major; }
        }
        /// <summary>
        /// アセンブリのマイナーバージョンを表す整数(上から２番目のバージョン番号)
        /// </summary>
        public static int Minor
        {
            get { return asm.GetName().Version.Minor; }
        }
        /// <summary>
        /// アセンブリのビルド番号を表す整数(上から３番目のバージョン番号)
        /// </summary>
        public static int Build
        {
            get { return asm.GetName().Version.Build; }
        }
        /// <summary>
        /// アセンブリのリビジョン番号を表す整数(一番下のバージョン番号)
        /// </summary>
        public static int Revision
        {
            get { return asm.GetName().Version.Revision; }
        }
        /// <summary>
        /// アセンブリのタイトルを取得する
        /// </summary>
        public static string Title
        {
            get {
                // Attribute.GetCustomAttribute returns null when the assembly has no such
                // attribute. The cast then yields null and reading Title throws
                // NullReferenceException. The same holds for every attribute getter below.
                return ((AssemblyTitleAttribute)System.Attribute.GetCustomAttribute(
                    Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute))).Title;
            }
        }
        /// <summary>
        /// アセンブリの説明を取得する
        /// </summary>
        public static string Description
        {
            get {
                return ((AssemblyDescriptionAttribute)System.Attribute.GetCustomAttribute(
                    Assembly.GetExecutingAssembly(), typeof(AssemblyDescriptionAttribute))).Description;
            }
        }
        /// <summary>
        /// アセンブリの構成を取得する。
        /// Releaseコンパイル時とDebugコンパイル時で文字列を変更している
        /// </summary>
        public static string Configuration
        {
            get {
                // The value is whatever string the build placed in AssemblyConfigurationAttribute.
                // This getter does not inspect the build itself.
                return ((AssemblyConfigurationAttribute)System.Attribute.GetCustomAttribute(
                    Assembly.GetExecutingAssembly(), typeof(AssemblyConfigurationAttribute))).Configuration;
            }
        }
        /// <summary>
        /// アセンブリの会社名を取得する
        /// </summary>
        public static string Company
        {
            get {
                return ((AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(
                    Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute))).Company;
            }
        }
        /// <summary>
        /// アセンブリの著作権情報を取得する
        /// </summary>
        public static string Copyright
        {
            get {
                return ((AssemblyCopyrightAttribute)System.Attribute.GetCustomAttribute(
                    Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute))).Copyright;
            }
        }
        /// <summary>
        /// アセンブリのトレードマークを取得する
        /// </summary>
        public static string Trademark
        {
            get
            {
                return ((AssemblyTrademarkAttribute)System.Attribute.GetCustomAttribute(
                    Assembly.GetExecutingAssembly(), typeof(AssemblyTrademarkAttribute))).Trademark;
            }
        }
        /// <summary>
        /// アセンブリのロケールIDを取得する
        /// </summary>
        public static string Culture
        {
            get {
                // Returns the culture name string as stored in the attribute, not a CultureInfo.
                return ((AssemblyCultureAttribute)System.Attribute.GetCustomAttribute(
                    Assembly.GetExecutingAssembly(), typeof(AssemblyCultureAttribute))).Culture;
            }
        }
    }
}
