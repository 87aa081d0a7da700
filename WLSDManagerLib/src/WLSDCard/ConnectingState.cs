using System.Collections.Generic;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// このクラスはWLSドカードリストのカード毎に設定のサービスを提供する。
    /// </summary>
    public static class ConnectingState
    {
        /// <summary>
        /// カード情報に接続状態オンを保存
        /// </summary>
        /// <param name="macAddress">MACアドレス</param>
        public static void ConnectingStateOn(string macAddress)
        {
            _SwitchConnectingState(macAddress, true);
        }

        /// <summary>
        /// カード情報に接続状態オフを保存
        /// </summary>
        /// <param name="macAddress">MACアドレス</param>
        public static void ConnectingStateOff(string macAddress)
        {
            _SwitchConnectingState(macAddress, false);
        }

        /// <summary>
        /// 接続状態がオンになっているカードをリストで返す
        /// </summary>
        /// <returns>接続中のカードリスト</returns>
        public static List<Card> ConnectingCardList()
        {
            // Xmlを読み込む
            WLSDCardSettings settings = WLSDCardSettings.Load();

            // カードリストから接続中がOnのものだけ返す
            return settings.CardList.FindAll(c => c.IsConnecting == true);
        }

        /// <summary>
        /// 接続状態フラグを変更
        /// </summary>
        /// <param name="macAddress">MACアドレス</param>
        /// <param name="isConnecting">接続中か否か</param>
        private static void _SwitchConnectingState(string macAddress, bool isConnecting)
        {
            // Xmlを読み込む
            WLSDCardSettings settings = WLSDCardSettings.Load();

            // カードリストから該当カードを取得
            int listi = settings.CardList.FindIndex(c => c.MacAddress == macAddress);

            if (listi < 0)
            {
                return;
            }

            // 接続中属性を付ける
            settings.CardList[listi].IsConnecting = isConnecting;   
            settings.Save();
        }

        public static bool IsConnecting(string macAddress)
        {
            // Xmlを読み込む
            WLSDCardSettings settings = WLSDCardSettings.Load();

            // カードリストから該当カードを取得
            int listi = settings.CardList.FindIndex(c => c.MacAddress == macAddress);

            // A card no longer in CardList is not connecting; settings that fail to load still throw.
            return listi >= 0 && settings.CardList[listi].IsConnecting;
        }
    }
}
