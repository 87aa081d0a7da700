/*
 * Picks a file path that does not collide with an existing file. If the path is free it is
 * returned unchanged. Otherwise a number in parentheses is added to the base name, one above the
 * highest such number found among same-folder files that start with the base name and end with the
 * extension.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace WLSDManagerLib.Equipment.Util
{
    /// <summary>
    /// ファイル関連ユーティリティクラス
    /// </summary>
    internal static class FileUtility
    {
        /// <summary>
        /// 指定したファイルパスの拡張子を除いた部分に数値付加して同じフォルダ内で同名が無いか確かめてから結果のファイルパスを返す
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>正しいファイルパス</returns>
        public static string NumberingDupFileName(string filePath)
        {
            string f = filePath;
            string dir = Path.GetDirectoryName(filePath);
            string file = Path.GetFileName(filePath);
            string fn = Path.GetFileNameWithoutExtension(f);
            string ext = Path.GetExtension(f);
            string index = string.Empty;

            if (!File.Exists(f))
                return f;

            // A bare file name has no directory part, so the current directory "." is scanned.
            // Path.Combine with the empty dir then yields just the new name.
            index = _GetFileIndex(string.IsNullOrEmpty(dir) ? "." : dir, file);
            if (index != string.Empty)
            {
                fn = fn + string.Format("({0})", index);
                f = Path.Combine(dir, fn + ext);
            }

            return f;
        }

        /// <summary>
        /// 引数からファイル名を取って、数値付加したファイル名の文字配を作成する。
        /// </summary>
        /// <param name="dirPath">ディレクトリパス</param>
        /// <param name="fileName">ファイル名</param>
        /// <returns></returns>
        private static string _GetFileIndex(string dirPath, string fileName)
        {
            var ext = Path.GetExtension(fileName);
            string fn = Path.GetFileNameWithoutExtension(fileName);
            string search = string.Format("{0}*{1}", fn, ext);

            // Numbering starts at 2. With only "report.txt" present the result is "report(2).txt".
            // With "report(2).txt" and "report(5).txt" also present it becomes "report(6).txt".
            int index = 2;
            string ret = string.Empty;

            string[] fi = Directory.GetFiles(dirPath, search, SearchOption.TopDirectoryOnly);

            foreach (var v in fi)
            {
                string sample = Path.GetFileNameWithoutExtension(v);
                // The first parenthesised number anywhere in a matched name counts. A number too
                // large for int makes int.Parse throw OverflowException to the caller.
                Regex r = new Regex("[(][0-9]+[)]", RegexOptions.IgnoreCase);//(10)
                Match m = r.Match(sample);
                if (m.Success)
                {
                    int p = int.Parse(m.Value.Replace("(", "").Replace(")", ""));

                    if (p >= index)
                    {
                        index = p + 1;
                    }
                }
                // This is set for every matched file, even one without a number, so any match
                // yields at least "2". An empty result means no file matched.
                ret = index.ToString();
            }
            return ret;
        }
    }
}
