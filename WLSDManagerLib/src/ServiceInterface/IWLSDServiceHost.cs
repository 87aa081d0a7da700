using System.Drawing;
using System.ServiceModel;
using WLSDManagerLib.WLSDCard;

namespace WLSDManagerLib.ServiceInterface
{
    /// <summary>
    /// ホストインターフェース
    /// ※アプリケーションまたは別コンポーネントの利用するメソッドを設置する
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IWLSDServiceClient))]
    public interface IWLSDServiceHost
    {
        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="wlsdCardSpec">WLSDカードスペック情報</param>
        [OperationContract(IsOneWay = true)]
        void Regist(WLSDCardSpec wlsdCardSpec);

        /// <summary>
        /// 状態報告
        /// </summary>
        /// <param name="receiveStatus">受信状態</param>
        [OperationContract(IsOneWay = true)]
        void Report(WLSDReceiveStatus receiveStatus);

        /// <summary>
        /// サムネイル画像更新
        /// </summary>
        /// <param name="spec">WLSDカードスペック情報</param>
        /// <param name="thumbnailImage">サムネイル画像</param>
        [OperationContract(IsOneWay = true)]
        void RenewThumbnail(WLSDCardSpec spec, Image thumbnailImage);
    }
}
