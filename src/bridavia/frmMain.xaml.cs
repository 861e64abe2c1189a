/*
 * Manual test window for the USB card device: each button calls ClsDeviceProUsb directly and shows
 * the outcome in a text box, the label or a message box. The text boxes form a chain. Read card
 * fills txtcardno, the hotel button decodes an id from it into txthotelinfo, and the lock, time,
 * lose and open buttons all need that text to parse as an integer. Closing or unloading the window
 * ends the whole process.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using MyWebShowHide;

namespace bridavia
{
    public partial class frmMain : Window
    {
        public frmMain()
        {
            InitializeComponent(); 
            
        }

        private void btnVersion_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("动态库版本：" + ClsDeviceProUsb.strversion());
        }

        private void btnBeep_Click(object sender, RoutedEventArgs e)
        {
           
            ClsDeviceProUsb.beep(50);
        }

        private void btnreconection_Click(object sender, RoutedEventArgs e)
        {

            ClsDeviceProUsb.intinitusb();
            ClsDeviceProUsb.beep(100);
        }


        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Environment.Exit ends the process even if other threads or windows are still
            // running.
            this.Close();
            Environment.Exit(0);
        }

        private void btnReadCard_Click(object sender, RoutedEventArgs e)
        {
            // Reads only once, where ClsLogic reads twice. The text shown is carddata decoded as
            // UTF-8 with NULs removed.
            ClsDeviceProUsb.cardread();

            string strre = Encoding.UTF8.GetString(ClsDeviceProUsb.carddata);//不用systext 会慢

            txtcardno.Text = strre.Replace("\0", "");
        }

        private void btnhotelinfo_Click(object sender, RoutedEventArgs e)
        {
            string strre = txtcardno.Text;
            // Needs at least 32 characters. Characters 24 to 31 all being F marks a blank card.
            if (strre.Length > 31)
            {
                string strclear = strre.Substring(24, 8);
                if (strclear == "FFFFFFFF")
                {
                    txthotelinfo.Text = "空白卡";
                    return;
                }

                // Hotel id = (hex chars 10-13 mod 16384) + (hex chars 8-9 × 65536). For example,
                // 01 at index 8 and 4005 at index 10 give 16389 mod 16384 = 5, plus 65536, which
                // is 65541. Non-hex characters make Convert.ToInt32 throw inside this handler.
                string strhex = strre.Substring(10, 4);
                Int64 inthotelid = Convert.ToInt32(strhex, 16);
                inthotelid = inthotelid % 16384;
                strhex = strre.Substring(8, 2);
                inthotelid = inthotelid + Convert.ToInt32(strhex, 16) * 256 * 256;

                txthotelinfo.Text = inthotelid.ToString();
            }
        }

        private void btnlockinfo_Click(object sender, RoutedEventArgs e)
        {
            string strre = txthotelinfo.Text;
            int inthotel = 0;
            if (!int.TryParse(strre, out inthotel))
            {
                txtlockinfo.Text = "无效酒店信息";
                return;
            }
            string strLockinfo = ClsDeviceProUsb.strLockinfo(inthotel);
            txtlockinfo.Text = strLockinfo; 

        }

        private void btnlefttime_Click(object sender, RoutedEventArgs e)
        {
            string strre = txthotelinfo.Text;
            int inthotel = 0;
            if (!int.TryParse(strre, out inthotel))
            {
                txtlefttime.Text = "无效酒店信息";
                return;
            }
            string strleft = ClsDeviceProUsb.strLefttime(inthotel);
            txtlefttime.Text = strleft;
            // The returned text is also parsed back into a date and shown in the picker, which is
            // marked checked.
            DateTime timeleft = ClsDeviceProUsb.Cardtimefromstr(strleft);
            dtplefttime.Checked = true;
            dtplefttime.Value = timeleft; 
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {

            Environment.Exit(Environment.ExitCode);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
             // Arguments stored in Program.strargs are appended to the label as the count and then
             // each argument, with no separators, so arguments a and b append 2ab.
             string[] args=bridavia.Program.strargs  ;
            if (args != null && args.Length > 0)
            {



                lblState.Content += args.Length.ToString();
                foreach (string strar in args)
                {

                    lblState.Content += strar;

                }
            }
        }

        private void btncardtype_Click(object sender, RoutedEventArgs e)
        {
          string strreturn=  ClsDeviceProUsb.getCardtype();
          lblState.Content = strreturn; 
        }

        private void btnlosecard_Click(object sender, RoutedEventArgs e)
        {

            string strre = txthotelinfo.Text;
            int inthotel = 0;
            if (!int.TryParse(strre, out inthotel))
            {
                lblState.Content = "无效酒店信息";
                return;
            }
            string strreturn = ClsDeviceProUsb.cardlose(inthotel);
            lblState.Content = strreturn; 
        }

        private void btnUnRegCard_Click(object sender, RoutedEventArgs e)
        {
            string strreturn = ClsDeviceProUsb.carderase();
            lblState.Content = strreturn; 

        }

        private void btnopencard_Click(object sender, RoutedEventArgs e)
        {
            string strre = txthotelinfo.Text;
            int inthotel = 0;
            if (!int.TryParse(strre, out inthotel))
            {
                lblState.Content = "无效酒店信息";
                return;
            }


            string strLockinfo = txtlockinfo.Text;
            // Validity runs from now until the picker's value, or until now when the picker is
            // empty.
            DateTime timeleft= dtplefttime.Value ?? DateTime.Now;
            DateTime timestart = DateTime.Now;
            string strreturn = ClsDeviceProUsb.cardopen(inthotel, timestart, timeleft, strLockinfo);

            lblState.Content = strreturn; 
        }

        private void btnclose_Click(object sender, RoutedEventArgs e)
        {
          
           ClsDeviceProUsb.closeusb();
          ClsDeviceProUsb.beep(80);
        }

    }
}
