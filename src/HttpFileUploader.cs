/*
 * Sends one file to a URL with an HTTP PUT and reports the result through a callback that takes a
 * status code and a duration. All the work happens in the constructor. The body is written
 * synchronously, and then the response is awaited asynchronously, so onFinished may run on another
 * thread. Server certificate checking is turned on by HttpsValidator around the synchronous part
 * and turned off again in the finally block.
 */
using System;
using System.IO;
using System.Net;
using QuabeRex.Utils;

/// <summary>
/// 文件上传工具
/// </summary>
public class HttpFileUploader
{
    private HttpWebRequest _request;

    public HttpWebRequest request { get { return _request; } }

    /// <summary>
    /// 通过PUT方式上传
    /// </summary>
    /// <param name="filePath">文件路径</param>
    /// <param name="serverUrl">上传路径</param>
    public HttpFileUploader(string filePath, string serverUrl, Action<int, float> onFinished)
    {
        try
        {
            // The check is installed before the request is created, so it covers the connection
            // opened while the body is written.
            HttpsValidator.InstallSSLAuth();

            _request = WebRequest.Create(serverUrl) as HttpWebRequest;
            _request.Method = "PUT";

            using (var requestStream = _request.GetRequestStream())
            {
                // The file is copied in 4 KB chunks. The last pass reads 0 bytes, writes nothing
                // and ends the loop, so a 10000-byte file goes out as 4096, 4096 and 1808 bytes.
                byte[] buffer = new byte[1024 * 4];
                int bytesRead;
                using (var fs = File.OpenRead(filePath))
                {
                    do
                    {
                        bytesRead = fs.Read(buffer, 0, buffer.Length);
                        requestStream.Write(buffer, 0, bytesRead);
                    } while (bytesRead > 0);
                }
            }

            //异步上传
            double startTimestamp = TimeUtil.GetUTCTimestamp()/1000.0; 
            // The start stamp is taken after the body is sent, so the duration covers only the
            // wait for the response. Both stamps are divided by 1000 before they are subtracted.
            _request.BeginGetResponse(result =>
            {
                // EndGetResponse throws on HTTP errors, so that exception is caught here rather
                // than by the surrounding try.
                HttpWebResponse response = null;
                try
                {
                    response = _request.EndGetResponse(result) as HttpWebResponse;
                }
                catch (Exception ex)
                {
                    WebException webEx = ex as WebException;
                    // On an HTTP error the WebException still carries the server's response, so
                    // its real status code is reported. Other failures leave response null.
                    response = webEx != null ? webEx.Response as HttpWebResponse : null;
                    MTDebug.LogErrorFormat("[LocalDataUploadManager] message:{0}, stackTrace:{1}, serverUrl:{2}", ex.Message, ex.StackTrace, serverUrl);
                }
                double endTimestamp = TimeUtil.GetUTCTimestamp()/1000.0; 
                float durationTime = (float)(endTimestamp-startTimestamp);
                // A status of 0 means no response was received, which lets callers tell a
                // transport failure apart from an HTTP status.
                int statusCode = response != null ? (int)response.StatusCode : 0;
                if (response != null)
                {
                    // Closing the response releases its connection.
                    response.Close();
                }
                if(onFinished != null)
                {
                    onFinished(statusCode, durationTime);
                }
            }, null);
        }
        catch (Exception ex)
        {
            MTDebug.LogErrorFormat("[LocalDataUploadManager] message:{0}, stackTrace:{1}, serverUrl:{2}", ex.Message, ex.StackTrace, serverUrl);
            if (onFinished != null)
            {
                // A failure before the asynchronous step still calls onFinished once, with status
                // 0 and zero duration.
                onFinished(0, 0f);
            }
        }
        finally
        {
            // This runs as soon as the request has been started or has failed. The response
            // callback does not install the check again.
            HttpsValidator.UninstallSSLAuth();
        }
    }
}
