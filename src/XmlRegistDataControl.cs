/*
 * Reads and writes the printer registrations kept as PrinterStatusInformation elements in an XML
 * file under the user's Application Data folder, the same file Program seeds at start-up. Each
 * method loads the whole file, changes it in memory and saves it back, and returns false or null
 * instead of throwing on an error. datacount tracks the number of entries: getRegistData sets it,
 * addRegistData and deleteRegistData adjust it, and deleteRegistData uses it to decide when to
 * leave a placeholder instead of removing the last entry. For that reason getRegistData should run
 * before a delete.
 */
namespace DLPSTM
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Xml.Linq;

    public class XmlRegistDataControl
    {
        private const int CSIDL_APPDATA = 0x1a;     // Application Data folder
        private string xmlfilepath;
        /// <summary>
        /// Entry count as of the last load, adjusted by add and delete; a value of 1 means the next
        /// delete writes a placeholder.
        /// </summary>
        private int datacount;

        [DllImport("shell32.dll")]
        static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder, bool fCreate);
        
        public XmlRegistDataControl()
        {
            datacount = 0;

            XmlSetting app_settings = new XmlSetting();
            String[] AppDataFile = app_settings.AppDataFile;

            StringBuilder sbAppData = new StringBuilder(255);
            SHGetSpecialFolderPath(IntPtr.Zero, sbAppData, CSIDL_APPDATA, false);
            String AppData = sbAppData.ToString();
            
            // Same path that Program copies the data file to: Application Data, then folder
            // AppDataFile[0], then file AppDataFile[1].
            xmlfilepath = AppData + "\\" + AppDataFile[0] + "\\" + AppDataFile[1];
        }

        /// <summary>
        /// Returns null both when the file has no entries and when loading fails. An entry missing
        /// any of the five child elements throws inside the loop and also gives null, and datacount
        /// is then left unchanged.
        /// </summary>
        public MainPopup.PrinterStatusInformation[] getRegistData()
        {
            try
            {
                var servers = from item in XElement.Load(xmlfilepath).Elements("PrinterStatusInformation")
                              select item;

                ArrayList pilist = new ArrayList();
                MainPopup.PrinterStatusInformation[] pinfo = new MainPopup.PrinterStatusInformation[0];
                int i = 0;
                foreach (XElement server in servers)
                {
                    MainPopup.PrinterStatusInformation pri = new MainPopup.PrinterStatusInformation();
                    pri.drvinfo.DriverName = server.Element("Name").Value;
                    pri.drvinfo.PortName = server.Element("PortName").Value;
                    pri.drvinfo.IPaddress = server.Element("IPAddress").Value;
                    pri.communityname = server.Element("CommunityName").Value;
                    pri.pollingvalue = server.Element("PollingValue").Value;
                    pilist.Add(pri);
                    i++;
                }

                pinfo = (MainPopup.PrinterStatusInformation[])pilist.ToArray(typeof(MainPopup.PrinterStatusInformation));
                // An empty list becomes null, so callers test for null rather than for length 0;
                // datacount is still set to 0.
                if (pinfo.Length == 0)
                {
                    pinfo = null;
                }
                datacount = i;

                return pinfo;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Appends one entry at the end and saves it; the count rises only after the save succeeds.
        /// A duplicate Name makes later updates and deletes of that name fail, since they require
        /// exactly one match.
        /// </summary>
        public bool addRegistData(MainPopup.PrinterStatusInformation prinfo)
        {

            try
            {
                XElement doc = XElement.Load(xmlfilepath);

                XElement pinfoElement = new XElement("PrinterStatusInformation",
                    new XElement("Name", prinfo.drvinfo.DriverName),
                    new XElement("PortName", prinfo.drvinfo.PortName),
                    new XElement("IPAddress", prinfo.drvinfo.IPaddress),
                    new XElement("CommunityName", prinfo.communityname),
                    new XElement("PollingValue", prinfo.pollingvalue));
                doc.Add(pinfoElement);
                doc.Save(xmlfilepath);
            }
            catch
            {
                return false;
            }

            datacount++;

            return true;
        }

        /// <summary>
        /// Finds the entry by its current Name and overwrites all five fields, Name included; the
        /// file is saved only if every step before it succeeds.
        /// </summary>
        public bool updateRegistData(string oldname, MainPopup.PrinterStatusInformation prinfo)
        {
            try
            {

                XElement pinfoDoc = XElement.Load(xmlfilepath);

                // データ取得
                var posts = from item in pinfoDoc.Elements("PrinterStatusInformation")
                            where item.Element("Name").Value == oldname
                            select item;

                // Single throws when no entry, or more than one entry, has this name; the catch
                // turns that into false and leaves the file unchanged.
                var post = posts.Single<XElement>();      // select single one data from list
                post.Element("Name").Value = prinfo.drvinfo.DriverName;
                post.Element("PortName").Value = prinfo.drvinfo.PortName;
                post.Element("IPAddress").Value = prinfo.drvinfo.IPaddress;
                post.Element("CommunityName").Value = prinfo.communityname;
                post.Element("PollingValue").Value = prinfo.pollingvalue;
                pinfoDoc.Save(xmlfilepath);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both catches give false: the outer one for a failed load, and the inner one for a
        /// missing or duplicate name or a failed save.
        /// </summary>
        public bool deleteRegistData(string prname)
        {
            try
            {
                XElement pinfoDoc = XElement.Load(xmlfilepath);

                try
                {
                    // データ取得
                    var posts = from item in pinfoDoc.Elements("PrinterStatusInformation")
                                where item.Element("Name").Value == prname
                                select item;

                    var post = posts.Single<XElement>();      // select single one data from list

                    // With one entry left, the element becomes the "---NoData---" placeholder,
                    // with empty port and IP and the default community from SettingValue[4], while
                    // its PollingValue is kept. For example, deleting the only printer leaves one
                    // placeholder element, which RegistSetting overwrites on the next new
                    // registration.
                    if (datacount != 1)
                    {
                        post.Remove();          //xml element del
                    }
                    else
                    {
                        XmlSetting app_settings = new XmlSetting();
                        String[] SettingValue = app_settings.SettingValue;
                        post.Element("Name").Value = "---NoData---";
                        post.Element("PortName").Value = "";
                        post.Element("IPAddress").Value = "";
                        post.Element("CommunityName").Value = SettingValue[4];
                    }
                    pinfoDoc.Save(xmlfilepath);
                }
                catch
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            // The count is not lowered when the placeholder was written, since the file still
            // holds one element.
            if (datacount != 1)
            {
                datacount--;
            }

            return true;
        }
    }
}
