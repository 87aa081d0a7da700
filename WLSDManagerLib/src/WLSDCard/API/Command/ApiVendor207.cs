/*
 * Requests the card's used and total byte counts and derives the used fraction.
 */
namespace WLSDManagerLib.WLSDCard.API.Command
{
    /// <summary>
    /// カード容量の取得
    /// </summary>
    public class ApiVendor207 : WLSDApiResponse
    {
        /// <summary>
        /// 使用率（0～1）
        /// </summary>
        public float UsedPercent { get; private set; }

        /// <summary>
        /// 全容量（バイト）
        /// </summary>
        public long TotalBytes { get; private set; }

        /// <summary>
        /// [Override] リクエストURLを作る
        /// </summary>
        public override string MakeRequestUrl(string[] param)
        {
            return "vendor.cgi?op=207";
        }

        /// <summary>
        /// [Override] カードから帰ってきた結果の解析
        /// </summary>
        public override bool SetResponse(string responseLine)
        {
            try
            {
                // "<使用バイト数>,<全容量バイト数>"
                var result = responseLine.Split(',');
                long usedBytes = long.Parse(result[0]);
                TotalBytes = long.Parse(result[1]);
                // For example, 500 used of 2000 total gives 0.25; a zero total gives 0 instead of
                // a NaN or infinite ratio.
                UsedPercent = TotalBytes == 0 ? 0 : (float)usedBytes / TotalBytes;

                return true;
            }
            catch
            {
                // A missing or non-numeric field returns false before either property is assigned,
                // so both keep their previous values.
                return false;
            }
        }
    }
}
