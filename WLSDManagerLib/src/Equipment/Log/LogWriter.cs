/*
 * Writes timestamped text lines to a log file and filters them by Level. The file name is built
 * from a prefix, the current date at the granularity of Term, and an extension. Configuration is
 * static: the static constructor sets Daily and the default extension, and Init sets the rest, so
 * writes made before Init have no directory and are dropped by the catch. Every public write
 * method passes a level filter and then calls _Output, which picks the file, creates the
 * directory, writes, and can show the text in a message box. Each step swallows exceptions, and
 * DeleteOld prunes files by the date embedded in their names.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;

namespace WLSDManagerLib.Equipment.Log
{
    public static class LogWriter
    {
        public enum OutputTerm
        {
            None,       // 出力しない。
            Daily,      // 日別出力ログ（Log201405223.log）
            Monthly,    // 月別出力ログ（Log201405.log）
            Yearly,     // 年別出力ログ（Log2014.log）
        }

        public enum OutputLevel
        {
            None,       // 出力しない。
            Release,    // リリース時ログ
            Debug,      // デバッグログ
        }

        public enum LineOutputType
        {
            None        = 0,
            Information = 1,
            Error       = 2,
            Debug       = 3
        }

        public const string LOGTYPE_INF = "INF";
        public const string LOGTYPE_ERR = "ERR";
        public const string LOGTYPE_DGB = "DBG";

        public const string DEFAULT_EXTENSION = "log"; 

        /// <summary>
        /// When true, each written non-blank entry is also shown in a modal MessageBox, which
        /// blocks the writing thread until it is dismissed.
        /// </summary>
        public static bool      IsDisplayContent        = false;        // ログ書き込み時、該当文字をMessageBoxで表示するか否か。
        /// <summary>
        /// Release admits Information and Error lines; Debug also admits Debug lines and Trace
        /// blocks; None suppresses everything.
        /// </summary>
        public static OutputLevel Level              = OutputLevel.Release;          // 出力レベル。
        public static OutputTerm Term { get; private set; }             // 出力期間。
        public static string    LogFileName     { get; private set; }   // ログファイル名。
        public static string    LogFileDirectory { get; private set; }  // ログディレクトリー。
        public static string LogFileExtension { get; private set; }

        /// <summary>
        /// Init can override both values; Level keeps its field initializer, Release, until then.
        /// </summary>
        static LogWriter()
        {
            Term         = OutputTerm.Daily;
            LogFileExtension = DEFAULT_EXTENSION;
        }

        /// <summary>
        /// Returns false and leaves every setting unchanged when directoryPath is blank or
        /// whitespace. Otherwise it stores all settings, and a blank extension falls back to
        /// DEFAULT_EXTENSION so dated file names don't end in a bare dot.
        /// </summary>
        public static bool Init(string fileName, string directoryPath, string logFileExtension, OutputTerm term, OutputLevel level)
        {
            if (directoryPath.Trim() == string.Empty)
            {
                return false;
            }
            LogFileName      = fileName;
            LogFileDirectory = directoryPath;
            Term             = term;
            Level            = level;

            if ( logFileExtension.Trim() == string.Empty )
            {
                LogFileExtension = DEFAULT_EXTENSION;
            }
            else
            { 
                LogFileExtension = logFileExtension;
            }

            return true;
        }

        public static void Write(string content)
        {
            _WriteLog(content, LineOutputType.Information);
        }

        public static void WriteErr(string content)
        {
            _WriteLog(content, LineOutputType.Error);
        }

        public static void WriteDebug(string content)
        {
            _WriteLog(content, LineOutputType.Debug);
        }

        /// <summary>
        /// Unlike Write, this is emitted only when Level is Debug, and it is written as a framed
        /// multi-line block.
        /// </summary>
        public static void Trace(string content)
        {
            _Trace(content);
        }

        public static void EmptyLine()
        {
            _WriteEmptyLine(LineOutputType.Information);
        }

        public static void EmptyLineDebug()
        {
            _WriteEmptyLine(LineOutputType.Debug);
        }

        /// <summary>
        /// Deletes top-level files carrying the current extension whose name, after the file name
        /// prefix, begins with a date earlier than today minus 30 days.
        /// </summary>
        public static void DeleteOld(string term)
        {
            // 現在の年月日。
            DateTime presentDate = System.DateTime.Today;
            // 削除対象となる日
            DateTime deleteToDate = System.DateTime.Today.AddDays(-30);

            // This check also covers a directory that Init never set, because Directory.Exists
            // returns false for null.
            if (Directory.Exists(LogFileDirectory) == false)
            {
                return;
            }

            // メッセージログファイルを取得する。
            foreach (string filePath in Directory.GetFiles(LogFileDirectory, string.Format("*.{0}", LogFileExtension), System.IO.SearchOption.TopDirectoryOnly))
            {
                // ファイル名。
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                // The prefix is stripped case-insensitively so the remaining text starts with the
                // date digits. With no prefix set, the whole name is parsed.
                if (!string.IsNullOrEmpty(LogFileName) && fileName.StartsWith(LogFileName, StringComparison.OrdinalIgnoreCase))
                {
                    fileName = fileName.Substring(LogFileName.Length);
                }

                // Missing date parts are taken from today, which lets monthly and yearly names
                // parse. A monthly name leaves six characters, so the day is today's; a yearly
                // name leaves four, so month and day are today's; a daily name supplies all eight
                // digits.
                string year  = fileName.Length >= 4 ? fileName.Substring(0 ,4) : presentDate.ToString("yyyy");
                string month = fileName.Length >= 6 ? fileName.Substring(4, 2) : presentDate.ToString("MM");
                string day   = fileName.Length >= 8 ? fileName.Substring(6, 2) : presentDate.ToString("dd");

                string dateStr = string.Format("{0}{1}{2}", year, month, day);

                // 指定名称の日付変換。
                DateTime fileDate;
                // Names whose text after the prefix is not a valid yyyyMMdd date are skipped and
                // kept. Characters after the first eight are ignored.
                if (DateTime.TryParseExact(dateStr, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out fileDate))
                {
                    // The comparison is strictly earlier: a file dated 31 days ago is deleted, and
                    // one dated exactly 30 days ago is kept.
                    if (fileDate < deleteToDate)
                    {
                        File.Delete(filePath);                
                    }
                }
            }
        }
        
        private static void _WriteLog(string content, LineOutputType outputType)
        {
            try
            {
                // None drops every line; Release drops only Debug lines, so Information and Error
                // lines still pass.
                if ( Level == OutputLevel.None )
                {
                    return;
                }
                if ( Level == OutputLevel.Release && outputType == LineOutputType.Debug )
                {
                    return;
                }
                // Produces a line such as [yyyy-MM-dd HH:mm:ss.fff] [INF]:text followed by a
                // newline; the type tag brings its own brackets.
                _Output(string.Format("[{0}] {1}:{2}\n", (DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")), _GetLineOutputTypeName(outputType), content));
            }
            catch
            {
                   //エラー処理なし
            }
        }

        private static void _Trace(string content)
        {
            try
            {
                if (Level != OutputLevel.Debug )
                {
                    return;
                }
                _Output(string.Format("\n-------- Trace ({0})--------\n{1}\n-------- Trace End -----------------------------\n\n", (DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")), content));
            }
            catch
            {
                //エラー処理なし
            }
        }


        /// <summary>
        /// Applies the same Level filter as _WriteLog, so an empty line appears only where a line
        /// of its kind would.
        /// </summary>
        private static void _WriteEmptyLine(LineOutputType outputType)
        {
            try
            {
                if ( Level == OutputLevel.None )
                {
                    return;
                }
                if (Level == OutputLevel.Release && outputType == LineOutputType.Debug)
                {
                    return;
                }
                _Output("\n");
            }
            catch
            {
                   //エラー処理なし
            }
        }

        private static void _Output(string content)
        {
            string logFileName = string.Empty;
            string logFilePath = string.Empty;
            try
            {
                // Term None uses LogFileName verbatim, adding no date and no extension. The other
                // terms build prefix + date + "." + extension; for example, prefix Log, Monthly
                // and extension log give LogyyyyMM.log, so one file collects a whole month.
                switch ( Term )
                {
                    case OutputTerm.None   : logFileName = LogFileName;                                                    break;
                    case OutputTerm.Daily  : logFileName = string.Format("{0}{1}.{2}", LogFileName, DateTime.Now.ToString("yyyyMMdd"), LogFileExtension); break;
                    case OutputTerm.Monthly: logFileName = string.Format("{0}{1}.{2}", LogFileName, DateTime.Now.ToString("yyyyMM"), LogFileExtension);   break;
                    case OutputTerm.Yearly : logFileName = string.Format("{0}{1}.{2}", LogFileName, DateTime.Now.ToString("yyyy"), LogFileExtension);     break;
                }
                // When Term is None and LogFileName is empty, nothing is written.
                if ( logFileName == string.Empty )
                {
                    return;
                }
                logFilePath = Path.Combine( LogFileDirectory, logFileName );
                // The directory is created on demand, so only the path given to Init needs to be
                // valid.
                if ( Directory.Exists(LogFileDirectory) == false )
                {
                    Directory.CreateDirectory(LogFileDirectory);
                }
                // An existing file is appended to, and a new file is created holding the first
                // content. Neither call adds a newline, so the content must carry its own.
                if ( File.Exists(logFilePath) == true )
                {
                    File.AppendAllText(logFilePath, content);
                }
                else
                {
                    File.WriteAllText(logFilePath, content);
                }

                // The message box is shown only after the write succeeded, because any failure
                // jumps to the catch first.
                _Display(content);
            }
            catch
            {
                   //エラー処理なし
            }
        }

        private static void _Display(string content)
        {
            // Blank content, such as the newline written by EmptyLine, never opens a message box.
            if ( content.Trim() == string.Empty )
            {
                return;
            }
            if ( IsDisplayContent == false )
            {
                return;
            }
            MessageBox.Show(content, "LogWriter", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Any value outside the three named types, including None, gets the placeholder [---].
        /// </summary>
        private static string _GetLineOutputTypeName(LineOutputType outputType)
        {
            string lineHeader = "[---]";
            switch (outputType)
            { 
                case LineOutputType.Information: lineHeader = "[INF]"; break;
                case LineOutputType.Error      : lineHeader = "[ERR]"; break;
                case LineOutputType.Debug      : lineHeader = "[DBG]"; break;
            }
            return lineHeader;
        }
    }
}
