/*
 * Dialog for registering a printer driver for status monitoring or changing an existing
 * registration. On load it takes shared state from its owner form (the data-file handler, the
 * loaded entries and the index being changed), fills its captions from setting arrays, and lists
 * the drivers returned by ControlWinDrv. Choosing a driver shows its port and IP address; the
 * community name is typed in and filtered key by key. The Setting button saves through
 * XmlRegistDataControl, either appending an entry or updating one in the data file, and closes the
 * dialog only on success.
 */
namespace DLPSTM
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DLPSTM;


    public class RegistSetting : Form
    {
        public XmlSetting appSettings;
        private string[] TitleUI;
        private string[] RegistSettingUI;
        private string[] WinDrvInfo;
        private string[] SettingValue;
        private string[] InfoMessage;
        private string[] ErrMessage;
    
        /// <summary>
        /// Same order as the combo box items, so a SelectedIndex indexes this array directly.
        /// </summary>
        private ControlWinDrv.DriverInfomation[] drvinfoList;
        private XmlRegistDataControl xrdc;
        private MainPopup.PrinterStatusInformation[] prinfo;
        private MessageControl MsgCtl;
        private ControlWinDrv Ctrlwd;
        private LogControl LogCtl;

        /// <summary>
        /// -1 means a new registration; any other value is the position in prinfo of the entry
        /// being changed.
        /// </summary>
        private int changeindex;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label regisetting_label1;
        private System.Windows.Forms.Label prname_label2;
        private System.Windows.Forms.Label portname_label3;
        private System.Windows.Forms.Label ipaddr_label4;
        private System.Windows.Forms.Label community_label5;
        private System.Windows.Forms.ComboBox prname_comboBox1;
        private System.Windows.Forms.Label portname_label3_1;
        private System.Windows.Forms.Label ipaddr_label4_1;
        private System.Windows.Forms.TextBox community_textBox1;
        private System.Windows.Forms.Button setting_button1;
        private System.Windows.Forms.Button cancel_button2;

        public RegistSetting()
        {
            InitializeComponent();
        }

        private void RegistSetting_Load(object sender, EventArgs e)
        {
            // Owner must be the SettingStatus form that opened this dialog, so the dialog works on
            // that form's XmlRegistDataControl and entries.
            xrdc = ((SettingStatus)Owner).xrdc;
            prinfo = ((SettingStatus)Owner).prinfo;
            changeindex = ((SettingStatus)Owner).changeindex;
            appSettings = ((SettingStatus)Owner).appSettings;
            TitleUI = appSettings.Title;
            RegistSettingUI = appSettings.RegistSettingUI;
            WinDrvInfo = appSettings.WinDrvInfo;
            SettingValue = appSettings.SettingValue;
            InfoMessage = appSettings.InfoMessage;

            ErrMessage = appSettings.ErrMessage;
            MsgCtl = new MessageControl();
            Ctrlwd = new ControlWinDrv();
            LogCtl = new LogControl();

            this.Text = TitleUI[0] + RegistSettingUI[0];
            regisetting_label1.Text = RegistSettingUI[1];
            prname_label2.Text = RegistSettingUI[2];
            portname_label3.Text = RegistSettingUI[3];
            ipaddr_label4.Text = RegistSettingUI[4];
            community_label5.Text = RegistSettingUI[5];
            cancel_button2.Text = RegistSettingUI[6];
            setting_button1.Text = RegistSettingUI[7];

            portname_label3_1.Text = "";
            ipaddr_label4_1.Text = "";
            community_textBox1.Text = "";

            if (Ctrlwd.CheckSpooler() == false)
            {
                MsgCtl.WarningMessage(ErrMessage[15], TitleUI[0]);
                LogCtl.OutputDebugLog("スプーラ停止");
                // Application.Exit returns, so Load stops here.
                System.Windows.Forms.Application.Exit();
                return;
            }


            ControlWinDrv ctlWinDrv = new ControlWinDrv();
            string[] prnamelist = ctlWinDrv.GetPrinterName();
            // Each DriverInfomation pairs a driver name with its port name and IP address.
            ControlWinDrv.DriverInfomation[] DriverList = ctlWinDrv.GetDriverList(prnamelist, WinDrvInfo[2], WinDrvInfo[0], WinDrvInfo[1].Length);         //list get
            drvinfoList = ctlWinDrv.GetNoRegiDriverList(DriverList, changeindex);           //already set list delete

            //driver name set
            if (drvinfoList != null)
            {
                foreach (ControlWinDrv.DriverInfomation temp in drvinfoList)
                {
                    prname_comboBox1.Items.Add(temp.DriverName);
                }

                // New registration: setting index 0 raises SelectedIndexChanged, which already
                // fills port and IP from drvinfoList[0]; the community box gets the default from
                // SettingValue[4].
                if (-1 == changeindex)                          //new resistration
                {
                    prname_comboBox1.SelectedIndex = 0;
                    portname_label3_1.Text = drvinfoList[0].PortName;
                    ipaddr_label4_1.Text = drvinfoList[0].IPaddress;
                    community_textBox1.Text = SettingValue[4];      //public

                }
                else                                            //change resistration
                {
                    // Change: selects the item whose name equals the stored driver name, and the
                    // stored port, IP and community then replace what SelectedIndexChanged filled
                    // in. With no match, nothing is selected and the fields stay empty.
                    for (int i = 0; i < prname_comboBox1.Items.Count; i++)
                    {
                        if (prname_comboBox1.Items[i].ToString() == prinfo[changeindex].drvinfo.DriverName)
                        {
                            prname_comboBox1.SelectedIndex = i;
                            portname_label3_1.Text = prinfo[changeindex].drvinfo.PortName;
                            ipaddr_label4_1.Text = prinfo[changeindex].drvinfo.IPaddress;
                            community_textBox1.Text = prinfo[changeindex].communityname;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an entry from the dialog's fields and saves it after a Yes/No confirmation; on a
        /// failed save a warning is shown and the dialog stays open.
        /// </summary>
        private void Setting_button1_Click(object sender, EventArgs e)
        {
            //check limit of community name
            if (community_textBox1.Text == "")
            {
                MsgCtl.WarningMessage(ErrMessage[3], TitleUI[0]);
                community_textBox1.Focus();
                return;
            }

            MainPopup.PrinterStatusInformation pinfo = new MainPopup.PrinterStatusInformation();
            pinfo.drvinfo.DriverName = prname_comboBox1.Text;
            pinfo.drvinfo.PortName = portname_label3_1.Text;
            pinfo.drvinfo.IPaddress = ipaddr_label4_1.Text;
            pinfo.communityname = community_textBox1.Text;
            // The polling value is not edited here; it is taken from the first loaded entry, so
            // prinfo must hold at least one element.
            pinfo.pollingvalue = prinfo[0].pollingvalue;

            bool ret = false;
            if (changeindex == -1) //new resistration
            {
                if (MsgCtl.InformationMessage_YN(InfoMessage[6], TitleUI[0]) == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }

                // A first entry named "---NoData---" is the placeholder left in the file when the
                // last registration is deleted; a new registration overwrites it instead of
                // appending, so the placeholder does not remain beside real entries.
                if (prinfo[0].drvinfo.DriverName != "---NoData---")
                {
                    ret = xrdc.addRegistData(pinfo);
                }
                else
                {
                    ret = xrdc.updateRegistData("---NoData---", pinfo);
                }

                if (ret == true)
                {
                    MsgCtl.InformationMessage_OK(InfoMessage[8], TitleUI[0]);
                    this.Close();
                }
                else
                {
                    MsgCtl.WarningMessage(ErrMessage[11], TitleUI[0]);
                }
            }
            else           //change resitration
            {
                if (MsgCtl.InformationMessage_YN(InfoMessage[7], TitleUI[0]) == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }

                // Looked up by the old driver name, so the stored Name can change to the newly
                // chosen driver.
                ret = xrdc.updateRegistData(prinfo[changeindex].drvinfo.DriverName, pinfo);
                if (ret == true)
                {
                    MsgCtl.InformationMessage_OK(InfoMessage[5], TitleUI[0]);
                    this.Close();
                }
                else
                {
                    MsgCtl.WarningMessage(ErrMessage[10], TitleUI[0]);
                }
            }
        }

        private void Cancel_button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Prname_comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no item is selected, and then the labels are left as they
            // are.
            if(prname_comboBox1.SelectedIndex != -1)
            {
                portname_label3_1.Text = drvinfoList[prname_comboBox1.SelectedIndex].PortName;
                ipaddr_label4_1.Text = drvinfoList[prname_comboBox1.SelectedIndex].IPaddress;
            }
        }

        /// <summary>
        /// Lets through only ASCII digits, letters, space, underscore and backspace; for example,
        /// '-' or any non-ASCII character sets Handled and is dropped. Together with the
        /// 15-character limit and the disabled shortcuts set in InitializeComponent, this keeps
        /// typed community names within that set.
        /// </summary>
        private void Community_textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (0x30 <= e.KeyChar && e.KeyChar <= 0x39)
            {
                // “0” ~ “9”
            }
            else if (0x61 <= e.KeyChar && e.KeyChar <= 0x7a)
            {
                // “a” ~ “z”
            }
            else if (0x41 <= e.KeyChar && e.KeyChar <= 0x5a)
            {
                //"A" ~ "Z"
            }
            else if ((e.KeyChar == ' ') || (e.KeyChar == '_') || (e.KeyChar == '\b'))
            {
                // blank
            }
            else
            {
                // Event cancellation
                e.Handled = true;
            }
        }

        /// <summary>
        /// Disposes the designer components only when called through Dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the texts set here are replaced in Load from the setting arrays, and
        /// Load also clears the port, IP and community fields.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegistSetting));
            this.regisetting_label1 = new System.Windows.Forms.Label();
            this.prname_label2 = new System.Windows.Forms.Label();
            this.portname_label3 = new System.Windows.Forms.Label();
            this.ipaddr_label4 = new System.Windows.Forms.Label();
            this.community_label5 = new System.Windows.Forms.Label();
            this.prname_comboBox1 = new System.Windows.Forms.ComboBox();
            this.portname_label3_1 = new System.Windows.Forms.Label();
            this.ipaddr_label4_1 = new System.Windows.Forms.Label();
            this.community_textBox1 = new System.Windows.Forms.TextBox();
            this.setting_button1 = new System.Windows.Forms.Button();
            this.cancel_button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // regisetting_label1
            // 
            this.regisetting_label1.Location = new System.Drawing.Point(12, 20);
            this.regisetting_label1.Name = "regisetting_label1";
            this.regisetting_label1.Size = new System.Drawing.Size(425, 37);
            this.regisetting_label1.TabIndex = 0;
            this.regisetting_label1.Text = "ステータスを取得したいプリンタードライバー名、認証コミュニティー名を設定してください。";
            this.regisetting_label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // prname_label2
            // 
            this.prname_label2.Location = new System.Drawing.Point(26, 72);
            this.prname_label2.Name = "prname_label2";
            this.prname_label2.Size = new System.Drawing.Size(169, 19);
            this.prname_label2.TabIndex = 1;
            this.prname_label2.Text = "プリンタードライバー : ";
            this.prname_label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // portname_label3
            // 
            this.portname_label3.Location = new System.Drawing.Point(68, 105);
            this.portname_label3.Name = "portname_label3";
            this.portname_label3.Size = new System.Drawing.Size(127, 19);
            this.portname_label3.TabIndex = 2;
            this.portname_label3.Text = "ポート名 : ";
            this.portname_label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ipaddr_label4
            // 
            this.ipaddr_label4.Location = new System.Drawing.Point(68, 129);
            this.ipaddr_label4.Name = "ipaddr_label4";
            this.ipaddr_label4.Size = new System.Drawing.Size(127, 19);
            this.ipaddr_label4.TabIndex = 3;
            this.ipaddr_label4.Text = "IPアドレス : ";
            this.ipaddr_label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // community_label5
            // 
            this.community_label5.Location = new System.Drawing.Point(29, 172);
            this.community_label5.Name = "community_label5";
            this.community_label5.Size = new System.Drawing.Size(166, 19);
            this.community_label5.TabIndex = 4;
            this.community_label5.Text = "認証コミュニティー名 : ";
            this.community_label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // prname_comboBox1
            // 
            this.prname_comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.prname_comboBox1.FormattingEnabled = true;
            this.prname_comboBox1.Location = new System.Drawing.Point(201, 69);
            this.prname_comboBox1.Name = "prname_comboBox1";
            this.prname_comboBox1.Size = new System.Drawing.Size(206, 26);
            this.prname_comboBox1.TabIndex = 5;
            this.prname_comboBox1.SelectedIndexChanged += new System.EventHandler(this.Prname_comboBox1_SelectedIndexChanged);
            // 
            // portname_label3_1
            // 
            this.portname_label3_1.AutoSize = true;
            this.portname_label3_1.Location = new System.Drawing.Point(201, 105);
            this.portname_label3_1.Name = "portname_label3_1";
            this.portname_label3_1.Size = new System.Drawing.Size(130, 18);
            this.portname_label3_1.TabIndex = 6;
            this.portname_label3_1.Text = "FLPr_192.168.10.100";
            // 
            // ipaddr_label4_1
            // 
            this.ipaddr_label4_1.AutoSize = true;
            this.ipaddr_label4_1.Location = new System.Drawing.Point(201, 129);
            this.ipaddr_label4_1.Name = "ipaddr_label4_1";
            this.ipaddr_label4_1.Size = new System.Drawing.Size(97, 18);
            this.ipaddr_label4_1.TabIndex = 7;
            this.ipaddr_label4_1.Text = "192.168.10.100";
            // 
            // community_textBox1
            // 
            this.community_textBox1.Location = new System.Drawing.Point(201, 169);
            this.community_textBox1.MaxLength = 15;
            this.community_textBox1.Name = "community_textBox1";
            this.community_textBox1.ShortcutsEnabled = false;
            this.community_textBox1.Size = new System.Drawing.Size(206, 25);
            this.community_textBox1.TabIndex = 8;
            this.community_textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Community_textBox1_KeyPress);
            // 
            // setting_button1
            // 
            this.setting_button1.Location = new System.Drawing.Point(88, 225);
            this.setting_button1.Name = "setting_button1";
            this.setting_button1.Size = new System.Drawing.Size(100, 37);
            this.setting_button1.TabIndex = 9;
            this.setting_button1.Text = "設定";
            this.setting_button1.UseVisualStyleBackColor = true;
            this.setting_button1.Click += new System.EventHandler(this.Setting_button1_Click);
            // 
            // cancel_button2
            // 
            this.cancel_button2.Location = new System.Drawing.Point(276, 225);
            this.cancel_button2.Name = "cancel_button2";
            this.cancel_button2.Size = new System.Drawing.Size(100, 37);
            this.cancel_button2.TabIndex = 10;
            this.cancel_button2.Text = "キャンセル";
            this.cancel_button2.UseVisualStyleBackColor = true;
            this.cancel_button2.Click += new System.EventHandler(this.Cancel_button2_Click);
            // 
            // RegistSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(449, 287);
            this.Controls.Add(this.cancel_button2);
            this.Controls.Add(this.setting_button1);
            this.Controls.Add(this.community_textBox1);
            this.Controls.Add(this.ipaddr_label4_1);
            this.Controls.Add(this.portname_label3_1);
            this.Controls.Add(this.prname_comboBox1);
            this.Controls.Add(this.community_label5);
            this.Controls.Add(this.ipaddr_label4);
            this.Controls.Add(this.portname_label3);
            this.Controls.Add(this.prname_label2);
            this.Controls.Add(this.regisetting_label1);
            this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegistSetting";
            this.Text = "RegistSetting";
            this.Load += new System.EventHandler(this.RegistSetting_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
