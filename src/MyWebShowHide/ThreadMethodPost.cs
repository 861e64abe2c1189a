/*
 * Sends form-encoded HTTP POST requests and returns the response body as text, and can also raise
 * an event asynchronously to its subscribers. STRWebPost builds each request from the cookie,
 * proxy and connection settings held in the public properties, so set those before calling it.
 * Every failure inside STRWebPost is caught and reported as an empty string. The cookie text is
 * re-decoded by ISO8859_GB2312 before it goes into the header.
 */
using System;
using System.Text;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using System.Net;
using System.IO;

namespace MyWebShowHide
{
    public class ThreadMethodPost
    {
        #region 我的变量定义

        public string strMyCook { get; set; }
        public string StrMyAddress { get; set; }
        public string postData { get; set; }
        /// <summary>
        /// Public counter field; no shown code in this class reads or writes it.
        /// </summary>
        public int intThreadNumCode;
        /// <summary>
        /// Passed as the sender when runMethod raises threadEvent.
        /// </summary>
        ClsThreadValue CTVReturn = new ClsThreadValue();

        //代理服务器

        public string StrProxystr { get; set; }
        public string StrProxyuser { get; set; }
        public string StrProxypwd { get; set; }

        /// <summary>
        /// Only the value 1 turns on the proxy built from StrProxystr, StrProxyuser and
        /// StrProxypwd; any other value sends the request directly.
        /// </summary>
        public int intProxyuser { get; set; }

        #endregion

        #region 接口方法

        public event EventHandler threadEvent;

        /// <summary>
        /// Encodes each character as one ISO-8859-1 byte and decodes those bytes as GB2312, so a
        /// string whose characters each hold one raw GB2312 byte becomes readable Chinese text.
        /// Characters above U+00FF cannot be encoded and become '?'.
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

        /// <summary>
        /// Raises threadEvent asynchronously with CTVReturn as sender, once for each handler.
        /// With none subscribed the exception is swallowed and no event is raised.
        /// </summary>
        public void runMethod()
        {
            try
            {
                foreach (EventHandler handler in threadEvent.GetInvocationList())
                {
                    handler.BeginInvoke(CTVReturn, new EventArgs(), null, null);
                }
            }
            catch
            {
            }
        }

        #endregion

        /// <summary>
        /// Uses its postData parameter, not the postData property of the same name. The body is
        /// sent as UTF-8, and the reply text, or "" on any exception, is returned.
        /// </summary>
        public string STRWebPost(string postData, string strAddress)
        {
            string strReturn = "";
            HttpWebRequest WebReq = null;
            HttpWebResponse WebResp = null;

            try
            {
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);

                //从strAddress传过来的URL创建一个HttpWebRequest对象。
                WebReq = (HttpWebRequest)WebRequest.Create(strAddress);

                if (intProxyuser == 1)
                {
                    WebProxy webp = new WebProxy();
                    // A null or malformed StrProxystr throws here, and the catch turns that into
                    // an empty result.
                    webp.Address = new Uri(StrProxystr);
                    webp.Credentials = new NetworkCredential(StrProxyuser, StrProxypwd);
                    WebReq.UseDefaultCredentials = true;
                    WebReq.Proxy = webp;
                }

                // Each POST uses a fresh connection, and a 3xx reply is returned as it is rather
                // than followed.
                WebReq.KeepAlive = false;
                WebReq.AllowAutoRedirect = false;

                if (strMyCook != null)
                {
                    WebReq.Headers[HttpRequestHeader.Cookie] = ISO8859_GB2312(strMyCook);
                }

                ServicePoint sp = WebReq.ServicePoint;
                // Limits the service point shared by requests to this host to a single connection
                // at a time.
                sp.ConnectionLimit = 1;

                //准备请求...
                WebReq.Method = "POST";
                WebReq.ContentType = "application/x-www-form-urlencoded";
                // The length must match the byte count written below, or the write fails.
                WebReq.ContentLength = byteArray.Length;

                Stream newStream = WebReq.GetRequestStream();

                newStream.Write(byteArray, 0, byteArray.Length);
                newStream.Close();

                //从Internet资源返回数据...
                WebResp = (HttpWebResponse)WebReq.GetResponse();

                StreamReader sr = null;
                // The body is read from a second GetResponse call on the same request, not from
                // WebResp.
                sr = new StreamReader(WebReq.GetResponse().GetResponseStream());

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
                // Any failure, including an HTTP error status, leaves the caller with "" and no
                // way to tell it apart from an empty body.
                strReturn = "";
            }

            return strReturn;
        }
    }
}
