using System.ServiceModel;
using WLSDManagerLib.WLSDCard;

namespace WLSDManagerLib.ServiceInterface
{
    /// <summary>
    /// WLSDカードマネージャーデーモンからのコールバックインターフェース
    /// ※WLSDカードマネージャーデーモンから利用するメソッドを設置する
    /// </summary>
    public interface IWLSDServiceClient
    {
        /// <summary>
        /// 操作
        /// </summary>
        /// <param name="commandText">命令文書</param>
        [OperationContract(IsOneWay = true)]
        void Operation(string commandText);

        /// <summary>
        /// 設定更新
        /// </summary>
        /// <param name="spec">WLSDカードスペック情報</param>
        [OperationContract(IsOneWay = true)]
        void RenewSettings(WLSDCardSpec spec);
    }
}
