/*
 * Reads this assembly's version number and its standard assembly-level attributes through
 * reflection and exposes them as static read-only properties. The version getters each read
 * AssemblyName.Version from the cached asm field, and the three string forms join those numbers
 * with dots. The attribute getters each look up one attribute type on the executing assembly and
 * return its single text value. Nothing is cached between calls, so each read repeats the
 * reflection lookup.
 */
using System;
using System.Reflection;

namespace WLSDEyeSpecialWriter.Common
{
    // <summary>
    // 現在のアセンブリ情報。
    // </summary>
    public static class CurrentAssembly
    {
        // <summary>
        // 現在のアセンブリ情報。
        // </summary>
        private static Assembly asm = Assembly.GetExecutingAssembly();

        // <summary>
        // アプリのバージョン。
        // </summary>
        public static string VersionStr
        {
            get { return Major.ToString() + "." + Minor.ToString() + "." + Build.ToString() + "." + Revision.ToString(); }
        }

        // <summary>
        // アプリのバージョン。
        // </summary>
        public static string VersionMiddleStr
        {
            get { return Major.ToString() + "." + Minor.ToString() + "." + Build.ToString(); }
        }

        // <summary>
        // アプリのバージョン。
        // </summary>
        public static string VersionShortStr
        {
            get { return Major.ToString() + "." + Minor.ToString(); }
        }

        // <summary>
        // メジャーバージョン。
        // </summary>
        public static int Major
        {
            // Each version getter calls GetName() again, which builds a fresh AssemblyName on
            // every read instead of reusing one.
            get { return asm.GetName().Version.Major; }
        }

        // <summary>
        // マイナーバージョン。
        // </summary>
        public static int Minor
        {
            get { return asm.GetName().Version.Minor; }
        }

        // <summary>
        // ビルドバージョン。
        // </summary>
        public static int Build
        {
            get { return asm.GetName().Version.Build; }
        }

        // <summary>
        // リビジョン。
        // </summary>
        public static int Revision
        {
            get { return asm.GetName().Version.Revision; }
        }


        // <summary>
        // エントリーのタイトル。
        // </summary>
        public static string Title
        {
            // Uses Assembly.GetExecutingAssembly() rather than asm; both refer to the assembly
            // this class is compiled into, so the result is the same.
            get
            {
                // アセンブリから AssemblyTitleAttribute を取り出す
                AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));
                // Attribute.GetCustomAttribute returns null when the assembly carries no
                // AssemblyTitleAttribute, and then this line throws NullReferenceException; the
                // getters below follow the same pattern for their own attribute types.
                return titleAttribute.Title;
            }
        }


        // <summary>
        // エントリーの説明。
        // </summary>
        public static string Description
        {
            get
            {
                // アセンブリから AssemblyDescriptionAttribute を取り出す
                AssemblyDescriptionAttribute attribute = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyDescriptionAttribute));
                // An attribute declared with empty text is returned unchanged as an empty string.
                return attribute.Description;
            }
        }
        // <summary>
        // エントリーの構成。
        // </summary>
        public static string Configuration
        {
            get
            {
                // アセンブリから AssemblyConfigurationAttribute を取り出す
                AssemblyConfigurationAttribute attribute = (AssemblyConfigurationAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyConfigurationAttribute));
                return attribute.Configuration;
            }
        }
        // <summary>
        // エントリーの製造会社。
        // </summary>
        public static string Company
        {
            get
            {
                // アセンブリから AssemblyCompanyAttribute を取り出す
                AssemblyCompanyAttribute attribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute));
                return attribute.Company;
            }
        }
        // <summary>
        // エントリーの製品。
        // </summary>
        public static string Product
        {
            get
            {
                // アセンブリから AssemblyProductAttribute を取り出す
                AssemblyProductAttribute attribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute));
                return attribute.Product;
            }
        }
        // <summary>
        // エントリーの著作権。
        // </summary>
        public static string Copyright
        {
            get
            {
                // アセンブリから AssemblyCopyrightAttribute を取り出す
                AssemblyCopyrightAttribute attribute = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
                return attribute.Copyright;
            }
        }
        // <summary>
        // エントリーの商標。
        // </summary>
        public static string Trademark
        {
            get
            {
                // アセンブリから AssemblyTrademarkAttribute を取り出す
                AssemblyTrademarkAttribute attribute = (AssemblyTrademarkAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTrademarkAttribute));
                return attribute.Trademark;
            }
        }
        // <summary>
        // エントリーの文化。
        // </summary>
        public static string Culture
        {
            get
            {
                // アセンブリから AssemblyCultureAttribute を取り出す
                AssemblyCultureAttribute attribute = (AssemblyCultureAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCultureAttribute));
                // Returns the attribute's Culture text exactly as declared, with no conversion to
                // a CultureInfo.
                return attribute.Culture;
            }
        }



    }

}
