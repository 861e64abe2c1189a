/*
 * Runs card operations chosen by a command code. ProRunFirst picks a server base address from the
 * code and stores it in the static strlogicurl, then issues, cancels or reads a card. Each
 * operation branches on the static IntLockType: 0 drives ClsDeviceProUsb, 1 drives ClsDeviceLr,
 * and any other value gives an empty result. Issuing asks the server for room data, writes the
 * card, reads it back and posts what was read, while cancelling and reading post the card contents
 * the device returns. Failures go to the server through createCardFailed with a numeric code, and
 * every server call passes a name=value&... string to ThreadMethodPost.STRWebPost.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace bridavia
{
    /// <summary>
    /// All members are static, so strlogicurl and IntLockType are shared by every caller in the
    /// process, and one operation's address choice carries into the next call.
    /// </summary>
    internal class ClsLogic
    {

        /// <summary>
        /// Base address put in front of every endpoint path. ProRunFirst overwrites it before each
        /// operation, and SendSysinfo uses whatever value it holds at that moment.
        /// </summary>
        static string strlogicurl = "https://test.cardserver.example/";
        /// <summary>
        /// strlogicurlweb serves codes 1201-1203 and 201-203, strlogicurlwebeb serves 1301-1303 and
        /// 301-303, strlogicurlwebkz serves 1501-1503 and 501-503, and strlogicurllocal serves 1-3
        /// and 101-103.
        /// </summary>
        static string strlogicurlweb = "https://test.cardserver.example/";
        static string strlogicurlwebeb = "https://www.partnerserver.example/";
        static string strlogicurlwebkz = "https://www.cardserver.example/";
        static string strlogicurllocal = "http://localhost:8080/";
        /// <summary>
        /// 所处理的锁类型 0 USB发卡器 1 力尔
        /// </summary>
        public static int IntLockType = 0; 
          
        //101 开门 102 取消开门卡 103 读卡
        /// <summary>
        /// 1 连接错误 2 查询错误 通知服务器 3 制卡错误 4 读卡失败
        /// </summary>
        public static string ProRunFirst(string strcmdcode,string strRec)
        {
            // The last digit picks the operation (1 issue, 2 cancel, 3 read) and the rest picks
            // the base address. For example, 502 sets strlogicurlwebkz and returns
            // cancelcardsend's result. Matching is exact string comparison, so 0502 falls to the
            // final else.
            if (strcmdcode == "1201")
            {
                strlogicurl = strlogicurlweb;
                strOpenCardTwoStep(strRec);
                // The one-digit codes and the 12xx, 13xx and 15xx codes run the operation but
                // throw away its result. When it returns, the caller always gets the same fixed
                // marker string, whether or not it succeeded.
                return "dilljavanomess";
            }
            else if (strcmdcode == "1202")
            {
                strlogicurl = strlogicurlweb;
                cancelcardsend(strRec);
                return "dilljavanomess";

            }
            else if (strcmdcode == "1203")
            {
                strlogicurl = strlogicurlweb;
                ReadcardInfo(strRec);
                return "dilljavanomess";
            }

            else if (strcmdcode == "1")
            {
                strlogicurl = strlogicurllocal;
                strOpenCardTwoStep(strRec);
                return "dilljavanomess";

            }
            else if (strcmdcode == "2")
            {
                strlogicurl = strlogicurllocal;
                cancelcardsend(strRec);
                return "dilljavanomess";

            }
            else if (strcmdcode == "3")
            {
                strlogicurl = strlogicurllocal;
                ReadcardInfo(strRec);
                return "dilljavanomess";

            }



            else if (strcmdcode == "101")
            {
                // The three-digit codes hand back the operation's own text, which is a server
                // reply, an error string or a device message.
                strlogicurl = strlogicurllocal;
                string strreturn = strOpenCardTwoStep(strRec); 
                return strreturn ;

            }

            else if (strcmdcode == "102")
            {

                strlogicurl = strlogicurllocal;
                string strreturn = cancelcardsend(strRec);

                return strreturn;

            }

            else if (strcmdcode == "103")
            {

                strlogicurl = strlogicurllocal;
                string strreturn = ReadcardInfo(strRec);

                return strreturn;

            }

            else if (strcmdcode == "201")
            {
                strlogicurl = strlogicurlweb;
                string strreturn = strOpenCardTwoStep(strRec);
                return strreturn;

            }

            else if (strcmdcode == "202")
            {
                strlogicurl = strlogicurlweb;
                string strreturn = cancelcardsend(strRec);

                return strreturn;

            }

            else if (strcmdcode == "203")
            {
                strlogicurl = strlogicurlweb;
                string strreturn = ReadcardInfo(strRec);

                return strreturn;

            }
            else if (strcmdcode == "301")
            {
                strlogicurl = strlogicurlwebeb;
                string strreturn = strOpenCardTwoStep(strRec);
                return strreturn;

            }

            else if (strcmdcode == "302")
            {
                strlogicurl = strlogicurlwebeb;
                string strreturn = cancelcardsend(strRec);

                return strreturn;

            }

            else if (strcmdcode == "303")
            {
                strlogicurl = strlogicurlwebeb;
                string strreturn = ReadcardInfo(strRec);

                return strreturn;

            }

            else if (strcmdcode == "1301")
            {
                strlogicurl = strlogicurlwebeb;
                strOpenCardTwoStep(strRec);
                return "dilljavanomess";

            }
            else if (strcmdcode == "1302")
            {
                strlogicurl = strlogicurlwebeb;
                cancelcardsend(strRec);
                return "dilljavanomess";

            }
            else if (strcmdcode == "1303")
            {
                strlogicurl = strlogicurlwebeb;
                 ReadcardInfo(strRec);

                return "dilljavanomess";

            }

            else if (strcmdcode == "501")
            {
                strlogicurl = strlogicurlwebkz;
                string strreturn = strOpenCardTwoStep(strRec);
                return strreturn;

            }

            else if (strcmdcode == "502")
            {
                strlogicurl = strlogicurlwebkz;
                string strreturn = cancelcardsend(strRec);

                return strreturn;

            }

            else if (strcmdcode == "503")
            {
                strlogicurl = strlogicurlwebkz;
                string strreturn = ReadcardInfo(strRec);

                return strreturn;

            }

            else if (strcmdcode == "1501")
            {
                strlogicurl = strlogicurlwebkz;
                strOpenCardTwoStep(strRec);
                return "dilljavanomess";

            }
            else if (strcmdcode == "1502")
            {
                strlogicurl = strlogicurlwebkz;
                cancelcardsend(strRec);
                return "dilljavanomess";

            }
            else if (strcmdcode == "1503")
            {
                strlogicurl = strlogicurlwebkz;
                ReadcardInfo(strRec);

                return "dilljavanomess";

            }

            else
            {
                // An unrecognised code touches neither the device nor the server.
                return "test from javadill";
            }
        }

        /// <summary>
        /// 请求服务器给出制卡信息
        /// </summary>
        private static string createCardLast(string hotelIdentity, string lockCode, System.DateTime expectedLeaveTime, int roomId, string cardCode, string eventCode)
        {
            //hotelIdentity=12345678&lockCode=01012&expectedLeaveTime=2014-01-0112:00:00&roomId=208&cardCode=3456121345612456735345a1bc&eventCode=deac3acec71abacv
            //{"rows":null,"total":null,"msg":"成功","status":"success"}

            string apiUrl  = strlogicurl + "mineria/lock/createCardLast";
            
            MyWebShowHide.ThreadMethodPost cls=new MyWebShowHide.ThreadMethodPost();
            // Fields are joined in a fixed order. expectedLeaveTime is formatted as yyyy-MM-dd
            // HH:mm:ss, so the value carries a space and colons. The server's reply text is
            // returned unchanged.
            string strparam="hotelIdentity=" + hotelIdentity + "&lockCode=" + lockCode + "&expectedLeaveTime="
                + expectedLeaveTime.ToString( "yyyy-MM-dd HH:mm:ss") + "&roomId=" + roomId.ToString() + "&cardCode=" + cardCode + "&eventCode=" + eventCode;

            string strreturn = cls.STRWebPost(strparam, apiUrl);

            return strreturn;
        }

        /// <summary>
        /// 请求服务器 查询记录 返回制卡信息
        /// </summary>
        /// <param name="strec"></param>
        /// <returns></returns>
        public static string strOpenCardTwoStep(string strec)
        {
            //拼写卡信息 调用通讯软件 将卡数据发送给锁 读取卡信息 将结果发送服务器 根据返回信息提示是否保存或其他操作客户端对比
            //           写卡信息 与读取到的返回信息 服务器修改记录 完成一次开户操作 存储卡信息  返回成功失败

            string roomInfo = GetRoominfoFromWeb(strec); //hotelIdentity,roomId ,lockCode ,stTime ,edTime 

            // The reply is split on commas with no trimming. Type 0 needs at least five fields
            // (hotel id, room, lock code, start, end), and type 1 needs six (lock code, start,
            // end, room status, card type, card serial). Extra fields are ignored.
            string[] infolist = roomInfo.Split(',');

            // Stays empty when IntLockType is neither 0 nor 1; no device is touched then.
            string returnStr="";
           
            // Only the device work and field checks are guarded, so an exception from
            // GetRoominfoFromWeb above reaches ProRunFirst's caller. A non-numeric hotel id or
            // room, a time string shorter than 14 characters, or a device exception lands in the
            // catch.
            try
            {

                if (IntLockType == 0)
                {
                    // Too few fields is reported with code 2 and answered with err:101 plus the
                    // event code. This also covers an empty reply, because splitting it yields a
                    // single field.
                    if (infolist.Length < 5)
                    {
                        createCardFailed(strec, 2);
                        return "err:101   " + strec;
                    }

                    returnStr = openProUsbcardandsend(infolist[0],//酒店标识
                        infolist[1],//房间号
                        infolist[2],//门锁编号
                        infolist[3],//开始时间  
                        infolist[4],//结束时间
                        strec);

                }
                else if (IntLockType == 1)
                {

                    if (infolist.Length < 6)
                    {
                        createCardFailed(strec, 2);
                        return "err:101   " + strec;
                    }


                    returnStr = openLRcardandsend(infolist[0],//门锁编号
                        infolist[1],//开始时间
                        infolist[2],//结束时间
                        infolist[3],//房态
                        infolist[4],//卡片类型
                        infolist[5],//卡片编号
                        strec);

                }

            }
            catch (System.Exception err)
            {

                // The reply joins the event code, the exception message and the raw room data with
                // || and ,,,, so the caller sees what was being handled. The failure is reported
                // with code 3.
                returnStr = strec + "||"+err.Message + ",,,," + roomInfo;
                createCardFailed(strec, 3);
                 
            }



           
            return returnStr;
        }
        
        

        // 通知服务器  卡制作失败请求重新制卡
        private static string createCardFailed(string strec, int errorCode)
        {
            // Codes used in this class: 2 too few room fields, 3 exception while issuing, 4 card
            // not written or not read back, 1001 exception while cancelling, 1002 nothing usable
            // read while cancelling. Every caller here ignores the returned reply.
            string apiUrl = strlogicurl + "mineria/lock/createCardFailed";
            MyWebShowHide.ThreadMethodPost cls = new MyWebShowHide.ThreadMethodPost();
            string strparam = "eventCode=" + strec + "&errorCode=" + errorCode.ToString();

            string strreturn = cls.STRWebPost(strparam, apiUrl);
            return strreturn;
        }
        
        /// <summary>
        /// 向服务器请求 房卡信息 返回信息
        /// </summary>
        /// <param name="strec"></param>
        /// <returns>hotelIdentity,roomId ,lockCode ,stTime ,edTime </returns>
        private static string GetRoominfoFromWeb(string strec)
        {
            
            // Only the event code is sent. The reply is the comma-separated room data that
            // strOpenCardTwoStep splits.
            string apiUrl = strlogicurl + "mineria/lock/createCardSecond";
            MyWebShowHide.ThreadMethodPost cls = new MyWebShowHide.ThreadMethodPost();
            string strparam = "eventCode=" + strec;

            string strreturn = cls.STRWebPost(strparam, apiUrl);

            return strreturn;
        }

        /// <summary>
        /// 制作pro软件卡 发送到服务器 锁
        /// </summary>
        private static string openProUsbcardandsend(string hotelIdentity,//酒店标识
            string strroomid,//房间号
             string strloc,//门锁编号
             string strstm,//开始时间  
             string stretm,//结束时间
            string strec//请求码
            )
        {

            // int.Parse throws on a non-numeric hotel id before the device is opened, and
            // strOpenCardTwoStep's catch turns that into code 3.
            int inthotelid = int.Parse(hotelIdentity);
            string strlocation = strloc;

            // Both times must be yyyyMMddHHmmss digit strings, as CardtimefromSend expects.
            DateTime dttimeEnd = CardtimefromSend(stretm);
            DateTime dttimeStart = CardtimefromSend(strstm);

            // 关闭端口
            ClsDeviceProUsb.closeusb();
            // Every operation starts by closing and re-initialising the device with pauses, so it
            // works on a fresh connection. On its normal path it closes the connection again at
            // the end.
            System.Threading.Thread.Sleep(200);
            ClsDeviceProUsb.intinitusb();
            System.Threading.Thread.Sleep(200);
             
            // cardopen's return value is not checked. Success is judged only from the data read
            // back below.
            ClsDeviceProUsb.cardopen(inthotelid, dttimeStart, dttimeEnd, strlocation);
            System.Threading.Thread.Sleep(300);


            // 发送后只是写卡 不起作用  需要第二次读取数据
            ClsDeviceProUsb.cardread();
            System.Threading.Thread.Sleep(300);

            // 读取两次
            ClsDeviceProUsb.cardread();
            System.Threading.Thread.Sleep(300);

            // carddata is the buffer filled by cardread. Decoding it as UTF-8 and removing NUL
            // characters gives the text that is tested and posted below.
            string strsource = System.Text.Encoding.UTF8.GetString(ClsDeviceProUsb.carddata);//不用systext 会慢
            strsource = strsource.Replace("\0", "");

            //发送读取的结果  给服务器上保存 

            string strreturn = "-102";
            // The card counts as missing when the text is shorter than 15 characters, or when
            // FFFFFFFF is absent (IndexOf gives -1) or starts before index 10. A match at index 24
            // passes and one at index 4 fails. On a pass, the read text and the end time go to
            // createCardLast, and its reply is returned.
            if (strsource.Length < 15 || strsource.IndexOf("FFFFFFFF") < 10)
            {

                createCardFailed(strec, 4);
                strreturn = "no card";


            }
            else
            {
                //下载后读取卡信息 发送到服务器 
                strreturn = createCardLast(hotelIdentity, strloc,
                    dttimeEnd, int.Parse(strroomid), strsource, strec);

            }

            // Beep and close run after both outcomes. An exception earlier in the method skips
            // them.
            ClsDeviceProUsb.beep(200);
            System.Threading.Thread.Sleep(200);
            // 关闭端口
            ClsDeviceProUsb.closeusb();

            return strreturn;
        }
        
        
        /// <summary>
        /// 制作力尔两层卡 发送到服务器
        /// </summary>
        private static string openLRcardandsend(string strloc,//门锁编号
         string strstm,//开始时间  
         string stretm,//结束时间

            string strfansuostat,//房态  01==预订，02==在住，03==脏房，00==空房
            string strcardidcode,//卡片类型 //01== 房卡，02（入梯卡只有TW11外接感应才支持）
            string strcardserialn,//卡片编号

            string strec//请求码
            )
        {
            //已经分配过的服务器不会再分配新的 只能反申请 申请制作新的卡给旧房 
            //FFFF5555                        控制字
            //030009A6                        门锁编码，门锁ID
            //150325205024                    制卡时间 2015/3/25 20:50:24 
            //150325205024                    预期退房时间 2015/3/25 20:50:24 
            //140202224032                    实际退房时间 2014/2/2  22:40:32 （客人退房时门锁返回，由门锁提供，制卡时填写000000000000）
        
            //A6                              卡户数据 
            //02                              卡片类型(01=酒店房卡，02=酒店入梯卡)
            //0000001                         卡片编号

            DateTime dttimeEnd = CardtimefromSend(stretm);
            // The times are parsed here only to be reformatted for the lock by
            // ClsDeviceLr.CardtimeTostr below; the end time also goes to createCardLast.
            DateTime dttimeStart = CardtimefromSend(strstm);
            
              //返回 0**** 执行成功  或者 -102 等错误 
            string strreturn = "-102";

             

                // 关闭端口

                ClsDeviceLr.closecomm();
                System.Threading.Thread.Sleep(200);
                // Closes, then reopens the serial port numbered by ClsDeviceLr.intCom, so a
                // connection left by an earlier call is replaced.
                ClsDeviceLr.opencomm(ClsDeviceLr.intCom);
                System.Threading.Thread.Sleep(200);


                //门锁编号 8位 如： 12345600
                string slocation = strloc;
       
                string stimestart = ClsDeviceLr.CardtimeTostr( dttimeStart);
                 string stimeend =  ClsDeviceLr.CardtimeTostr( dttimeEnd) ;
                // The serial is cut to at most six characters with no padding, and null or empty
                // becomes 000000. For example, 1234567 becomes 123456 and 42 stays 42.
                string scardserialn = strcardserialn == null || strcardserialn=="" ? "000000" : strcardserialn.Substring(0, (strcardserialn.Length < 6 ? strcardserialn.Length : 6));
                // The card type keeps at most two characters and defaults to 01.
                string scardidcode = strcardidcode == null || strcardidcode == "" ? "01" : strcardidcode.Substring(0, (strcardidcode.Length < 2 ? strcardidcode.Length : 2));
                // The room status keeps at most two characters and defaults to 00.
                string sfansuostat = strfansuostat == null || strfansuostat == "" ? "00" : strfansuostat.Substring(0,(strfansuostat.Length<2 ? strfansuostat.Length : 2 ));
            
                 //返回 0 正确 ，1没有门锁，2没有连接门锁，3无数据，169写卡错误
                 int intreturn = ClsDeviceLr.makecard(slocation, stimestart, stimeend, sfansuostat, scardidcode, scardserialn, ClsDeviceLr.strRegserialnum);
                 // Any nonzero makecard result reports code 4, closes the port and returns before
                 // any read-back.
                 if (intreturn == 0)
                 {
                     strreturn = "create ok";

                 }
                 else
                 {
                     createCardFailed(strec, 4);
                     strreturn = "create no card";
                     System.Threading.Thread.Sleep(200);
                     ClsDeviceLr.closecomm();
                     return strreturn;
                 }

                System.Threading.Thread.Sleep(300);



                // 70-byte buffer that readcard fills. Trailing NUL bytes are stripped after
                // decoding.
                byte[] puccode = new byte[70];
                intreturn = ClsDeviceLr.readcard(puccode, ClsDeviceLr.strRegserialnum);

                string strsource = "";
                if (intreturn == 0)
                {

                    strsource = System.Text.Encoding.UTF8.GetString(puccode);//不用systext 会慢
                    strsource = strsource.Replace("\0", "");

                }
                else
                {
                    // A failed read-back after a successful write is also reported as code 4.
                    createCardFailed(strec, 4);
                    strreturn = "no card";
                    System.Threading.Thread.Sleep(200);
                    ClsDeviceLr.closecomm();
                    return strreturn;
                }               

                //发送读取的结果  给服务器上保存 
                strreturn = createCardLast(strcardserialn, strloc,
                  dttimeEnd, int.Parse(strcardidcode), strsource, strec);



                // The port closes only after the server has answered createCardLast.
                System.Threading.Thread.Sleep(200);
                ClsDeviceLr.closecomm();
                 return strreturn;

        }

        /// <summary>
        /// 取消卡 普联  读取卡号 发送到服务器 服务器修改记录 完成一次取消操作
        /// </summary>
        private static string cancelcardsend(string strec)
        {
            // Stays empty for an unknown lock type. An exception from either path is returned as
            // its message and reported with code 1001.
            string strreturn = "";

            try
            {
                if (IntLockType == 0 )
                {
                    strreturn = cancelProUsbcard(strec);
                }
                else if (IntLockType == 1)
                {
                    strreturn = cancelLRcard(strec);

                }


            }
            catch (System.Exception err)
            {

                strreturn = err.Message;

                createCardFailed(strec, 1001);

            }




            return strreturn;
        }

        /// <summary>
        /// Reads the card and then erases it. The decision whether to report the cancellation uses
        /// the data read before erasing, so the posted cardCode is the card's content from before
        /// the erase.
        /// </summary>
        private static string cancelProUsbcard(string strec)
        {

            //卡得 要操作两次
            // 关闭端口
            ClsDeviceProUsb.closeusb();
            System.Threading.Thread.Sleep(200);
            ClsDeviceProUsb.intinitusb();
            System.Threading.Thread.Sleep(300);

            ClsDeviceProUsb.cardread();
            System.Threading.Thread.Sleep(300);

            // 读取两次
            ClsDeviceProUsb.cardread();
            System.Threading.Thread.Sleep(300);

            string strsource = System.Text.Encoding.UTF8.GetString(ClsDeviceProUsb.carddata);//不用systext 会慢
            strsource = strsource.Replace("\0", "");//去积最后的字符0

            //卡得 要操作两次
            System.Threading.Thread.Sleep(200);
            // 清除卡片    断卡片后还需要重新连接
            ClsDeviceProUsb.carderase();

            System.Threading.Thread.Sleep(200);

            // 需要重复操作 才无误 
            ClsDeviceProUsb.carderase();



            string strreturn = "";
            // Same blank test as issuing, but with a 10-character minimum. When it fails the erase
            // has already been sent, and code 1002 is reported.
            if (strsource.Length < 10 || strsource.IndexOf("FFFFFFFF") < 10)
            {

                createCardFailed(strec, 1002);
                strreturn = "no card";


            }
            else
            {
                // Posts the pre-erase card text with the event code to cancelCardSecond, and the
                // server reply becomes the result.
                string apiUrl = strlogicurl + "mineria/lock/cancelCardSecond";
                MyWebShowHide.ThreadMethodPost cls = new MyWebShowHide.ThreadMethodPost();
                 string strparam = "eventCode=" + strec + "&cardCode=" + strsource;

                strreturn = cls.STRWebPost(strparam, apiUrl);

            }

            ClsDeviceProUsb.beep(100);
            System.Threading.Thread.Sleep(200);
            // 关闭端口
            ClsDeviceProUsb.closeusb();

            return strreturn;
        }
        
        /// <summary>
        /// Reads the card, deletes it, closes the port, and posts the read text to cancelCardSecond
        /// only after a successful delete. A failed read returns no card and a failed delete
        /// returns del no; neither path calls createCardFailed.
        /// </summary>
        private static string cancelLRcard(string strec)
        {
            string strreturn = "";
             

            // 关闭端口

            ClsDeviceLr.closecomm();
            System.Threading.Thread.Sleep(200);
            ClsDeviceLr.opencomm(ClsDeviceLr.intCom);
            System.Threading.Thread.Sleep(300);

            byte[] puccode = new byte[70];
            int intreturn = ClsDeviceLr.readcard(puccode, ClsDeviceLr.strRegserialnum);

            string strsource = "";
            if (intreturn == 0)
            {

                strsource = System.Text.Encoding.UTF8.GetString(puccode);//不用systext 会慢
                strsource = strsource.Replace("\0", "");

            }
            else
            {
              
                strreturn = "no card";
                System.Threading.Thread.Sleep(200);
                ClsDeviceLr.closecomm();
                return strreturn;
            }
            System.Threading.Thread.Sleep(200);
            intreturn =  ClsDeviceLr.deletecard( ClsDeviceLr.strRegserialnum);

            System.Threading.Thread.Sleep(200);
            ClsDeviceLr.closecomm();
            
            if (intreturn == 0)
            {

            //发送读取的结果  给服务器上保存 
            strreturn = "del ok";

                string apiUrl = strlogicurl + "mineria/lock/cancelCardSecond";
                MyWebShowHide.ThreadMethodPost cls = new MyWebShowHide.ThreadMethodPost();
                string strparam = "eventCode=" + strec + "&cardCode=" + strsource;

                strreturn = cls.STRWebPost(strparam, apiUrl);
                
            }

            else
            { 
                 strreturn = "del no"; 
            }


             
            return strreturn;
        }

        /// <summary>
        /// 读取卡号 要发送到服务器 服务器返回下一步操作指令 
        /// </summary>
        private static string ReadcardInfo(string strec)
        {
            string strreturn = "";

            // An exception is returned as its message text without a createCardFailed report,
            // unlike issuing and cancelling.
            try
            {
                if (IntLockType == 0)
                {
                    strreturn = ReadProUsbcardsend(strec);
                }
                else if (IntLockType == 1)
                {
                    strreturn = ReadLRcardsend(strec);

                }


            }
            catch (System.Exception err)
            {

                strreturn = err.Message;

            }




            return strreturn;

          
        }
        // 通用卡读取 指令 103
        private static string ReadProUsbcardsend(string strec)
        {
            // 关闭端口
            ClsDeviceProUsb.closeusb();
            System.Threading.Thread.Sleep(200);
            ClsDeviceProUsb.intinitusb();
            System.Threading.Thread.Sleep(300);
            ClsDeviceProUsb.cardread();
            System.Threading.Thread.Sleep(300);
            ClsDeviceProUsb.cardread();
            System.Threading.Thread.Sleep(300); 

           // There is no blank check here: whatever was read, even an empty string, is posted to
           // readCardSecond with the event code.
           string strsource = System.Text.Encoding.UTF8.GetString(ClsDeviceProUsb.carddata);//不用systext 会慢
            strsource = strsource.Replace("\0","");//去积最后的字符0
             
            string apiUrl = strlogicurl + "mineria/lock/readCardSecond";
            MyWebShowHide.ThreadMethodPost cls = new MyWebShowHide.ThreadMethodPost();
           string strparam = "eventCode=" + strec + "&cardCode=" + strsource;

            string strreturn = cls.STRWebPost(strparam, apiUrl);
             
            ClsDeviceProUsb.beep(100);
            System.Threading.Thread.Sleep(200);
            // 关闭端口
            ClsDeviceProUsb.closeusb();
            return strreturn;
        }
        
        // 通用卡读取 指令 103
        private static string ReadLRcardsend(string strec)
        {
            String strreturn = "";

            // 关闭端口
            ClsDeviceLr.closecomm();
            System.Threading.Thread.Sleep(200);
            ClsDeviceLr.opencomm(ClsDeviceLr.intCom);


             
            byte[] puccode = new byte[70];
               // The port closes right after the read, before the server call. Only a zero return
               // leads to a post; any other return gives no card.
               int intreturn=  ClsDeviceLr.readcard( puccode, ClsDeviceLr.strRegserialnum);

            
                System.Threading.Thread.Sleep(300);
                ClsDeviceLr.closecomm();


                String strsource ="";
                if (intreturn == 0)
                {

                    strsource = System.Text.Encoding.UTF8.GetString(puccode);//不用systext 会慢
                    strsource = strsource.Replace("\0", "");
                    string apiUrl = strlogicurl + "mineria/lock/readCardSecond";
                    MyWebShowHide.ThreadMethodPost cls = new MyWebShowHide.ThreadMethodPost();
                    string strparam = "eventCode=" + strec + "&cardCode=" + strsource;

                    strreturn = cls.STRWebPost(strparam, apiUrl);

                  
                }
                else
                {
                    strreturn = "no card";
                }

                 



            return strreturn;
        }

        
        /// <summary>
        /// 发送系统信息
        /// </summary>
        /// <param name="strinfo">系统信息</param>
        /// <returns></returns>
        public static string SendSysinfo(string strinfo)
        {
             
            // Posts to inputRent under whatever base address the last ProRunFirst call left in
            // strlogicurl.
            string strregurl = strlogicurl + "mineria/lock/inputRent";

            string strhotelkey = "";//从卡里读取酒店端口
            // Any failure while reading the hotel data is swallowed and leaves the value empty, so
            // the text is still sent.
            try
            {
                strhotelkey = Readhotelinfo();

            }
            catch
            {
            }
            MyWebShowHide.ThreadMethodPost cls = new MyWebShowHide.ThreadMethodPost();
            // The given text and the hotel string are joined by one space, then encoded by
            // CryptionJavadill.CoreUrl.strUrlEncode.
            string strparam = "text=" + CryptionJavadill.CoreUrl.strUrlEncode(strinfo + " " +  strhotelkey);

            string strreturn = cls.STRWebPost(strparam, strregurl);

            return strreturn;
        }

        /// <summary>
        /// 读取酒店信息
        /// </summary>
        /// <returns></returns>
        public static string Readhotelinfo()
        {
            //卡得 要操作两次
              // 关闭端口
            ClsDeviceProUsb.closeusb();
            System.Threading.Thread.Sleep(200);
            ClsDeviceProUsb.intinitusb();
            System.Threading.Thread.Sleep(300);

            ClsDeviceProUsb.cardread();
            System.Threading.Thread.Sleep(300);

            // 读取两次
            ClsDeviceProUsb.cardread();
            System.Threading.Thread.Sleep(300);

            // After the double read, ClsDeviceProUsb.strHotelinfo supplies the text. NULs are
            // removed, and the device beeps and closes as in the card operations.
            string strsource = ClsDeviceProUsb.strHotelinfo();
            strsource = strsource.Replace("\0", "");//去积最后的字符0
           
            ClsDeviceProUsb.beep(100);
            System.Threading.Thread.Sleep(200);
            // 关闭端口
            ClsDeviceProUsb.closeusb();

            return strsource;
        }
        /// <summary>
        /// 读取房卡
        /// </summary>
        /// <param name="inthotelid"></param>
        /// <returns></returns>
        public static string Readlockinfo(int inthotelid)
        {
            //卡得 要操作两次
            // 关闭端口
            ClsDeviceProUsb.closeusb();
            System.Threading.Thread.Sleep(200);
            ClsDeviceProUsb.intinitusb();
            System.Threading.Thread.Sleep(300);

            ClsDeviceProUsb.cardread();
            System.Threading.Thread.Sleep(300);

            // 读取两次
            ClsDeviceProUsb.cardread();
            System.Threading.Thread.Sleep(300);

           // Same sequence as Readhotelinfo, but the text comes from strLockinfo for the given
           // hotel id.
           string strsource = ClsDeviceProUsb.strLockinfo(inthotelid);
            strsource = strsource.Replace("\0", "");//去积最后的字符0
            
            ClsDeviceProUsb.beep(100);
            System.Threading.Thread.Sleep(200);
            // 关闭端口
            ClsDeviceProUsb.closeusb();

            return strsource;
        }

        /// <summary>
        /// 输入格式化的时间串 返回时间格式
        /// </summary>
        /// <param name="strtime"></param>
        /// <returns></returns>
        private static System.DateTime CardtimefromSend(string strtime)
        {
            //  150620100256
            System.Text.StringBuilder strbuild = new System.Text.StringBuilder();
            // Needs at least 14 characters, otherwise Substring throws
            // ArgumentOutOfRangeException. Characters 0-3 are the year, 4-5 month, 6-7 day, 8-9
            // hour, 10-11 minute and 12-13 second, so yyyyMMddHHmmss becomes yyyy-MM-dd HH:mm:ss.
            // Anything past 14 characters is ignored.
            strbuild.Append(strtime.Substring(0, 4));
            strbuild.Append("-");
            strbuild.Append(strtime.Substring(4, 2));
            strbuild.Append("-");
            strbuild.Append(strtime.Substring(6, 2));
            strbuild.Append(" ");
            strbuild.Append(strtime.Substring(8, 2));
            strbuild.Append(":");
            strbuild.Append(strtime.Substring(10, 2));
            strbuild.Append(":");
            strbuild.Append(strtime.Substring(12, 2));

            strtime = strbuild.ToString();

            // DateTime.Parse reads the rebuilt text under the current culture and throws
            // FormatException on impossible values such as month 13.
            DateTime dtworktime = DateTime.Parse(strtime);
            return dtworktime;
        }
    }
}
