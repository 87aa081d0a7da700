/*
 * Builds the file-list request for one directory and turns each body line after the header into an
 * APIFileInfo.
 */
using System.Collections.Generic;

namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// ファイルリストの取得
    /// </summary>
    public class ApiCommand100 : WLSDApiResponse
    {
        /// <summary>
        /// 指定ディレクトリ内のファイル
        /// </summary>
        public List<APIFileInfo> Files { get; private set; }

        public ApiCommand100() : base()
        {
            Files = new List<APIFileInfo>();
        }

        /// <summary>
        /// [Override] リクエストURLを作る（param[0]：ディレクトリ）
        /// </summary>
        public override string MakeRequestUrl(string[] param)
        {
            // The directory is appended as given; calling with no parameters throws
            // IndexOutOfRangeException.
            return "command.cgi?op=100&DIR=" + param[0];
        }

        /// <summary>
        /// [Override] カードから帰ってきた結果の解析
        /// 1行目は「WLANSD_FILELIST」、2行目以降が1ファイル1行
        /// </summary>
        public override bool SetResponse(string httpResponseBody)
        {
            var lines = _SplitLine(httpResponseBody);
            if (lines.Length == 0 || lines[0] != "WLANSD_FILELIST")
            {
                return false;
            }
            for (int i = 1; i < lines.Length; i++)
            {
                // Rows are added even when APIFileInfo marks them invalid, and Files is never
                // cleared, so each instance parses one body.
                Files.Add(new APIFileInfo(lines[i]));
            }
            return true;
        }
    }
}
