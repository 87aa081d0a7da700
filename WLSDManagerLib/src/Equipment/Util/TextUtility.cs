/*
 * Rewrites a string so it can serve as a file or folder name by removing or replacing the
 * characters Windows forbids in names. A null input throws NullReferenceException.
 */
using System;
using System.Security.Cryptography;

namespace WLSDManagerLib.Equipment.Util
{
    public static class TextUtility
    {
        /// <summary>
        /// 与えられた文字列をファイルフォルダで使える文字列に補正して返す
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string NormalizationPathString(string src)
        {
            string ret = src;
            // Example: "a/b:c?" becomes "a_bc.".
            ret = src.Replace("\\", "");
            ret = ret.Replace("/", "_");
            ret = ret.Replace(":", "");
            ret = ret.Replace("*", ".");
            ret = ret.Replace("?", ".");
            ret = ret.Replace("<", "(");
            ret = ret.Replace(">", ")");
            ret = ret.Replace("|", ".");
            ret = ret.Replace("\"", "'");
            return ret; 
        }
    }
}
