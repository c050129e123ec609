/*
 * Drives the real main window through reflection. `myStart` builds and shows a `MainForm`, and
 * `myField` and `myCall` reach its private fields and event handlers by name. `myCall` pumps the
 * message queue after each call so that its effects settle before the asserts run. When a handler
 * opens a modal dialog, `myClick` answers it from a timer that keeps ticking inside the dialog's
 * own message loop. `myWrite` writes test sources in code page 932 into a folder made for each
 * test. The constructor saves the shared settings file, and `Dispose` puts it back after the form
 * has closed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AxSHDocVw;
using Brarevo.Services;
using Brarevo.SydazoIDE;
using Editor;
using Sydazo.Algorithms.Windows;
using Xunit;

namespace SydazoIDE.Tests
{
	/// <summary>
	/// Settings, the about box, and the file, edit, find, jump, tab, compile and help jobs through MainForm made as Main makes it:
	/// its handlers are called where a user's click reaches them; a modal dialog is answered from a timer.
	/// In one collection with the other MainForm tests: a closing form writes the one settings file, put back here.
	/// </summary>
	[Collection("cordbg")]
	public class IdeTests : IDisposable
	{
		/// <summary>
		/// Every reflection lookup in this class uses these flags, so only non-public instance
		/// members are found; a missing name makes `GetField` or `GetMethod` return null and the
		/// next call throw.
		/// </summary>
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		/// <summary>
		/// Test files are written and read back in this encoding, so their bytes can be compared
		/// with what the editor saves.
		/// </summary>
		private static readonly Encoding Sjis = Encoding.GetEncoding(932);
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own empty folder.
		/// </summary>
		private readonly string myDir = Path.Combine(Path.GetTempPath(), "ide-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The settings file sits beside the `MainForm` assembly, and every window in the process
		/// shares it.
		/// </summary>
		private readonly string myConfigFile = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "SydazoConfig.xml");
		/// <summary>
		/// Null when no settings file existed at construction; `Dispose` then deletes the file
		/// instead of rewriting it.
		/// </summary>
		private readonly byte[] myConfigBefore;
		private MainForm myForm;

		public IdeTests()
		{
			Directory.CreateDirectory(myDir);
			// Mono's file dialog falls back to the desktop when its last folder is gone, and asks about a missing one
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
			// The snapshot is taken before any form exists, because closing a form writes this
			// file.
			myConfigBefore = File.Exists(myConfigFile) ? File.ReadAllBytes(myConfigFile) : null;
		}
		public void Dispose()
		{
			if(myForm != null)
			{
				// Close comes before the restore because closing is what writes settings;
				// restoring first would be overwritten.
				myForm.Close();
				myForm.Dispose();
				if(myConfigBefore != null)
					File.WriteAllBytes(myConfigFile, myConfigBefore);
				else
					File.Delete(myConfigFile);
			}
			// The recursive delete also removes the bin folder the compile test produces.
			Directory.Delete(myDir, true);
		}

		/// <summary>The main window as Main makes it, shown so that its Load reads the settings.</summary>
		private void myStart()
		{
			myForm = new MainForm();
			// `Show` raises `Load`, and the form reads the settings there; `DoEvents` lets that
			// run before the test goes on.
			myForm.Show();
			Application.DoEvents();
		}
		private T myField<T>(string name, object owner = null)
		{
			owner = owner ?? myForm;
			// `GetType` gives the runtime type, so this also reads fields of controls inside the
			// form, such as `BreakpointView`.
			return (T)owner.GetType().GetField(name, Private).GetValue(owner);
		}
		private object myCall(string name, params object[] args)
		{
			// Overloads are told apart only by how many parameters they take; `Single` throws when
			// no method, or more than one, matches.
			MethodInfo m = typeof(MainForm).GetMethods(Private).Single(x => x.Name == name && x.GetParameters().Length == args.Length);
			object r = m.Invoke(myForm, args);
			// Pumping the queue here lets posted work from the handler finish before the caller
			// asserts.
			Application.DoEvents();
			return r;
		}
		private void myClick(string handler, object sender = null)
		{
			// The sender is null unless the handler reads it, as `warningLevelItem_Click` does for
			// the chosen item.
			myCall(handler, sender, EventArgs.Empty);
		}
		/// <summary>Clicks, and answers the modal dialog the handler shows from a timer as a user would: fills it in, presses OK.</summary>
		private void myClick(string handler, Action<Form> fill)
		{
			Exception failed = null;
			using(Timer timer = new Timer())
			{
				timer.Interval = 10;
				timer.Tick += (s, e) =>
				{
					// `ShowDialog` blocks `myClick(handler)` below but runs its own message loop,
					// so this tick still fires and finds the dialog through its `Modal` flag.
					Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
					if(dialog != null)
					{
						// Stopping first makes the fill run only once, even if the tick fires
						// again while it works.
						timer.Stop();
						try
						{
							fill(dialog);
							((Button)dialog.AcceptButton).PerformClick();
						}
						catch(Exception x)
						{
							// The error is kept and the dialog is closed so that `ShowDialog`
							// returns; the `Assert.Null` below then reports the error.
							failed = x;
							dialog.Close();
						}
					}
				};
				timer.Start();
				myClick(handler);
			}
			Assert.Null(failed);
		}
		/// <summary>Types a path into a file dialog's name box.</summary>
		private static Action<Form> myFileName(string path)
		{
			// The name box is taken to be the first editable combo box among the dialog's direct
			// controls.
			return dialog => dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
		}
		private string myWrite(string name, string text)
		{
			string file = Path.Combine(myDir, name);
			File.WriteAllBytes(file, Sjis.GetBytes(text));
			return file;
		}
		/// <summary>Starts the window when needed and opens a new file of this text as Open does.</summary>
		private TextView myOpen(string name, string text)
		{
			if(myForm == null)
				myStart();
			// `myShowSourceCommand` takes the path directly, so no file dialog is involved.
			myCall("myShowSourceCommand", myWrite(name, text));
			return myView();
		}
		private TextView myView()
		{
			return (TextView)myCall("myGetActiveTabTextView");
		}
		private TabControl myTabs()
		{
			// The first two pages of this control are the HTML tabs, which is why tests skip two
			// pages when they list source tabs.
			return myField<TabControl>("tabControl2");
		}
		private static void myType(TextView v, string s)
		{
			// Raising the text area's protected `OnKeyPress` for each character sends the typing
			// through the editor's key handling: insertion at the caret, undo, and the tab's
			// changed mark.
			foreach(char c in s)
				typeof(TextArea).GetMethod("OnKeyPress", Private).Invoke(v.TextArea, new object[] { new KeyPressEventArgs(c) });
		}

		[Fact]
		public void RecentFilesABreakpointAndTheWarningLevelComeBackInTheNextWindow()
		{
			string file = myWrite("Kept.cs", "class A\r\n{\r\n}\r\n");
			// With no settings file, the first window starts from defaults, so whatever the second
			// window shows was saved by the first.
			File.Delete(myConfigFile);
			string other = myWrite("Other.cs", "class B\r\n{\r\n}\r\n");
			myStart();
			myCall("myShowSourceCommand", other);
			myClick("menuOpen_Click", myFileName(file));
			TextView v = myView();
			int y = (int)v.TextArea.LogicalPositionToPoint(new LogicalPosition(1, 0)).Y + 2;
			// The view is fetched again on each call, so the click acts on whichever tab is
			// current.
			Action iconClick = () => typeof(TextView).GetMethod("myPanelIcon_MouseDown", Private).Invoke(myView(), new object[] { null, new MouseEventArgs(MouseButtons.Left, 1, 4, y, 0) });
			iconClick();
			// the same line of another file gets a breakpoint of its own, which a second click removes
			myCall("myShowSourceCommand", other);
			iconClick();
			// Two breakpoints on the same line number: one in `Kept.cs` and one in `Other.cs`.
			Assert.Equal(2, myField<Sydazo.Windows.Debugger.BreakpointManager>("myBPM").Breakpoints.Length);
			// This removes the breakpoint in `Other.cs`, so only the one in `Kept.cs` is left to
			// be saved.
			iconClick();
			myClick("warningLevelItem_Click", myField<CommandBarItemCollection>("myCompileLevelItems")[1]);
			// Closing writes the recent files, breakpoints and warning level; the next `myStart`
			// builds a new form whose `Load` reads them back.
			myForm.Close();
			myForm.Dispose();

			myStart();
			Assert.Equal(file, myField<CommandBarMenu>("myRecentMenu").Items[0].Text);
			ListViewItem row = myField<ListView>("listView", myField<BreakpointView>("breakpointView1")).Items.Cast<ListViewItem>().Single();
			// The first column is not compared; the rest must read file name, line and full path.
			Assert.Equal(new[] { "Kept.cs", "2", file }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(i => i.Text));
			Assert.True(row.Checked);
			CommandBarItemCollection levels = myField<CommandBarItemCollection>("myCompileLevelItems");
			// Only the item clicked before closing, index 1, comes back checked.
			Assert.Equal(new[] { false, true, false, false, false }, Enumerable.Range(0, 5).Select(i => ((CommandBarCheckBox)levels[i]).IsChecked));
		}

		[Fact]
		public void AboutBoxFromTheHelpMenuShowsTheVersion()
		{
			myStart();
			string version = null;
			myClick("menuAbout_Click", dialog => version = dialog.Controls.OfType<VersionInfoView>().Single().Controls.OfType<ListView>().Single().Items[0].SubItems[1].Text);
			Assert.Equal("1.0.0.0", version);
		}

		[Fact]
		public void NewThenSaveAsWritesTheTemplateInCodePage932AndTheChangedMarkComesWithAnEditAndGoesWithSave()
		{
			myStart();
			myClick("menuNew_Click");
			TabPage tab = myTabs().SelectedTab;
			// The new tab must hold the embedded template exactly, decoded in code page 932.
			string template = new StreamReader(typeof(MainForm).Assembly.GetManifestResourceStream("Brarevo.SydazoIDE.text.NewFileTemplate.txt"), Sjis).ReadToEnd();
			Assert.Equal(template, myView().Text);
			string file = Path.Combine(myDir, "New.cs");
			myClick("menuSaveAs_Click", myFileName(file));
			Assert.Equal("New.cs", tab.Text);
			Assert.Equal(Sjis.GetBytes(template), File.ReadAllBytes(file));

			// The caret starts at offset 0, so the typed non-ASCII text lands before the template,
			// and the tab title gains a trailing `*`.
			myType(myView(), "/*日本語*/");
			Assert.Equal("New.cs*", tab.Text);
			myClick("menuSave_Click");
			Assert.Equal("New.cs", tab.Text);
			// Comparing bytes checks that the non-ASCII characters were saved in code page 932.
			Assert.Equal(Sjis.GetBytes("/*日本語*/" + template), File.ReadAllBytes(file));
			// Save As under the tab's own name keeps the tab (the file gone, so the dialog asks nothing)
			File.Delete(file);
			myClick("menuSaveAs_Click", myFileName(file));
			Assert.Same(tab, myTabs().SelectedTab);
			Assert.True(File.Exists(file));
			// Skipping the two HTML tabs leaves exactly one source tab, so Save As did not add a
			// duplicate.
			Assert.Equal(new[] { "New.cs" }, myTabs().TabPages.Cast<TabPage>().Skip(2).Select(p => p.Text));
		}

		[Fact]
		public void OpenShowsTheFileInATabAndPutsItInTheRecentFiles()
		{
			string file = myWrite("Open.cs", "class 開く {}");
			myStart();
			myClick("menuOpen_Click", myFileName(file));
			Assert.Equal("Open.cs", myTabs().SelectedTab.Text);
			Assert.Equal("class 開く {}", myView().Text);
			// The newest file is last in the stored list but first in the menu.
			Assert.Equal(file, myField<ConfigManager>("myConfig").RecentFiles.Cast<string>().Last());
			Assert.Equal(file, myField<CommandBarMenu>("myRecentMenu").Items[0].Text);
		}

		[Fact]
		public void CompileListsAnErrorWithItsLineAndACleanFileGetsTheReportAndAlgorithmsBesideItsExe()
		{
			Func<string[]> tasks = () => myField<ListView>("listView1", myField<TaskListView>("taskListView1")).Items.Cast<ListViewItem>()
				.Select(i => ((Task)i.Tag).TaskType + " " + i.SubItems[1].Text).ToArray();
			Action<int> level = i => myClick("warningLevelItem_Click", myField<CommandBarItemCollection>("myCompileLevelItems")[i]);
			// The `WriteLine()` call on the third line has no semicolon, so compiling gives one
			// error.
			myOpen("Bad.cs", "class A\r\n{\r\n\tstatic void Main() { System.Console.WriteLine() }\r\n}\r\n");
			level(4);
			myClick("menuCompile_Click");
			Assert.Equal(new[] { "Error 3" }, tasks());
			ListView taskList = myField<ListView>("listView1", myField<TaskListView>("taskListView1"));
			taskList.Items[0].Focused = true;
			// Focusing the first row and raising `ItemActivate` does what activating a row does:
			// the editor jumps to the error's line.
			typeof(ListView).GetMethod("OnItemActivate", Private).Invoke(taskList, new object[] { EventArgs.Empty });
			Assert.Equal(2, myView().GetCaretLine());
			Assert.False(File.Exists(Path.Combine(myDir, "bin", "Bad.exe")));

			myOpen("Good.cs", "using Sydazo.Algorithms;\r\nclass A\r\n{\r\n\tstatic void Main() { int x; new LinkedList().Insert(\"a\"); }\r\n}\r\n");
			myClick("menuCompile_Click");
			Assert.Equal(new[] { "Warning 4" }, tasks());
			level(0);
			myClick("menuCompile_Click");
			// At level 0 the warning is gone and a single report row with an empty line column
			// remains.
			Assert.Equal(new[] { "Report " }, tasks());
			Assert.Equal("警告やエラーはありませんでした。", myField<ListView>("listView1", myField<TaskListView>("taskListView1")).Items[0].SubItems[2].Text);
			// A clean build puts the exe, its pdb and the algorithms library into bin beside the
			// source.
			foreach(string name in new[] { "Good.exe", "Good.pdb", "Algorithms.dll" })
				Assert.True(File.Exists(Path.Combine(myDir, "bin", name)), name);
		}

		[Fact]
		public void JumpPutsTheCaretOnTheTypedLine()
		{
			// Nine lines, `line1` to `line9`, joined by CRLF.
			TextView v = myOpen("Jump.cs", string.Join("\r\n", Enumerable.Range(1, 9).Select(i => "line" + i)));
			myClick("menuJump_Click", dialog => ((JumpToBox)dialog).DefaultLine = 5);
			Assert.Equal(4, v.GetCaretLine());
		}

		[Fact]
		public void FindAgainFindsTheAdjacentMatchAndAMissingWordShowsTheBalloon()
		{
			// `"ab"` occurs at offsets 0 and 2.
			TextView v = myOpen("Find.cs", "abab\r\n");
			ComboBox box = myField<ComboBox>("myFindComboBox");
			NotFoundWindow balloon = myField<NotFoundWindow>("balloon");
			box.Text = "ab";
			// Enter in the find box searches; the first search finds offset 0, and the next one
			// continues past the current match to offset 2.
			myCall("findComboBox_KeyPress", box, new KeyPressEventArgs('\r'));
			Assert.Equal(0, v.SelectionStart);
			myCall("findComboBox_KeyPress", box, new KeyPressEventArgs('\r'));
			Assert.Equal(2, v.SelectionStart);
			Assert.False(balloon.Visible);
			box.Text = "zz";
			// No `"zz"` exists in the text, so the not-found balloon appears.
			myCall("findComboBox_KeyPress", box, new KeyPressEventArgs('\r'));
			Assert.True(balloon.Visible);
		}

		[Fact]
		public void EditMenuUndoesRedoesCutsAndPastes()
		{
			TextView v = myOpen("Edit.cs", "hello"); // one line: Open scrolls to the first line
			TabPage tab = myTabs().SelectedTab;
			myType(v, "x");
			Assert.Equal("Edit.cs*", tab.Text);
			myClick("menuUndo_Click");
			Assert.Equal("hello", v.Text);
			Assert.Equal("Edit.cs", tab.Text);
			myClick("menuRedo_Click");
			Assert.Equal("xhello", v.Text);
			// After redo the caret sits just after the restored `"x"`, at offset 1.
			Assert.Equal(1, v.GetCaretOffset());
			myClick("menuSelectAll_Click");
			myClick("menuCut_Click");
			Assert.Equal("", v.Text);
			myClick("menuPaste_Click");
			// Each paste inserts the cut text at the caret, so two pastes give it twice.
			myClick("menuPaste_Click");
			Assert.Equal("xhelloxhello", v.Text);
		}

		[Fact]
		public void CloseTabClosesTextTabsOnlyAndCloseAllLeavesTheTwoHtmlTabs()
		{
			myOpen("A.cs", "class A {}");
			myOpen("B.cs", "class B {}");
			myClick("menuNew_Click");
			TabControl tabs = myTabs();
			// Five tabs at this point: two HTML tabs and A, B and the new file; this closes the
			// selected new tab.
			myClick("menuTabClose_Click");
			Assert.Equal(new[] { "A.cs", "B.cs" }, tabs.TabPages.Cast<TabPage>().Skip(2).Select(p => p.Text));
			myClick("menuTabClose_Click");
			tabs.SelectedIndex = 0;
			// With an HTML tab selected, Close Tab does nothing, so three tabs remain: two HTML
			// tabs and one source tab.
			myClick("menuTabClose_Click");
			Assert.Equal(3, tabs.TabCount);
			myOpen("B.cs", "class B {}");
			Assert.Equal(4, tabs.TabCount);
			myClick("menuTabAllClose_Click");
			// Close All removes every source tab and keeps the two HTML tabs.
			Assert.Equal(2, tabs.TabCount);
		}

		[Fact]
		public void HelpBackAndForwardMoveBetweenPagesTheTabTitleFollowsAndACsLinkOpensInTheEditor()
		{
			myStart();
			HtmlView help = myField<HtmlView>("htmlView1");
			TabPage tab = myTabs().SelectedTab;
			// the page MainForm starts on; its backslash path needs MONO_IOMAP, which the test host has not
			string helpDir = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "help");
			help.FileName = Path.Combine(helpDir, "index.html");
			Application.DoEvents();
			Action<string> link = text =>
			{
				// Finds the single link inside the browser control whose text contains the given
				// words, then raises its click and pumps messages.
				LinkLabel block = myField<AxWebBrowser>("axWebBrowser1", help).Controls[0].Controls.OfType<LinkLabel>().Single(l => l.Text.Contains(text));
				typeof(LinkLabel).GetMethod("OnLinkClicked", Private).Invoke(block, new object[] { new LinkLabelLinkClickedEventArgs(block.Links[0]) });
				Application.DoEvents();
			};
			// Both expected titles are 14 characters followed by `"..."`, so the tab shows a
			// shortened page title.
			Assert.Equal("Sydazo IDE Hel...", tab.Text);
			link("Sydazo.Algorithms");
			Assert.Equal("Sydazo.Algorit...", tab.Text);
			myClick("menuBack_Click");
			Assert.Equal("Sydazo IDE Hel...", tab.Text);
			myClick("menuGo_Click");
			Assert.Equal("Sydazo.Algorit...", tab.Text);
			myClick("menuBack_Click");

			// A link to a `.cs` file opens it in a source tab, read in code page 932, instead of
			// in the help view.
			link("Hello.cs");
			Assert.Equal("Hello.cs", myTabs().SelectedTab.Text);
			Assert.Equal(Path.Combine(helpDir, "Hello.cs"), myView().FileName);
			Assert.Equal(File.ReadAllText(Path.Combine(helpDir, "Hello.cs"), Sjis), myView().Text);
			// the help page changes behind the source tab: the help tab takes the title
			help.GoForward();
			Application.DoEvents();
			Assert.Equal("Hello.cs", myTabs().SelectedTab.Text);
			Assert.Equal("Sydazo.Algorit...", tab.Text);
		}
	}
}
