/*
 * Defines the named-pipe WCF contract the receiving process uses to report to the monitor, and the
 * pipe address both sides must share. Every operation returns a string reply task. APIDispatcher
 * treats the reply of CertificateErrorMessage as a yes/no answer and only waits on
 * CertificateUnhandledErrorMessage.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace WLSDProcessLib.IPC
{
    /// <summary>
    /// 受信プロセス（WLSDReceiver）からモニター（WLSDMonitor）への通知インターフェース
    /// </summary>
    [ServiceContract]
    public interface IProcess
    {
        [OperationContract]
        Task<string> ExecuteAsync(string sec);

        [OperationContract]
        Task<string> ProgressToMonitor(int progress, string Thumbnail, string ext);

        /// <summary>
        /// Keys come from RECEIVING_INFO_KEY, and each value travels as object.
        /// </summary>
        [OperationContract]
        Task<string> StatusToMonitor(Dictionary<Service.RECEIVING_INFO_KEY, object> receivingInfo);

        [OperationContract]
        Task<string> ExitReceiver();

        [OperationContract]
        Task<string> ProcessExitDispMessage();

        /// <summary>
        /// APIDispatcher lets the TLS handshake go on only when this replies exactly "OK".
        /// </summary>
        [OperationContract]
        Task<string> CertificateErrorMessage(string cardDescription, CertErrorType errorType);

        [OperationContract]
        Task<string> CertificateUnhandledErrorMessage();
    }

    /// <summary>
    /// サーバー証明書エラーの種類
    /// </summary>
    public enum CertErrorType
    {
        /// <summary>
        /// Unknown is left when no name mismatch, expiry or untrusted root was found; APIDispatcher
        /// then calls CertificateUnhandledErrorMessage instead.
        /// </summary>
        Unknown,
        UntrustedRoot,
        Expired,
        CNMismatch,
    }

    /// <summary>
    /// 名前付きパイプのアドレス定義
    /// </summary>
    public static class Service
    {
        /// <summary>
        /// 受信状態の通知項目
        /// </summary>
        public enum RECEIVING_INFO_KEY
        {
            CAMERATYPE,
            MACADDRESS,
            IPADDRESS,
            USEDPERCENT,
            TOTALSIZE,
            CREATEDATETIME,
            WIFI_MODE,
            WIFI_SSID,
            WIFI_MACADDR,
            WIFI_RSSI,
        }

        public static string GetBaseAddress()
        {
            return "net.pipe://localhost/WLSDMonitor";
        }

        public static string GetEndpoint()
        {
            return "Process";
        }

        public static string GetAddress()
        {
            // Joins base and endpoint with a slash; host and client must both use this so they
            // meet on the same pipe.
            return GetBaseAddress() + "/" + GetEndpoint();
        }
    }
}
