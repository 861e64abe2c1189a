/*
 * Declares native entry points in larkdll.dll for opening and closing a serial port and for
 * reading, writing and deleting cards, plus a 12-digit time formatter. strRegserialnum is the
 * serial string that frmLrLock passes to deletecard, readcard and makecard.
 */
using System;
using System.Runtime.InteropServices;

namespace bridavia
{
    public class ClsDeviceLr
    {
        /// <summary>
        /// Passed unchanged as the last argument to deletecard, readcard and makecard by frmLrLock.
        /// </summary>
        public static string strRegserialnum = "99585351470";
        /// <summary>
        /// Set by Program from the "com" setting, but only when that value is zero or more.
        /// </summary>
        public static int intCom = 0;

        [DllImport("larkdll.dll")]
        public static extern int opencomm(int com);

        [DllImport("larkdll.dll")]
        public static extern int closecomm();

        [DllImport("larkdll.dll")]
        public static extern int deletecard(string strregserialnum);


        /// <summary>
        /// 发卡
        /// </summary>
        /// <param name="strroomnum">房间号</param>
        /// <param name="strbegdate">YYYYMMDDHHmm</param>
        /// <param name="strenddate">YYYYMMDDHHmm</param>
        /// <param name="strfansuostatus">电源1开/0关, 门锁1能开/0不能开</param>
        /// <param name="strcardid">卡ID,1开始不能重复</param>
        /// <param name="strcardserialnum">IIi卡出厂ID11111</param>
        /// <param name="strregserialnum">序列号(年月日+6位数)</param>
        /// <returns></returns>
        [DllImport("larkdll.dll")]
        public static extern int makecard(string strroomnum,string strbegdate,
            string strenddate,
            string strfansuostatus, string strcardid,
            string strcardserialnum, string strregserialnum);

        [DllImport("larkdll.dll")]
        public static extern int readcard(byte[] bytecard,string strregserialnum);

        /// <summary>
        /// Formats with a four-digit year into 12 digits, yyyyMMddHHmm, matching the date format in
        /// makecard's parameter notes. ClsDeviceProUsb uses a 10-digit, two-digit-year form
        /// instead.
        /// </summary>
        public static string CardtimeTostr(DateTime dtsource)
        {
            string strreturn = dtsource.ToString("yyyyMMddHHmm");
            return strreturn;
        }

    }
}
