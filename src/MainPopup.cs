/*
 * Runs a tray-resident window that lists the registered printers and polls each one's status on
 * its own background worker. On load it copies string tables from appSettings and checks the
 * printers read through XmlRegistDataControl against the installed drivers. It then fills the list
 * and starts one BackgroundWorker per prinfo entry. Each worker loops: it checks the spooler, the
 * driver, its port and whether a job is printing, and it queries SNMP while printing or while the
 * window is Normal. It stores an integer code as text in prinfo[i] and reports i, and
 * PrStatus_State on the UI thread turns that code into a status text and may restore the window
 * and open the detail view. The settings menu and exit both cancel every worker first.
 */
using System;
using System.Collections;
using System.Text;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.IO;
using System.Printing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;

namespace DLPSTM
{
	public partial class MainPopup : Form
	{
		/// <summary>
		/// String tables copied from appSettings once in MainPopup_Load; the rest of the class
		/// reads them by fixed index, for example MainPopupUI[0..4] for the three column headers
		/// and two buttons, and PopupStatusInfo[0..13] for the status texts.
		/// </summary>
		private string[] DipTitleUI;
		private string[] MainPopupUI;
		private string[] PopupStatusInfo;
		private string[] MenuUI;
		private string[] PrinterStatusInfo;
		private string[] WinDrvInfo;
		private string[] SettingValue;
		private string[] SuppliessInfo;
		private string[] OidInfo;
		private string[] TargetPrinter;
		private string[] InstallFile;
		private string[] AppDataFile;
		private string[] InfoMessage;
		private string[] ErrMessage;

		/// <summary>
		/// Detail window, recreated only when null or disposed; the close button and the settings
		/// menu both stop its timer and close it.
		/// </summary>
		private DetailStatus DispDetailStatus;
		/// <summary>
		/// Settings dialog, shown modally at first start when nothing is registered and from the
		/// tray menu; reset to null after use so the next request builds a new one.
		/// </summary>
		private SettingStatus DispSettingStatus;
		public LogControl LogCtl;

		private ControlWinDrv Ctrlwd;
		private XmlRegistDataControl xrdc;
		/// <summary>
		/// One entry per monitored printer, shared with the worker threads: worker i writes only
		/// prinfo[i], and PrStatus_State reads it on the UI thread. Because this is an array of
		/// structs, writes through prinfo[i].field change the element itself.
		/// </summary>
		public MainPopup.PrinterStatusInformation[] prinfo;
		private MessageControl MsgCtl;
		/// <summary>
		/// Status message table parsed from PrinterStatusInfo, indexed by status code, so
		/// psmi[k].codemsg is the message logged for code k; entries 4, 6, 8 to 28, 29 and 30 are
		/// also compared with the SNMP description.
		/// </summary>
		private DetailStatus.PrinterStatusMessageInformation[] psmi;

		/// <summary>
		/// Row index of the last selected printer, set by a mouse click on the list and by an
		/// automatic popup.
		/// </summary>
		public int selectindex;
		/// <summary>
		/// One worker per prinfo entry, rebuilt by Set_BackGroundworker; all are cancelled before
		/// the settings dialog and on exit.
		/// </summary>
		private BackgroundWorker[] statusworkers;
		/// <summary>
		/// True only while the window is open because PrStatus_State restored it; it is then
		/// minimized again once every printer reaches a quiet status. Every user show or hide
		/// clears it.
		/// </summary>
		private bool blautopopup;

		// Set file location (CSIDL_APPDATA)
		private const int CSIDL_APPDATA = 0x1a;

		public string exe_path = Application.StartupPath;
		/// <summary>
		/// Source of every string table copied in MainPopup_Load.
		/// </summary>
		public XmlSetting appSettings = new XmlSetting();

