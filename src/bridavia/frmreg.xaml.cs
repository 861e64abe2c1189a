/*
 * Registers or removes a Windows URL protocol under HKEY_CLASSES_ROOT so that links using it start
 * this executable with the link as its argument, and lets the user pick and test a reader port. On
 * load the combo box is filled with com1 to com19, and its selected index is both the value saved
 * as the com setting and the start point of the auto-scan. The hotel lookup fills txtinfo, which
 * the lock lookup then parses as an id, so the hotel button must be used first. Registering,
 * unregistering, the info button and closing the window each end the process.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Security;

using System.Net.NetworkInformation;
using System.Windows.Automation;
using Microsoft.Win32;
using System.Windows.Automation.Peers;
namespace bridavia
{
    /// <summary>
    /// frmReg.xaml 的交互逻辑
    /// </summary>
    public partial class frmReg : Window
    {
        public frmReg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            for (int i = 1; i < 20; i++)
            {
                // Index i-1 holds "com"+i, so index 0 is com1 and the stored setting is this
                // zero-based index, not the port number.
                cmbLrcom.Items.Add("com" + i);
            }
            cmbLrcom.SelectedIndex = 0;

        }

        private void btnReg_Click(object sender, RoutedEventArgs e)
        {
            try
            {


                RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot;
                // Creating the nested path also creates the parent protocol key, so the OpenSubKey
                // below finds it; any failure, such as lacking write access to HKCR, goes to the
                // catch.
                rk.CreateSubKey("kzlockcarder\\DefaultIcon");
                RegistryKey key = rk.OpenSubKey("kzlockcarder", true);
                key.SetValue("", "恒通门锁读卡");
                // An empty URL Protocol value is what marks the key as a URL protocol handler for
                // the Windows shell.
                key.SetValue("URL Protocol", "");
                key = rk.OpenSubKey("kzlockcarder\\DefaultIcon", true);
                key.SetValue("", Process.GetCurrentProcess().MainModule.FileName);
                rk.CreateSubKey("kzlockcarder\\shell\\open\\command");
                key = rk.OpenSubKey("kzlockcarder\\shell\\open\\command", true);
                // The shell replaces %1 with the full invoked URL; quoting both parts keeps paths
                // with spaces intact.
                key.SetValue("", "\"" + Process.GetCurrentProcess().MainModule.FileName + "\" \"%1\"");
                key.Close();
                rk.Close();
                MessageBox.Show("驱动安装成功");
            }

            catch
            {
                MessageBox.Show("必须以管理员身份运行安装");
            }

            Environment.Exit(0);

        }

        private void btnUnreg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot;
                // Keys are deleted deepest first because DeleteSubKey fails on a key that still
                // has subkeys; with throwOnMissing true, one missing key throws and skips the
                // remaining deletions.
                rk.DeleteSubKey("kzlockcarder\\shell\\open\\command", true);
                rk.DeleteSubKey("kzlockcarder\\shell\\open", true);
                rk.DeleteSubKey("kzlockcarder\\shell", true);
                rk.DeleteSubKey("kzlockcarder\\DefaultIcon", true);

                rk.DeleteSubKey("kzlockcarder", true);
                rk.Close();
                MessageBox.Show("驱动卸载成功");
            }

            catch
            {
                MessageBox.Show("驱动卸载失败");
            }

            Environment.Exit(0);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing this window ends the whole process, not just the window.
            Environment.Exit(0);

        }

        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            String Filestr = Process.GetCurrentProcess().MainModule.FileName;
            String ret = ClsLogic.SendSysinfo(Filestr);
            MessageBox.Show(Filestr + "  driver  " + ret);
            Environment.Exit(0);

        }

        private void btnHotel_Click(object sender, RoutedEventArgs e)
        {
            String ret = ClsLogic.Readhotelinfo();
            txtinfo.Text = ret;

        }

        private void btnlock_Click(object sender, RoutedEventArgs e)
        {
            string ret = txtinfo.Text;
            if (ret == null || ret.Length < 1)
            {

                txtlockinfo.Text = "请先获取酒店信息";
                return;
            }
            int hid = 0;
            // TryParse leaves hid at 0 for non-numeric text, so the check below rejects that along
            // with zero and negative ids.
            int.TryParse(ret, out hid);
            if (hid <= 0)
            {
                txtlockinfo.Text = "无效酒店信息";
                return;
            }
            string lockinfo=ClsLogic.Readlockinfo(hid);
            txtlockinfo.Text = lockinfo;

        }

        private void btnComSet_Click(object sender, RoutedEventArgs e)
        {
            SetLrCom();
        }

        private void SetLrCom()
        {

            //SET COM
            System.Configuration.Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // Needs an existing com entry in appSettings; the saved value is the combo index, for
            // example 2 for com3.
            cfa.AppSettings.Settings["com"].Value = cmbLrcom.SelectedIndex.ToString();
            cfa.Save(ConfigurationSaveMode.Modified);
            MessageBox.Show("设置成功，重启程序生效");

        }



        private void btnLrauto_Click(object sender, RoutedEventArgs e)
        {
            for (int i = cmbLrcom.SelectedIndex; i < cmbLrcom.Items.Count; i++)
            {
                // A return of 0 counts as success: the first port that opens is closed again,
                // selected and saved, and if none opens the selection and setting stay unchanged.
                int nret = ClsDeviceLr.opencomm(i);
                if (nret == 0)
                {

                    ClsDeviceLr.closecomm();
                    cmbLrcom.SelectedIndex = i;
                    SetLrCom();
                    break;
                }
            }
        }
    }
}
