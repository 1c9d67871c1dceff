/*
 * Starts the application. It requires the Japanese UI data file, sets the thread culture to
 * Japanese, prepares the per-user data folder and data file, and logs the OS and network adapters.
 * It then runs the main popup window only if its start-up checks pass. Settings and messages come
 * from XmlSetting string arrays, read by fixed index. The checks run in a fixed order: OS version
 * first, then a named mutex so that a second copy does not start, then installed files, executable
 * path characters and the print spooler. Any failed check shows a warning and returns from Main,
 * which ends the program.
 */
namespace DLPSTM
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Management;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    internal static class Program
    {
        /// <summary>
        /// Held from a successful WaitOne until the main window closes; it is static so it stays
        /// referenced for the whole run.
        /// </summary>
        private static Mutex mutex;
        /// <summary>
        /// CSIDL value of the per-user roaming Application Data folder, passed to
        /// SHGetSpecialFolderPath.
        /// </summary>
        private const int CSIDL_APPDATA = 26;

        [DllImport("shell32.dll")]
        private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder, bool fCreate);

        /// <summary>The entry point of this program.</summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // start up language analysis
            String culturename = null;

            String NowAppPath = System.Windows.Forms.Application.StartupPath;
            // Only the ja subfolder is checked, so culturename can only become "ja"; without that
            // file the program stops before XmlSetting is created.
            if (true == File.Exists(NowAppPath + "\\ja\\UIData.xml"))
            {
                culturename = "ja";
            }
            else
            {
                MessageBox.Show("UIData.xmlがありません。\n" + NowAppPath + "\\ja\\UIData.xml", "fit8000 ステータスモニター", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            //sets the language of the present thread
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(culturename);
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            //Installed file check
            XmlSetting app_settings = new XmlSetting();
            // XmlSetting exposes its settings as string arrays read by fixed position; for
            // example, AppDataFile[0] is used as the folder name and AppDataFile[1] as the data
            // file name under Application Data.
            String[] ErrorMessage = app_settings.ErrMessage;
            String[] Title = app_settings.Title;
            String[] InstallFile = app_settings.InstallFile;
            String[] AppDataFile = app_settings.AppDataFile;
            bool ActLog = app_settings.Log[0] == "true";
            LogControl logCtl = new LogControl();
            ControlWinDrv cwd = new ControlWinDrv();

            //create folder
            StringBuilder sbAppData = new StringBuilder(255);
            // Fills the 255-character buffer with the Application Data path, to which the data
            // folder name is appended below.
            SHGetSpecialFolderPath(IntPtr.Zero, sbAppData, CSIDL_APPDATA, false);
            String AppData = sbAppData.ToString();

            if (Directory.Exists(AppData + "\\" + AppDataFile[0]) == false)
            {
                try
                {
                    Directory.CreateDirectory(AppData + "\\" + AppDataFile[0]);
                }
                catch
                {
                    // If the data folder cannot be created, Main returns with no message and
                    // before anything is logged.
                    return;
                }
            }

            logCtl.OutputDebugLog("========== 起動 ==========");
            OperatingSystem os = Environment.OSVersion;
            String installFilepath = "";
            bool checkInstall = true;
            // Stops at the first missing file, so installFilepath keeps that file's path for the
            // error shown later; when every file is present it holds the last file's path and
            // checkInstall stays true.
            for (int i = 0; i < InstallFile.Length; i++)
            {
                installFilepath = System.IO.Path.Combine(NowAppPath, InstallFile[i]);
                if (File.Exists(installFilepath) == false)
                {
                    checkInstall = false;
                    break;
                }
            }

            // The data file is seeded only when the installation is complete; a missing install
            // file skips the copy and is reported after the mutex is taken.
            if (checkInstall == true)
            {
                //CopyFile
                if (File.Exists(AppData + "\\" + AppDataFile[0] + "\\" + AppDataFile[1]) == false)
                {
                    // Copied only when absent, so an existing user data file and the registrations
                    // in it are never overwritten.
                    File.Copy(NowAppPath + "\\" + AppDataFile[1], AppData + "\\" + AppDataFile[0] + "\\" + AppDataFile[1]);
                    FileInfo fInfo = new FileInfo(AppData + "\\" + AppDataFile[0] + "\\" + AppDataFile[1]);
                    // File.Copy carries over the source's attributes; a read-only copy is reset to
                    // Normal so that XmlRegistDataControl can later save registrations into it.
                    if ((fInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        //read only attribute
                        fInfo.Attributes = FileAttributes.Normal;
                    }
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //Principal policy
            Thread.GetDomain().SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            WindowsPrincipal wp = (WindowsPrincipal)Thread.CurrentPrincipal;

            //Double boot check
            String currentProcess = Application.ExecutablePath;
            // The mutex name is the executable's file name without its extension; for example, a
            // path ending in app.exe gives "app", so copies started from different folders share
            // one mutex.
            string mutexName = Path.ChangeExtension(Path.GetFileName(currentProcess), null);
            Program.mutex = new Mutex(false, mutexName);

            String OSName = "";

            ManagementClass managementClass = new ManagementClass("Win32_OperatingSystem");
            ManagementObjectCollection moc = managementClass.GetInstances();
            // Each WMI instance overwrites OSName, so the last Caption is what the version check
            // below sees.
            foreach (ManagementObject mo in moc)
            {
                OSName = mo["Caption"].ToString();
                logCtl.OutputDebugLog("OS : " + OSName);
            }
            moc.Dispose();
            managementClass.Dispose();

            //network config
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Only interfaces that are up, are not loopback or tunnel, and have IPv4 settings
                // are logged.
                if (ni.OperationalStatus == OperationalStatus.Up &&
                    ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && 
                    ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel && 
                    ni.GetIPProperties().GetIPv4Properties() != null)
                {
                    logCtl.OutputDebugLog("ネットワークカード : 接続名 : " + ni.Name);

                    int id = ni.GetIPProperties().GetIPv4Properties().Index;
                    if (id != NetworkInterface.LoopbackInterfaceIndex)
                    {
                        foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                        {
                            // Only IPv4 unicast addresses are written to the log.
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                logCtl.OutputDebugLog("                   : IP : " + ip.Address?.ToString());
                            }
                        }
                    }
                }
            }

            logCtl.OutputDebugLog("1");
            // Rejects major versions below 6, and 6.0 when the caption names Vista; a reported 6.1
            // passes. This runs before the mutex is taken, so nothing needs releasing.
            if (os.Version.Major < 6 || (os.Version.Major == 6 && os.Version.Minor == 0 && OSName.Contains("Vista")))
            {
                MessageBox.Show(ErrorMessage[6], Title[0], MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            // WaitOne with a zero timeout does not block: a second running copy gets false, and
            // Main ends without any message.
            if (mutex.WaitOne(0, false))
            {
                //check installed files
                if (checkInstall == false)
                {
                    MessageBox.Show(ErrorMessage[1] + "\n" + installFilepath, Title[0], MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    logCtl.OutputDebugLog("ファイル不足");
                    mutex.ReleaseMutex();
                    return;
                }
                
                //executable path character check
                if ((currentProcess.IndexOf("%") >= 0) || (currentProcess.IndexOf(";") >= 0))
                {
                    MessageBox.Show(ErrorMessage[7], Title[0], MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    logCtl.OutputDebugLog("ファイルパスNG");
                    mutex.ReleaseMutex();
                    return;
                }

                // The spooler is checked here and again when the registration dialog loads.
                if(cwd.CheckSpooler() == false)
                {
                    MessageBox.Show(ErrorMessage[15], Title[0], MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    logCtl.OutputDebugLog("スプーラ停止");
                    mutex.ReleaseMutex();
                    return;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Blocks until the main popup's message loop ends.
                Application.Run(new MainPopup());
                // Released on every way out, so that another start holding it open does not find
                // it abandoned.
                mutex.ReleaseMutex();
            }
        }
    }
}
