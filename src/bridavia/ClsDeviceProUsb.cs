/*
 * Wraps proRFL.dll card reader calls for a USB reader addressed as device 1. cardread fills the
 * static carddata buffer, and every later step reads that buffer: erasing, reporting a lost card,
 * getting the card type, the hotel id, the lock number and the end time. cardread must therefore
 * run before any of them, and each new read replaces what they see. Native results come back as
 * byte buffers, which are turned into text with the NUL bytes stripped, or as numeric codes mapped
 * to messages.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace bridavia
{
    public class ClsDeviceProUsb
    {
        /// <summary>
        /// State shared by every method below. cardread replaces it with a fresh 128-byte array
        /// before each read.
        /// </summary>
        public static byte[] carddata = new byte[128];

        [DllImport("proRFL.dll")]
        public static extern int Buzzer(char chartype, int sc);

        [DllImport("proRFL.dll")]
        public static extern int GetDLLVersion(byte[] aType);

        [DllImport("proRFL.dll")]
        public static extern int initializeUSB(char charDevID);

        [DllImport("proRFL.dll")]
        public static extern int CloseUSB(char charDevID);

        [DllImport("proRFL.dll")]
        public static extern int ReadCard(char charDevID, byte[] carddata);

        [DllImport("proRFL.dll")]
        public static extern int GetGuestLockNoByCardDataStr(int intDevID, byte[] charhotelID, byte[] lockno);

        [DllImport("proRFL.dll")]
        public static extern int GetGuestETimeByCardDataStr(int intDevID, byte[] charhotelID, byte[] lockno);

        [DllImport("proRFL.dll")]
        public static extern int GetCardTypeByCardDataStr(byte[] charhotelID, byte[] lockno);

        [DllImport("proRFL.dll")]
        public static extern int LimitCard(int intDevID, int inthotelID, byte[] bytecardinfo, int intzero, byte[] bytenowdate, byte[] byteclosecard, byte[] bytenewcardinfo);

        [DllImport("proRFL.dll")]
        public static extern int CardErase(int intDevID, byte[] bytecardinfo, byte[] bytenewcardinfo);

       [DllImport("proRFL.dll")]
        public static extern int GuestCard(int intDevID, int inthotelId, int int2, int int3, int int4, int int5, byte[] nowDate, byte[] EDate, byte[] bytelockno, byte[] carddata);


        #region 开退挂失

        /// <summary>
        /// Converts both times to 10-digit yyMMddHHmm strings and sends them as UTF-8 bytes with
        /// the lock number to GuestCard on device 1. The returned text comes only from the 128-byte
        /// output buffer, so a buffer the native call leaves untouched yields "".
        /// </summary>
        public static string cardopen(int inthotelId, DateTime dtstarttime, DateTime dtclosetime, string strlockno)
        {
            byte[] cardgyrkdata = new byte[128];

            string strCardbegtime = ClsDeviceProUsb.CardtimeTostr(dtstarttime);
            byte[] bytebegtime = Encoding.UTF8.GetBytes(strCardbegtime);

            string strCardoltime = ClsDeviceProUsb.CardtimeTostr(dtclosetime);
            byte[] byteoltime = Encoding.UTF8.GetBytes(strCardoltime);

            byte[] bytelockno = Encoding.UTF8.GetBytes(strlockno);

            ClsDeviceProUsb.GuestCard(1, inthotelId, 0, 0, 0, 1, bytebegtime, byteoltime, bytelockno, cardgyrkdata);

            string retCardinfo = Encoding.UTF8.GetString(cardgyrkdata);
            // Replace removes every NUL byte, not only the trailing padding of the fixed 128-byte
            // buffer.
            return retCardinfo.Replace("\0", "");
        }

        /// <summary>
        /// Erases using the data from the last cardread and returns the new card data written to
        /// the output buffer.
        /// </summary>
        public static string carderase()
        {
            byte[] retcardbyte = new byte[128];

            ClsDeviceProUsb.CardErase(1, ClsDeviceProUsb.carddata, retcardbyte);

            string strretinfo = Encoding.UTF8.GetString(retcardbyte);
            return strretinfo.Replace("\0", "");
        }

        /// <summary>
        /// Passes a fixed card-type string and the current time in 10-digit form with the last-read
        /// carddata to LimitCard, and returns the resulting card data as text.
        /// </summary>
        public static string cardlose(int inthotelId)
        {
            string strcardtype = "6012D291";
            byte[] lpCardType = Encoding.UTF8.GetBytes(strcardtype);
            string strnowtime = ClsDeviceProUsb.CardtimeTostr(DateTime.Now);
            byte[] lpTime = Encoding.UTF8.GetBytes(strnowtime);
            byte[] retcardinfo = new byte[128];
            ClsDeviceProUsb.LimitCard(1, inthotelId, ClsDeviceProUsb.carddata, 0, lpTime, lpCardType, retcardinfo);
            string strretinfo = Encoding.UTF8.GetString(retcardinfo);
            return strretinfo.Replace("\0", "");
        }

        #endregion


        #region 公共方法

        /// <summary>
        /// A nonzero native result returns an error message containing the code. Otherwise the
        /// first byte of the 16-byte output is read as one character, '0'-'9' or 'A'-'F', and
        /// mapped to a card-type name; any other byte falls to the default name.
        /// </summary>
        public static string getCardtype()
        {
            byte[] typedata = new byte[16];

            int rettype = ClsDeviceProUsb.GetCardTypeByCardDataStr(ClsDeviceProUsb.carddata, typedata);
            string retstr = "";

            if (rettype != 0)
            {
                retstr = "卡数据串无效, 错误代号为:" + rettype.ToString();
            }
            else
            {
                switch ((char)typedata[0])
                {
                    case '0':
                        retstr = "授权卡"; break;
                    case '1':
                        retstr = "记录卡"; break;
                    case '2':
                        retstr = "房号设置卡"; break;
                    case '3':
                        retstr = "时间设置卡"; break;
                    case '4':
                        retstr = "限制卡[挂失卡]"; break;
                    case '5':
                        retstr = "组号设置卡"; break;
                    case '6':
                        retstr = "客人卡"; break;
                    case '7':
                        retstr = "退房卡"; break;
                    case '8':
                        retstr = "组控卡"; break;
                    case '9':
                        retstr = "未知卡（无此类型）"; break;
                    case 'A':
                        retstr = "应急卡"; break;
                    case 'B':
                        retstr = "总控卡"; break;
                    case 'C':
                        retstr = "楼栋卡"; break;
                    case 'D':
                        retstr = "楼层卡"; break;
                    case 'E':
                        retstr = "未知卡[无此类型]"; break;
                    case 'F':
                        retstr = "空白卡"; break;
                    default:
                        retstr = "未知卡"; break;
                }
            }

            return retstr;
        }

        /// <summary>
        /// On success every one of the 20 bytes is appended as a character, NULs included, so the
        /// result is always 20 characters long; any nonzero native result gives "fail".
        /// </summary>
        public static string strversion()
        {
            byte[] dllversion = new byte[20];
            string retstr = "";

            int rettype = ClsDeviceProUsb.GetDLLVersion(dllversion);

            if (rettype == 0)
            {
                for (int i = 0; i < 20; i++)
                {
                    retstr += ((char)dllversion[i]).ToString();
                }
            }
            else
            {
                retstr = "fail";            
            }

            return retstr;
        }

        public static void beep(int inttime)
        {
            // Device 1; inttime is passed through to the native call unchanged.
            ClsDeviceProUsb.Buzzer((char)1, inttime);
        }

        public static int intinitusb()
        {
            char charBank = (char)1;
            // Returns the native code unchanged; callers decide what counts as success.
            int intOpenBank = ClsDeviceProUsb.initializeUSB(charBank);

            return intOpenBank;
        }

        public static int closeusb()
        {
            char charBank = (char)1;
            int intOpenBank = ClsDeviceProUsb.CloseUSB(charBank);

            return intOpenBank;
        }

        public static int cardread()
        {
            char charBank = (char)1;
            // A fresh buffer is allocated even if the read fails, so the other methods never see
            // data left over from an earlier card.
            carddata = new byte[128];
            int intRead = ClsDeviceProUsb.ReadCard(charBank, carddata);

            return intRead;
        }

        #endregion


        #region 读卡后

        /// <summary>
        /// Takes the first 38 bytes of carddata as text. Characters 8-13 are read as hex: the first
        /// 2 digits times 65536 plus the next 4 digits mod 16384 (their low 14 bits). For example
        /// "01" and "0010" give 1*65536 + 16 = 65552.
        /// </summary>
        public static string strHotelinfo()
        {
            int i;
            string strcarddata = "";
            string strHotelid = "";
            // carddata is 128 bytes, so the first 38 always exist; each byte is cast straight to a
            // character.
            for (i = 0; i < 38; i++)
            {
                strcarddata += ((char)carddata[i]).ToString();
            }
            strHotelid = strcarddata.Substring(8, 6);
            // A non-hex character at positions 8-13 makes Convert.ToInt32 throw a FormatException
            // here, before the blank-card check below is reached.
            int ret1 = System.Convert.ToInt32(strHotelid.Substring(0, 2), 16);
            int ret2 = System.Convert.ToInt32(strHotelid.Substring(2, 4), 16) % 16384;
            int inthotelid = ret1 * 65536 + ret2;

            string cardcheck = strcarddata.Substring(24, 8);
            // Characters 24-31 all "F" mark a blank card, and a message is returned instead of the
            // id.
            if (cardcheck == "FFFFFFFF")
            {
                return "此卡为空白卡，请换一张能够开门的卡！";
            }

            return inthotelid.ToString();
        }

        /// <summary>
        /// inthotelid is the value strHotelinfo returns, passed as the native call's first
        /// argument. Code 0 gives the lock number from the 16-byte output with NULs removed, codes
        /// 1-3 give fixed messages, and anything else gives the code. Data and error messages share
        /// the return string.
        /// </summary>
        public static string strLockinfo(int inthotelid)
        {
            byte[] strlock = new byte[16];

            int intret = ClsDeviceProUsb.GetGuestLockNoByCardDataStr(inthotelid, ClsDeviceProUsb.carddata, strlock);

            string retstr = "";

            switch (intret)
            {
                case 0:
                    retstr = Encoding.UTF8.GetString(strlock).Replace("\0", ""); break;
                case 1:
                    retstr = "卡数据串无效"; break;
                case 2:
                    retstr = "非本酒店卡"; break;
                case 3:
                    retstr = "不是客人卡"; break;
                default:
                    retstr = "未知返回值:" + intret.ToString(); break;
            }
            return retstr;
        }

        /// <summary>
        /// Same code mapping as strLockinfo, but returns the guest card's end time text from
        /// GetGuestETimeByCardDataStr.
        /// </summary>
        public static string strLefttime(int inthotelid)
        {
            byte[] strlock = new byte[16];

            int intret = ClsDeviceProUsb.GetGuestETimeByCardDataStr(inthotelid, ClsDeviceProUsb.carddata, strlock);

            string retstr = "";

            switch (intret)
            {
                case 0:
                    retstr = Encoding.UTF8.GetString(strlock).Replace("\0", ""); break;
                case 1:
                    retstr = "卡数据串无效"; break;
                case 2:
                    retstr = "非本酒店卡"; break;
                case 3:
                    retstr = "不是客人卡"; break;
                default:
                    retstr = "未知返回值:" + intret.ToString(); break;
            }

            return retstr;
        }

        #endregion


        #region 时间函数
        /// <summary>
        /// Reads a 10-digit yyMMddHHmm string in pairs and rebuilds it as "20yy-MM-dd HH:mm:00"
        /// before parsing, so every year lands in 2000-2099. Input shorter than 10 characters
        /// throws ArgumentOutOfRangeException, and characters after the tenth are ignored.
        /// </summary>
        public static DateTime Cardtimefromstr(string strtime)
        {
            StringBuilder strbuild = new StringBuilder();

            strbuild.Append("20");
            strbuild.Append(strtime.Substring(0, 2));
            strbuild.Append("-");
            strbuild.Append(strtime.Substring(2, 2));
            strbuild.Append("-");
            strbuild.Append(strtime.Substring(4, 2));
            strbuild.Append(" ");
            strbuild.Append(strtime.Substring(6, 2));
            strbuild.Append(":");
            strbuild.Append(strtime.Substring(8, 2));
            strbuild.Append(":00");

            strtime = strbuild.ToString();

            DateTime dtreturn = DateTime.Parse(strtime);
            return dtreturn;
        }

        /// <summary>
        /// Ten digits with a two-digit year; Cardtimefromstr reverses it to the minute for years
        /// 2000-2099.
        /// </summary>
        public static string CardtimeTostr(DateTime dtsource)
        {
            string strreturn = dtsource.ToString("yyMMddHHmm");

            return strreturn;
        }
        #endregion
    }
}
