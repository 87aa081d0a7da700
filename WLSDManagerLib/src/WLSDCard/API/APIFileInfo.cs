/*
 * Parses one comma-separated row of the card's file list into directory, name, size, attribute
 * bits and a timestamp. Any parse failure sets IsValid to false instead of throwing, so callers
 * filter rows by IsValid.
 */
using System;

namespace WLSDManagerLib.WLSDCard.API
{
    /// <summary>
    /// ファイルリスト（command.cgi?op=100）の1行
    /// 「ディレクトリ,ファイル名,サイズ,属性,日付,時刻」
    /// </summary>
    public class APIFileInfo
    {
        /// <summary>
        /// 属性（ビット：1読取専用 2隠し 4システム 8ボリューム 16ディレクトリ 32アーカイブ）
        /// </summary>
        public class FileAttributes
        {
            public int Value { get; private set; }
            public bool IsVolume { get { return (Value & 8) != 0; } }
            public bool IsDirectory { get { return (Value & 16) != 0; } }

            public FileAttributes(int value)
            {
                Value = value;
            }
        }

        public string ResponsRowText { get; private set; }
        public bool IsValid { get; private set; }
        public string Directory { get; private set; }
        public string FileNm { get; private set; }
        public long Size { get; private set; }
        public FileAttributes Attributes { get; private set; }
        public DateTime CreateDttm { get; private set; }

        /// <summary>
        /// カード上のパス（ディレクトリ/ファイル名）
        /// </summary>
        public string FullPath
        {
            // Trailing slashes on Directory are trimmed so the join never doubles them, e.g.
            // "/DCIM/" and "A.JPG" give "/DCIM/A.JPG".
            get { return Directory.TrimEnd('/') + "/" + FileNm; }
        }

        public string SavePath { get; set; }
        public bool IsMatchFormat { get; set; }
        public bool IsImported { get; set; }
        public bool IsTarget { get; set; }

        public APIFileInfo(string responseRowText)
        {
            ResponsRowText = responseRowText;
            Directory = FileNm = SavePath = string.Empty;
            Attributes = new FileAttributes(0);
            try
            {
                string[] items = responseRowText.Split(',');
                // ファイル名にカンマが含まれる場合は、前後の項目から切り出す
                int last = items.Length - 1;
                Directory = items[0];
                // The name is everything between the first item and the last four. For example,
                // "/DCIM,a,b.JPG,100,32,0,0" has 7 items, so items 1 and 2 rejoin as "a,b.JPG".
                // Fewer than six items leaves the row invalid, either through an empty name or an
                // exception.
                FileNm = string.Join(",", items, 1, items.Length - 5);
                Size = long.Parse(items[last - 3]);
                Attributes = new FileAttributes(int.Parse(items[last - 2]));
                int date = int.Parse(items[last - 1]);
                int time = int.Parse(items[last]);
                // Uses the packed FAT layout: the year offset from 1980 is in bits 9 and up, the
                // month in bits 5-8 and the day in bits 0-4. Seconds are stored halved, so a low
                // time field of 7 gives 14 seconds. A zero date gives month 0, which DateTime
                // rejects, so the row becomes invalid.
                CreateDttm = new DateTime(1980 + (date >> 9), (date >> 5) & 0x0F, date & 0x1F,
                                          time >> 11, (time >> 5) & 0x3F, (time & 0x1F) * 2);
                IsValid = FileNm != string.Empty;
            }
            catch (Exception)
            {
                IsValid = false;
            }
        }
    }
}
