using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace DLPSTM
{
    /// <summary>
    /// Writes timestamped debug lines to one of two files, Log[2] and Log[3], in an
    /// application-data folder. Each file is capped at about Log[1] bytes, and the two take turns.
    /// </summary>
    public class LogControl
    {
        private const int CSIDL_APPDATA = 26;

        private string exe_path;

        private string[] Log;

        private bool bllog;

        private XmlSetting appSettings = new XmlSetting();

        private static ReaderWriterLock locker = new ReaderWriterLock();

        public LogControl()
        {
            // Logging is on only when Log[0] is exactly "true".
            this.Log = this.appSettings.Log;
            if (Log[0] == "true")
            {
                this.bllog = true;
            }
            else
            {
                this.bllog = false;
            }
            XmlSetting xmlSetting = new XmlSetting();
            string[] appDataFile = xmlSetting.AppDataFile;
            StringBuilder stringBuilder = new StringBuilder(255);
            LogControl.SHGetSpecialFolderPath(IntPtr.Zero, stringBuilder, CSIDL_APPDATA, false);
            // The folder is the roaming AppData path joined with AppDataFile[0]. Log file names
            // are appended with no separator, so they must start with one.
            this.exe_path = stringBuilder.ToString() + "\\" + appDataFile[0];
        }

        [DllImport("shell32.dll")]
        private static extern bool SHGetSpecialFolderPath(System.IntPtr hwndOwner, [Out] System.Text.StringBuilder lpszPath, int nFolder, bool fCreate);

        public void OutputDebugLog(string outputdata)
        {
            try
            {
                // This is a probe: if the first log file cannot be opened for writing, logging is
                // switched off for the rest of this instance's life. It takes the lock, so a line
                // being appended by another thread does not fail it.
                LogControl.locker.AcquireWriterLock(int.MaxValue);
                using (File.OpenWrite(this.exe_path + this.Log[2]))
                {
                }
            }
            catch
            {
                this.bllog = false;
            }
            finally
            {
                LogControl.locker.ReleaseWriterLock();
            }
            if (this.bllog)
            {
                int num = 0;
                FileInfo[] array;
                try
                {
                    // The lock is static, so all LogControl instances in the process share it;
                    // separate processes are not serialized by it.
                    LogControl.locker.AcquireWriterLock(int.MaxValue);
                    if (!File.Exists(this.exe_path + this.Log[2]))
                    {
                        File.AppendAllText(this.exe_path + this.Log[2], "");
                    }
                    if (!File.Exists(this.exe_path + this.Log[3]))
                    {
                        File.AppendAllText(this.exe_path + this.Log[3], "");
                    }
                    array = new FileInfo[]
                    {
                        new FileInfo(this.exe_path + this.Log[2]),
                        new FileInfo(this.exe_path + this.Log[3])
                    };
                    long length = array[0].Length;
                    long length2 = array[1].Length;
                    DateTime lastWriteTime = array[0].LastWriteTime;
                    DateTime lastWriteTime2 = array[1].LastWriteTime;
                    // The file is chosen as follows. The first file is used while it is below
                    // the limit, then the second. When both are full, the older file, by last
                    // write time, is deleted and rewritten. For example, with a limit of 1000,
                    // sizes 1200 and 1500, and the first file older, the first file is deleted and
                    // the line goes into a new file. The lock is held until then, so a file is
                    // never deleted while another thread appends to it.
                    long num2 = long.Parse(this.Log[1]);
                    if (length == 0L)
                    {
                        num = 0;
                    }
                    else if (length < num2)
                    {
                        num = 0;
                    }
                    else if (length2 < num2)
                    {
                        num = 1;
                    }
                    else
                    {
                        if (lastWriteTime <= lastWriteTime2)
                        {
                            num = 0;
                        }
                        else
                        {
                            num = 1;
                        }
                        // A read-only file would make Delete throw, so the attribute is cleared
                        // first.
                        if ((array[num].Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            array[num].Attributes = FileAttributes.Normal;
                        }
                        array[num].Delete();
                    }
                }
                finally
                {
                    LogControl.locker.ReleaseWriterLock();
                }
                try
                {
                    LogControl.locker.AcquireWriterLock(int.MaxValue);
                    string str = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff");
                    // Write failures are swallowed, so a failed log write never reaches the
                    // caller.
                    File.AppendAllText(array[num].FullName, str + ":" + outputdata + Environment.NewLine);
                }
                catch
                {
                }
                finally
                {
                    LogControl.locker.ReleaseWriterLock();
                }
            }
        }
    }
}
