using System.ServiceModel;
using WLSDManagerLib.WLSDCard;

namespace WLSDManagerLib.ServiceInterface
{
	/// <summary>
	/// Callback contract: the host calls these on the connected worker; both are one-way, so the
	/// host neither waits nor gets errors back.
	/// </summary>
	public interface IWLSDServiceClient
	{
		/// <summary>
		/// 操作コマンドを送信する
		/// </summary>
		/// <param name="commandText">WLSDコマンド</param>
		[OperationContract(IsOneWay = true)]
		void Operation(string commandText);

		/// <summary>
		/// 設定を再読込
		/// </summary>
		/// <param name="spec">WLSDカード情報</param>
		[OperationContract(IsOneWay = true)]
		void RenewSettings(WLSDCardSpec spec);
	}
}
