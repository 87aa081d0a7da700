using System.ServiceModel;
using WLSDManagerLib.WLSDCard;
using System.Drawing;

namespace WLSDManagerLib.ServiceInterface
{
	/// <summary>
	/// 操作系プロセスサービスインタフェース定義
	/// </summary>
	[ServiceContract(CallbackContract=typeof(IWLSDServiceClient))]
	public interface IWLSDServiceHost
	{
		/// <summary>
		/// 登録
		/// </summary>
		[OperationContract(IsOneWay=true)]
		void Regist(WLSDCardSpec wlsdCardSpec);

		/// <summary>
		/// 受信状態を報告
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Report(WLSDReceiveStatus receiveStatus);

		/// <summary>
		/// 画像を更新
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void RenewThumbnail(WLSDCardSpec spec, Image thumbnailImage);
	}
}
