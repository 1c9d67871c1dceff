/*
 * Shows a detail window for the printer chosen in the owning MainPopup. On load it copies the
 * owner's settings, selected index and printer array, labels the controls from configured strings,
 * and parses each configured status entry into a table indexed by status number. ReloadUI then
 * fills the name, code, condition, image and description for the current status from that table. A
 * timer calls ReloadUI again every two seconds, so the view follows the owner's data. The delete
 * button cancels the job that is printing and records the cancel in the prinfo array taken from
 * the owner; closing stops the timer.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Windows.Forms;

namespace DLPSTM
{
    public partial class DetailStatus : Form
    {
        /// <summary>
        /// Base folder for status images; ReloadUI prepends it to each entry's image file name.
        /// </summary>
        private string exe_path = Application.StartupPath;

        /// <summary>
        /// Taken from the owner in Load; the string arrays below are read from it.
        /// </summary>
        public XmlSetting appSettings;

        private string[] TitleUI;

        private string[] DetailStatusUI;

        private string[] PrinterStatusInfo;

        private string[] InfoMessage;

        /// <summary>
        /// Index into prinfo of the printer shown; ReloadUI rereads it from the owner on each call.
        /// </summary>
        private int selectindex;

        private MainPopup.PrinterStatusInformation[] prinfo;

        /// <summary>
        /// Parsed from PrinterStatusInfo in Load; an entry's position is the status number ReloadUI
        /// uses, so entry n must describe status n. Null when no entries are configured.
        /// </summary>
        private DetailStatus.PrinterStatusMessageInformation[] psmi;

        /// <summary>
        /// The selectindex seen by the last ReloadUI call; a difference from the current index
        /// forces a full redraw.
        /// </summary>
        private int beforeindex;

        /// <summary>
        /// One configured status entry, split from a ":::"-separated line in the field order below.
        /// </summary>
        public struct PrinterStatusMessageInformation
        {
            public string codenum;

            public string codename;

            public string codemsg;

            public string imagefile;

            public string stdescription;
        }

        public DetailStatus()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Owner must be a MainPopup, since every owner value is read through a cast; the controls
        /// are labelled before the first ReloadUI draws the status.
        /// </summary>
        private void DetailStatus_Load(object sender, EventArgs e)
        {
            this.appSettings = ((MainPopup)base.Owner).appSettings;
            this.selectindex = ((MainPopup)base.Owner).selectindex;
            this.prinfo = ((MainPopup)base.Owner).prinfo;
            this.TitleUI = this.appSettings.Title;
            this.DetailStatusUI = this.appSettings.DetailStatusUI;
            this.PrinterStatusInfo = this.appSettings.PrinterStatusInfo;
            this.InfoMessage = this.appSettings.InfoMessage;
            base.Text = this.TitleUI[0];
            this.stscode_label1.Text = this.DetailStatusUI[2];
            this.stscondition_label2.Text = this.DetailStatusUI[3];
            this.delejob_button1.Text = this.DetailStatusUI[4];
            this.close_button2.Text = this.DetailStatusUI[5];
            this.ShowInTaskbar = false;
            ArrayList arrayList = new ArrayList();
            this.psmi = new PrinterStatusMessageInformation[0];
            for (int i = 0; i < this.PrinterStatusInfo.Length; i++)
            {
                // Each line needs at least five fields; for example "a:::b:::c:::d:::e" gives
                // codenum "a" and stdescription "e", and any extra fields are ignored.
                string[] separator = new string[]{":::"};
                string[] array = this.PrinterStatusInfo[i].Split(separator, StringSplitOptions.None);
                DetailStatus.PrinterStatusMessageInformation printerStatusMessageInformation;
                printerStatusMessageInformation = default (DetailStatus.PrinterStatusMessageInformation);
                printerStatusMessageInformation.codenum = array[0];
                printerStatusMessageInformation.codename = array[1];
                printerStatusMessageInformation.codemsg = array[2];
                printerStatusMessageInformation.imagefile = array[3];
                printerStatusMessageInformation.stdescription = array[4];
                arrayList.Add(printerStatusMessageInformation);
            }

            this.psmi = (DetailStatus.PrinterStatusMessageInformation[])arrayList.ToArray(typeof(DetailStatus.PrinterStatusMessageInformation));
            // An empty list is stored as null rather than as an empty array.
            if (this.psmi.Length == 0)
            {
                this.psmi = null;
            }
            // -1 matches no index, so the first ReloadUI redraws; it runs before the timer starts,
            // so content shows at once rather than after the first tick.
            this.beforeindex = -1;
            this.ReloadUI();
            // Each tick, every 2000 ms, calls ReloadUI.
            this.review_timer1.Interval = 2000;
            this.review_timer1.Start();
        }

        private void Delejob_button1_Click(object sender, EventArgs e)
        {
            // The button disables itself; ReloadUI enables it again on a later tick only if a job
            // is still printing.
            this.delejob_button1.Enabled = false;
            LocalPrintServer localPrintServer = new LocalPrintServer();
            // The queue is looked up by the printer's DriverName.
            PrintQueue printQueue = localPrintServer.GetPrintQueue(this.prinfo[this.selectindex].drvinfo.DriverName);
            if (printQueue != null)
            {
                PrintJobInfoCollection printJobInfoCollection = printQueue.GetPrintJobInfoCollection();
                if (printJobInfoCollection != null)
                {
                    // Each printing job is cancelled in turn; the flags below are set after the
                    // wait whether or not the job reached a final state within the polls.
                    foreach (PrintSystemJobInfo printSystemJobInfo in printJobInfoCollection)
                    {
                        PrintSystemJobInfo printSystemJobInfo2 = printSystemJobInfo;
                        if (printSystemJobInfo2.IsPrinting)
                        {
                            // This blocks the UI thread, polling every 500 ms until the job is
                            // completed, deleted or printed, for at most 20 polls (10 s).
                            printSystemJobInfo2.Cancel();
                            bool blswitch = false;
                            int waitcount = 0;
                            while (!blswitch && waitcount++ < 20)
                            {
                                Thread.Sleep(500);
                                printQueue.Refresh();
                                printSystemJobInfo2.Refresh();
                                blswitch = (printSystemJobInfo2.IsCompleted || printSystemJobInfo2.IsDeleted || printSystemJobInfo2.IsPrinted);
                            }
                            // Written into the array shared with the owner, so the owner sees the
                            // cancel and that printing stopped.
                            this.prinfo[this.selectindex].statusinfo.blcanceljob = true;
                            this.prinfo[this.selectindex].statusinfo.blprinting = false;
                        }
                    }
                }
            }
        }

        private void Close_button2_Click(object sender, EventArgs e)
        {
            // Stopping first keeps a tick from calling ReloadUI while the form closes.
            this.review_timer1.Stop();
            base.Close();
        }

        /// <summary>
        /// Rereads prinfo and selectindex from the owner on each call. The labels, image and text
        /// are redrawn only when the text box is empty, the status differs from beforeststatus, or
        /// the selection changed; the delete button state is refreshed on every call.
        /// </summary>
        private void ReloadUI()
        {
            this.prinfo = ((MainPopup)base.Owner).prinfo;
            this.selectindex = ((MainPopup)base.Owner).selectindex;
            if (this.detailstatus_richTextBox1.Text == "" || this.prinfo[this.selectindex].statusinfo.beforeststatus != this.prinfo[this.selectindex].statusinfo.ststatus || this.beforeindex != this.selectindex)
            {
                this.prname_label1.Text = this.DetailStatusUI[0] + this.prinfo[this.selectindex].drvinfo.DriverName;
                // ststatus must parse as an int inside psmi's range; for example "5" shows entry
                // psmi[5].
                int num = int.Parse(this.prinfo[this.selectindex].statusinfo.ststatus);
                // Code number and name are joined with no separator, so "5" and "(x)" give "5(x)".
                this.stscode_label1_1.Text = this.psmi[num].codenum + this.psmi[num].codename;
                // For status 25 or 27 the condition line shows the owner's statusmsg text instead
                // of the configured message.
                if (num == 25 || num == 27)
                {
                    this.stscondition_label2_1.Text = this.prinfo[this.selectindex].statusinfo.statusmsg;
                }
                else
                {
                    this.stscondition_label2_1.Text = this.psmi[num].codemsg;
                }

                // The image path is StartupPath joined directly to the configured file name, with
                // no separator added, so the configured name must start with one. The previous
                // bitmap is disposed once replaced.
                Bitmap image = new Bitmap(this.exe_path + psmi[num].imagefile);
                Image before = this.detailstatus_pictureBox1.Image;
                this.detailstatus_pictureBox1.Image = image;
                before?.Dispose();
                // For status 33 or 34 the description is passed through GetLifeMsg to fill in the
                // parts list; other statuses show the configured description unchanged.
                if (num == 33 || num == 34)
                {
                    this.detailstatus_richTextBox1.Text = GetLifeMsg(num);
                }
                else
                {
                    this.detailstatus_richTextBox1.Text = this.psmi[num].stdescription;
                }
            }
            // The queue is looked up again on each call, and the button is enabled only while one
            // of its jobs is printing.
            LocalPrintServer localPrintServer = new LocalPrintServer();
            PrintQueue printQueue = localPrintServer.GetPrintQueue(this.prinfo[this.selectindex].drvinfo.DriverName);
            this.delejob_button1.Enabled = false;
            if (printQueue != null)
            {
                PrintJobInfoCollection printJobInfoCollection = printQueue.GetPrintJobInfoCollection();
                if (printJobInfoCollection != null)
                {
                    foreach (PrintSystemJobInfo printSystemJobInfo in printJobInfoCollection)
                    {
                        if (printSystemJobInfo.IsPrinting)
                        {
                            this.delejob_button1.Enabled = true;
                            break;
                        }
                    }
                }
            }
            // Stored last, so the next call compares against the index just drawn.
            this.beforeindex = this.selectindex;
        }

        private void Review_timer1_Tick(object sender, EventArgs e)
        {
            this.ReloadUI();
        }

        /// <summary>
        /// Builds the list of parts whose life field equals "2" for status 33, or "3" for any other
        /// index, which as called means status 34. Each matching part adds InfoMessage[11] with
        /// %NAME% and %VALUE% replaced, followed by CRLF, in the fixed order ribbon, filter,
        /// headunit, tractor, timingbelt, feedroller, platen, ribbonroller, separator. For example,
        /// a template "%NAME%: %VALUE%" with ribbon name "R" and value "10" adds "R: 10\r\n".
        /// </summary>
        private string GetLifeMsg(int stsindex)
        {
            string text = "3";
            if (stsindex == 33)
            {
                text = "2";
            }
            string stdescription = this.psmi[stsindex].stdescription;
            string text2 = "";
            if (this.prinfo[this.selectindex].statusinfo.ribbon.life == text)
            {
                string str = this.InfoMessage[11].Replace("%NAME%", this.prinfo[this.selectindex].statusinfo.ribbon.name);
                str = str.Replace("%VALUE%", this.prinfo[this.selectindex].statusinfo.ribbon.value);
                text2 = text2 + str + "\r\n";
            }
            if (this.prinfo[this.selectindex].statusinfo.filter.life == text)
            {
                string str2 = this.InfoMessage[11].Replace("%NAME%", this.prinfo[this.selectindex].statusinfo.filter.name);
                str2 = str2.Replace("%VALUE%", this.prinfo[this.selectindex].statusinfo.filter.value);
                text2 = text2 + str2 + "\r\n";
            }
            if (this.prinfo[this.selectindex].statusinfo.headunit.life == text)
            {
                string str3 = this.InfoMessage[11].Replace("%NAME%", this.prinfo[this.selectindex].statusinfo.headunit.name);
                str3 = str3.Replace("%VALUE%", this.prinfo[this.selectindex].statusinfo.headunit.value);
                text2 = text2 + str3 + "\r\n";
            }
            if (this.prinfo[this.selectindex].statusinfo.tractor.life == text)
            {
                string str4 = this.InfoMessage[11].Replace("%NAME%", this.prinfo[this.selectindex].statusinfo.tractor.name);
                str4 = str4.Replace("%VALUE%", this.prinfo[this.selectindex].statusinfo.tractor.value);
                text2 = text2 + str4 + "\r\n";
            }
            if (this.prinfo[this.selectindex].statusinfo.timingbelt.life == text)
            {
                string str5 = this.InfoMessage[11].Replace("%NAME%", this.prinfo[this.selectindex].statusinfo.timingbelt.name);
                str5 = str5.Replace("%VALUE%", this.prinfo[this.selectindex].statusinfo.timingbelt.value);
                text2 = text2 + str5 + "\r\n";
            }
            if (this.prinfo[this.selectindex].statusinfo.feedroller.life == text)
            {
                string str6 = this.InfoMessage[11].Replace("%NAME%", this.prinfo[this.selectindex].statusinfo.feedroller.name);
                str6 = str6.Replace("%VALUE%", this.prinfo[this.selectindex].statusinfo.feedroller.value);
                text2 = text2 + str6 + "\r\n";
            }
            if (this.prinfo[this.selectindex].statusinfo.platen.life == text)
            {
                string str7 = this.InfoMessage[11].Replace("%NAME%", this.prinfo[this.selectindex].statusinfo.platen.name);
                str7 = str7.Replace("%VALUE%", this.prinfo[this.selectindex].statusinfo.platen.value);
                text2 = text2 + str7 + "\r\n";
            }
            if (this.prinfo[this.selectindex].statusinfo.ribbonroller.life == text)
            {
                string str8 = this.InfoMessage[11].Replace("%NAME%", this.prinfo[this.selectindex].statusinfo.ribbonroller.name);
                str8 = str8.Replace("%VALUE%", this.prinfo[this.selectindex].statusinfo.ribbonroller.value);
                text2 = text2 + str8 + "\r\n";
            }
            if (this.prinfo[this.selectindex].statusinfo.separator.life == text)
            {
                string str9 = this.InfoMessage[11].Replace("%NAME%", this.prinfo[this.selectindex].statusinfo.separator.name);
                str9 = str9.Replace("%VALUE%", this.prinfo[this.selectindex].statusinfo.separator.value);
                text2 = text2 + str9 + "\r\n";
            }
            // When no part matches, %TargetParts% becomes an empty string; a description without
            // the placeholder is returned unchanged.
            stdescription = stdescription.Replace("%TargetParts%", text2);
            return stdescription;
        }

        /// <summary>
        /// Runs on every close path, including the title bar close, so the timer stops even without
        /// the Close button.
        /// </summary>
        private void DetailStatus_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.review_timer1.Stop();
        }
    }
}