		// Writable Check
		[System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderPath")]
		private static extern bool SHGetSpecialFolderPath(
			IntPtr hwndOwner,
			[System.Runtime.InteropServices.Out] System.Text.StringBuilder lpszPath,
			int nFolder,
			bool fCreate);

		// -----------------------
		//		Constructor
		// -----------------------
		public MainPopup()
		{
			InitializeComponent();
		}

		// -------------------------------------------------
		//		Events handlers that run in a form
		// -------------------------------------------------
		private void MainPopup_Load(object sender, EventArgs e)
		{
			// Mono raises Load again whenever it recreates the window handle (a ShowInTaskbar
			// change); the form is set up once.
			if (LogCtl != null)
			{
				return;
			}
			DipTitleUI = appSettings.Title;
			MainPopupUI = appSettings.MainPopupUI;
			PopupStatusInfo = appSettings.PopupStatusInfo;
			MenuUI = appSettings.MenuUI;
			PrinterStatusInfo = appSettings.PrinterStatusInfo;
			WinDrvInfo = appSettings.WinDrvInfo;
			SettingValue = appSettings.SettingValue;
			SuppliessInfo = appSettings.SuppliesInfo;
			OidInfo = appSettings.OidInfo;
			TargetPrinter = appSettings.TargetPrinter;
			InstallFile = appSettings.InstallFile;
			AppDataFile = appSettings.AppDataFile;
			InfoMessage = appSettings.InfoMessage;
			ErrMessage = appSettings.ErrMessage;

			Ctrlwd = new ControlWinDrv();
			MsgCtl = new MessageControl();
			LogCtl = new LogControl();

			// Builds psmi: each PrinterStatusInfo entry holds five fields separated by ':::', in
			// the order codenum, codename, codemsg, imagefile, stdescription; buff[4] is read for
			// every entry, so an entry with fewer fields throws IndexOutOfRangeException.
			ArrayList plist = new ArrayList();
			psmi = new DetailStatus.PrinterStatusMessageInformation[0];
			for (int i = 0; i < PrinterStatusInfo.Length; i++)
			{
				string[] splitstr = { ":::" };
				string[] buff = PrinterStatusInfo[i].Split(splitstr, StringSplitOptions.None);
				DetailStatus.PrinterStatusMessageInformation ps_t1 = new DetailStatus.PrinterStatusMessageInformation();
				ps_t1.codenum = buff[0];
				ps_t1.codename = buff[1];
				ps_t1.codemsg = buff[2];
				ps_t1.imagefile = buff[3];
				ps_t1.stdescription = buff[4];
				plist.Add(ps_t1);
			}
			psmi = (DetailStatus.PrinterStatusMessageInformation[])plist.ToArray(typeof(DetailStatus.PrinterStatusMessageInformation));

			this.Text = DipTitleUI[0];
			tray_notifyIcon1.Text = DipTitleUI[0];

			driver_columnHeader2.Text = MainPopupUI[0];
			ipaddr_columnHeader3.Text = MainPopupUI[1];
			status_columnHeader4.Text = MainPopupUI[2];
			detailview_button1.Text = MainPopupUI[3];
			// Stays disabled until a list row is selected; Main_listView1_SelectedIndexChanged
			// toggles it.
			detailview_button1.Enabled = false;
			close_button2.Text = MainPopupUI[4];

			setting_ToolStripMenuItem.Text = MenuUI[0];
			// The settings menu is disabled whenever the probe file under the application data
			// folder cannot be opened for writing.
			if (!(IsWritable()))
			{
				setting_ToolStripMenuItem.Enabled = false;
			}
			exit_ToolStripMenuItem.Text = MenuUI[1];

			xrdc = new XmlRegistDataControl();
			// A null result leads to the warning and close in the outer else; an entry at index 0
			// whose DriverName is '---NoData---' marks an empty registry.
			prinfo = xrdc.getRegistData();

			bool nowritableFlag = false;

			if (prinfo != null)
			{
				main_listView1.Items.Clear();
				
				// Installed printers with driver, port and IP, filtered by the WinDrvInfo values;
				// the result may be null, which the inner loop checks.
				string[] wd_name = Ctrlwd.GetPrinterName();
				ControlWinDrv.DriverInfomation[] wd_dr = Ctrlwd.GetDriverList(wd_name, WinDrvInfo[2], WinDrvInfo[0], WinDrvInfo[1].Length);
				// For each registered printer: an installed driver with a different port has its
				// new port, IP and port type written back, and a driver no longer installed is
				// deleted with a warning naming it. Both changes need IsWritable; if either is
				// needed while the file is read-only, the form warns once after the loop and
				// closes.
				if (prinfo[0].drvinfo.DriverName != "---NoData---")
				{
					// Rank is 1 for this one-dimensional array, so the bound equals Length.
					for (int i = 0; i < prinfo.Length / prinfo.Rank; i++)
					{
						bool findflag = false;
						if (wd_dr != null) {
							for (int j = 0; j < wd_dr.Length / wd_dr.Rank; j++)
							{
								if (prinfo[i].drvinfo.DriverName == wd_dr[j].DriverName)
								{
									findflag = true;
									if (prinfo[i].drvinfo.PortName != wd_dr[j].PortName)
									{
										if (IsWritable())
										{
											prinfo[i].drvinfo.PortName = wd_dr[j].PortName;
											prinfo[i].drvinfo.IPaddress = wd_dr[j].IPaddress;
											prinfo[i].drvinfo.porttype = wd_dr[j].porttype;
											xrdc.updateRegistData(prinfo[i].drvinfo.DriverName, prinfo[i]);
										}
										else
										{
											nowritableFlag = true;
										}
									}
									break;
								}
							}
						}
						if (!findflag)
						{
							if (IsWritable())
							{
								xrdc.deleteRegistData(prinfo[i].drvinfo.DriverName);
								string str = ErrMessage[14].Replace("%NAME%", prinfo[i].drvinfo.DriverName);
								MsgCtl.WarningMessage(str, this.Text);
							}
							else
							{
								nowritableFlag = true;
							}
						}
					}
					if (nowritableFlag) { 
						MsgCtl.WarningMessage(ErrMessage[16], this.Text);
						Close();
						return;
					}
					// Reloads so that deletions and port updates show up in prinfo.
					prinfo = xrdc.getRegistData();
				}
				// When nothing is registered and settings are writable, the settings dialog opens
				// modally with the tray menu disabled, then the data is reloaded; if it is still
				// empty, or if settings cannot be written, the form closes.
				if (prinfo[0].drvinfo.DriverName == "---NoData---")
				{
					if (IsWritable())
					{
						contextMenuStrip1.Enabled = false;
						MsgCtl.InformationMessage_OK(InfoMessage[9], this.Text);
						DispSettingStatus = new SettingStatus();
						DispSettingStatus.StartPosition = FormStartPosition.CenterScreen;
						DispSettingStatus.ShowDialog(this);
						prinfo = xrdc.getRegistData();
						contextMenuStrip1.Enabled = true;
						if (prinfo[0].drvinfo.DriverName == "---NoData---")
						{
							MsgCtl.WarningMessage(ErrMessage[12], this.Text);
							LogCtl.OutputDebugLog("Error : 監視するプリンター登録なし");
							Close();
							return;
						}
						DispSettingStatus = null;
					}
					else
					{
						MsgCtl.InformationMessage_OK(InfoMessage[12], this.Text);
						Close();
						return;
					}
				}
			}
			else
			{
				MsgCtl.WarningMessage(ErrMessage[13], this.Text);
				Close();
				return;
			}

			// Every row starts with status 35 and its text, PopupStatusInfo[12], until its worker
			// reports; popupdisply false lets the first alert pop up.
			LogCtl.OutputDebugLog("監視リスト :");
			for (int i = 0; i < prinfo.Length; i++)
			{
				ListViewItem item;
				item = main_listView1.Items.Add(prinfo[i].drvinfo.DriverName);
				item.SubItems.Add(prinfo[i].drvinfo.IPaddress);
				item.SubItems.Add(PopupStatusInfo[12]); //通信中
				prinfo[i].statusinfo.ststatus = "35";
				prinfo[i].popupdisply = false;
				LogCtl.OutputDebugLog("    [" + i.ToString() + "] : " + prinfo[i].drvinfo.DriverName + "/PortName:" + prinfo[i].drvinfo.PortName + "/IPaddress:" + prinfo[i].drvinfo.IPaddress);

			}
			// The form starts hidden in the tray with no taskbar button. The workers start only
			// after the rows exist, because PrStatus_State writes to row i by index.
			blautopopup = false;
			TopMost = true;
			TopMost = false;
			ShowInTaskbar = false;
			WindowState = FormWindowState.Minimized;
			this.Hide();
			Set_BackGroundworker();
		}

		/// <summary>
		/// Opens at most one non-modal detail window; a click while one is open does nothing.
		/// </summary>
		private void Detailview_button1_Click(object sender, EventArgs e)
		{
			if (DispDetailStatus == null || DispDetailStatus.IsDisposed)
			{
				DispDetailStatus = new DetailStatus();
				DispDetailStatus.StartPosition = FormStartPosition.CenterScreen;
				DispDetailStatus.Show(this);
			}
		}
		/// <summary>
		/// Hides to the tray instead of closing, so the workers keep polling; clearing blautopopup
		/// also stops the automatic re-minimize.
		/// </summary>
		private void Close_button2_Click(object sender, EventArgs e)
		{
			if (DispDetailStatus != null)
			{
				DispDetailStatus.review_timer1.Stop();
				DispDetailStatus.Close();
			}
			ShowInTaskbar = false;
			WindowState = FormWindowState.Minimized;
			this.Hide();
			blautopopup = false;
		}
		/// <summary>
		/// Restores the window from the tray; clearing blautopopup keeps it open until the user
		/// hides it.
		/// </summary>
		private void NotifyIcon1_DoubleClick(object sender, EventArgs e)
		{
			this.Visible = true;
			ShowInTaskbar = true;
			// Under Mono the change recreates the window, whose list draws no column headers
			// until it is laid out again.
			main_listView1.BeginUpdate();
			main_listView1.EndUpdate();
			if (WindowState == FormWindowState.Minimized)
			{
				WindowState = FormWindowState.Normal;
			}
			Activate();
			blautopopup = false;
		}
		/// <summary>
		/// Cancels every worker, because the list, prinfo and the workers are rebuilt after the
		/// settings dialog.
		/// </summary>
		private void Setting_ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < statusworkers.Length; i++)
			{
				statusworkers[i].CancelAsync();
			}
			System.Threading.Thread.Sleep(500);
			// When hidden, the window is shown in Normal state and then hidden again, so it is no
			// longer Minimized while the dialog runs.
			if (!this.Visible)
			{
				this.Visible = true;
				ShowInTaskbar = true;
				if (WindowState == FormWindowState.Minimized)
				{
					WindowState = FormWindowState.Normal;
				}
				this.Hide();
			}
			LogCtl.OutputDebugLog("==================== 監視終了(設定変更) ====================");
			if (DispDetailStatus != null)
			{
				DispDetailStatus.review_timer1.Stop();
				DispDetailStatus.Close();
			}
			// A new dialog opens only if none is live; after it closes, prinfo is reloaded, every
			// row is reset to status 35, and a new set of workers starts for the new list.
			if (DispSettingStatus == null || DispSettingStatus.IsDisposed)
			{
				DispSettingStatus = new SettingStatus();
				DispSettingStatus.StartPosition = FormStartPosition.CenterScreen;
				DispSettingStatus.ShowDialog(this);
				prinfo = xrdc.getRegistData();
				if (prinfo[0].drvinfo.DriverName == "---NoData---")
				{
					MsgCtl.WarningMessage(ErrMessage[12], this.Text);
					LogCtl.OutputDebugLog("Error : 監視するプリンター登録なし");
					Close();
				}

				LogCtl.OutputDebugLog("監視リスト(設定変更) :");
				main_listView1.Items.Clear();
				for (int i = 0; i < prinfo.Length / prinfo.Rank; i++)
				{
					ListViewItem item;
					item = main_listView1.Items.Add(prinfo[i].drvinfo.DriverName);
					item.SubItems.Add(prinfo[i].drvinfo.IPaddress);
					item.SubItems.Add(PopupStatusInfo[12]); //通信中
					prinfo[i].statusinfo.ststatus = "35";
					prinfo[i].popupdisply = false;
					LogCtl.OutputDebugLog("    [" + i.ToString() + "] : " + prinfo[i].drvinfo.DriverName + "/PortName:" + prinfo[i].drvinfo.PortName + "/IPaddress:" + prinfo[i].drvinfo.IPaddress);
				}
				detailview_button1.Enabled = false;
				Set_BackGroundworker();
				DispSettingStatus = null;
			}
		}
		/// <summary>
		/// Only after a Yes answer are the workers cancelled and the application exited.
		/// </summary>
		private void Exit_ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (MsgCtl.InformationMessage_YN(InfoMessage[10], this.Text) == DialogResult.Yes)
			{
				for (int i = 0; i < statusworkers.Length; i++)
				{
					statusworkers[i].CancelAsync();
				}
				System.Threading.Thread.Sleep(500);
				Application.Exit();
			}
		}

		/// <summary>
		/// Minimizing by any path hides the form and its taskbar button, which leaves the tray icon
		/// as the way back.
		/// </summary>
		private void MainPopup_ClientSizeChanged(object sender, EventArgs e)
		{
			if (WindowState == FormWindowState.Minimized)
			{
				this.Hide();
				ShowInTaskbar = false;
				tray_notifyIcon1.Visible = true;
			}
		}
		private void Main_listView1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (main_listView1.SelectedItems.Count == 0)
			{
				detailview_button1.Enabled = false;
			}
			else
			{
				detailview_button1.Enabled = true;
			}
		}
		/// <summary>
		/// Opens the detail view through the same path as the button; PerformClick does nothing
		/// while the button is disabled.
		/// </summary>
		private void Main_listView1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			detailview_button1.PerformClick();
		}
		/// <summary>
		/// Records the clicked row; with MultiSelect off, at most one item is selected.
		/// </summary>
		private void Main_listView1_MouseClick(object sender, MouseEventArgs e)
		{
			selectindex = main_listView1.SelectedItems[0].Index;
		}
		// ----------------------------------------
		//		BACKGROUND WORKER
		// ----------------------------------------
		private void Set_BackGroundworker()
		{
			// Each worker gets its row index as the argument and reports that same index as its
			// progress value, which PrStatus_State uses to find the row and the prinfo entry.
			// ProgressChanged and RunWorkerCompleted run on the UI thread because the workers are
			// started there.
			statusworkers = new BackgroundWorker[prinfo.Length];
			for (int i = 0; i < statusworkers.Length; i++)
			{
				statusworkers[i] = new BackgroundWorker();
				statusworkers[i].WorkerReportsProgress = true;
				statusworkers[i].WorkerSupportsCancellation = true;

				statusworkers[i].DoWork += new System.ComponentModel.DoWorkEventHandler(PrStatus_DoWork);
				statusworkers[i].RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(PrStatus_End);
				statusworkers[i].ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(PrStatus_State);
				statusworkers[i].RunWorkerAsync(i);
			}
			LogCtl.OutputDebugLog("==================== 監視スタート ====================");
		}
		private void PrStatus_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			// The local ststatus and blprinting carry over between iterations; the starting 35
			// matches the value written to each row at load.
			int i = (int)e.Argument;
			Stopwatch sw = new Stopwatch();

			bool blprinting = false;
			int ststatus = 35;

			while (true)
			{
				// A stopped spooler ends the loop without setting Cancel, so PrStatus_End warns
				// and closes the form.
				if (!Ctrlwd.CheckSpooler())
				{
					return;
				}
				sw.Start();
				bool blWindowFlag = false;

				// While the window is Normal, every printer is polled at its full interval even
				// when nothing is printing.
				if (WindowState == FormWindowState.Normal) { 
					blWindowFlag = true;
				}

				// Keeps the previous cycle's status, so log lines and the popup re-arm in
				// PrStatus_State fire only on changes.
				prinfo[i].statusinfo.beforeststatus = prinfo[i].statusinfo.ststatus;

				// The cancel flag, set outside this loop, is consumed once: the previous status is
				// forced to 35 and printing is cleared, so the next alert counts as a change.
				if (prinfo[i].statusinfo.blcanceljob)
				{
					prinfo[i].statusinfo.blcanceljob = false;
					prinfo[i].statusinfo.beforeststatus = "35";
					blprinting = false;
				}
				// A missing driver gives status 36 and skips both the queue check and SNMP for
				// this cycle.
				bool blfind_dr = Ctrlwd.FindDriver(prinfo[i].drvinfo.DriverName, WinDrvInfo[2], WinDrvInfo[0], WinDrvInfo[1].Length);
				if (!blfind_dr)
				{
					ststatus = 36;  //プリンタドライバなし
					prinfo[i].statusinfo.blprinting = false;
					blprinting = false;
					LogCtl.OutputDebugLog("    [" + i.ToString() + "] : " + prinfo[i].drvinfo.DriverName + " : ドライバなし");
				}
				else
				{
					string[] wd_name = Ctrlwd.GetPrinterName();
					// The port is checked again every cycle; a changed port is saved when
					// writable, and otherwise the status is set to 36.
					ControlWinDrv.DriverInfomation[] wd_dr = Ctrlwd.GetDriverList(wd_name, WinDrvInfo[2], WinDrvInfo[0], WinDrvInfo[1].Length);
					for (int j = 0; j < wd_dr.Length / wd_dr.Rank; j++)
					{
						if (prinfo[i].drvinfo.DriverName == wd_dr[j].DriverName)
						{
							if (prinfo[i].drvinfo.PortName != wd_dr[j].PortName)
							{
								if (IsWritable())
								{
									prinfo[i].drvinfo.PortName = wd_dr[j].PortName;
									prinfo[i].drvinfo.IPaddress = wd_dr[j].IPaddress;
									prinfo[i].drvinfo.porttype = wd_dr[j].porttype;
									xrdc.updateRegistData(prinfo[i].drvinfo.DriverName, prinfo[i]);
									prinfo[i].statusinfo.blprinting = false;
									blprinting = false;
									ststatus = 35;
								}
								else
								{
									ststatus = 36;
								}
							}
							break;
						}
					}
				}
				if (blfind_dr)
				{
					// The print queue is looked up by driver name, and any job currently printing
					// sets the printing flag. The flag is not cleared here when no job prints; it
					// is cleared only by the cancel flag, a missing driver, a port update, a
					// non-target device or a printer type of '3'.
					LocalPrintServer prnServer = new LocalPrintServer();
					PrintQueue prnQueue = prnServer.GetPrintQueue(prinfo[i].drvinfo.DriverName);
					if (prnQueue != null)
					{
						PrintJobInfoCollection prnJobs = prnQueue.GetPrintJobInfoCollection();
						if (prnJobs != null)
						{
							foreach (PrintSystemJobInfo job in prnJobs)
							{
								if (job.IsPrinting)
								{
									prinfo[i].statusinfo.blprinting = true;
									blprinting = true;
									break;
								}
							}
						}
					}
				}
				
				// SNMP is queried only while a job prints or the window is open; otherwise the
				// cycle just publishes the current code and sleeps 100 ms.
				if ((blprinting || blWindowFlag) && blfind_dr)
				{	
					OLEPRNLib.SNMP snmp = new OLEPRNLib.SNMPClass();
					// SettingValue[2] and [3] are parsed as the two integer arguments of Open,
					// which is outside the try, so a non-numeric value throws here.
					snmp.Open(prinfo[i].drvinfo.IPaddress, prinfo[i].communityname, int.Parse(SettingValue[2]), int.Parse(SettingValue[3]));
					try
					{
						// The first value read must equal one of the TargetPrinter strings; any
						// other device gets 31 and clears the printing flag.
						string pr_sysobjectID = Convert.ToString(snmp.Get(OidInfo[0]));

						bool chk_syobjid = false;

						if (pr_sysobjectID != null)
						{
							for (int k = 0; k < TargetPrinter.Length; k++)
							{
								if (pr_sysobjectID == TargetPrinter[k])
								{
									chk_syobjid = true;
									break;
								}
							}
						}
						if (!chk_syobjid)
						{
							ststatus = 31;   //例外
							blprinting = false;
							if (prinfo[i].statusinfo.beforeststatus != ststatus.ToString()) {
								LogCtl.OutputDebugLog("    [" + i.ToString() + "] : " + prinfo[i].drvinfo.DriverName + " : 対象外装置");
							}
						}
						else
						{
							string pr_printerType = Convert.ToString(snmp.Get(OidInfo[1]));

							bool chk_printertype = false;
						 
							// A printer type of '4' turns a running result (0) into 32; '3' clears
							// the printing flag, so the next cycle polls only if the window is
							// open.
							if (pr_printerType == "4")
							{
								chk_printertype = true;
							}
							else if (pr_printerType == "3")
							{
								blprinting = false;
							}
							ststatus = GetSNMPPrinterStatus(snmp, i);
							if (chk_printertype && ststatus == 0)
							{
								ststatus = 32;   //例外
							}

							// The supply result replaces the printer result only when the printer
							// result is outside 1..31. For example, printer 0 with a supply near
							// life gives 33, while printer 1 with the same supply stays 1. A
							// supply failure returns 31, which also replaces 0 or 32.
							int retn_sttus = GetSNMPSupplyStatus(snmp, i);
							if (retn_sttus != -1)
							{
								if ( ( ststatus < 1 ) || ( ststatus > 31 ) )
								{
									ststatus = retn_sttus;
								}
							}
						}
					}
					catch
					{
						// Any exception from the SNMP reads gives 31; the log line is written only
						// when the status changes.
						ststatus = 31;   //例外
						if (prinfo[i].statusinfo.beforeststatus != ststatus.ToString()) {
							LogCtl.OutputDebugLog("    [" + i.ToString() + "] : " + prinfo[i].drvinfo.DriverName + " : 例外発生(SNMP取得NG)");
						}
					}
					finally
					{
						snmp.Close();
					}
				}
				// Publishes this row's result before reporting, since the UI thread reads it in
				// PrStatus_State.
				prinfo[i].statusinfo.ststatus = ststatus.ToString();
				prinfo[i].statusinfo.blprinting = blprinting;
				worker.ReportProgress(i);
				
				sw.Stop();
				if (blprinting || blWindowFlag)
				{
					// Waits out the rest of the polling interval in one-second steps, checking
					// cancellation and the spooler each second. Example: pollingvalue '10' and
					// 1,200 ms spent give 10,000 - 700 = 9,300 ms, so nine one-second sleeps.
					int waittime = int.Parse(prinfo[i].pollingvalue) * 1000 - ((int)sw.ElapsedMilliseconds - 500);
					for (int pcnt = 1; pcnt <= waittime / 1000; pcnt++ )
					{
						if (worker.CancellationPending)
						{
							e.Cancel = true;
							return;
						}
						if (!Ctrlwd.CheckSpooler())
						{
							return;
						}
						System.Threading.Thread.Sleep(1000);
					}
				}
				else
				{
					// When idle, the loop checks again after 100 ms, so a new print job is seen
					// almost at once.
					if (worker.CancellationPending)
					{
						e.Cancel = true;
						return;
					}
					System.Threading.Thread.Sleep(100);
				}
				// Reset so the next cycle's elapsed time starts from zero; Start after Stop alone
				// would keep accumulating.
				sw.Reset();
			}
		}
		private void PrStatus_End(object sender, RunWorkerCompletedEventArgs e)
		{
			// Completion of a worker detaches its own handlers; the others go on. A stopped spooler
			// ends every worker, and then all are detached, so that its warning shows once.
			bool blspooler = Ctrlwd.CheckSpooler();
			for (int i = 0; i < statusworkers.Length; i++)
			{
				if (blspooler && statusworkers[i] != sender)
				{
					continue;
				}
				statusworkers[i].DoWork -= new System.ComponentModel.DoWorkEventHandler(PrStatus_DoWork);
				statusworkers[i].RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(PrStatus_End);
				statusworkers[i].ProgressChanged -= new System.ComponentModel.ProgressChangedEventHandler(PrStatus_State);
			}

			if (!blspooler) 
			{
				MsgCtl.WarningMessage(ErrMessage[15], DipTitleUI[0]);
				LogCtl.OutputDebugLog("スプーラ停止");
				Close();
			}
		}
		private void PrStatus_State(object sender, ProgressChangedEventArgs e)
		{
			// The progress value is the row index, not a percentage. A null status becomes -1,
			// which matches no branch and leaves the row text unchanged.
			int i = e.ProgressPercentage;
			int curstatus;
			if (prinfo[i].statusinfo.ststatus != null)
			{
				curstatus = int.Parse(prinfo[i].statusinfo.ststatus);
			}
			else
			{
				curstatus = -1;
			}

			bool popflag = false;

			main_listView1.Items[i].SubItems[1].Text = prinfo[i].drvinfo.IPaddress;
			// Maps status codes to PopupStatusInfo texts; popflag marks the codes that may raise
			// the window: 1 to 28, 31 and 34. Codes 0, 29, 30, 32, 33, 35 and 36 only update the
			// text.
			if (curstatus == 0)
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[0];
			}
			else if (curstatus == 1)
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[2];
				popflag = true;
			}
			else if (curstatus == 2)
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[3];
				popflag = true;
			}
			else if (curstatus == 3)
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[4];
				popflag = true;
			}
			else if ((curstatus == 4) || (curstatus == 5))
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[5];
				popflag = true;
			}
			else if ((curstatus == 6) || (curstatus == 7))
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[6];
				popflag = true;
			}
			else if ((8 <= curstatus) && (curstatus <= 28))
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[7];
				popflag = true;
			}
			else if ((29 <= curstatus) && (curstatus <= 30))
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[11];
			}
			else if (curstatus == 31)
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[8];
				popflag = true;
			}
			else if (curstatus == 32)
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[1];
			}
			else if (curstatus == 33)
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[10];
			}
			else if (curstatus == 34)
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[9];
				popflag = true;
			}
			else if (curstatus == 35)
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[12];
			}
			else if (curstatus == 36)
			{
				main_listView1.Items[i].SubItems[2].Text = PopupStatusInfo[13];
			}
			
			bool blApplWindow = false;
			if (WindowState == FormWindowState.Normal)
			{
				blApplWindow = true;
			}

			// A status change re-arms the popup for this printer, so each new alert can pop up
			// once.
			if ( ( prinfo[i].popupdisply == true ) && ( prinfo[i].statusinfo.beforeststatus != prinfo[i].statusinfo.ststatus ) )
			{
				prinfo[i].popupdisply = false;
			}

			// Hidden or minimized: an alert not yet shown while printing restores the window,
			// selects the row, opens the detail view and marks the restore as automatic.
			if (!blApplWindow)
			{
				if ( popflag && prinfo[i].statusinfo.blprinting && ( prinfo[i].popupdisply == false ) )
				{
					this.Visible = true;
					ShowInTaskbar = true;
					main_listView1.BeginUpdate();
					main_listView1.EndUpdate();
					if (WindowState == FormWindowState.Minimized)
					{
						WindowState = FormWindowState.Normal;
					}
					Activate();
					main_listView1.Items[i].Selected = true;
					selectindex = i;
					detailview_button1.PerformClick();
					blautopopup = true;
					prinfo[i].popupdisply = true;
				}
			}
			else
			{
				// Window already Normal: the detail view opens for the alert only if none is open.
				if ( popflag && prinfo[i].statusinfo.blprinting && ( prinfo[i].popupdisply == false ) )
				{
					if (DispDetailStatus == null || DispDetailStatus.IsDisposed)
					{
						main_listView1.Items[i].Selected = true;
						selectindex = i;
						prinfo[i].popupdisply = true;
						detailview_button1.PerformClick();
					}
				}

				// After an automatic restore, the window is minimized and hidden again once every
				// printer's code is in the quiet set, which is the same set popflag leaves out;
				// the first other code stops the scan.
				if (blautopopup)
				{
					bool blalloff = true;
					for (int k = 0; k < prinfo.Length / prinfo.Rank; k++)
					{
						switch (int.Parse(prinfo[k].statusinfo.ststatus))
						{
							case 0:
							case 29:
							case 30:
							case 32:
							case 33:
							case 35:
							case 36:
								break;
							default:
								blalloff = false;
								break;
						}
						if (!blalloff)
						{
							break;
						}
					}
					if (blalloff)
					{
						WindowState = FormWindowState.Minimized;
						this.Hide();
						blautopopup = false;
						prinfo[i].popupdisply = false;
					}
				}
			}
		}

		// ---------------------------------------------------
		//		Set SNMP Information
		// ---------------------------------------------------
		private int GetSNMPPrinterStatus(OLEPRNLib.SNMP snmp, int index)
		{
			// Stays -1 only when the system status is '64' and the description matches none of
			// entries 8 to 28.
			int snmpstatus = -1;

			try
			{
				// The description is read first; when it equals entry 29's or entry 30's message,
				// the system status is not read, and the result is 29 or 30 from the description
				// alone.
				string psmuSuppliesDescription = Convert.ToString(snmp.Get(OidInfo[3]));

				string pr_sys_status = null;

				if ( ( psmuSuppliesDescription != psmi[29].codemsg ) &&	( psmuSuppliesDescription != psmi[30].codemsg ) )
				{
					pr_sys_status = Convert.ToString(snmp.Get(OidInfo[2]));
				}

				if (pr_sys_status != null)
				{
					if (pr_sys_status == "0")
					{
						snmpstatus = 0;   //RUNNING
					}
					else if (pr_sys_status == "8")
					{
						snmpstatus = 1;   //WARNING, RIBBON RUNOUT
						if (prinfo[index].statusinfo.beforeststatus != snmpstatus.ToString()) {
							LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmi[snmpstatus].codemsg);
						}
					}
					else if (pr_sys_status == "9")
					{
						snmpstatus = 2;   //WARNING, HOSTPS RUNOUT
						if (prinfo[index].statusinfo.beforeststatus != snmpstatus.ToString()) {
							LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmi[snmpstatus].codemsg);
						}
					}
					else if (pr_sys_status == "10")
					{
						snmpstatus = 3;   //WARNING, STACKER FULL
						if (prinfo[index].statusinfo.beforeststatus != snmpstatus.ToString()) {
							LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmi[snmpstatus].codemsg);
						}
					}
					else if (pr_sys_status == "16")
					{
						// The description decides between codes 4 and 5: equal to entry 4's
						// message gives 4, and anything else gives 5. Codes 6 and 7 below follow
						// the same rule with entry 6.
						if (psmuSuppliesDescription == psmi[4].codemsg)
						{
							snmpstatus = 4;   //WARNING, COVER OPEN
						}
						else
						{
							snmpstatus = 5;   //INFORMATION, COVER OPEN
						}
						if (prinfo[index].statusinfo.beforeststatus != snmpstatus.ToString()) {
							LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmi[snmpstatus].codemsg);
						}
					}
					else if (pr_sys_status == "32")
					{
						if (psmuSuppliesDescription == psmi[6].codemsg)
						{
							snmpstatus = 6;   //WARNING, RIBBON INSTALL
						}
						else
						{
							snmpstatus = 7;   //INFORMATION, RIBBON INSTALL
						}
						if (prinfo[index].statusinfo.beforeststatus != snmpstatus.ToString()) {
							LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmi[snmpstatus].codemsg);
						}
					}
					else if (pr_sys_status == "64")
					{
						// Entries 8 to 28 are matched on five characters from index 8 of both
						// strings, ignoring case; the first match gives the code, and the raw
						// description is kept in statusmsg. A description shorter than eight
						// characters makes Compare throw, and the catch reports that as 31.
						for (int k = 8; k <= 28; k++)
						{
							if (String.Compare(psmuSuppliesDescription, 8, psmi[k].codemsg, 8, 5, true) == 0)    //5文字比較
							{
								snmpstatus = k;
								prinfo[index].statusinfo.statusmsg = psmuSuppliesDescription;
								if (prinfo[index].statusinfo.beforeststatus != snmpstatus.ToString()) {
									LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmuSuppliesDescription);
								}
								break;
							}
						}
					}
					else if (psmuSuppliesDescription == psmi[29].codemsg)
					{
						// Reached for any system status not listed above; the description then
						// decides between 29 and 30, as in the branch where no system status was
						// read.
						snmpstatus = 29;   //PrologixSNMP未設定
						if (prinfo[index].statusinfo.beforeststatus != snmpstatus.ToString()) {
							LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmi[snmpstatus].codemsg);
						}
					}
					else
					{
						snmpstatus = 30;   //通信不能
						if (prinfo[index].statusinfo.beforeststatus != snmpstatus.ToString()) {
							LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmi[snmpstatus].codemsg);
						}
					}
				}
				else
				{
					if (psmuSuppliesDescription == psmi[29].codemsg)
					{
						snmpstatus = 29;   //PrologixSNMP未設定
						if (prinfo[index].statusinfo.beforeststatus != snmpstatus.ToString()) {
							LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmi[snmpstatus].codemsg);
						}
					}
					else
					{
						snmpstatus = 30;   //通信不能
						if (prinfo[index].statusinfo.beforeststatus != snmpstatus.ToString()) {
							LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmi[snmpstatus].codemsg);
						}
					}
				}
			}
			catch
			{
				// Any exception, whether from SNMP or from a psmi lookup, returns 31.
				if (prinfo[index].statusinfo.beforeststatus != snmpstatus.ToString()) {
					LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmi[30].codemsg + "(GetPrinterStatus)");
				}
				return 31;   //取得不能
			}
			return snmpstatus;
		}

		private int GetSNMPSupplyStatus(OLEPRNLib.SNMP snmp, int index)
		{
			// Returns 34 if any supply's life status reads '3', else 33 if any reads '2', else -1.
			// An exception on any read returns 31, and the supplies read before it stay written in
			// prinfo.
			int suppliesstatus = -1;

			// Nine slots, one per supply field of StatusInformation. SuppliessInfo entries from
			// index 3 on fill them in order, each split on ':::' into OID number and name, so
			// twelve entries fill every slot.
			string[] OidSupplyNo = new string[9];
			string[] Suppliesname = new string[9];

			int k = 0;
			for (int nC = 3; nC < SuppliessInfo.Length; nC++)
			{
				string[] splitstr = { ":::" };
				string[] buff = SuppliessInfo[nC].Split(splitstr, StringSplitOptions.None);

				OidSupplyNo[k] = buff[0];
				Suppliesname[k] = buff[1];
				k++;
	
			}

			bool NearFlag = false;
			bool MustFalg = false;
			try
			{
				for (int i = 0; i < OidSupplyNo.Length; i++)
				{
					// Every 'X' in the OID templates OidInfo[4] and [5] is replaced by the
					// supply's number.
					string oidlife = OidInfo[4].Replace("X", OidSupplyNo[i]);
					string oidpercent = OidInfo[5].Replace("X", OidSupplyNo[i]);

					object lifestatus = snmp.Get(oidlife);
					object percentremain = snmp.Get(oidpercent);

					// The slot order decides which field gets the reading, from 0 ribbon to 8
					// separator, following the order of the SuppliessInfo entries.
					switch (i)
					{
						case 0:
							prinfo[index].statusinfo.ribbon.name = Suppliesname[i];
							prinfo[index].statusinfo.ribbon.life = Convert.ToString(lifestatus);
							prinfo[index].statusinfo.ribbon.value = Convert.ToString(percentremain);
							break;
						case 1:
							prinfo[index].statusinfo.filter.name = Suppliesname[i];
							prinfo[index].statusinfo.filter.life = Convert.ToString(lifestatus);
							prinfo[index].statusinfo.filter.value = Convert.ToString(percentremain);
							break;
						case 2:
							prinfo[index].statusinfo.headunit.name = Suppliesname[i];
							prinfo[index].statusinfo.headunit.life = Convert.ToString(lifestatus);
							prinfo[index].statusinfo.headunit.value = Convert.ToString(percentremain);
							break;
						case 3:
							prinfo[index].statusinfo.tractor.name = Suppliesname[i];
							prinfo[index].statusinfo.tractor.life = Convert.ToString(lifestatus);
							prinfo[index].statusinfo.tractor.value = Convert.ToString(percentremain);
							break;
						case 4:
							prinfo[index].statusinfo.timingbelt.name = Suppliesname[i];
							prinfo[index].statusinfo.timingbelt.life = Convert.ToString(lifestatus);
							prinfo[index].statusinfo.timingbelt.value = Convert.ToString(percentremain);
							break;
						case 5:
							prinfo[index].statusinfo.feedroller.name = Suppliesname[i];
							prinfo[index].statusinfo.feedroller.life = Convert.ToString(lifestatus);
							prinfo[index].statusinfo.feedroller.value = Convert.ToString(percentremain);
							break;
						case 6:
							prinfo[index].statusinfo.platen.name = Suppliesname[i];
							prinfo[index].statusinfo.platen.life = Convert.ToString(lifestatus);
							prinfo[index].statusinfo.platen.value = Convert.ToString(percentremain);
							break;
						case 7:
							prinfo[index].statusinfo.ribbonroller.name = Suppliesname[i];
							prinfo[index].statusinfo.ribbonroller.life = Convert.ToString(lifestatus);
							prinfo[index].statusinfo.ribbonroller.value = Convert.ToString(percentremain);
							break;
						case 8:
							prinfo[index].statusinfo.separator.name = Suppliesname[i];
							prinfo[index].statusinfo.separator.life = Convert.ToString(lifestatus);
							prinfo[index].statusinfo.separator.value = Convert.ToString(percentremain);
							break;
					}

					// The flags for '2' and '3' are collected across all nine supplies; a log line
					// is skipped when the previous status was already 33 or 34 respectively.
					if (Convert.ToString(lifestatus) == "2")
					{
						NearFlag = true;
						if (prinfo[index].statusinfo.beforeststatus != "33") {
							LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : NearLife" + Suppliesname[i] + " (" + Convert.ToString(percentremain) + "%)");
						}
					}
					else if (Convert.ToString(lifestatus) == "3")
					{
						MustFalg = true;
						if (prinfo[index].statusinfo.beforeststatus != "34") {
							LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : Life" + Suppliesname[i] + " (" + Convert.ToString(percentremain) + "%)");
						}
					}
				}
			}
			catch
			{
				if (prinfo[index].statusinfo.beforeststatus != "31") {
					LogCtl.OutputDebugLog("    [" + index.ToString() + "] : " + prinfo[index].drvinfo.DriverName + " : " + psmi[30].codemsg + "(GetSupplyStatus)");
				}
				return 31;   //取得不能
			}
			if (MustFalg)
			{
				suppliesstatus = 34;
			}
			else if (NearFlag)
			{
				suppliesstatus = 33;
			}

			return suppliesstatus;
		}

		// -------------------------------------------
		//		Writable Check Routines
		// -------------------------------------------
		protected override CreateParams CreateParams
		{
			// Adds class style 0x0200, CS_NOCLOSE in Win32, which disables the Close command on
			// the window's system menu and title bar.
			[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
			get {
				CreateParams cp = base.CreateParams;
				cp.ClassStyle |= 0x0200;
				return cp;
			}
		}
		private bool IsAdministrator()
		{
			// True when the current Windows identity is in the built-in Administrators role.
			return (new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator));
		}
		/// <summary>
		/// Tests writability by opening the file InstallFile[5] in folder AppDataFile[0] under the
		/// application data folder for writing and closing it at once; File.OpenWrite creates the
		/// file if it is absent. Any exception yields false.
		/// </summary>
		private bool IsWritable()
		{
			try
			{
				StringBuilder cfgFilePath = new StringBuilder(255);
				SHGetSpecialFolderPath((IntPtr)0, cfgFilePath, CSIDL_APPDATA, false);
				using (File.OpenWrite(System.IO.Path.Combine(cfgFilePath.ToString() + "\\" + AppDataFile[0], InstallFile[5])))
				{ }
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Per-printer record kept in prinfo; the workers and the UI update its fields through the
		/// array index.
		/// </summary>
		public struct PrinterStatusInformation
		{
			public ControlWinDrv.DriverInfomation drvinfo;
			/// <summary>
			/// Passed to snmp.Open together with the IP address.
			/// </summary>
			public String communityname;
			/// <summary>
			/// Seconds between polls, as text that PrStatus_DoWork parses with int.Parse.
			/// </summary>
			public String pollingvalue;
			public StatusInformation statusinfo;
			/// <summary>
			/// True once an alert for this printer has popped up; PrStatus_State clears it when the
			/// status changes, and at load every entry starts false.
			/// </summary>
			public bool popupdisply;
		}
		public struct StatusInformation
		{
			/// <summary>
			/// The integer status code as text, from -1 to 36; beforeststatus holds the previous
			/// cycle's value.
			/// </summary>
			public string ststatus;
			public string beforeststatus;
			public bool blprinting;
			public bool blcanceljob;

			public string codenum;
			public SupplyInformation ribbon;
			public SupplyInformation filter;
			public SupplyInformation headunit;
			public SupplyInformation tractor;
			public SupplyInformation timingbelt;
			public SupplyInformation feedroller;
			public SupplyInformation platen;
			public SupplyInformation ribbonroller;
			public SupplyInformation separator;
			/// <summary>
			/// Raw SNMP description, kept for codes 8 to 28.
			/// </summary>
			public string statusmsg;
		}
		/// <summary>
		/// The name comes from SuppliessInfo; life and value are the raw SNMP replies converted to
		/// text.
		/// </summary>
		public struct SupplyInformation
		{
			public string name;
			public string life;
			public string value;
		}
	}
}
