// Replacement for the maker's framework (bririlin.unity.io): HTTP client over System.Net.Http with a short timeout; keeps why the last call failed.
using System;
using System.Net.Http;

namespace bririlin.unity.io
{
    public class Http
    {
        private const int TIMEOUT_SECONDS = 5;
        private static readonly HttpClient client_ = new HttpClient { Timeout = TimeSpan.FromSeconds(TIMEOUT_SECONDS) };

        // 0: the last call succeeded; -1: no answer (name, connection or timeout); else the HTTP status.
        private static int errorCode_;
        private static string errorText_;

        // Sends post as the body when given (POST), else a GET. Returns the body, or null on failure.
        public static byte[] Connect(string url, byte[] post, bool wait)
        {
            try {
                HttpResponseMessage res = post == null
                    ? client_.GetAsync(url).GetAwaiter().GetResult()
                    : client_.PostAsync(url, new ByteArrayContent(post)).GetAwaiter().GetResult();
                if (!res.IsSuccessStatusCode) {
                    errorCode_ = (int)res.StatusCode;
                    errorText_ = "通信エラー(" + errorCode_ + ")";
                    return null;
                }
                byte[] body = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                errorCode_ = 0;
                errorText_ = null;
                return body;
            } catch (Exception e) {
                errorCode_ = -1;
                errorText_ = "サーバーに接続できませんでした\n" + e.Message;
                return null;
            }
        }

        // The same call giving the body as one part, or null on failure.
        public static byte[][] Connect(string url, byte[] post, bool wait, bool parts)
        {
            byte[] body = Connect(url, post, wait);
            return body == null ? null : new byte[][] { body };
        }

        public static int GetErrorCode()
        {
            return errorCode_;
        }

        // null when the last call succeeded.
        public static string GetErrorText()
        {
            return errorText_;
        }
    }
}
