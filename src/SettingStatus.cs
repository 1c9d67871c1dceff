/*
 * Lets the user view, add, change and delete registered printer-driver entries, and set one
 * polling interval shared by all of them. On load it takes UI text arrays from the owning
 * MainPopup's settings, checks the print spooler, fills the interval choices and calls
 * ReviewListView. ReviewListView matches the stored registrations (xrdc) against the printer
 * drivers installed now and rebuilds the list. Each button handler acts on the prinfo array that
 * ReviewListView last loaded and then calls ReviewListView again, so the list, prinfo and the
 * button states are refreshed together after every change.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace DLPSTM
{
	/// <summary>
	/// SettingStatus の概要の説明です。
	/// </summary>
	public class SettingStatus : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListView settingstatus_listView1;
        private System.Windows.Forms.ColumnHeader driver_columnHeader2;
        private System.Windows.Forms.ColumnHeader ipaddr_columnHeader3;
        private System.Windows.Forms.ColumnHeader community_columnHeader4;
        private System.Windows.Forms.Label setting_label1;
        private System.Windows.Forms.Button add_button1;
        private System.Windows.Forms.Button change_button2;
        private System.Windows.Forms.Button delete_button3;
        private System.Windows.Forms.Label labelLine1;
        private System.Windows.Forms.Label labelLine2;
        private System.Windows.Forms.GroupBox common_groupBox1;
        private System.Windows.Forms.Button set_button4;
        private System.Windows.Forms.Label polling_label2;
        private System.Windows.Forms.ComboBox polling_comboBox1;
        private System.Windows.Forms.Label polling_label1;
        private System.Windows.Forms.Button close_button5;

        public XmlSetting appSettings;

		//表示に使用する情報テキスト
		private string[] TitleUI;
		/// <summary>
		/// Read by fixed positions in Load, so SettingStatusUI must hold at least 13 entries (0 to
		/// 12).
		/// </summary>
		private string[] SettingStatusUI;
		private string[] WinDrvInfo;
		private string[] InfoMessage;
		private string[] ErrMessage;

		//子画面インスタンス
		private RegistSetting DispRegistSetting;

		//操作オブジェクト
		private MessageControl MsgCtl;
        private ControlWinDrv Ctrlwd;
		private LogControl LogCtl;

		//プリンター情報を格納する配列
		public MainPopup.PrinterStatusInformation[] prinfo;

		//データ未設定フラグ
		private bool blinidata = true;

		//操作オブジェクトのインスタンス生成
    public XmlRegistDataControl xrdc = new XmlRegistDataControl();

		//選択行時に保持するインデックス値
		public int changeindex = -1;

		private System.ComponentModel.IContainer components;


		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public SettingStatus()
		{
			InitializeComponent();
		}
		
		//Formをロードするときに発生するイベントです
		private void   SettingStatus_Load ( object sender, System.EventArgs e ) 
		{


			// The owner must be a MainPopup; the same cast is used again in FormClosed to
			// re-enable it.
			this.appSettings = ((MainPopup)this.Owner).appSettings;

			//UIテキストの取得
			TitleUI = appSettings.Title;
			SettingStatusUI = appSettings.SettingStatusUI;
			WinDrvInfo = appSettings.WinDrvInfo;
			InfoMessage = appSettings.InfoMessage;
			ErrMessage = appSettings.ErrMessage;

			//インスタンス生成
			MsgCtl = new MessageControl();
			Ctrlwd = new ControlWinDrv();
			LogCtl = new LogControl();

			//テキスト表示
			this.Text = TitleUI[0] + SettingStatusUI[0];

			setting_label1.Text = SettingStatusUI[1] ;
			driver_columnHeader2.Text = SettingStatusUI[2] ;
			ipaddr_columnHeader3.Text = SettingStatusUI[3] ;
			community_columnHeader4.Text = SettingStatusUI[4] ;
			add_button1.Text = SettingStatusUI[5] ;
			change_button2.Text = SettingStatusUI[6] ;
			delete_button3.Text = SettingStatusUI[7] ;

			common_groupBox1.Text = SettingStatusUI[8] ;
			polling_label1.Text = SettingStatusUI[9] ;
			polling_label2.Text = SettingStatusUI[10] ;
			set_button4.Text = SettingStatusUI[11] ;
			close_button5.Text = SettingStatusUI[12] ;

			//プリンタースプールサービス稼動確認
			if( !Ctrlwd.CheckSpooler() )
			{
				MsgCtl.WarningMessage( ErrMessage[15], TitleUI[0] );
				LogCtl.OutputDebugLog( "スプーラ停止" );
				// Application.Exit returns, so Load stops here; the rest would find no drivers and
				// delete every registered entry.
				Application.Exit();
				return;
			}

			//ポーリング時間 設定値
			for( int cycletime = 10; cycletime <= 60; cycletime += 10 )
			{
				// Adds six choices, "10" to "60" in steps of 10, so index i holds 10 * (i + 1)
				// seconds; ReviewListView relies on this when it maps a stored value back to an
				// index.
				polling_comboBox1.Items.Add( cycletime.ToString() );

			}
			// Selecting index 0 fires SelectedIndexChanged while prinfo may still be null, and
			// that handler skips that case; the next line keeps Set disabled until a choice
			// differs from the stored value.
			polling_comboBox1.SelectedIndex = 0;
			set_button4.Enabled = false;

			//リストビューに設定環境を表示する
			ReviewListView();

		}


		//追加を押下した時
		private void Add_button1_Click(object sender, System.EventArgs e)
		{
			ControlWinDrv Cwd = new ControlWinDrv();
			string[] prn = Cwd.GetPrinterName();
			ControlWinDrv.DriverInfomation[] list = Cwd.GetDriverList( prn
				, WinDrvInfo[2] , WinDrvInfo[0] , WinDrvInfo[1].Length );
			// Uses the same driver query as ReviewListView; a null result means no matching driver
			// was found, and the add dialog is not opened.
			if( list == null )
			{
				MsgCtl.WarningMessage( ErrMessage[8], TitleUI[0] );
				return;
			}

			// A null from GetNoRegiDriverList gets the same warning as having no drivers at all,
			// so the dialog opens only when a driver is left to register.
			if( Cwd.GetNoRegiDriverList( list , -1 ) == null )
			{
				MsgCtl.WarningMessage( ErrMessage[8], TitleUI[0] );
			}
			else
			{
				// The list holds at most 10 entries; at 10 the click does nothing, and
				// ReviewListView also disables Add at that count.
				if( settingstatus_listView1.Items.Count != 10 )
				{
					//インデックス -1 を設定
					changeindex = -1;

					//別画面を表示　引数：プリンター情報、登録情報インデックス
					DispRegistSetting = new RegistSetting();
					DispRegistSetting.StartPosition = FormStartPosition.Manual;
					// Centres the dialog over this form: with Left 100, Width 563 and a dialog 400
					// wide, Left becomes 100 + 163 / 2 = 181 (integer division).
					DispRegistSetting.Left = this.Left + (this.Width - DispRegistSetting.Width) / 2;
					DispRegistSetting.Top = this.Top + (this.Height - DispRegistSetting.Height) / 2;
					// The dialog is modal, so the refresh below runs only after it closes and then
					// shows any entry it saved.
					DispRegistSetting.ShowDialog( this );

					//リストビューに設定環境を表示する
					ReviewListView();
				}

			}
		}


		//変更を押下した時
		private void Change_button2_Click(object sender, System.EventArgs e)
		{
			if( settingstatus_listView1.SelectedItems.Count != 0 )
			{

				//選択したデータのインデックスを取得する
				changeindex = settingstatus_listView1.SelectedItems[0].Index ;

				//子画面を表示
				DispRegistSetting = new RegistSetting();
				DispRegistSetting.StartPosition = FormStartPosition.Manual;
		    DispRegistSetting.Left = this.Left + (this.Width - DispRegistSetting.Width) / 2;
		    DispRegistSetting.Top = this.Top + (this.Height - DispRegistSetting.Height) / 2;
			  DispRegistSetting.ShowInTaskbar = false;
			  DispRegistSetting.ShowDialog( this );

				//リストビューに設定環境を表示する
				ReviewListView();
				
				//選択した行を再度選択状態にする
				settingstatus_listView1.Items[ changeindex ].Selected = true;
				// The refresh cleared the list, so the edited row is reselected here; giving the
				// list focus keeps the selection highlighted.
				settingstatus_listView1.Focus();
				
			}
			else
			{
				String mes = InfoMessage[0];
				MsgCtl.InformationMessage_OK( mes, TitleUI[0] );
			}

		}

		//削除を押下した時
		private void Delete_button3_Click(object sender, System.EventArgs e)
		{
			if( settingstatus_listView1.SelectedItems.Count != 0 )
			{
				//選択したデータのインデックスを取得する
				changeindex = settingstatus_listView1.SelectedItems[0].Index ;

				//メッセージ情報取得・表示
				String mes = InfoMessage[3].Replace( "%DRIVERNAME%" , prinfo[ changeindex ].drvinfo.DriverName );
				// The row index is used to look up prinfo, which relies on ReviewListView's
				// re-read array listing the shown entries in row order.
				if( MsgCtl.InformationMessage_YN( mes, TitleUI[0] ) == DialogResult.No )
				{
					return;
				}

				if( xrdc.deleteRegistData( prinfo[ changeindex ].drvinfo.DriverName ) )
				{
					//設定ファイルからのエントリーの削除に成功したらリストビューを更新する
					ReviewListView();

					//データを削除した時、listViewの最大は９になったので対処する
					if( changeindex == this.settingstatus_listView1.Items.Count )
					{
						// Deleting the last row leaves changeindex equal to the new count, so it
						// steps back to the row above. With 3 rows and row 2 deleted, the count
						// becomes 2 and row 1 is selected; deleting the only row gives -1 and
						// nothing is selected.
						changeindex--;
					}

					//削除データの上を選択する
					if( changeindex > -1 )
						settingstatus_listView1.Items[ changeindex ].Selected = true;

					//選択状態にするとボタンの色が変わるので
					settingstatus_listView1.Focus();

				}
				else
				{
					MsgCtl.WarningMessage( ErrMessage[9], TitleUI[0] );
				}

			}
			else
			{
				String mes = InfoMessage[1];
				MsgCtl.InformationMessage_OK( mes, TitleUI[0] );
			}
		}

		//設定を押下した時
		private void Set_button4_Click(object sender, System.EventArgs e)
		{
			// The first entry's pollingvalue stands for the shared interval; nothing is written
			// when the choice equals it.
			if( prinfo[0].pollingvalue != polling_comboBox1.Text )
			{

				//メッセージ情報取得
				String mes = InfoMessage[4];
				if( MsgCtl.InformationMessage_YN( mes, TitleUI[0] ) == DialogResult.No )
				{
					return;
				}

				bool stupdate = true;
				// Rank is 1 for this one-dimensional array, so the bound is just Length.
				for( int i = 0; i < (prinfo.Length / prinfo.Rank) ; i++ )
				{
					prinfo[i].pollingvalue = polling_comboBox1.Text;
					// &= does not short-circuit, so every entry is still written after a failure;
					// a single failure makes the whole update report failure and leaves Set
					// enabled for a retry.
					stupdate &= xrdc.updateRegistData( prinfo[i].drvinfo.DriverName, prinfo[i] );

				}
				if( stupdate == true )
				{
					mes = InfoMessage[5];
					MsgCtl.InformationMessage_OK( mes, TitleUI[0] );

					set_button4.Enabled = false;
				}
				else
				{
					MsgCtl.WarningMessage( ErrMessage[10], TitleUI[0] );
					set_button4.Enabled = true;
				}

			}
		}

		//閉じるを押下した時
		private void Close_button5_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		//Formを閉じるときに発生するイベントです
		private void SettingStatus_FormClosed ( object sender, System.Windows.Forms.FormClosedEventArgs e ) 
		{
			//親画面のコントロールを使用可能にする
			((MainPopup)this.Owner).Enabled = true;
		}


		//リストビューに設定環境を表示する
		private void ReviewListView()
		{
			//リストビューをクリアする
			settingstatus_listView1.Items.Clear();

			//登録情報取得
			prinfo = xrdc.getRegistData();

			//プリンター情報取得
			string[] prn = Ctrlwd.GetPrinterName();
			// Installed drivers are fetched fresh on every refresh, so entries are checked against
			// the printers present now, matched by DriverName.
			ControlWinDrv.DriverInfomation[] list = Ctrlwd.GetDriverList( prn
				, WinDrvInfo[2] , WinDrvInfo[0] , WinDrvInfo[1].Length );


			//登録情報があれば
			if( prinfo != null )
			{
				//リストビューに値を追加する
				if( prinfo[0].drvinfo.DriverName != "---NoData---" )
				{
					//一件ずつ通す
					for( int i = 0; i < (prinfo.Length / prinfo.Rank) ; i++ )
					{
						//登録情報にある設定がプリンター情報にあるかどうか
						bool b = false;

						if( list != null )
						{
							for( int j = 0;  j < (list.Length / list.Rank) ; j++ )
							{
								//登録情報にある設定がプリンター情報にあれば表示
								
								if( prinfo[i].drvinfo.DriverName == list[j].DriverName )
								{
									b = true;
									
									// A registered driver found on a different port takes the
									// current port, IP address and port type and is saved again,
									// so the list shows the address in use now.
									if( prinfo[i].drvinfo.PortName != list[j].PortName )
									{
										prinfo[i].drvinfo.PortName  = list[j].PortName;
										prinfo[i].drvinfo.IPaddress = list[j].IPaddress;
										prinfo[i].drvinfo.porttype  = list[j].porttype;
										xrdc.updateRegistData( prinfo[i].drvinfo.DriverName, prinfo[i] );
									}
									break;
								}
							}
						}
						// A registered driver that is no longer installed is removed from the
						// stored data and a warning naming it follows. When the driver list is
						// null, every registered entry goes this way.
						if( !b )
						{
							//登録情報の設定がプリンター情報になく表示しなかったらxmlファイルから削除する
							xrdc.deleteRegistData( prinfo[i].drvinfo.DriverName );
						}

						if( b == true )
						{
							ListViewItem lvi = settingstatus_listView1.Items.Add( prinfo[i].drvinfo.DriverName );
							lvi.SubItems.Add( prinfo[i].drvinfo.IPaddress );
							lvi.SubItems.Add( prinfo[i].communityname );
						}
						else
						{
							//登録情報と現在処理している情報が一致しなかった場合
							string mes = ErrMessage[14].Replace( "%NAME%" , prinfo[i].drvinfo.DriverName );
							MsgCtl.WarningMessage( mes, TitleUI[0] );
						}
					}
					//登録情報を再取得する
					prinfo = xrdc.getRegistData();

					//プリンター情報のリストにない情報が存在（全件削除）したらと登録情報に、
					//問題があったら（DriverNameが---NoData---）にデータ未設定フラグをONにする
					if( prinfo[0].drvinfo.DriverName == "---NoData---" )
					{
						// After the re-read, a first entry named ---NoData--- means no
						// registrations remain, for example when every entry was removed above.
						blinidata = true;
					}
					else
					{
						blinidata = false;
					}
				}
				else //データ未設定時
				{
					blinidata = true;
				}

				//較正ポーリング間隔時間
				int cycletime;
				// Maps a stored interval back to its combo index: "30" gives (30 - 10) / 10 = 2,
				// the item "30". Setting the index fires SelectedIndexChanged, which then disables
				// Set because the values match. A value that does not parse leaves the selection
				// as it was.
				if( int.TryParse( prinfo[0].pollingvalue , out cycletime  ) == true )
										polling_comboBox1.SelectedIndex = ( cycletime - 10 ) / 10 ;
				
			}

			//ボタンの活性・非活性
			if( blinidata == true )
			{
				// With no registrations only Add is usable, since Change and Delete need a
				// selected entry.
				add_button1.Enabled = true;
				change_button2.Enabled = false;
				delete_button3.Enabled = false;
			}
			else
			{
				// At 10 registrations Add is disabled, matching the limit checked in
				// Add_button1_Click.
				if( prinfo.Length / prinfo.Rank == 10 )
				{
					add_button1.Enabled = false;
					change_button2.Enabled = true;
					delete_button3.Enabled = true;
				}
				else
				{
					add_button1.Enabled = true;
					change_button2.Enabled = true;
					delete_button3.Enabled = true;
				}
				

			}
			
		}

		//ダブルクリックされた時
		private void Settingstatus_listView1_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A double-click takes the same path as the Change button, including its message when
			// no row is selected.
			change_button2.PerformClick();
		}

		//ポーリング値　コンボボックスの値が変更された
		private void Polling_comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//ポーリング値が変わったのでreloadしたとき
			if( prinfo != null )
			{
				// Set is enabled only while the choice differs from the stored interval, judged by
				// the first entry; the null check covers the selection made in Load before any
				// data is read.
				if( prinfo[0].pollingvalue != polling_comboBox1.Text )
				{
					//ポーリング値が変わったので、設定ボタン（set_button4）を有効にする
					set_button4.Enabled = true;
				}
				else
				{
					//ポーリング値に変更がないので、設定ボタン（set_button4）を無効にする
					set_button4.Enabled = false;
				}
			}
		}

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on explicit disposal, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the event handlers; SettingStatus_Load replaces the
        /// placeholder texts set here with the loaded UI text.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingStatus));
            this.settingstatus_listView1 = new System.Windows.Forms.ListView();
            this.driver_columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.ipaddr_columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.community_columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.setting_label1 = new System.Windows.Forms.Label();
            this.add_button1 = new System.Windows.Forms.Button();
            this.change_button2 = new System.Windows.Forms.Button();
            this.delete_button3 = new System.Windows.Forms.Button();
            this.labelLine1 = new System.Windows.Forms.Label();
            this.labelLine2 = new System.Windows.Forms.Label();
            this.common_groupBox1 = new System.Windows.Forms.GroupBox();
            this.set_button4 = new System.Windows.Forms.Button();
            this.polling_label2 = new System.Windows.Forms.Label();
            this.polling_comboBox1 = new System.Windows.Forms.ComboBox();
            this.polling_label1 = new System.Windows.Forms.Label();
            this.close_button5 = new System.Windows.Forms.Button();
            this.common_groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // settingstatus_listView1
            // 
            this.settingstatus_listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.driver_columnHeader2,
            this.ipaddr_columnHeader3,
            this.community_columnHeader4});
            this.settingstatus_listView1.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.settingstatus_listView1.FullRowSelect = true;
            this.settingstatus_listView1.HideSelection = false;
            this.settingstatus_listView1.Location = new System.Drawing.Point(30, 45);
            this.settingstatus_listView1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.settingstatus_listView1.MultiSelect = false;
            this.settingstatus_listView1.Name = "settingstatus_listView1";
            this.settingstatus_listView1.Size = new System.Drawing.Size(494, 255);
            this.settingstatus_listView1.TabIndex = 3;
            this.settingstatus_listView1.UseCompatibleStateImageBehavior = false;
            this.settingstatus_listView1.View = System.Windows.Forms.View.Details;
            this.settingstatus_listView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Settingstatus_listView1_MouseDoubleClick);
            // 
            // driver_columnHeader2
            // 
            this.driver_columnHeader2.Text = "プリンタードライバー名";
            this.driver_columnHeader2.Width = 206;
            // 
            // ipaddr_columnHeader3
            // 
            this.ipaddr_columnHeader3.Text = "IPアドレス";
            this.ipaddr_columnHeader3.Width = 132;
            // 
            // community_columnHeader4
            // 
            this.community_columnHeader4.Text = "コミュニティー名";
            this.community_columnHeader4.Width = 129;
            // 
            // setting_label1
            // 
            this.setting_label1.AutoSize = true;
            this.setting_label1.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.setting_label1.Location = new System.Drawing.Point(26, 18);
            this.setting_label1.Name = "setting_label1";
            this.setting_label1.Size = new System.Drawing.Size(98, 20);
            this.setting_label1.TabIndex = 2;
            this.setting_label1.Text = "setting_label1";
            // 
            // add_button1
            // 
            this.add_button1.Location = new System.Drawing.Point(52, 311);
            this.add_button1.Name = "add_button1";
            this.add_button1.Size = new System.Drawing.Size(110, 37);
            this.add_button1.TabIndex = 4;
            this.add_button1.Text = "追加する";
            this.add_button1.UseVisualStyleBackColor = true;
            this.add_button1.Click += new System.EventHandler(this.Add_button1_Click);
            // 
            // change_button2
            // 
            this.change_button2.Location = new System.Drawing.Point(227, 311);
            this.change_button2.Name = "change_button2";
            this.change_button2.Size = new System.Drawing.Size(113, 37);
            this.change_button2.TabIndex = 5;
            this.change_button2.Text = "変更する";
            this.change_button2.UseVisualStyleBackColor = true;
            this.change_button2.Click += new System.EventHandler(this.Change_button2_Click);
            // 
            // delete_button3
            // 
            this.delete_button3.Location = new System.Drawing.Point(398, 312);
            this.delete_button3.Name = "delete_button3";
            this.delete_button3.Size = new System.Drawing.Size(112, 35);
            this.delete_button3.TabIndex = 6;
            this.delete_button3.Text = "削除する";
            this.delete_button3.UseVisualStyleBackColor = true;
            this.delete_button3.Click += new System.EventHandler(this.Delete_button3_Click);
            // 
            // labelLine1
            // 
            this.labelLine1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelLine1.Location = new System.Drawing.Point(30, 359);
            this.labelLine1.Name = "labelLine1";
            this.labelLine1.Size = new System.Drawing.Size(494, 2);
            this.labelLine1.TabIndex = 7;
            // 
            // labelLine2
            // 
            this.labelLine2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelLine2.Location = new System.Drawing.Point(30, 436);
            this.labelLine2.Name = "labelLine2";
            this.labelLine2.Size = new System.Drawing.Size(494, 2);
            this.labelLine2.TabIndex = 8;
            // 
            // common_groupBox1
            // 
            this.common_groupBox1.Controls.Add(this.set_button4);
            this.common_groupBox1.Controls.Add(this.polling_label2);
            this.common_groupBox1.Controls.Add(this.polling_comboBox1);
            this.common_groupBox1.Controls.Add(this.polling_label1);
            this.common_groupBox1.Location = new System.Drawing.Point(52, 366);
            this.common_groupBox1.Name = "common_groupBox1";
            this.common_groupBox1.Size = new System.Drawing.Size(451, 65);
            this.common_groupBox1.TabIndex = 9;
            this.common_groupBox1.TabStop = false;
            this.common_groupBox1.Text = "共通設定";
            // 
            // set_button4
            // 
            this.set_button4.Location = new System.Drawing.Point(326, 21);
            this.set_button4.Name = "set_button4";
            this.set_button4.Size = new System.Drawing.Size(92, 35);
            this.set_button4.TabIndex = 3;
            this.set_button4.Text = "設定";
            this.set_button4.UseVisualStyleBackColor = true;
            this.set_button4.Click += new System.EventHandler(this.Set_button4_Click);
            // 
            // polling_label2
            // 
            this.polling_label2.AutoSize = true;
            this.polling_label2.Location = new System.Drawing.Point(221, 31);
            this.polling_label2.Name = "polling_label2";
            this.polling_label2.Size = new System.Drawing.Size(71, 18);
            this.polling_label2.TabIndex = 2;
            this.polling_label2.Text = "(10 - 60秒)";
            // 
            // polling_comboBox1
            // 
            this.polling_comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.polling_comboBox1.FormattingEnabled = true;
            this.polling_comboBox1.Location = new System.Drawing.Point(134, 26);
            this.polling_comboBox1.Name = "polling_comboBox1";
            this.polling_comboBox1.Size = new System.Drawing.Size(74, 26);
            this.polling_comboBox1.TabIndex = 1;
            this.polling_comboBox1.SelectedIndexChanged += new System.EventHandler(this.Polling_comboBox1_SelectedIndexChanged);
            // 
            // polling_label1
            // 
            this.polling_label1.AutoSize = true;
            this.polling_label1.Location = new System.Drawing.Point(27, 29);
            this.polling_label1.Name = "polling_label1";
            this.polling_label1.Size = new System.Drawing.Size(101, 18);
            this.polling_label1.TabIndex = 0;
            this.polling_label1.Text = "ポーリング時間 :";
            // 
            // close_button5
            // 
            this.close_button5.Location = new System.Drawing.Point(398, 449);
            this.close_button5.Name = "close_button5";
            this.close_button5.Size = new System.Drawing.Size(107, 42);
            this.close_button5.TabIndex = 10;
            this.close_button5.Text = "閉じる";
            this.close_button5.UseVisualStyleBackColor = true;
            this.close_button5.Click += new System.EventHandler(this.Close_button5_Click);
            // 
            // SettingStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(547, 501);
            this.Controls.Add(this.close_button5);
            this.Controls.Add(this.common_groupBox1);
            this.Controls.Add(this.labelLine2);
            this.Controls.Add(this.labelLine1);
            this.Controls.Add(this.delete_button3);
            this.Controls.Add(this.change_button2);
            this.Controls.Add(this.add_button1);
            this.Controls.Add(this.settingstatus_listView1);
            this.Controls.Add(this.setting_label1);
            this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingStatus";
            this.Text = "SettingStatus";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SettingStatus_FormClosed);
            this.Load += new System.EventHandler(this.SettingStatus_Load);
            this.common_groupBox1.ResumeLayout(false);
            this.common_groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
