/*
 * Sends one GET request to the card's HTTP API and parses the body with a command type T, which
 * both builds the URL and reads the response. Request creates a fresh T for the URL and retries
 * only when no HTTP response arrives at all. HTTP error statuses become
 * ExceptionWLSDApiRequestFailed. For https it checks the server certificate through the monitor
 * over IProcess, and the request waits until the monitor answers.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using WLSDManagerLib.WLSDCard.API.Command;
using WLSDProcessLib.IPC;

namespace WLSDManagerLib.WLSDCard.API
{
    /// <summary>
    /// カードAPIのリクエストに失敗した（HTTPエラー、または応答なし）
    /// </summary>
    public class ExceptionWLSDApiRequestFailed : Exception
    {
        /// <summary>
        /// HTTPステータス（応答がない場合は0）
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }

        public ExceptionWLSDApiRequestFailed(HttpStatusCode statusCode, string message, Exception innerException)
            : base(message, innerException)
        {
            StatusCode = statusCode;
        }
    }

    /// <summary>
    /// カードAPIにGETリクエストを送り、レスポンスをTで解析する
    /// </summary>
    public class APIDispatcher<T> : IDisposable where T : WLSDApiResponse, new()
    {
        private readonly WLSDConnection _Connection;
        private readonly IProcess _Monitor;
        private readonly WLSDCardSpec _CardSpec;

        /// <summary>
        /// 解析済みレスポンス（200以外はnull）
        /// </summary>
        public T Response { get; private set; }

        public APIDispatcher(WLSDConnection connection, IProcess monitor, WLSDCardSpec cardSpec)
        {
            _Connection = connection;
            _Monitor = monitor;
            _CardSpec = cardSpec;
        }

        /// <summary>
        /// リクエストを送信する（応答がなければリトライ回数まで再送）
        /// </summary>
        public HttpStatusCode Request(params string[] param)
        {
            string url = string.Format("{0}://{1}/{2}", _Connection.Protocol, _Connection.Host, new T().MakeRequestUrl(param));
            // Attempts run for trial 0 through MaxRetry, so MaxRetry 2 allows three sends before
            // giving up.
            for (int trial = 0; ; trial++)
            {
                try
                {
                    var webRequest = (HttpWebRequest)WebRequest.Create(url);
                    webRequest.Timeout = _Connection.Timeout;
                    if (_Connection.Protocol == "https")
                    {
                        // Set on this request only, so the monitor prompt applies just to this
                        // card's https calls.
                        webRequest.ServerCertificateValidationCallback = _ValidateCertificate;
                    }
                    using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
                    using (var reader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        string body = reader.ReadToEnd();
                        // Response is assigned only on 200, and becomes null when SetResponse
                        // rejects the body.
                        if (webResponse.StatusCode == HttpStatusCode.OK)
                        {
                            T response = new T();
                            Response = response.SetResponse(body) ? response : null;
                        }
                        return webResponse.StatusCode;
                    }
                }
                catch (WebException e) when (e.Response is HttpWebResponse errorResponse)
                {
                    // GetResponse throws WebException for HTTP error statuses; when a response is
                    // attached, the failure is final and is not retried.
                    throw new ExceptionWLSDApiRequestFailed(errorResponse.StatusCode,
                        string.Format("{0} の応答がエラーでした（{1}）", url, (int)errorResponse.StatusCode), e);
                }
                catch (WebException e)
                {
                    // Timeouts and connection failures carry no response, so they loop to another
                    // attempt until the limit and are then reported with status 0.
                    if (trial >= _Connection.MaxRetry)
                    {
                        throw new ExceptionWLSDApiRequestFailed(0, string.Format("{0} に応答がありません", url), e);
                    }
                }
            }
        }

        /// <summary>
        /// https: 証明書エラーは続行するかをモニターに問い合わせる
        /// </summary>
        private bool _ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }
            // With no monitor there is no one to ask, so any certificate error rejects the
            // connection.
            if (_Monitor == null)
            {
                return false;
            }
            // A name mismatch takes precedence. Otherwise the chain statuses decide, and
            // NotTimeValid overrides UntrustedRoot in either order, because UntrustedRoot is taken
            // only while the type is still Unknown.
            CertErrorType type = CertErrorType.Unknown;
            if ((errors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            {
                type = CertErrorType.CNMismatch;
            }
            else if (chain != null)
            {
                foreach (X509ChainStatus status in chain.ChainStatus)
                {
                    if (status.Status == X509ChainStatusFlags.NotTimeValid)
                    {
                        type = CertErrorType.Expired;
                    }
                    else if (status.Status == X509ChainStatusFlags.UntrustedRoot && type == CertErrorType.Unknown)
                    {
                        type = CertErrorType.UntrustedRoot;
                    }
                }
            }
            if (type == CertErrorType.Unknown)
            {
                // Errors outside the three known kinds are reported and always rejected; the wait
                // holds the handshake until the monitor call completes.
                _Monitor.CertificateUnhandledErrorMessage().Wait();
                return false;
            }
            // Blocks the handshake until the monitor replies; only "OK" lets the connection go on.
            return _Monitor.CertificateErrorMessage(_CardSpec.WLSDMonitorSetting.CardDescription, type).Result == "OK";
        }

        public void Dispose()
        {
        }
    }
}
