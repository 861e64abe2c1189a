/*
 * Tests the HTTP helpers against the card server, a local HttpListener, or a port where nothing
 * listens. FreePort binds port 0 so the system picks an unused port, then releases it. The GET
 * test needs one failed reply to be retried, and the thread test waits for an asynchronously
 * raised event.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MyWebShowHide;
using Xunit;

namespace bridavia.Tests
{
    [Collection("cards")]
    public class WebTests
    {
        /// <summary>
        /// The listener is stopped before returning, so nothing is listening on the port when the
        /// test uses it.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int intPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return intPort;
        }

        [Fact]
        public void PostReturnsBodyOrEmptyWhenNothingAnswers()
        {
            ThreadMethodPost cls = new ThreadMethodPost();

            Assert.Equal(CardServerFixture.Success, cls.STRWebPost("eventCode=EVPOST&errorCode=1",
                "http://localhost:8080/mineria/lock/createCardFailed"));
            // A connection that nothing answers gives an empty string rather than an exception.
            Assert.Equal("", cls.STRWebPost("eventCode=EVPOST", "http://127.0.0.1:" + FreePort() + "/"));
        }

        [Fact]
        public void GetReturnsPageBodyAndRetriesAFailure()
        {
            string strAddress = "http://127.0.0.1:" + FreePort() + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(strAddress);
            listener.Start();
            Task.Run(() =>
            {
                // Exactly three requests are served: the first gets status 500, and the next two
                // echo "page " plus the HTTP method.
                for (int i = 0; i < 3; i++)
                {
                    HttpListenerContext context = listener.GetContext();
                    if (i == 0)
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                        continue;
                    }
                    byte[] bytePage = Encoding.UTF8.GetBytes("page " + context.Request.HttpMethod);
                    context.Response.OutputStream.Write(bytePage, 0, bytePage.Length);
                    context.Response.Close();
                }
            });

            ThreadproGet cls = new ThreadproGet();
            // STRWebRevice receives the 500 first, so this passes only if it retries;
            // STRWebReviceNot then gets the third request.
            Assert.Equal("page GET", cls.STRWebRevice(strAddress));
            Assert.Equal("page GET", cls.STRWebReviceNot(strAddress));
            listener.Stop();
        }

        [Fact]
        public void RunMethodRaisesThreadEventWithThreadValue()
        {
            ThreadMethodPost cls = new ThreadMethodPost();
            object objSender = null;
            ManualResetEvent done = new ManualResetEvent(false);
            cls.threadEvent += (sender, e) =>
            {
                objSender = sender;
                done.Set();
            };

            cls.runMethod();

            Assert.True(done.WaitOne(5000));
            // The sender is a ClsThreadValue instance, not the ThreadMethodPost that raised the
            // event; the wait allows five seconds for it.
            Assert.IsType<ClsThreadValue>(objSender);
        }
    }
}
