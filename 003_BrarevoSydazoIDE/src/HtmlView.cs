/*
 * Hosts the WebBrowser ActiveX control to show local HTML files, and passes its back/forward
 * availability, page title and link clicks on as events. Setting FileName navigates only when that
 * file exists. BeforeNavigate2 catches http links, URLs ending in ".cs", and the one navigation
 * retried after a cancelled new-window request. For these it raises LinkClicked and cancels the
 * load. CommandStateChange keeps CanGoBack and CanGoForward in step with the browser.
 */
namespace Brarevo.SydazoIDE
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using AxSHDocVw;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;

	/// <summary>
	/// HtmlView の概要の説明です。
	/// </summary>
	public class HtmlView : System.Windows.Forms.UserControl
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser1;

		#region explorer でサポートしてないことはできない

		// 戻る可能
		public event EventHandler CanGoBackChanged;

		// 進める可能
		public event EventHandler CanGoForwardChanged;

		/// <summary>
		/// These are cached from CommandStateChange and stay false until the browser reports them.
		/// </summary>
		private bool myCanGoBack;
		private bool myCanGoForward;

		private void OnCanGoBackChanged()
		{
			if( CanGoBackChanged != null)
			{
				CanGoBackChanged( this, new EventArgs() );
			}
		}

		private void OnCanGoForwardChanged()
		{
			if( CanGoForwardChanged != null)
			{
				CanGoForwardChanged( this, new EventArgs() );
			}
		}

		public bool CanGoBack
		{
			get
			{
				return myCanGoBack;
			}
		}

		public bool CanGoForward
		{
			get
			{
				return myCanGoForward;
			}
		}
		#endregion

		public void GoBack()
		{
			axWebBrowser1.GoBack();
		}

		public void GoForward()
		{
			axWebBrowser1.GoForward();
		}

		#region implementationNavigate
		private string myFileName = string.Empty;

		public string FileName
		{
			get{ return myFileName; }
			set
			{
				myFileName = value;
				myLoadHTML( myFileName );
			}
		}
		#endregion

		#region HTML file loading
		private void myLoadHTML(string filename)
		{
			// A path that does not exist is ignored, although FileName still keeps the new value.
			if( File.Exists( filename ) )
			{
				// Navigate's optional flags, frame, post data and header arguments are all passed
				// by reference as null.
				object o = null;
				axWebBrowser1.Navigate( filename, ref o,ref o,ref o,ref o );
			}
		}
		#endregion


		private System.ComponentModel.Container components = null;

		private string myTitle = string.Empty;

		public string Title
		{
			get
			{
				return myTitle;
			}
		}

		public HtmlView()
		{
			InitializeComponent();

			// cs ファイルのための特殊処理．
			axWebBrowser1.CommandStateChange +=new DWebBrowserEvents2_CommandStateChangeEventHandler(axWebBrowser1_CommandStateChange);
			axWebBrowser1.BeforeNavigate2 +=new DWebBrowserEvents2_BeforeNavigate2EventHandler(axWebBrowser1_BeforeNavigate2);
			axWebBrowser1.NewWindow3 +=new DWebBrowserEvents2_NewWindow3EventHandler(axWebBrowser1_NewWindow3);
			axWebBrowser1.TitleChange +=new DWebBrowserEvents2_TitleChangeEventHandler(axWebBrowser1_TitleChange);
			// With this off, dropping a file on the view does not make the browser navigate to it.
			axWebBrowser1.RegisterAsDropTarget = false;
			axWebBrowser1.CreateControl();
		}

		#region dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				if ( axWebBrowser1.Handle != IntPtr.Zero )
				{
					axWebBrowser1.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion



		#region Component Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HtmlView));
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
			this.SuspendLayout();
			// 
			// axWebBrowser1
			// 
			this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWebBrowser1.Enabled = true;
			this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
			this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
			this.axWebBrowser1.Size = new System.Drawing.Size(150, 150);
			this.axWebBrowser1.TabIndex = 0;
			// 
			// HtmlView
			// 
			this.Controls.Add(this.axWebBrowser1);
			this.Name = "HtmlView";
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void axWebBrowser1_CommandStateChange(object sender, AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEvent e)
		{
			switch( e.command )
			{
				// Only the forward and back command ids are handled; any other command state
				// change is ignored.
				case 1://NavigateForward                 
					myCanGoForward = e.enable;
					OnCanGoForwardChanged();
					break;
				case 2://NavigateBack
					myCanGoBack = e.enable;
					OnCanGoBackChanged();
					break;
			}
		}

		public event LinkClickedEventHandler LinkClicked;


		// サポートされない
		bool myNewWindowTried = false;
		private void axWebBrowser1_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			string url = e.uRL.ToString();
			// These URLs are passed to LinkClicked and never load in this view: http links, any
			// URL ending in ".cs", and the one navigation started by NewWindow3.
			if( url.StartsWith("http://") || url.EndsWith(".cs") || myNewWindowTried )
			{
				if( LinkClicked != null )
				{
					LinkClicked( this, new LinkClickedEventArgs( url ) );
				}
				// cs ファイル等が正常に処理されたとき
				e.cancel = true;
				// The flag is reset so that only one navigation after NewWindow3 is sent to
				// LinkClicked.
				myNewWindowTried = false;
			}
		}

		// 新しいウィンドウをサポートしない
		private void axWebBrowser1_NewWindow3(object sender, AxSHDocVw.DWebBrowserEvents2_NewWindow3Event e)
		{
			// The new window is cancelled, and its URL is then navigated in this control with the
			// flag set, so BeforeNavigate2 turns it into a LinkClicked event instead of a page
			// load.
			e.cancel = true;
			// ここでナビゲートが必ず失敗する．
			myNewWindowTried = true;

			object o = null;
			axWebBrowser1.Navigate(e.bstrUrl, ref o,ref o,ref o,ref o );
		}

		// タイトルが変わったときにでるイベント
		public event EventHandler TitleChanged;

		private void axWebBrowser1_TitleChange(object sender, AxSHDocVw.DWebBrowserEvents2_TitleChangeEvent e)
		{
			// The document is read through late binding: the type of the document object itself
			// lets InvokeMember fetch its title property without a typed interface.
			object o = axWebBrowser1.Document;
			Type t = o.GetType();
			// Fetches the late-bound "title" property and turns the result into a string for
			// Title.
			myTitle = t.InvokeMember( "title", BindingFlags.GetProperty ,null,o,null ).ToString();

			if( TitleChanged != null )
			{
				TitleChanged( this, new EventArgs() );
			}
		}
	}
}
