/*
 * Exposes the version numbers and descriptive attributes of the assembly that contains this class
 * as static read-only properties. The version properties read the cached Assembly field and join
 * Major, Minor, Build and Revision into dotted strings. The attribute properties each call
 * GetExecutingAssembly again and cast the attribute they look up. Every getter recomputes its
 * value on each access; only the Assembly itself is kept.
 */
using System;
using System.Reflection;

namespace WLSDWriter.Common {
    /// <summary>
    /// カレントアセンブリの情報を管理するクラス。
    /// </summary>
    public static class CurrentAssembly {
        #region フィールド

        /// <summary>
        /// Captured once, when the class is first used. It is the assembly holding this class,
        /// which is not necessarily the entry executable.
        /// </summary>
        private static Assembly asm = Assembly.GetExecutingAssembly();

        #endregion


        #region プロパティ
        /// <summary>アセンブリのバージョンの文字列表現を返す</summary>
        public static string VersionStr {
            get {
                return Major.ToString()+"." + Minor.ToString() + "." + Build.ToString() + "." + Revision.ToString();
            }
        }
        /// <summary>アセンブリのバージョンの文字列表現(主.副.修正)を返す</summary>
        public static string VersionMiddleStr {
            get {
                return Major.ToString() + "." + Minor.ToString() + "."+Build.ToString();
            }
        }
        /// <summary>アセンブリのバージョンの文字列表現(主.副)を返す</summary>
        public static string VersionShortStr {
            get {
                return Major.ToString() + "." + Minor.ToString();
            }
        }
        /// <summary>アセンブリバージョンのメジャーを返す</summary>
        public static int Major {
            get {
                return asm.GetName().Version.Major;
            }
        }
        /// <summary>アセンブリバージョンのマイナーを返す</summary>
        public static int Minor {
            get {
                return asm.GetName().Version.Minor;
            }
        }
        /// <summary>アセンブリバージョンのビルドを返す</summary>
        public static int Build {
            get {
                return asm.GetName().Version.Build;
            }
        }
        /// <summary>アセンブリバージョンのリビジョンを返す</summary>
        public static int Revision {
            get {
                return asm.GetName().Version.Revision;
            }
        }
        /// <summary>アセンブリのタイトル情報を返す</summary>
        public static string Title {
            get {
                // GetCustomAttribute returns null when the attribute is not declared on the
                // assembly, and reading Title would then throw NullReferenceException. The same
                // precondition applies to every attribute getter below.
                return ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(
                            Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute)))
                            .Title;
            }
        }
        /// <summary>アセンブリの説明情報を返す</summary>
        public static string Description {
            get {
                return ((AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(
                            Assembly.GetExecutingAssembly(), typeof(AssemblyDescriptionAttribute)))
                            .Description;
            }
        }
        /// <summary>アセンブリの構成情報を返す</summary>
        public static string Configuration {
            get {
                return ((AssemblyConfigurationAttribute)Attribute.GetCustomAttribute(
                            Assembly.GetExecutingAssembly(), typeof(AssemblyConfigurationAttribute)))
                            .Configuration;
            }
        }
        /// <summary>アセンブリの会社情報を返す</summary>
        public static string Company {
            get {
                return ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(
                            Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute)))
                            .Company;
            }
        }
        /// <summary>アセンブリのプロダクト情報を返す</summary>
        public static string Product {
            get {
                return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(
                            Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute)))
                            .Product;
            }
        }
        /// <summary>アセンブリの著作権情報を返す</summary>
        public static string Copyright {
            get {
                return ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(
                            Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute)))
                            .Copyright;
            }
        }

        /// <summary>アセンブリの商標情報を返す</summary>
        public static string Trademark {
            get {
                return ((AssemblyTrademarkAttribute)Attribute.GetCustomAttribute(
                            Assembly.GetExecutingAssembly(), typeof(AssemblyTrademarkAttribute)))
                            .Trademark;
            }
        }

        /// <summary>アセンブリのカルチャ情報を返す</summary>
        public static string Culture {
            get {
                return ((AssemblyCultureAttribute)Attribute.GetCustomAttribute(
                            Assembly.GetExecutingAssembly(), typeof(AssemblyCultureAttribute)))
                            .Culture;
            }
        }
        #endregion
    }
}
