/*
 * Exposes the running assembly's version numbers and assembly-level attributes as static strings.
 * The version parts are read from the assembly name on every access, and the three version strings
 * join them with dots at different lengths. Each attribute property looks up its attribute on the
 * executing assembly every time it is read. App uses Product as the name of its single-instance
 * mutex.
 */
using System;
using System.Reflection;

namespace WLSDMonitor.Common
{
    /// <summary>
    /// 現在のアセンブリの情報を取得するクラス
    /// </summary>
    public static class CurrentAssembly
    {
        /// <summary>
        /// 現在のアセンブリ
        /// </summary>
        private static Assembly asm = Assembly.GetExecutingAssembly();

        /// <summary>
        /// バージョン文字列(左から x.x.x.x)
        /// </summary>
        public static string VersionStr
        {
            get
            {
                return Major.ToString() + "." +
                    Minor.ToString() + "." +
                    Build.ToString() + "." +
                    Revision.ToString();
            }
        }

        /// <summary>
        /// バージョン文字列(左から x.x.x)
        /// </summary>
        public static string VersionMiddleStr
        {
            get
            {
                return Major.ToString() + "." +
                    Minor.ToString() + "." +
                    Build.ToString();
            }
        }

        /// <summary>
        /// バージョン文字列(左から x.x)
        /// </summary>
        public static string VersionShortStr
        {
            get
            {
                return Major.ToString() + "." + Minor.ToString();
            }
        }

        /// <summary>
        /// Majorバージョン
        /// </summary>
        public static int Major { get { return asm.GetName().Version.Major; } }
        /// <summary>
        /// Minorバージョン
        /// </summary>
        public static int Minor { get { return asm.GetName().Version.Minor; } }
        /// <summary>
        /// Buildバージョン
        /// </summary>
        public static int Build { get { return asm.GetName().Version.Build; } }
        /// <summary>
        /// Revisionバージョン
        /// </summary>
        public static int Revision { get { return asm.GetName().Version.Revision; } }

        /// <summary>
        /// アセンブリのタイトル
        /// </summary>
        public static string Title
        {
            get
            {
                var attribute = typeof(AssemblyTitleAttribute);
                // GetCustomAttribute returns null when the assembly has no title attribute, and
                // reading Title from null then throws NullReferenceException. The same holds for
                // every attribute property below.
                var x = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), attribute);
                return x.Title;
            }
        }

        /// <summary>
        /// アセンブリの簡単な説明
        /// </summary>
        public static string Description
        {
            get
            {
                var attribute = typeof(AssemblyDescriptionAttribute);
                var x = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), attribute);
                return x.Description;
            }
        }

        /// <summary>
        /// アセンブリコンフィグ情報プロパティ
        /// </summary>
        public static string Configuration
        {
            get
            {
                var attribute = typeof(AssemblyConfigurationAttribute);
                var x = (AssemblyConfigurationAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), attribute);
                return x.Configuration;
            }
        }

        /// <summary>
        /// アセンブリ会社情報プロパティ
        /// </summary>
        public static string Company
        {
            get
            {
                var attribute = typeof(AssemblyCompanyAttribute);
                var x = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), attribute);
                return x.Company;
            }
        }

        /// <summary>
        /// アセンブリ製品情報プロパティ
        /// </summary>
        public static string Product
        {
            get
            {
                var attribute = typeof(AssemblyProductAttribute);
                var x = (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), attribute);
                // Its value names the mutex that App uses to detect a second instance, so changing
                // the product attribute changes which processes count as duplicates.
                return x.Product;
            }
        }

        /// <summary>
        /// アセンブリ著作権情報プロパティ
        /// </summary>
        public static string Copyright
        {
            get
            {
                var attribute = typeof(AssemblyCopyrightAttribute);
                var x = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), attribute);
                return x.Copyright;
            }
        }

        /// <summary>
        /// アセンブリ商標情報プロパティ
        /// </summary>
        public static string Trademark
        {
            get
            {
                var attribute = typeof(AssemblyTrademarkAttribute);
                var x = (AssemblyTrademarkAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), attribute);
                return x.Trademark;
            }
        }

        /// <summary>
        /// アセンブリカルチャ
        /// </summary>
        public static string Culture
        {
            get
            {
                var attribute = typeof(AssemblyCultureAttribute);
                var x = (AssemblyCultureAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), attribute);
                return x.Culture;
            }
        }
    }
}
