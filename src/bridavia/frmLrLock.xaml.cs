/*
 * Test window for the serial card encoder wrapped by ClsDeviceLr. It opens and closes a COM port
 * chosen from a list, reads a card into text boxes by splitting the returned text at fixed
 * offsets, and writes a card back from those same boxes. A native result of 0 is treated as
 * success and shown in lblresult; any other value shows a "no" message. Closing the window ends
 * the process.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace bridavia
{
    /// <summary>
    /// frmLrLock.xaml 的交互逻辑
    /// </summary>
    public partial class frmLrLock : Window
    {
        public frmLrLock()
        {
            InitializeComponent();
        }

        private void btnOpencomm_Click(object sender, RoutedEventArgs e)
        {
            // The index, not the port number, is passed: the list starts at "com1", so choosing
            // "com1" passes 0.
            int intcom = cmbComm.SelectedIndex;

            int intret =  ClsDeviceLr.opencomm(intcom);
            if(intret == 0)
            {
                lblresult.Content = "open ok";
                return;
            }
            lblresult.Content = "open no"; 

        }

        private void btnCloseComm_Click(object sender, RoutedEventArgs e)
        {
            int intret = ClsDeviceLr.closecomm();
            if(intret == 0)
            {
                lblresult.Content = "close ok";
                return;
            }

            lblresult.Content = "close no";
        }

        private void btndelcard_Click(object sender, RoutedEventArgs e)
        {
            int intret = ClsDeviceLr.deletecard(ClsDeviceLr.strRegserialnum);

            if (intret == 0)
            {
                lblresult.Content = "del ok";
                return;
            }

            lblresult.Content = "del no";
        }

        private void btnreadcard_Click(object sender, RoutedEventArgs e)
        {
            // The 70-byte buffer is decoded in full, NULs included, and sliced at fixed offsets
            // below.
            byte[] cardno = new byte[70];

            int intret = ClsDeviceLr.readcard(cardno, ClsDeviceLr.strRegserialnum);

            if (intret == 0)
            {
                string str = Encoding.UTF8.GetString(cardno);

                lblresult.Content = str;

                // Field layout: 0-1 card number, 3-4 lock flag, 6-11 room, 13-24 start, 26-37 end,
                // 39-44 the value shown in txthotelid; the skipped characters are separators.
                txtroomcode.Text = str.Substring(6,6);
                txtstarttime.Text = str.Substring(13,12);
                txtendtime.Text = str.Substring(26, 12);
                txthotelid.Text = str.Substring(39, 6);

                txtcardno.Text = str.Substring(0, 2);
                txtcanlock.Text = str.Substring(3, 2);

                return;
            }

            lblresult.Content = "read no"; 
        }

        private void btnopencard_Click(object sender,  RoutedEventArgs e)
        {
            string strroomnum = txtroomcode.Text;
            string strbegdate = txtstarttime.Text;
            string strenddate = txtendtime.Text;
            string strfansuostatus = txtcanlock.Text;
            string strcardid = txtcardno.Text;
            // The value shown as the hotel id is sent as makecard's card serial number argument,
            // so a read followed by a create writes the same fields back.
            string strcardserialnum = txthotelid.Text;

            int intret = ClsDeviceLr.makecard(strroomnum, strbegdate, 
                strenddate, strfansuostatus, strcardid, strcardserialnum, 
                ClsDeviceLr.strRegserialnum);

            if (intret == 0)
            {
                lblresult.Content = "create ok";
                return;
            }

            lblresult.Content = "create no";
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Ends the whole process, not only this window.
            Environment.Exit(0);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Adds "com1" through "com19", 19 entries.
            for(int i =1;i<20;i++)
            {
                cmbComm.Items.Add("com" + i);
            }

            cmbComm.SelectedIndex = 0;
        }
    }
}
