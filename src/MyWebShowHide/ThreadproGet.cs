/*
 * Fetches a URL with HTTP GET and returns the response body as text. Proxy and cookie settings
 * come from the shared CTValue object, so callers fill CTValue before fetching.
 * STRWebRevice(string) wraps the ref overload in a retry loop that waits between failures.
 * STRWebReviceNot makes a single attempt with a fresh connection and no retry. Every failure is
 * caught and reported as an empty string.
 */
using System;
using System.Text;
using System.Net;
using System.Threading;
using System.IO;

namespace MyWebShowHide
{
    public class ThreadproGet
    {
        /// <summary>
        /// Holds the cookie and proxy settings that every request in this class reads; it is
        /// public, so callers configure it directly.
        /// </summary>
        public ClsThreadValue CTValue;

        public ThreadproGet()
        {
            CTValue = new ClsThreadValue();
        }

        /// <summary>
        /// Retries while the inner call reports status 2. Failures increment a counter, and the
        /// loop gives up once the counter passes 50, so at most 51 attempts are made with 50 sleeps
        /// of 700 ms, about 35 seconds of waiting, and "" is returned after that.
        /// </summary>
        public string STRWebRevice(string strAddress)
        {
            string strReturn = "";
            int intMyreturn = 2;
            int intMyreturnnum = 0;
            while (intMyreturn == 2)
            {
                strReturn = STRWebRevice(strAddress, ref  intMyreturn);
                if (intMyreturn == 2)
                {
                    intMyreturnnum++;
                    if(intMyreturnnum>50)
                    {
                        strReturn = "";
                        break;
                    }
                    Thread.Sleep(700);
                }              
            }

            return strReturn;
        }

        /// <summary>
        /// Sets intMyreturn to 0 on success and 2 on any exception, and returns the body or "".
        /// </summary>
        public string STRWebRevice(string strAddress, ref int intMyreturn)
        {
            string strReturn = "";
            intMyreturn = 0;

            HttpWebRequest WebReq = null;
            HttpWebResponse WebResp = null;

            try
            {
                //从strAddress传过来的URL创建一个HttpWebRequest对象。
                WebReq = (HttpWebRequest)WebRequest.Create(strAddress);

                WebReq.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Trident/7.0; rv:11.0) like Gecko";
                WebReq.Method = "GET";

                // Only the value 1 enables the proxy; a null or malformed StrProxystr throws and
                // counts as a failure with status 2.
                if (CTValue.intProxyuser == 1)
                {
                    WebProxy webp = new WebProxy();
                    webp.Address = new Uri(CTValue.StrProxystr);
                    webp.Credentials = new NetworkCredential(CTValue.StrProxyuser, CTValue.StrProxypwd);
                    WebReq.UseDefaultCredentials = true;
                    WebReq.Proxy = webp;
                }

                if (CTValue.strMyCook != null)
                {
                    WebReq.Headers[HttpRequestHeader.Cookie] = ISO8859_GB2312(CTValue.strMyCook);
                }

                ServicePoint sp = WebReq.ServicePoint;
                // Raises the connection limit on the service point shared by all requests to this
                // host, so parallel fetches are not queued behind one another.
                sp.ConnectionLimit = 100;

                WebReq.ContentType = "application/x-www-form-urlencoded";
                WebReq.KeepAlive = true;
                // With redirects off, a 3xx reply is returned as it is and its body is read.
                WebReq.AllowAutoRedirect = false;

                System.Net.Cache.HttpRequestCacheLevel intHttpRequestCacheLevel = System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore;
                System.Net.Cache.HttpRequestCachePolicy httpRequestCachePolicy = new System.Net.Cache.HttpRequestCachePolicy(intHttpRequestCacheLevel);
                // Bypasses every cache, so each call reaches the server.
                WebReq.CachePolicy = httpRequestCachePolicy;

                //从Internet资源返回数据...
                WebResp = (HttpWebResponse)WebReq.GetResponse();

                StreamReader sr = null;

                // The body is decoded by StreamReader's default, UTF-8 with byte-order-mark
                // detection, regardless of any charset the server sends.
                sr = new StreamReader(WebResp.GetResponseStream());
                strReturn = sr.ReadToEnd();
                if (sr != null)
                {
                    sr.Close();
                }

                WebResp.Close();
                WebReq.Abort();
            }
            catch
            {
                if (WebReq != null)
                {
                    WebReq.Abort();
                }
                if (WebResp != null)
                {
                    WebResp.Close();
                }
                // Any failure, including an HTTP error status, gives "" and status 2, so the
                // single-argument overload tries again.
                intMyreturn = 2;
                strReturn = "";
            }

