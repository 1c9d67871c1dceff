/*
 * Lists the local machine's print queues and matches them to network ports, so a caller can find
 * which queues use a given driver and what address their port points at. Queue data comes from
 * winspool: EnumPrinters gives the queue names, then OpenPrinter and GetPrinter give each queue's
 * driver and port. Port data comes from two sources: the WMI TCP/IP printer port class and the
 * Ports subkeys of a named port monitor in the registry. GetDriverList joins the two on port name,
 * and GetNoRegiDriverList and FindDriver filter its result. The class keeps no state between
 * calls, and GetDriverList, GetNoRegiDriverList and the port lookup return null instead of an
 * empty array.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Management;
using System.Collections.Generic;
using System.ServiceProcess;
using OLEPRNLib;

namespace DLPSTM
{
    /*--------------------------------------------------------------*/
    //プリンタのポート情報取得
    /*--------------------------------------------------------------*/
    public class ControlWinDrv
    {
        /// <summary>
        /// Nothing is initialised here. The class has no instance fields, so every method works
        /// only from its arguments and from system queries.
        /// </summary>
        public ControlWinDrv()
        {

        }

        /*--------------------------------------------------------------*/
        //プリンタドライバ情報格納用構造体
        //DriverName:ドライバ名
        //PortName:ポート名　
        //porttype:ポートタイプ(0:LPD 1:IP)
        //IPaddress:IPアドレス
        /*--------------------------------------------------------------*/
        public struct DriverInfomation
        {
            /// <summary>
            /// GetDriverList stores the print queue name here, taken from pPrinterName rather than
            /// the driver name, and FindDriver compares against it as a queue name.
            /// </summary>
            public String DriverName;
            public String PortName;
            /// <summary>
            /// Copied from LANPortInfomation.type: 1 when the port came from the WMI TCP/IP port
            /// query, 0 when it came from the port monitor's registry Ports key.
            /// </summary>
            public int porttype;            //0:LPD 1:IP
            /// <summary>
            /// For WMI ports this is the HostAddress property; for registry ports it is the port
            /// name with its first pnlen characters removed.
            /// </summary>
            public String IPaddress; 
        }

        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, ref PRINTER_DEFAULTS pDefault);

        [DllImport("winspool.drv")]
        static extern int ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// This is the overload GetPrinterInfo uses; it passes IntPtr.Zero so the printer is opened
        /// without a PRINTER_DEFAULTS structure.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool OpenPrinter(
            //プリンター オブジェクトの名前
            string pPrinterName,
            //プリンター オブジェクトのハンドル値
            out IntPtr hPrinter,
            //構造体のポインター
            IntPtr pDefault);

        /// <summary>
        /// GetPrinterInfo calls this twice: first with a null buffer and size 0 to learn the byte
        /// count in pcbNeeded, then with a buffer of that size.
        /// </summary>
        [DllImport("winspool.drv",SetLastError = true)]
        static extern bool GetPrinter(IntPtr hPrinter,Int32 dwLevel,IntPtr pPrinter,Int32 cbBuf,out Int32 pcbNeeded);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool EnumPrinterDrivers(String pName ,String pEnvironment ,uint level, IntPtr pDriverInfo ,uint cdBuf ,ref uint pcbNeeded ,ref uint pcRetruned );

        private const uint STANDARD_RIGHTS_REQUIRED = 0x000F0000;
        private const uint PRINTER_ACCESS_ADMINISTER = 0x00000004;
        private const uint PRINTER_ACCESS_USE = 0x00000008;
        private const uint PRINTER_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | PRINTER_ACCESS_ADMINISTER | PRINTER_ACCESS_USE);
        private const uint PRINTER_STATUS_OFFLINE = 0x00000080;
        private const uint PRINTER_CONTROL_PAUSE = 1;
        private const uint PRINTER_CONTROL_RESUME = 2;
        private const uint PRINTER_CONTROL_PURGE = 3;
        private const uint PRINTER_CONTROL_SET_STATUS = 4;

        

        /// <summary>
        /// GetPrinterInfo2List calls this twice in the same way: once to get the total byte count
        /// for all records, then to fill the buffer and receive the record count in pcRetruned.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool EnumPrinters(uint pFlags ,String pName ,uint level ,IntPtr pPrinterEnum, uint cdBuf ,ref uint pcbNeeded ,ref uint pcRetruned );

        //プリンタ情報構造体
        public struct PRINTER_INFO_2{
            [MarshalAs(UnmanagedType.LPStr)]
            public String pServerName ;
            [MarshalAs(UnmanagedType.LPStr)]
            public String pPrinterName ;
            [MarshalAs(UnmanagedType.LPStr)]
            public String pShareName ;
            [MarshalAs(UnmanagedType.LPStr)]
            public String pPortName ;
            [MarshalAs(UnmanagedType.LPStr)]
            public String pDriverName ;
            [MarshalAs(UnmanagedType.LPStr)]
            public String pComment ;
            [MarshalAs(UnmanagedType.LPStr)]
            public String pLocation ;
            /// <summary>
            /// Kept as a raw pointer; no method here reads the structure it points at.
            /// </summary>
            public IntPtr pDevMode ;
            [MarshalAs(UnmanagedType.LPStr)]
            public String pSepFile ;
            [MarshalAs(UnmanagedType.LPStr)]
            public String pPrintProcessor ;
            [MarshalAs(UnmanagedType.LPStr)]
            public String pDatatype ;
            [MarshalAs(UnmanagedType.LPStr)]
            public String pParameters ;
            public IntPtr pSecurityDescriptor ;
            /// <summary>
            /// GetPrinterInfo2List fills this field and the seven after it from 4-byte values in
            /// the native buffer, widened to long.
            /// </summary>
            public long Attributes ;
            public long Priority ;
            public long DefaultPriority ;
            public long StartTime ;
            public long UntilTime ;
            public long Status ;
            public long cJobs ;
            public long AveragePPM ;
        }

        /*--------------------------------------------------------------*/
        //プリンタポート情報
        //type:0:LPorDPRTポート  1:IPポート
        //PortName:ポート名　IPaddress:IPアドレス
        /*--------------------------------------------------------------*/
        public struct LANPortInfomation
        {
            public int type;           //ポートタイプ 0:LPorDPRT 1:IP
            public String PortName;    //ポート名
            public String IPaddress;   //IPアドレス
        }       

        /*--------------------------------------------------------------*/
        //プリンタオブジェクトを開く時のパラメータ構造体
        /*--------------------------------------------------------------*/
        public struct PRINTER_DEFAULTS{
            public IntPtr pDatatype ;
            public IntPtr pDevMode ;
            public uint DesiredAccess ;
        };

        /*--------------------------------------------------------------*/
        //Printerドライバ名取得
        //戻り値:印刷キューのあるドライバ名を昇順で取得
        /*--------------------------------------------------------------*/
        public String[] GetPrinterName()
        {
            ArrayList PrinterList = new ArrayList();
            // Every local queue record is fetched once, and only the queue name is kept from each.
            PRINTER_INFO_2[] p1 = GetPrinterInfo2List();

            for (int i = 0; i < p1.Length; i++)
            {
                // Queues whose port name contains the lowercase text http are skipped.
                // String.Contains is case-sensitive, so a port containing HTTP is kept.
                if (p1[i].pPortName.Contains("http") == false)
                {
                    PrinterList.Add(p1[i].pPrinterName);
                }
            }
            // ArrayList.Sort uses the default comparer, so names come back in culture-aware
            // ascending order. With no queues the result is an empty array, not null.
            PrinterList.Sort();

            return (String[])PrinterList.ToArray(typeof(String));
        }

        /*--------------------------------------------------------------*/
        //Printerドライバ名からIPアドレスを抽出
        //AllList:待ち行列のあるドライバ名リスト
        //drvList:ドライバ名リスト
        //pmname:ポートモニタ名
        //pnlength:ポート名の先頭からIPアドレスまでの長さ
        //DriverInfomation[]
        /*--------------------------------------------------------------*/
        public DriverInfomation[] GetDriverList(String[] AllList, String drvList,String pmname,int pnlen)
        {
            ArrayList res = new ArrayList();
            DriverInfomation[] DriverList = new DriverInfomation[0];
            // The port list is fetched once for all queues. It is null when neither WMI nor the
            // registry yielded a port; then no queue passes the check below and the method returns
            // null.
            LANPortInfomation[] pinfo = GetLANPortInfo(pmname,pnlen);   //プリンタポート情報

            for (int i = 0; i < AllList.Length; i++)
            {
                // Each queue is opened individually. A queue that cannot be read comes back with
                // pDriverName set to Fail, so it only matches when drvList itself is Fail.
                PRINTER_INFO_2 p1 = GetPrinterInfo(AllList[i]);             //プリンタ情報取得
                // CompareTo is culture-sensitive, and the test passes only on a zero result.
                if ((p1.pDriverName.CompareTo(drvList) == 0) && (pinfo != null))
                {
                    // pinfo is one-dimensional, so Rank is 1 and the loop covers every port. A
                    // port name found both in WMI and in the registry gives two entries for the
                    // same queue, one per match.
                    for (int j = 0; j < pinfo.Length / pinfo.Rank; j++)
                    {
                        if (p1.pPortName == pinfo[j].PortName)
                        {
                            // Example: queue Q on port P uses driver drvList, and P is listed once
                            // by WMI. This gives one entry {Q, P, 1, HostAddress of P}.
                            DriverInfomation d1 = new DriverInfomation { };

                            d1.DriverName = p1.pPrinterName;
                            d1.PortName = p1.pPortName;
                            d1.porttype = pinfo[j].type;
                            d1.IPaddress = pinfo[j].IPaddress;

                            res.Add(d1);
                        }
                    }
                }

            }

            DriverList = (DriverInfomation[])res.ToArray(typeof(DriverInfomation));
            // An empty result is turned into null, so callers must test for null rather than for
            // Length 0.
            if (DriverList.Length == 0)
            {
                DriverList = null;
            }

            return DriverList;
        }
        /*--------------------------------------------------------------*/
        //utilFormで待ち行列からリストに登録済みのものを外す処理
        //dList:待合情報(DriverInfomation[])
        //index:登録中の情報　
        /*--------------------------------------------------------------*/
        public DriverInfomation[] GetNoRegiDriverList(DriverInfomation[] dList,int index)
        {
            ArrayList res = new ArrayList();
            DriverInfomation[] DriverList = new DriverInfomation[0];

            // Registered entries are loaded through XmlRegistDataControl on every call. A null
            // result means nothing is registered, and every dList entry is kept.
            XmlRegistDataControl xmlregi = new XmlRegistDataControl();
            MainPopup.PrinterStatusInformation[] data = xmlregi.getRegistData();
            // dList is one-dimensional, so Rank is 1 and the loop covers every entry.
            for (int i = 0; i < dList.Length / dList.Rank; i++)
            {
                bool flag = true;
                if (data != null)
                {
                    for (int j = 0; j < data.Length / data.Rank; j++)
                    {
                        // The registered entry at position index is ignored, so the item being
                        // edited keeps its own queue in the list. Example: registered [A, B],
                        // index 1 and dList [A, B, C] give [B, C]; index -1 skips nothing and
                        // gives [C].
                        if (j != index)
                        {
                            // Matching is by queue name only, with ordinal string equality, and
                            // the first match ends the search.
                            if (dList[i].DriverName == data[j].drvinfo.DriverName)
                            {
                                flag = false;
                                break;
                            }
                        }
                    }
                }
                if (flag == true)
                {
                    res.Add(dList[i]);
                }
            }
            DriverList = (DriverInfomation[])res.ToArray(typeof(DriverInfomation));
            // As in GetDriverList, no remaining entries yields null.
            if (DriverList.Length == 0)
            {
                DriverList = null;
            }
            return DriverList;
        }

        /*--------------------------------------------------------------*/
        //ドライバ名からのプリンタ情報取得
        //戻り値:プリンタ情報構造体
        /*--------------------------------------------------------------*/
        PRINTER_INFO_2 GetPrinterInfo(String printerName)
        {
            PRINTER_INFO_2 pi2 = new PRINTER_INFO_2();
            Int32 nNeeded;
            IntPtr hPrinter;
            IntPtr hPrinterInfo = IntPtr.Zero;

            // Preset so that callers comparing pDriverName get a non-null value when the queue
            // cannot be opened or read. In that case every other field stays null or zero.
            pi2.pDriverName = "Fail";

            if (OpenPrinter(printerName,out hPrinter, IntPtr.Zero))
            {
                // A level 2 request with no buffer only reports the size needed. Its return value
                // is ignored, and only nNeeded is used.
                GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out nNeeded);
                if (nNeeded > 0)
                {
                    hPrinterInfo = Marshal.AllocHGlobal(nNeeded);

                    if (GetPrinter(hPrinter, 2, hPrinterInfo, nNeeded, out nNeeded))
                    {
                        // The structure is marshalled out of the unmanaged buffer before that
                        // buffer is freed below, so the string fields become managed strings.
                        pi2 = (PRINTER_INFO_2)Marshal.PtrToStructure(hPrinterInfo, typeof(PRINTER_INFO_2));
                    }
                }
            }

            // ClosePrinter and FreeHGlobal run on every path. hPrinterInfo stays IntPtr.Zero when
            // nothing was allocated, and FreeHGlobal does nothing for IntPtr.Zero.
            ClosePrinter(hPrinter);
            Marshal.FreeHGlobal(hPrinterInfo);

            return pi2;
        }

        /*--------------------------------------------------------------*/
        //LANポート情報取得
        /*--------------------------------------------------------------*/
        LANPortInfomation[] GetLANPortInfo(String pmname,int pnlen)
        {
            ArrayList PortList = new ArrayList();
            LANPortInfomation[] LANPortinfo = new LANPortInfomation[0];
            // One struct value is reused for every port. ArrayList.Add boxes a copy, so later
            // changes to p1 do not alter entries already added.
            LANPortInfomation p1 = new LANPortInfomation();

            ManagementObjectSearcher s1 = new ManagementObjectSearcher();

            // Any exception from the WMI query is swallowed. Ports added before the failure stay
            // in the list, and the registry scan below still runs.
            try
            {
                s1.Query.QueryString = "SELECT * FROM Win32_TCPIPPrinterPort";
                ManagementObjectCollection s1collection = s1.Get();

                if (s1collection.Count != 0)
                {
                    foreach (ManagementObject item in s1collection)
                    {
                        p1.type = 1;
                        // The Name and HostAddress of each Win32_TCPIPPrinterPort instance become
                        // the port name and address, with type 1.
                        p1.PortName = item["Name"].ToString();
                        p1.IPaddress = item["HostAddress"].ToString();
                        PortList.Add(p1);
                    }
                }
            }

            catch (Exception)
            {
            }            

            {               
                Microsoft.Win32.RegistryKey sKey;
                // Walks HKLM\SYSTEM\CurrentControlSet\Control\Print\Monitors, then the subkey
                // named pmname and its Ports subkey. Each subkey under Ports counts as one port.
                sKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM");
                sKey = sKey.OpenSubKey("CurrentControlSet");
                sKey = sKey.OpenSubKey("Control");
                sKey = sKey.OpenSubKey("Print");
                sKey = sKey.OpenSubKey("Monitors");
                if(sKey != null)
                {
                    sKey = sKey.OpenSubKey(pmname);
                    if (sKey != null)
                    {
                        sKey = sKey.OpenSubKey("Ports");
                        if (sKey != null)
                        {
                            foreach (string item in sKey.GetSubKeyNames())
                            {
                                p1.type = 0;
                                p1.PortName = item;
                                // The address is the port name minus its first pnlen characters;
                                // with pnlen 4, a subkey named ABCDxyz gives xyz. Each name must
                                // be at least pnlen characters long or String.Remove throws, and
                                // this block is outside the try.
                                p1.IPaddress = item.Remove(0, pnlen);
                                PortList.Add(p1);
                            }
                        }
                    }
                }
                // Only the last key reached in the chain is closed here.
                if (sKey != null)
                {
                    sKey.Close();
                }
            }
            LANPortinfo = (LANPortInfomation[])PortList.ToArray(typeof(LANPortInfomation));

            // An empty port list becomes null, which GetDriverList checks for before matching.
            if (LANPortinfo.Length == 0)
            {
                LANPortinfo = null;
            }

            return LANPortinfo;
        }
        /*--------------------------------------------------------------*/
        //ドライバの検索
        /*--------------------------------------------------------------*/
        public bool FindDriver(string findprintermame,string drivername,string pmname,int pnlength)   //指定ドライバが登録されているかチェック
        {
            // Rebuilds the full queue and port lists on each call. Returns true only on an exact,
            // case-sensitive match of findprintermame among queue names that use drivername on a
            // matching port; returns false when the list is null or nothing matches.
            string[] prname = GetPrinterName();
            DriverInfomation[] VistaDrv = GetDriverList(prname, drivername,pmname,pnlength);
            if (VistaDrv != null)
            {
                for (int x = 0; x < VistaDrv.Length; x++)
                {
                    if (VistaDrv[x].DriverName == findprintermame)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /*--------------------------------------------------------------*/
        //Printサービスの起動、停止チェック
        /*--------------------------------------------------------------*/
        public bool CheckSpooler()
        {
            // Queries the service named spooler on the local machine. Only the Stopped status
            // gives false, so pending, paused and running states all return true.
            ServiceController sv = new ServiceController("spooler", ".");
            if (sv.Status == ServiceControllerStatus.Stopped)
            {
                return false;
            }
            return true;
        }

        /*---------------------------------------------------------------*/
        //ドライバ情報取得
        //戻り値:プリンタ情報構造体
        /*---------------------------------------------------------------*/
        PRINTER_INFO_2[] GetPrinterInfo2List()
        {
            UInt32 pcbNeeded = 0;
            UInt32 pcReturned = 0;
            // The first call passes no buffer, so it only sets pcbNeeded. The second call fills a
            // buffer of that size with the same flag and level, and sets pcReturned to the record
            // count.
            EnumPrinters(0x00000002, null, 2, IntPtr.Zero, 0, ref pcbNeeded, ref pcReturned);
            IntPtr pPrinter = Marshal.AllocHGlobal((int)pcbNeeded);
            EnumPrinters(0x00000002, null, 2, pPrinter, pcbNeeded, ref pcbNeeded, ref pcReturned);

            // With no queues pcReturned is 0, and an empty array is returned.
            PRINTER_INFO_2[] Info2list = new PRINTER_INFO_2[pcReturned];

            // Records are read field by field at native pointer width. In a 32-bit process each
            // record has 21 fields of 4 bytes, 84 bytes in all. poffset carries on from one record
            // into the next, so records are read as packed back to back.
            if (IntPtr.Size == 4)
            {
                Int32 poffset = pPrinter.ToInt32();
                for (int i = 0; i < pcReturned; i++)
                {
                    //プリンタ情報取得の為のポインタ移動と構造体代入
                    Info2list[i].pServerName = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 4;
                    Info2list[i].pPrinterName = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 4;
                    Info2list[i].pShareName = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 4;
                    Info2list[i].pPortName = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 4;
                    Info2list[i].pDriverName = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 4;
                    Info2list[i].pComment = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 4;
                    Info2list[i].pLocation = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 4;
                    // pDevMode and pSecurityDescriptor are copied as raw pointers; every other
                    // pointer field is read as a string with PtrToStringAuto.
                    Info2list[i].pDevMode = Marshal.ReadIntPtr(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].pSepFile = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 4;
                    Info2list[i].pPrintProcessor = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 4;
                    Info2list[i].pDatatype = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 4;
                    Info2list[i].pParameters = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 4;
                    Info2list[i].pSecurityDescriptor = Marshal.ReadIntPtr(new IntPtr(poffset)); poffset += 4;
                    // The eight numeric fields are read as 4-byte values in both branches.
                    Info2list[i].Attributes = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].Priority = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].DefaultPriority = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].StartTime = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].UntilTime = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].Status = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].cJobs = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].AveragePPM = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                }
            }
            else if (IntPtr.Size == 8)
            {
                // In a 64-bit process the 13 pointer fields take 8 bytes each and the 8 numeric
                // fields 4 bytes each, so a record spans 104 + 32 = 136 bytes.
                Int64 poffset = pPrinter.ToInt64();
                for (int i = 0; i < pcReturned; i++)
                {
                    Info2list[i].pServerName = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 8;
                    Info2list[i].pPrinterName = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 8;
                    Info2list[i].pShareName = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 8;
                    Info2list[i].pPortName = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 8;
                    Info2list[i].pDriverName = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 8;
                    Info2list[i].pComment = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 8;
                    Info2list[i].pLocation = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 8;
                    Info2list[i].pDevMode = Marshal.ReadIntPtr(new IntPtr(poffset)); poffset += 8;
                    Info2list[i].pSepFile = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 8;
                    Info2list[i].pPrintProcessor = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 8;
                    Info2list[i].pDatatype = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 8;
                    Info2list[i].pParameters = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(new IntPtr(poffset))); poffset += 8;
                    Info2list[i].pSecurityDescriptor = Marshal.ReadIntPtr(new IntPtr(poffset)); poffset += 8;
                    Info2list[i].Attributes = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].Priority = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].DefaultPriority = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].StartTime = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].UntilTime = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].Status = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].cJobs = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                    Info2list[i].AveragePPM = Marshal.ReadInt32(new IntPtr(poffset)); poffset += 4;
                }
            }
            // The buffer is freed only after every string has been copied into a managed string.
            // If IntPtr.Size is neither 4 nor 8, the array is returned holding default entries.
            Marshal.FreeHGlobal(pPrinter);
            return Info2list;
        }

    }
}
