/*
 * Wraps a single WebClient to fetch a URL's bytes asynchronously and relays WebClient's progress
 * and completion callbacks as this class's own events. DownloadToTextStream starts the transfer
 * and returns at once. The result arrives later through OnDownloadDataComplete or
 * OnDownloadDataError, with OnDownloadProgress in between. Because the same WebClient serves every
 * call, a new download can start only after the previous one has finished.
 */
using System;
using System.Net;
using System.Text;

namespace WLSDManagerLib.Equipment.Web
{
    /// <summary>
    /// HTTPリクエストするクラス
    /// </summary>
    public class HttpDownload
    {
        #region --- Event

        /// <summary>
        /// Delegate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="stream"></param>
        /// <param name="isCancel"></param>
        public delegate void EventDownloadDataComplete(object sender, byte[] stream, bool isCancel);

        /// <summary>
        /// Delegate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="innerErrMessage"></param>
        public delegate void EventDownloadDataError(object sender, string innerErrMessage);

        /// <summary>
        /// Delegate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="BytesReceived"></param>
        /// <param name="TotalBytesToReceive"></param>
        /// <param name="ProgressPercentage"></param>
        public delegate void EventDownloadProgress(object sender, long BytesReceived, long TotalBytesToReceive, int ProgressPercentage);

        /// <summary>
        /// プログレスの発生イベント
        /// </summary>
        public event EventDownloadProgress OnDownloadProgress = null;

        /// <summary>
        /// HTTPリクエストのレスポンスが完了したときのイベントを購読するイベント
        /// </summary>
        public event EventDownloadDataComplete OnDownloadDataComplete = null;

        /// <summary>
        /// HTTPリクエストの処理でエラー発生した場合のイベントを購読するイベント
        /// </summary>
        public event EventDownloadDataError OnDownloadDataError = null;
        #endregion

        #region -Member

        /// <summary>
        /// HTTPリクエストを送るオブジェクト
        /// </summary>
        private WebClient _Web = new WebClient();

        /// <summary>
        /// HTTPリクエストクラスのプロパティ : HTTPレスポンスのヘッダー部分の文字列(string型)を返します
        /// </summary>
        public string ResponseHeader
        {
            get
            {
                try
                {
                    // ResponseHeaders is null until a response has arrived, so an early read hits
                    // the catch and returns an empty string.
                    return _Web.ResponseHeaders.ToString();
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HttpDownload()
        {
            // If the system proxy cannot be read, the error is ignored and the WebClient keeps its
            // default proxy.
            try
            {
                // プロキシ設定の初期
                _Web.Proxy = WebRequest.GetSystemWebProxy();
            }
            catch
            {
            }
        }

        /// <summary>
        /// [Method] HTTPリクエストする
        /// </summary>
        public void DownloadToTextStream(string url, Encoding enc, bool isRaiseException)
        {
            try
            {
                // Removing before adding keeps exactly one subscription per handler across
                // repeated calls. Removing a handler that was never added does nothing, and new
                // delegates for the same method compare equal.
                _Web.DownloadDataCompleted -= new DownloadDataCompletedEventHandler(web_DownloadDataCompleted);
                _Web.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(web_DownloadProgressChanged);
                _Web.DownloadDataCompleted += new DownloadDataCompletedEventHandler(web_DownloadDataCompleted);
                _Web.DownloadProgressChanged += new DownloadProgressChangedEventHandler(web_DownloadProgressChanged);
                _Web.Encoding = enc;
                // A malformed URL (UriFormatException) lands in the catch. So does a call made
                // while the previous download is still running, which throws NotSupportedException
                // from WebClient.
                _Web.DownloadDataAsync(new Uri(url));
            }
            catch (Exception err)
            {
                // With isRaiseException false, the error is dropped and none of this class's
                // events fire for that call.
                if (isRaiseException)
                    throw err;
            }
        }

        /// <summary>
        /// [Method] HTTPレスポンスのヘッダー部分の文字列を返す
        /// </summary>
        public string TraceResponse()
        {
            try
            {
                return _Web.ResponseHeaders.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        #region -EventHandler
        private void web_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // Exceptions thrown by progress subscribers are swallowed here.
                if (OnDownloadProgress != null)
                    OnDownloadProgress(this, e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage);
            }
            catch
            {
            }
        }

        private void web_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            // Exactly one of the two events fires per completed transfer. The data event fires
            // when WebClient reports no error; otherwise the error event fires with only the
            // error's message.
            if (e.Error == null)
            {
                if (OnDownloadDataComplete != null)
                    OnDownloadDataComplete(this, e.Result, e.Cancelled);
            }
            else
            {
                if (OnDownloadDataError != null)
                    OnDownloadDataError(this, e.Error.Message);
            }
        }
        #endregion
    }
}