            return strReturn;
        }

        /// <summary>
        /// A single attempt that returns the body or "" on any exception, with no retry. Unlike the
        /// overloads above it closes the connection after the reply.
        /// </summary>
        public string STRWebReviceNot(string strAddress)
        {
            string strReturn = "";

            HttpWebRequest WebReq = null;
            HttpWebResponse WebResp = null;

            try
            {
                //从strAddress传过来的URL创建一个HttpWebRequest对象。
                WebReq = (HttpWebRequest)WebRequest.Create(strAddress);
                // Clears the request's headers before the user agent, cookie and content type are
                // set.
                WebReq.Headers.Clear();

                WebReq.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Trident/7.0; rv:11.0) like Gecko";
                WebReq.Method = "GET";
                

                if (CTValue.intProxyuser == 1)
                {
                    WebProxy webp = new WebProxy();
                    webp.Address = new Uri(CTValue.StrProxystr);
                    webp.Credentials = new NetworkCredential(CTValue.StrProxyuser, CTValue.StrProxypwd);
                    WebReq.UseDefaultCredentials = true;
                    WebReq.Proxy = webp;
                }

                if (CTValue.strMyCook != null)
                {
                    WebReq.Headers[HttpRequestHeader.Cookie] = ISO8859_GB2312(CTValue.strMyCook);
                }

                ServicePoint sp = WebReq.ServicePoint;
                sp.ConnectionLimit = 100;

                WebReq.ContentType = "application/x-www-form-urlencoded";
                WebReq.KeepAlive = false;
                WebReq.AllowAutoRedirect = false;

                System.Net.Cache.HttpRequestCacheLevel intHttpRequestCacheLevel =  System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore;
                System.Net.Cache.HttpRequestCachePolicy httpRequestCachePolicy = new System.Net.Cache.HttpRequestCachePolicy(intHttpRequestCacheLevel);
                WebReq.CachePolicy = httpRequestCachePolicy;

                //从Internet资源返回数据...
                WebResp = (HttpWebResponse)WebReq.GetResponse();

                StreamReader sr = null;

                sr = new StreamReader(WebResp.GetResponseStream());
                strReturn = sr.ReadToEnd();
                if (sr != null)
                {
                    sr.Close();
                }

                WebResp.Close();
                WebReq.Abort();
            }
            catch
            {
                if (WebReq != null)
                {
                    WebReq.Abort();
                }
                if (WebResp != null)
                {
                    WebResp.Close();
                }
                strReturn = "";
            }

            return strReturn;
        }

        /// <summary>
        /// Same re-decoding as ISO8859_GB2312 in ThreadMethodPost: characters go to single
        /// ISO-8859-1 bytes, which are then read as GB2312.
        /// </summary>
        private string ISO8859_GB2312(string read)
        {
            System.Text.Encoding enc;
            System.Text.Encoding gb2312;
            enc = System.Text.Encoding.GetEncoding("iso8859-1");
            gb2312 = System.Text.Encoding.GetEncoding("gb2312");
            byte[] temp = enc.GetBytes(read);
            return gb2312.GetString(temp);
        }

    }
}
