namespace DLPSTM
{
	partial class MainPopup
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainPopup));
			this.main_listView1 = new System.Windows.Forms.ListView();
			this.driver_columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.ipaddr_columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.status_columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.detailview_button1 = new System.Windows.Forms.Button();
			this.close_button2 = new System.Windows.Forms.Button();
			this.tray_notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.setting_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exit_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// main_listView1
			// 
			this.main_listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.driver_columnHeader2,
			this.ipaddr_columnHeader3,
			this.status_columnHeader4});
			this.main_listView1.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.main_listView1.FullRowSelect = true;
			this.main_listView1.HideSelection = false;
			this.main_listView1.Location = new System.Drawing.Point(31, 29);
			this.main_listView1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.main_listView1.MultiSelect = false;
			this.main_listView1.Name = "main_listView1";
			this.main_listView1.Size = new System.Drawing.Size(494, 255);
			this.main_listView1.TabIndex = 4;
			this.main_listView1.UseCompatibleStateImageBehavior = false;
			this.main_listView1.View = System.Windows.Forms.View.Details;
			this.main_listView1.SelectedIndexChanged += new System.EventHandler(this.Main_listView1_SelectedIndexChanged);
			this.main_listView1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Main_listView1_MouseClick);
			this.main_listView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Main_listView1_MouseDoubleClick);
			// 
			// driver_columnHeader2
			// 
			this.driver_columnHeader2.Text = "driver_columnHeader2";
			this.driver_columnHeader2.Width = 181;
			// 
			// ipaddr_columnHeader3
			// 
			this.ipaddr_columnHeader3.Text = "ipaddr_columnHeader3";
			this.ipaddr_columnHeader3.Width = 129;
			// 
			// status_columnHeader4
			// 
			this.status_columnHeader4.Text = "status_columnHeader4";
			this.status_columnHeader4.Width = 151;
			// 
			// detailview_button1
			// 
			this.detailview_button1.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.detailview_button1.Location = new System.Drawing.Point(78, 312);
			this.detailview_button1.Name = "detailview_button1";
			this.detailview_button1.Size = new System.Drawing.Size(138, 39);
			this.detailview_button1.TabIndex = 5;
			this.detailview_button1.Text = "detailview_button1";
			this.detailview_button1.UseVisualStyleBackColor = true;
			this.detailview_button1.Click += new System.EventHandler(this.Detailview_button1_Click);
			// 
			// close_button2
			// 
			this.close_button2.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.close_button2.Location = new System.Drawing.Point(367, 312);
			this.close_button2.Name = "close_button2";
			this.close_button2.Size = new System.Drawing.Size(120, 37);
			this.close_button2.TabIndex = 6;
			this.close_button2.Text = "close_button2";
			this.close_button2.UseVisualStyleBackColor = true;
			this.close_button2.Click += new System.EventHandler(this.Close_button2_Click);
			// 
			// tray_notifyIcon1
			// 
			this.tray_notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
			this.tray_notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("tray_notifyIcon1.Icon")));
			this.tray_notifyIcon1.Text = "tray_notifyIcon1";
			this.tray_notifyIcon1.Visible = true;
			this.tray_notifyIcon1.DoubleClick += new System.EventHandler(this.NotifyIcon1_DoubleClick);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.setting_ToolStripMenuItem,
			this.exit_ToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(111, 48);
			// 
			// setting_ToolStripMenuItem
			// 
			this.setting_ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("setting_ToolStripMenuItem.Image")));
			this.setting_ToolStripMenuItem.Name = "setting_ToolStripMenuItem";
			this.setting_ToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
			this.setting_ToolStripMenuItem.Text = "setting";
			this.setting_ToolStripMenuItem.Click += new System.EventHandler(this.Setting_ToolStripMenuItem_Click);
			// 
			// exit_ToolStripMenuItem
			// 
			this.exit_ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("exit_ToolStripMenuItem.Image")));
			this.exit_ToolStripMenuItem.Name = "exit_ToolStripMenuItem";
			this.exit_ToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
			this.exit_ToolStripMenuItem.Text = "exit";
			this.exit_ToolStripMenuItem.Click += new System.EventHandler(this.Exit_ToolStripMenuItem_Click);
			// 
			// MainPopup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(556, 364);
			this.Controls.Add(this.close_button2);
			this.Controls.Add(this.detailview_button1);
			this.Controls.Add(this.main_listView1);
			this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainPopup";
			this.Text = "MainPopup";
			this.Load += new System.EventHandler(this.MainPopup_Load);
			this.ClientSizeChanged += new System.EventHandler(this.MainPopup_ClientSizeChanged);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.ListView main_listView1;
		private System.Windows.Forms.ColumnHeader driver_columnHeader2;
		private System.Windows.Forms.ColumnHeader ipaddr_columnHeader3;
		private System.Windows.Forms.ColumnHeader status_columnHeader4;
		private System.Windows.Forms.Button detailview_button1;
		private System.Windows.Forms.Button close_button2;
		private System.Windows.Forms.NotifyIcon tray_notifyIcon1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem setting_ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exit_ToolStripMenuItem;
	}
}
