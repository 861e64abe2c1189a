using System;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using System.Configuration;

namespace bridavia
{
    static class Program
    {
        //用于判断是否是否那边启动的内容
        public static string StrStartWidows;
        /// <summary>
        /// Holds the raw command-line arguments for use elsewhere.
        /// </summary>
        public static string[] strargs;

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                proMain(args);
            }
            catch
            {
                // Any exception during startup or a link-driven card action ends the process
                // silently with exit code 1.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// A missing "sw", "lu" or "com" key makes the indexer return null and .Value throw, which
        /// Main turns into exit code 1.
        /// </summary>
        private static void GetSystemSetting()
        {
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            StrStartWidows = config.AppSettings.Settings["sw"].Value;

            string strLockType = config.AppSettings.Settings["lu"].Value;

            // Only the exact text "1" selects lock type 1; anything else gives 0.
            if (strLockType != null && strLockType == "1")
            {
                ClsLogic.IntLockType = 1;
            }
            else
            {
                ClsLogic.IntLockType = 0;
            }

            string strcom = config.AppSettings.Settings["com"].Value;
            int intcom = 0;

            // A value that fails to parse leaves 0, so the check below only skips negative
            // numbers.
            int.TryParse(strcom, out intcom);

            if (intcom >= 0)
            {
                ClsDeviceLr.intCom = intcom;
            }
        }

        private static void proMain(string[] args)
        {
            GetSystemSetting();
            strargs = args;

            string strarg = "";

            if (args.Length > 0)
            {
                strarg = args[0];            
            }

            if (strarg.IndexOf("kzlockcarder://") >= 0)
            {
                strarg = strarg.Replace("kzlockcarder://", "");
                strarg = strarg.Replace("/", "");
            }

            string[] strargrs = new string[0];
            if (strarg != null && strarg != "")
            {
                 // Only the first two comma-separated parts are used; any further ones are
                 // ignored.
                 strargrs = strarg.Split(',');
            }

            if (strargrs.Length >= 1)
            {

                string strmessage = ClsLogic.ProRunFirst(strargrs[0], strargrs.Length > 1 ? strargrs[1] : "");

                // This sentinel return suppresses the message box.
                if (strmessage != "dilljavanomess")
                {
                    MessageBox.Show(strmessage);
                }

                // The card action path ends here, before any window is created.
                Environment.Exit(0);

                return;
            }

            var app = new App();

            app.InitializeComponent();

            Window MyWindow;

            // "juntai" opens frmMain, "lirong" opens frmLrLock, and any other value opens frmReg.
            if (StrStartWidows == "juntai")
            {
                MyWindow = new frmMain();
            }
            else if (StrStartWidows == "lirong")
            {
                MyWindow = new frmLrLock();
            }
            else
            {
                MyWindow = new frmReg();
            }

            app.MainWindow = MyWindow;
            app.MainWindow.Show();
            // Blocks until the application shuts down.
            app.Run();
        }
    }
}
