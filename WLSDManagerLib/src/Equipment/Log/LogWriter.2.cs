/*
 * Writes timestamped log lines to files whose names carry a day, month or year stamp. Init stores
 * the shared static settings that every later call reads. Write, WriteErr, WriteDebug, Trace and
 * the empty-line methods each filter by Level before passing text to _Output. _Output builds the
 * file path, creates the directory if needed, appends the text, and echoes it to the debug output
 * and optionally to a message box. The writing paths swallow all exceptions, so logging never
 * throws to callers. DeleteOld removes files whose name stamp is more than 30 days old.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace WLSDManagerLib.Equipment.Log
{
	/// <summary>
	/// ログ書き込みクラス
	/// </summary>
	public static class LogWriter
	{
		#region プロパティー

		/// <summary>出力対象</summary>
		public static OutputTerm Term { get; private set; }

		/// <summary>出力ログ名</summary>
		public static string LogFileName { get; private set; }

		/// <summary>出力先フォルダパス</summary>
		public static string LogFileDirectory { get; private set; }

		/// <summary>出力ファイル拡張子</summary>
		public static string LogFileExtension { get; private set; }

		/// <summary>出力レベル</summary>
		public static OutputLevel Level;

		/// <summary>出力内容を表示するか</summary>
		public static bool IsDisplayContent = false;

		#endregion

		#region 定数

		public const string LOGTYPE_INF = "INF";

		public const string LOGTYPE_ERR = "ERR";

		public const string LOGTYPE_DGB = "DBG";

		public const string DEFAULT_EXTENSION = "log";

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		static LogWriter()
		{
			// These defaults apply until Init succeeds: Release level, daily files and the "log"
			// extension, while LogFileName and LogFileDirectory stay null.
			IsDisplayContent = false;
			Level = OutputLevel.Release;
			Term = OutputTerm.Daily;
			LogFileExtension = DEFAULT_EXTENSION;
		}

		#endregion

		#region 初期化

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="fileName">出力ファイル名（年足し月足し日足し自動付加）</param>
		/// <param name="directoryPath">出力ディレクトリ</param>
		/// <param name="logFileExtension">logファイル拡張子</param>
		/// <param name="term">出力対象</param>
		/// <param name="level">出力レベル</param>
		/// <returns>初期化成否</returns>
		public static bool Init(string fileName, string directoryPath, string logFileExtension, OutputTerm term, OutputLevel level)
		{
			// A blank directory rejects the call before any field is set, so earlier settings
			// remain. A blank extension falls back to DEFAULT_EXTENSION, while a blank fileName is
			// accepted.
			if (directoryPath.Trim() == string.Empty)
				return false;
			LogFileName = fileName;
			LogFileDirectory = directoryPath;
			Term = term;
			Level = level;
			if (logFileExtension.Trim() == string.Empty)
				LogFileExtension = DEFAULT_EXTENSION;
			else
				LogFileExtension = logFileExtension;
			return true;
		}

		#endregion

		#region 出力メソッド

		/// <summary>
		/// 情報出力
		/// </summary>
		/// <param name="content">ログ内容</param>
		public static void Write(string content)
		{
			_WriteLog(content, LineOutputType.Information);
		}

		/// <summary>
		/// エラー出力
		/// </summary>
		/// <param name="content">ログ内容</param>
		public static void WriteErr(string content)
		{
			_WriteLog(content, LineOutputType.Error);
		}

		/// <summary>
		/// デバッグ用出力
		/// </summary>
		/// <param name="content">ログ内容</param>
		public static void WriteDebug(string content)
		{
			_WriteLog(content, LineOutputType.Debug);
		}

		/// <summary>
		/// トレース情報出力
		/// </summary>
		/// <param name="content">ログ内容</param>
		public static void Trace(string content)
		{
			_Trace(content);
		}

		/// <summary>
		/// 空行を出力
		/// </summary>
		public static void EmptyLine()
		{
			_WriteEmptyLine(LineOutputType.Information);
		}

		/// <summary>
		/// デバッグ用空行出力
		/// </summary>
		public static void EmptyLineDebug()
		{
			_WriteEmptyLine(LineOutputType.Debug);
		}

		#endregion

		#region 出力ログメンテナンス

		/// <summary>
		/// ログ削除
		/// </summary>
		/// <param name="term">対象範囲</param>
		public static void DeleteOld(string term)
		{
			DateTime dtm = DateTime.Today;
			DateTime dtmOld;

			// 該当ディレクトリが存在しない場合
			if (!Directory.Exists(LogFileDirectory))
				return;

			// The cut-off is 30 days before today, and the term argument plays no part. Only
			// top-level files with the current extension are examined.
			dtmOld = DateTime.Today.AddDays(-30);
			string[] files = Directory.GetFiles(LogFileDirectory, string.Format("*.{0}", LogFileExtension), SearchOption.TopDirectoryOnly);
			foreach (var file in files)
			{
				string name = Path.GetFileNameWithoutExtension(file);
				// An ordinal prefix match strips LogFileName, so what remains is the period stamp
				// that _Output appended.
				if (!string.IsNullOrEmpty(LogFileName) && name.StartsWith(LogFileName, StringComparison.Ordinal))
					name = name.Substring(LogFileName.Length);
				// The date is read from the first eight characters after the LogFileName prefix;
				// a missing year, month or day is filled
				// from dtm.
				string dateStr = string.Format("{0}{1}{2}",
					name.Length >= 4 ? name.Substring(0, 4) : dtm.ToString("yyyy"),
					name.Length >= 6 ? name.Substring(4, 2) : dtm.ToString("MM"),
					name.Length >= 8 ? name.Substring(6, 2) : dtm.ToString("dd"));
				// Files whose rebuilt stamp fails to parse are left in place; a file is deleted
				// only when its date is strictly earlier than the cut-off.
				if (DateTime.TryParseExact(dateStr, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dtm))
				{
					if (dtm < dtmOld)
						File.Delete(file);
				}
			}
		}

		#endregion

		#region ファイル出力

		/// <summary>
		/// ログ書き込み(ファイル)
		/// </summary>
		/// <param name="content">出力内容</param>
		/// <param name="outputType">出力行タイプ</param>
		private static void _WriteLog(string content, LineOutputType outputType)
		{
			// None suppresses everything, Release drops Debug lines but keeps Information and
			// Error, and Debug passes everything.
			try
			{
				// 出力レベルが「出力しない」の場合
				if (Level == OutputLevel.None)
					return;
				// 出力レベルが「リリース」の場合
				if (Level == OutputLevel.Release && outputType == LineOutputType.Debug)
					return;

				// For example, WriteErr("disk full") produces the bracketed millisecond timestamp,
				// a space, then "[ERR]:disk full" and a newline. The type tag already carries its
				// own brackets.
				string msg = string.Format("[{0}] {1}:{2}\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), _GetLineOutputTypeName(outputType), content);

				_Output(msg);
			}
			catch
			{ }          
		}

		/// <summary>
		/// トレース情報出力
		/// </summary>
		/// <param name="content">出力内容</param>
		private static void _Trace(string content)
		{
			// Trace blocks are written only at the Debug level, framed by start and end marker
			// lines and followed by a blank line.
			try
			{
				// 出力レベルがデバッグでない場合
				if (Level != OutputLevel.Debug)
					return;
				string msg = string.Format("\n-------- Trace ({0})--------\n" + "{1}" + "\n-------- Trace End -----------------------------\n\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), content);
				_Output(msg);
			}
			catch
			{ }
		}



		/// <summary>
		/// ログ空行出力
		/// </summary>
		/// <param name="outputType">出力行タイプ</param>
		private static void _WriteEmptyLine(LineOutputType outputType)
		{
			// The same level filter as _WriteLog applies, so EmptyLineDebug writes nothing at the
			// Release level.
			try
			{
				// 出力レベルが「出力しない」の場合
				if (Level == OutputLevel.None)
					return;
				// 出力レベルが「リリース」の場合
				if (Level == OutputLevel.Release && outputType == LineOutputType.Debug)
					return;
				// 空行
				_Output("\n");
			}
			catch
			{ }     
		}

		/// <summary>
		/// ログ出力（内部メソッド）
		/// </summary>
		/// <param name="content"></param>
		private static void _Output(string content)
		{
			string fileName = string.Empty;
			string filePath = string.Empty;

			try
			{
				// 出力ファイル名の作成
				switch (Term)
				{
					// With no period, the file name is LogFileName alone with no extension. If
					// LogFileName is empty, the name is empty and nothing is written.
					case OutputTerm.None:
						fileName = LogFileName;
						break;
					// Stamps come from local time, so a daily log rolls over at midnight. For
					// example, name "app" and extension "log" give "app", eight date digits, then
					// ".log".
					case OutputTerm.Daily:
						fileName = string.Format("{0}{1}.{2}", LogFileName, DateTime.Now.ToString("yyyyMMdd"), LogFileExtension);
						break;
					case OutputTerm.Monthly:
						fileName = string.Format("{0}{1}.{2}", LogFileName, DateTime.Now.ToString("yyyyMM"), LogFileExtension);
						break;
					case OutputTerm.Yearly:
						fileName = string.Format("{0}{1}.{2}", LogFileName, DateTime.Now.ToString("yyyy"), LogFileExtension);
						break;
				}

				// 出力ファイル名がなかった場合、出力しない
				if (fileName == string.Empty)
					return;

				filePath = Path.Combine(LogFileDirectory, fileName);

				// 出力ディレクトリが存在しない場合
				if (!Directory.Exists(LogFileDirectory))
					Directory.CreateDirectory(LogFileDirectory);

				// 文字列出力
				if (File.Exists(filePath))
					File.AppendAllText(filePath, content);
				else
					File.WriteAllText(filePath, content);

				// The debug echo and the message box run only after the file write succeeded; a
				// failed write skips both.
				System.Diagnostics.Debug.Print(content);
				_Display(content);
			}
			catch
			{ }
		}

		/// <summary>
		/// 出力された内容を、メッセージボックス表示。（デバッグ用）
		/// Flagにより表示の制御
		/// </summary>
		/// <param name="content"></param>
		private static void _Display(string content)
		{
			// Blank content, such as the newline written by EmptyLine, never opens a box.
			// MessageBox.Show blocks the calling thread until the box is dismissed.
			if (content.Trim() == string.Empty)
				return;
			if (!IsDisplayContent)
				return;
			MessageBox.Show(content, "LogWriter", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// 行タイプから、文字列を取得する
		/// </summary>
		/// <param name="outputType">行タイプ</param>
		/// <returns>行タイプ文字</returns>
		private static string _GetLineOutputTypeName(LineOutputType outputType)
		{
			// None and any unlisted line type are tagged "[---]".
			string ret = "[---]";

			switch (outputType)
			{
				case LineOutputType.Information:
					ret = "[INF]";
					break;
				case LineOutputType.Error:
					ret = "[ERR]";
					break;
				case LineOutputType.Debug:
					ret = "[DBG]";
					break;
				default:
					break;
			}

			return ret;
		}

		#endregion

		#region 列挙型

		/// <summary>
		/// ログ出力対象列挙
		/// </summary>
		public enum OutputTerm
		{
			/// <summary>期間付加なし</summary>
			None,

			/// <summary>日足し（yyyyMMdd）</summary>
			Daily,

			/// <summary>月足し（yyyyMM）</summary>
			Monthly,

			/// <summary>年足し（yyyy）</summary>
			Yearly,
		}

		/// <summary>
		/// 出力レベル列挙
		/// </summary>
		public enum OutputLevel
		{
			/// <summary>出力しません</summary>
			None,

			/// <summary>
			/// Writes Information and Error lines and empty lines, but drops Debug lines and
			/// traces.
			/// </summary>
			Release,

			/// <summary>
			/// Writes every line type, including Trace blocks.
			/// </summary>
			Debug,
		}

		/// <summary>
		/// 出力行タイプ列挙
		/// </summary>
		public enum LineOutputType
		{
			/// <summary>なし</summary>
			None,

			/// <summary>情報</summary>
			Information,

			/// <summary>エラー</summary>
			Error,

			/// <summary>デバッグ用</summary>
			Debug,
		}

		#endregion
	}
}
