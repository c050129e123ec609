/*
 * Shows four rows (this program's file version, the CLR version, the OS service pack and the OS)
 * in a two-column list without headers, filled once at construction. Text builds the same four as
 * "label : value" lines, reading them again on each call. The service pack comes from the Win32
 * GetVersionEx call.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;

namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// VersionInfo の概要の説明です。
	/// </summary>
	/// 
	public class VersionInfoView : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public VersionInfoView()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();
			InitializeInfo();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnHeader1,
																						 this.columnHeader2});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(296, 88);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.columnHeader1.Width = 102;
			this.columnHeader2.Width = 179;
			this.Controls.Add(this.listView1);
			this.Name = "VersionInfoView";
			this.Size = new System.Drawing.Size(296, 88);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// new hides Control.Text, so this getter runs only through a VersionInfoView reference,
		/// not through a Control one.
		/// </summary>
		public new string Text
		{
			get
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append("双葉 : " + Sydazo + System.Environment.NewLine);
				sb.Append("共通言語ランタイム : " + CLR + System.Environment.NewLine);
				sb.Append("適用済みSP : " + ServicePack + System.Environment.NewLine);
				sb.Append("OS : " + OS + System.Environment.NewLine);

				return sb.ToString();
			}
		}

		/// <summary>
		/// Drops a leading "Microsoft ": "Microsoft Windows NT 5.1.2600.0" becomes "Windows NT
		/// 5.1.2600.0".
		/// </summary>
		private string OS
		{
			get
			{
				string temp;
				temp = Environment.OSVersion.ToString();
				if (temp.StartsWith("Microsoft "))
				{
					temp = temp.Substring("Microsoft ".Length);
				}
				return temp;
			}
		}
			
		private string ServicePack
		{
			get
			{
				return GetServicePack();
			}
		}

		private string CLR
		{
			get
			{
				return Environment.Version.ToString();
			}
		}

		private string Sydazo
		{
			get
			{
				FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);     
				return ver.FileVersion;
			}
		}


		private void InitializeInfo()
		{
			FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			// The labels here must stay in the same order as the SubItems added below.
			ListViewItem[] lvi = new ListViewItem[]{
														new ListViewItem("双葉"),
														new ListViewItem("共通言語ランタイム"),
														new ListViewItem("適用済みSP"),
														new ListViewItem("OS")
												   };
			lvi[0].SubItems.Add(Sydazo);	// file version might follows product version
			lvi[1].SubItems.Add(CLR);
			lvi[2].SubItems.Add(ServicePack);
			lvi[3].SubItems.Add(OS);

			listView1.Items.AddRange(lvi);
		}


			
		#region OsVersionInfoGet

		[DllImport("kernel32")]
		private static extern short GetVersionEx(ref OSVERSIONINFO o);
			
		//構造体
		private struct OSVERSIONINFO { 
			/// <summary>
			/// The layout must match the Win32 structure: five ints, then an inline buffer of 128
			/// characters. The size field is set before the call so the API knows which structure
			/// it is given.
			/// </summary>
			public int dwOSVersionInfoSize; 
			public int dwMajorVersion; 
			public int dwMinorVersion; 
			public int dwBuildNumber; 
			public int dwPlatformId; 
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)] 
			public string szCSDVersion; 
		} 

		private static string GetServicePack()
		{
			OSVERSIONINFO osvi = new OSVERSIONINFO();
			osvi.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFO));

			// The return value is not checked; an empty CSD string gets a fixed "no service pack"
			// label instead.
			GetVersionEx(ref osvi);
			if (osvi.szCSDVersion == "")
				return "サービスパックなし";
			return osvi.szCSDVersion;
		}
		#endregion
	}
}
