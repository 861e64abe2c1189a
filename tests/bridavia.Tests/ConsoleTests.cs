/*
 * Drives the two encoder classes directly, as the console handlers do, and checks each result
 * against the shared card file. The USB test opens a guest card, reports it lost and erases it,
 * reading the card type after each step. The serial test makes, reads and deletes a card under one
 * registration serial, then checks a rejected make.
 */
using System;
using System.Text;
using Xunit;
using static bridavia.Tests.CardServerFixture;

namespace bridavia.Tests
{
    /// <summary>
    /// The calls that frmMain's and frmLrLock's handlers make.
    /// </summary>
    [Collection("cards")]
    public class ConsoleTests
    {
        [Fact]
        public void UsbConsoleOpensLosesAndErasesCards()
        {
            PutCard(LogicTests.UsbBlank);
            DateTime dtEnd = new DateTime(2026, 12, 16, 12, 0, 0);

            string strCard = ClsDeviceProUsb.cardopen(65552, new DateTime(2026, 12, 14, 12, 0, 0), dtEnd, "01012");

            // The expected text includes the end and start times as yyMMddHHmm and the lock code
            // padded to eight digits; the second assert shows cardopen returns exactly what it
            // wrote.
            Assert.Equal("60000000" + "010010" + "2612161200" + "00001012" + "2612141200" + "FFFFFFFF", strCard);
            Assert.Equal(strCard, Card());
            ClsDeviceProUsb.cardread();
            Assert.Equal("客人卡", ClsDeviceProUsb.getCardtype());
            Assert.Equal(dtEnd, ClsDeviceProUsb.Cardtimefromstr(ClsDeviceProUsb.strLefttime(65552)));

            ClsDeviceProUsb.cardlose(65552);
            ClsDeviceProUsb.cardread();
            Assert.Equal("限制卡[挂失卡]", ClsDeviceProUsb.getCardtype());
            // After a loss report, strLockinfo answers with a message instead of a lock code.
            Assert.Equal("不是客人卡", ClsDeviceProUsb.strLockinfo(65552));

            ClsDeviceProUsb.carderase();
            ClsDeviceProUsb.cardread();
            Assert.Equal("空白卡", ClsDeviceProUsb.getCardtype());
            Assert.Equal(LogicTests.UsbBlank, Card());
        }

        [Fact]
        public void SerialConsoleMakesReadsAndDeletesCards()
        {
            // The registration serial is read once and passed to every later call.
            string strReg = ClsDeviceLr.strRegserialnum;
            PutCard("");
            ClsDeviceLr.opencomm(0);

            Assert.Equal(0, ClsDeviceLr.makecard("123456", "202612141200", "202612161200", "01", "02", "000007", strReg));
            byte[] bytecard = new byte[70];
            Assert.Equal(0, ClsDeviceLr.readcard(bytecard, strReg));
            // readcard fills the buffer with fixed-width fields split by one separator character;
            // the fifth makecard argument comes first and the fourth second.
            string str = Encoding.UTF8.GetString(bytecard);
            Assert.Equal("02", str.Substring(0, 2));
            Assert.Equal("01", str.Substring(3, 2));
            Assert.Equal("123456", str.Substring(6, 6));
            Assert.Equal("202612141200", str.Substring(13, 12));
            Assert.Equal("202612161200", str.Substring(26, 12));
            Assert.Equal("000007", str.Substring(39, 6));

            Assert.Equal(0, ClsDeviceLr.deletecard(strReg));
            Assert.Equal("", Card());
            // With the card file emptied, readcard returns a nonzero code.
            Assert.NotEqual(0, ClsDeviceLr.readcard(bytecard, strReg));
            // An empty first argument makes makecard refuse with code 3.
            Assert.Equal(3, ClsDeviceLr.makecard("", "202612141200", "202612161200", "01", "02", "000007", strReg));
            ClsDeviceLr.closecomm();
        }
    }
}
