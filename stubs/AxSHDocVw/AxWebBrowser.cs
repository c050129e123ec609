// Stand-in for the browser ActiveX control (AxSHDocVw.AxWebBrowser) that HtmlView shows the help
// pages in; that control can't be had here. A plain Windows Forms control: it loads a local HTML
// file and shows its text and links, keeps back and forward history and raises the events
// HtmlView handles. Only the members HtmlView uses.
namespace AxSHDocVw
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;

	public delegate void DWebBrowserEvents2_CommandStateChangeEventHandler(object sender, DWebBrowserEvents2_CommandStateChangeEvent e);

	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);

	public delegate void DWebBrowserEvents2_NewWindow3EventHandler(object sender, DWebBrowserEvents2_NewWindow3Event e);

	public delegate void DWebBrowserEvents2_TitleChangeEventHandler(object sender, DWebBrowserEvents2_TitleChangeEvent e);

	/// <summary>A command changed state: 1 is forward, 2 is back.</summary>
	public class DWebBrowserEvents2_CommandStateChangeEvent
	{
		public int command;
		public bool enable;

		public DWebBrowserEvents2_CommandStateChangeEvent(int command, bool enable)
		{
			this.command = command;
			this.enable = enable;
		}
	}

	/// <summary>A navigation is about to start; a local file's URL is its plain path.</summary>
	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
		public object uRL;
		public bool cancel;

		public DWebBrowserEvents2_BeforeNavigate2Event(object uRL, bool cancel)
		{
			this.uRL = uRL;
			this.cancel = cancel;
		}
	}

	/// <summary>A link asks for a new window; cancel refuses it, else the page opens here.</summary>
	public class DWebBrowserEvents2_NewWindow3Event
	{
		public bool cancel;
		public string bstrUrl;

		public DWebBrowserEvents2_NewWindow3Event(bool cancel, string bstrUrl)
		{
			this.cancel = cancel;
			this.bstrUrl = bstrUrl;
		}
	}

	/// <summary>The page's title changed; read it from the document.</summary>
	public class DWebBrowserEvents2_TitleChangeEvent
	{
	}

	/// <summary>The loaded page.</summary>
	public class HTMLDocument
	{
		private string myTitle;

		internal HTMLDocument(string title)
		{
			myTitle = title;
		}

		/// <summary>The page's &lt;title&gt;, or its file name when it has none.</summary>
		public string title
		{
			get { return myTitle; }
		}
	}

	/// <summary>Shows local HTML pages as plain text blocks with links.</summary>
	public class AxWebBrowser : Control, ISupportInitialize
	{
		private Panel myPage;
		private string myLocation;
		private HTMLDocument myDocument = new HTMLDocument(string.Empty);
		private Stack<string> myBack = new Stack<string>();
		private Stack<string> myForward = new Stack<string>();
		private bool myRegisterAsDropTarget;
		private bool myTitlePending;
		private AxHost.State myOcxState;

		public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;
		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;
		public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;

		public AxWebBrowser()
		{
			myPage = new Panel();
			myPage.Dock = DockStyle.Fill;
			myPage.AutoScroll = true;
			myPage.BackColor = SystemColors.Window;
			myPage.Resize += new EventHandler(myPage_Resize);
			Controls.Add(myPage);
		}

		/// <summary>The control's saved state; this stand-in keeps it only.</summary>
		public AxHost.State OcxState
		{
			get { return myOcxState; }
			set { myOcxState = value; }
		}

		/// <summary>Whether a dropped file would be navigated to; this stand-in keeps it only.</summary>
		public bool RegisterAsDropTarget
		{
			get { return myRegisterAsDropTarget; }
			set { myRegisterAsDropTarget = value; }
		}

		/// <summary>The loaded page, an <see cref="HTMLDocument"/>.</summary>
		public object Document
		{
			get { return myDocument; }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>Goes to a URL; a local file is loaded and shown. The other arguments are unused.</summary>
		public void Navigate(string URL, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
		{
			string url = URL.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(URL).LocalPath : URL;
			if (myBeforeNavigate(url))
			{
				if (myLocation != null)
				{
					myBack.Push(myLocation);
				}
				myForward.Clear();
				myShowPage(url);
			}
		}

		public void GoBack()
		{
			if (myBack.Count > 0 && myBeforeNavigate(myBack.Peek()))
			{
				myForward.Push(myLocation);
				myShowPage(myBack.Pop());
			}
		}

		public void GoForward()
		{
			if (myForward.Count > 0 && myBeforeNavigate(myForward.Peek()))
			{
				myBack.Push(myLocation);
				myShowPage(myForward.Pop());
			}
		}

		/// <summary>Raises BeforeNavigate2 and says whether the navigation may go on.</summary>
		private bool myBeforeNavigate(string url)
		{
			DWebBrowserEvents2_BeforeNavigate2Event e = new DWebBrowserEvents2_BeforeNavigate2Event(url, false);
			if (BeforeNavigate2 != null)
			{
				BeforeNavigate2(this, e);
			}
			return !e.cancel;
		}

		/// <summary>Shows the page at url and reports the new history state and title.</summary>
		private void myShowPage(string url)
		{
			myLocation = url;
			string title = Path.GetFileName(url);
			string html;
			if (File.Exists(url))
			{
				html = File.ReadAllText(url);
				Match m = Regex.Match(html, @"<title[^>]*>(.*?)</title", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				if (m.Success && m.Groups[1].Value.Trim().Length > 0)
				{
					title = WebUtility.HtmlDecode(m.Groups[1].Value).Trim();
				}
			}
			else
			{
				html = "<p>" + WebUtility.HtmlEncode(url) + "</p>";
			}
			myDocument = new HTMLDocument(title);
			myRender(html);
			if (CommandStateChange != null)
			{
				CommandStateChange(this, new DWebBrowserEvents2_CommandStateChangeEvent(1, myForward.Count > 0));
				CommandStateChange(this, new DWebBrowserEvents2_CommandStateChangeEvent(2, myBack.Count > 0));
			}
			// As with the real control, the title comes later from the message loop, so a page
			// navigated to while its owner is being built still reports its title.
			if (IsHandleCreated)
			{
				BeginInvoke(new MethodInvoker(myRaiseTitleChange));
			}
			else
			{
				myTitlePending = true;
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (myTitlePending)
			{
				myTitlePending = false;
				BeginInvoke(new MethodInvoker(myRaiseTitleChange));
			}
		}

		private void myRaiseTitleChange()
		{
			if (TitleChange != null)
			{
				TitleChange(this, new DWebBrowserEvents2_TitleChangeEvent());
			}
		}

		#region rendering
		/// <summary>A link in a block: where it is, and the href and target of its tag.</summary>
		private class PageLink
		{
			public int Start, Length;
			public string Href, Target;
		}

		private static readonly Regex myTokens = new Regex(@"<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*)>|([^<]+)");

		/// <summary>Shows the page's body as blocks of text, one LinkLabel each: a heading (h1) or a paragraph (p) with its links (a).</summary>
		private void myRender(string html)
		{
			html = Regex.Replace(html, @"<head\b.*?</head\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			myPage.SuspendLayout();
			myPage.AutoScrollPosition = Point.Empty;
			// A clicked link is disposed with its page, and the keyboard focus with it: the
			// browser keeps the focus instead, so shortcut keys still reach the form.
			bool focused = myPage.ContainsFocus;
			while (myPage.Controls.Count > 0)
			{
				myPage.Controls[0].Dispose();
			}
			StringBuilder text = new StringBuilder();
			List<PageLink> links = new List<PageLink>();
			PageLink open = null;
			bool heading = false;
			foreach (Match m in myTokens.Matches(html))
			{
				if (m.Groups[4].Success)
				{
					string s = Regex.Replace(WebUtility.HtmlDecode(m.Groups[4].Value), @"\s+", " ");
					if (text.Length == 0 || text[text.Length - 1] == ' ')
					{
						s = s.TrimStart();
					}
					text.Append(s);
					continue;
				}
				bool close = m.Groups[1].Value == "/";
				string tag = m.Groups[2].Value.ToLowerInvariant();
				if (tag == "a")
				{
					if (!close)
					{
						open = new PageLink();
						open.Start = text.Length;
						open.Href = myAttribute(m.Groups[3].Value, "href");
						open.Target = myAttribute(m.Groups[3].Value, "target");
					}
					else if (open != null)
					{
						open.Length = text.Length - open.Start;
						if (open.Href != null && open.Length > 0)
						{
							links.Add(open);
						}
						open = null;
					}
				}
				else if (tag == "p" || tag == "h1")
				{
					myAddBlock(text, links, heading);
					heading = tag == "h1" && !close;
				}
			}
			myAddBlock(text, links, heading);
			myPage.ResumeLayout();
			if (focused)
			{
				Focus();
			}
			myLayout();
		}

		/// <summary>The value of an attribute in a tag's attribute text, or null.</summary>
		private static string myAttribute(string attributes, string name)
		{
			Match m = Regex.Match(attributes, @"\b" + name + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
			if (!m.Success)
			{
				return null;
			}
			return WebUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
		}

		/// <summary>Adds the text gathered so far as a block and starts a new one.</summary>
		private void myAddBlock(StringBuilder text, List<PageLink> links, bool heading)
		{
			string s = text.ToString().TrimEnd();
			if (s.Length > 0)
			{
				LinkLabel block = new LinkLabel();
				block.UseMnemonic = false;
				block.AutoSize = false;
				block.Text = s;
				block.Links.Clear();
				foreach (PageLink link in links)
				{
					if (link.Start < s.Length)
					{
						block.Links.Add(link.Start, Math.Min(link.Length, s.Length - link.Start), link);
					}
				}
				if (heading)
				{
					block.Font = new Font(Font.FontFamily, Font.Size * 1.4f, FontStyle.Bold);
				}
				block.LinkClicked += new LinkLabelLinkClickedEventHandler(myBlock_LinkClicked);
				myPage.Controls.Add(block);
			}
			text.Length = 0;
			links.Clear();
		}

		/// <summary>Stacks the blocks down the page, each wrapped to the page's width.</summary>
		private void myLayout()
		{
			const int margin = 8;
			int width = Math.Max(50, myPage.ClientSize.Width - 2 * margin - SystemInformation.VerticalScrollBarWidth);
			int y = margin + myPage.AutoScrollPosition.Y;
			foreach (Control block in myPage.Controls)
			{
				Size size = TextRenderer.MeasureText(block.Text, block.Font, new Size(width, int.MaxValue), TextFormatFlags.WordBreak);
				block.SetBounds(margin + myPage.AutoScrollPosition.X, y, width, size.Height + 4);
				y += size.Height + 4 + margin;
			}
		}

		private void myPage_Resize(object sender, EventArgs e)
		{
			myLayout();
		}
		#endregion

		/// <summary>
		/// Opens a link: a path is taken from the page's folder. A link with a target other than
		/// the page itself asks for a new window first.
		/// </summary>
		private void myBlock_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			PageLink link = (PageLink)e.Link.LinkData;
			string href = link.Href;
			if (href.StartsWith("#"))
			{
				return;
			}
			string url;
			if (href.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
			{
				url = new Uri(href).LocalPath;
			}
			else if (Regex.IsMatch(href, @"^[a-zA-Z][a-zA-Z0-9+.\-]+:"))
			{
				url = href;
			}
			else
			{
				string path = Uri.UnescapeDataString(href.Split('#')[0]).Replace('/', Path.DirectorySeparatorChar);
				url = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(myLocation), path));
			}
			object o = null;
			if (link.Target != null && !Regex.IsMatch(link.Target, "^_(self|top|parent)$", RegexOptions.IgnoreCase))
			{
				DWebBrowserEvents2_NewWindow3Event newWindow = new DWebBrowserEvents2_NewWindow3Event(false, url);
				if (NewWindow3 != null)
				{
					NewWindow3(this, newWindow);
				}
				if (newWindow.cancel)
				{
					return;
				}
			}
			Navigate(url, ref o, ref o, ref o, ref o);
		}
	}
}
