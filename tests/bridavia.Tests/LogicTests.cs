/*
 * Runs ClsLogic.ProRunFirst with command codes and event codes against the card server and the
 * card file. Issue sets the encoder type, loads a blank card of that type and issues it; read,
 * cancel and failure tests build on that state. Checks cover both the returned text and the
 * requests the server logged. ClsLogic.IntLockType is static, so every test that reaches the
 * encoder sets it first.
 */
using System;
using System.IO;
using MyWebShowHide;
using Xunit;
using static bridavia.Tests.CardServerFixture;

namespace bridavia.Tests
{
    /// <summary>
    /// The kzlockcarder link jobs: ProRunFirst with the command and event that Program.Main cuts
    /// from the link, and the driver window's calls.
    /// </summary>
    [Collection("cards")]
    public class LogicTests
    {
        /// <summary>
        /// The blank USB card: 50 'F' characters, which carderase also restores.
        /// </summary>
        public static readonly string UsbBlank = new string('F', 50);

        private readonly CardServerFixture clsServer;

        public LogicTests(CardServerFixture server)
        {
            clsServer = server;
        }

        /// <summary>
        /// Type 0 selects the USB encoder and expects a blank of 50 'F's; type 1 selects the serial
        /// encoder and expects an empty file. Command "101" must return the success JSON.
        /// </summary>
        private static void Issue(int intLockType, string strEvent)
        {
            ClsLogic.IntLockType = intLockType;
            PutCard(intLockType == 0 ? UsbBlank : "");
            Assert.Equal(Success, ClsLogic.ProRunFirst("101", strEvent));
        }

        [Fact]
        public void IssueOnUsbEncoderWritesGuestCardAndReportsIt()
        {
            Issue(0, UsbEvent);

            Assert.Equal("65552", ClsDeviceProUsb.strHotelinfo());
            Assert.Equal("00001012", ClsDeviceProUsb.strLockinfo(65552));
            Assert.Equal("2612161200", ClsDeviceProUsb.strLefttime(65552));
            // The server must have logged createCardLast carrying exactly the card now in the
            // file.
            Assert.True(clsServer.Received("createCardLast", "\"cardCode\": \"" + Card() + "\""));
        }

        [Fact]
        public void IssueOnSerialEncoderWritesEventCardAndReportsIt()
        {
            Issue(1, LrEvent);

            // The serial card file holds the event's fields comma-separated, in a different order
            // from the events file.
            Assert.Equal("01,02,123456,202612141200,202612161200,000007", Card());
            Assert.True(clsServer.Received("createCardLast", "\"cardCode\": \"" + Card() + "\"", "\"eventCode\": \"EVLR\""));
        }

        [Theory]
        [InlineData(0, UsbEvent)]
        [InlineData(1, LrEvent)]
        public void ReadReportsTheEventThatIssuedTheCard(int intLockType, string strEvent)
        {
            Issue(intLockType, strEvent);

            string strReturn = ClsLogic.ProRunFirst("103", strEvent);

            // Command "103" reports the issuing event code in the msg field.
            Assert.Contains("\"msg\":\"" + strEvent + "\",\"status\":\"success\"", strReturn);
        }

        [Theory]
        [InlineData(0, UsbEvent)]
        [InlineData(1, LrEvent)]
        public void CancelBlanksTheCardAndTheServerForgetsIt(int intLockType, string strEvent)
        {
            Issue(intLockType, strEvent);
            string strCard = Card();

            Assert.Equal(Success, ClsLogic.ProRunFirst("102", strEvent));

            Assert.Equal(intLockType == 0 ? UsbBlank : "", Card());
            // Posting the old card directly to readCardSecond gives a fail status, showing the
            // cancel also reached the server.
            string strReturn = new ThreadMethodPost().STRWebPost("eventCode=" + strEvent + "&cardCode=" + strCard,
                "http://localhost:8080/mineria/lock/readCardSecond");
            Assert.Contains("\"status\":\"fail\"", strReturn);
        }

        [Fact]
        public void UnknownCommandAnswersTestText()
        {
            // Any unrecognized command code gets this fixed text.
            Assert.Equal("test from javadill", ClsLogic.ProRunFirst("999", UsbEvent));
        }

        [Fact]
        public void DriverWindowReadsHotelAndLockInfo()
        {
            PutCard(UsbBlank);
            // Hotel 16383 comes back from Readhotelinfo as a decimal string.
            ClsDeviceProUsb.cardopen(16383, DateTime.Now, DateTime.Now.AddDays(1), "01012");

            Assert.Equal("16383", ClsLogic.Readhotelinfo());
            Assert.Equal("00001012", ClsLogic.Readlockinfo(16383));

            PutCard(UsbBlank);
            // A blank card yields a message instead of a hotel number.
            Assert.Equal("此卡为空白卡，请换一张能够开门的卡！", ClsLogic.Readhotelinfo());
        }

        [Fact]
        public void DriverInfoSendsPathAndHotel()
        {
            ClsLogic.IntLockType = 0;
            PutCard(UsbBlank);
            // Command "3" answers with a fixed text rather than JSON.
            Assert.Equal("dilljavanomess", ClsLogic.ProRunFirst("3", "EVINFO"));
            ClsDeviceProUsb.cardopen(65552, DateTime.Now, DateTime.Now.AddDays(1), "01012");

            Assert.Equal(Success, ClsLogic.SendSysinfo("/opt/门锁 驱动/bridavia.exe"));

            // The path, with its spaces and non-ASCII characters, and the hotel number are sent as
            // one space-joined text to inputRent.
            Assert.True(clsServer.Received("inputRent", "\"text\": \"/opt/门锁 驱动/bridavia.exe 65552\""));
        }

        [Fact]
        public void UnknownEventFailsWithCode2()
        {
            ClsLogic.IntLockType = 0;

            // An event code the server does not know returns "err:" plus command and event, and
            // logs createCardFailed with code 2.
            Assert.Equal("err:101   NOPE", ClsLogic.ProRunFirst("101", "NOPE"));

            Assert.True(clsServer.Received("createCardFailed", "\"eventCode\": \"NOPE\"", "\"errorCode\": \"2\""));
        }

        [Fact]
        public void IssueWithNoCardOnReaderFailsWithCode4()
        {
            ClsLogic.IntLockType = 0;
            // With no card file, the reader sees no card: "no card" is returned and code 4 is
            // logged.
            File.Delete(CardFile);

            Assert.Equal("no card", ClsLogic.ProRunFirst("101", UsbEvent));

            Assert.True(clsServer.Received("createCardFailed", "\"eventCode\": \"EVUSB\"", "\"errorCode\": \"4\""));
        }

        [Fact]
        public void CancelOfBlankCardFailsWithCode1002()
        {
            ClsLogic.IntLockType = 0;
            PutCard(UsbBlank);

            // Cancelling a blank card also returns "no card", but logs code 1002.
            Assert.Equal("no card", ClsLogic.ProRunFirst("102", "EVBLANK"));

            Assert.True(clsServer.Received("createCardFailed", "\"eventCode\": \"EVBLANK\"", "\"errorCode\": \"1002\""));
        }
    }
}
