/*
 * Loads named groups of UI and message strings from ja\UIData.xml under the application's startup
 * folder and exposes each group as a read-only string array. All loading happens in the
 * constructor. UIStRead makes a separate full pass over the file for each group, so the file is
 * opened once per group. Callers such as SettingStatus read these arrays by fixed positions, so
 * the order of the numbered elements in the file decides which text lands where.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;


namespace DLPSTM
{
	/// <summary>
	/// XmlSetting の概要の説明です。
	/// </summary>
	public class XmlSetting
	{
		/// <summary>
		/// Each field is set only by the constructor and is null when the file is missing.
		/// </summary>
		private string[] _Title;
		private string[] _MainPopupUI;
		private string[] _PopupStatusInfo;
		private string[] _DetailStatusUI;
		private string[] _SettingStatusUI;
		private string[] _RegistSettingUI;
		private string[] _MenuUI;
		private string[] _PrinterStatusInfo;
		private string[] _WinDrvInfo;
		private string[] _SettingValue;
		private string[] _SuppliesInfo;
		private string[] _OidInfo;
		private string[] _TargetPrinter;
		private string[] _InstallFile;
		private string[] _AppDataFile;
		private string[] _InfoMessage;
		private string[] _ErrMessage;
		private string[] _Log;

		private string stUIFileName = "UIData.xml";

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public XmlSetting()
		{
			_Title = UIStRead("Title");

			_MainPopupUI = UIStRead("MainPopupUI");

			_PopupStatusInfo = UIStRead("PopupStatusInfo");

			_DetailStatusUI = UIStRead("DetailStatusUI");

			_SettingStatusUI = UIStRead("SettingStatusUI");

			_RegistSettingUI = UIStRead("RegistSettingUI");

			_MenuUI = UIStRead("MenuUI");

			_PrinterStatusInfo = UIStRead("PrinterStatusInfo");

			_WinDrvInfo = UIStRead("WinDrvInfo");

			_SettingValue = UIStRead("SettingValue");

			_SuppliesInfo = UIStRead("SuppliesInfo");

			_OidInfo = UIStRead("OidInfo");

			_TargetPrinter = UIStRead("TargetPrinter");

			_InstallFile = UIStRead("InstallFile");

			_AppDataFile = UIStRead("AppDataFile");

			_InfoMessage = UIStRead("InfoMessage");

			_ErrMessage = UIStRead("ErrMessage");

			_Log = UIStRead("Log");
		}


		/// <summary>
		/// Title プロパティです。
		/// </summary>
		public string[] Title
		{
			// Like every property here, returns the array cached at construction rather than a
			// copy, so a caller's change to an element is seen by every other user.
			get{ return _Title; }
		}

		/// <summary>
		/// MainPopupUI プロパティです。
		/// </summary>
		public string[] MainPopupUI
		{
			get{ return _MainPopupUI; }
		}

		/// <summary>
		/// PopupStatusInfo プロパティです。
		/// </summary>
		public string[] PopupStatusInfo
		{
			get{ return _PopupStatusInfo; }
		}

		/// <summary>
		/// DetailStatusUI プロパティです。
		/// </summary>
		public string[] DetailStatusUI
		{
      get{ return _DetailStatusUI; }
		}

		/// <summary>
		/// SettingStatusUI プロパティです。
		/// </summary>
		public string[] SettingStatusUI
		{
			get{ return _SettingStatusUI; }
		}

		/// <summary>
		/// RegistSettingUI プロパティです。
		/// </summary>
		public string[] RegistSettingUI
		{
      get{ return _RegistSettingUI; }
		}

		/// <summary>
		/// MenuUI プロパティです。
		/// </summary>
		public string[] MenuUI
		{
			get{ return _MenuUI; }
		}

		/// <summary>
		/// PrinterStatusInfo プロパティです。
		/// </summary>
		public string[] PrinterStatusInfo
		{
			get{ return _PrinterStatusInfo; }
		}


		/// <summary>
		/// WinDrvInfo プロパティです。
		/// </summary>
		public string[] WinDrvInfo
		{
			get{ return _WinDrvInfo; }
		}


		/// <summary>
		/// SettingValue プロパティです。
		/// </summary>
		public string[] SettingValue
    {
			get{ return _SettingValue; }
		}

		/// <summary>
		/// SuppliesInfo プロパティです。
		/// </summary>
		public string[] SuppliesInfo
		{
			get{ return _SuppliesInfo; }
		}

		/// <summary>
		/// OidInfo プロパティです。
		/// </summary>
		public string[] OidInfo
		{
			get{ return _OidInfo; }
		}

		/// <summary>
		/// TargetPrinter プロパティです。
		/// </summary>
		public string[] TargetPrinter
		{
			get{ return _TargetPrinter; }
		}

		/// <summary>
		/// InstallFile プロパティです。
		/// </summary>
		public string[] InstallFile
		{
			get{ return _InstallFile; }
		}

		/// <summary>
		/// AppDataFile プロパティです。
		/// </summary>
		public string[] AppDataFile
		{
			get{ return _AppDataFile; }
		}

		/// <summary>
		/// ErrMessage プロパティです。
		/// </summary>
		public string[] ErrMessage
		{
      get{ return _ErrMessage; }
		}

		/// <summary>
		/// InfoMessage プロパティです。
		/// </summary>
		public string[] InfoMessage
		{
			get{ return _InfoMessage; }
		}

		/// <summary>
		/// Log プロパティです。
		/// </summary>
		public string[] Log
		{
     get{ return _Log; }
		}

		/// <summary>
		/// Messageを読み込むためのメソッドです。
		/// </summary>
		/// <param name="TagName">検索するタグの名前</param>
		/// <returns>文字配列</returns>
		private string[] UIStRead(string TagName)
		{
			//文字配列変数
			ArrayList stw = new ArrayList(); 
			
			//テキストファイルの所在
			int stcount = 0; 
      // The path is built from the executable's folder and a fixed ja subfolder, whatever the
      // current culture is.
      string FilePath = System.IO.Path.Combine( System.Windows.Forms.Application.StartupPath, @"ja\" + stUIFileName  );
			// A missing file yields null rather than an empty array.
			if( !File.Exists( FilePath ) ) return null;
      XmlTextReader reader = new XmlTextReader( FilePath );
			// A null XmlResolver stops the reader from loading external DTDs or entities that the
			// file refers to.
			reader.XmlResolver = null;

			while( reader.Read() )
			{
				if( reader.NodeType == XmlNodeType.Element )
				{

					// Meeting the group element restarts collection, so if a group appears more
					// than once only its last occurrence is kept. Nesting is not tracked: a
					// matching numbered element counts even when it lies outside its group
					// element.
					if( reader.LocalName.Equals( TagName ) )
					{
						stw = new ArrayList();
						stcount = 0;
					}
					else if( reader.LocalName.Equals( TagName + stcount.ToString() ) )
					{
						// Items must be named TagName followed by 0, 1, 2 and so on, in order,
						// because only the next expected number matches. Title0 and Title1 give
						// two strings, and a Title3 that follows a missing Title2 is ignored.
						string stmes = reader.ReadString();
						stw.Add( stmes );
						stcount++;
					}
				}
			}

			reader.Close();

			// When no element matches, the result is an empty array.
			return (string[])stw.ToArray( typeof( string ) );
		}

	}
}
