/*
 * Drives the IDE's main window through its private click handlers, called by reflection, to debug
 * a fresh copy of the sample program: breakpoints, stepping, variable and structure views, slow
 * motion, and running without the debugger. The constructor copies the sample into a clean folder,
 * shows the form, empties the breakpoint manager and opens the copy; Dispose closes the form after
 * each test. Modes are read from the status bar text, and endings that come asynchronously are
 * awaited with myWaitFor, which pumps window messages. The constants are one-based sample lines,
 * while CurrentMarkLineNumber and breakpoint positions are zero-based, hence the +1 and -1 in the
 * assertions.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brarevo.Services;
using Brarevo.SydazoIDE;
using Editor;
using Sydazo.Algorithms;
using Sydazo.Algorithms.Windows.Forms;
using Sydazo.Windows.Debugger;
using Xunit;

namespace SydazoIDE.Tests
{
	/// <summary>
	/// Jobs 8-11 through MainForm made as Main makes it: its handlers are called where a user's key or click reaches them,
	/// on a copy of tests/sample/Sample.cs.
	/// </summary>
	[Collection("cordbg")]
	public class IdeDebugTests : IDisposable
	{
		private const int MainLine = 12, SumLine = 20, TwiceLine = 8, ReturnLine = 9, SleepLine = 25;
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		private readonly MainForm myForm = new MainForm();
		private readonly string myDir = Path.Combine(Path.GetTempPath(), "sydazo-ide-debug-tests");

		public IdeDebugTests()
		{
			if(Directory.Exists(myDir))
				Directory.Delete(myDir, true);
			Directory.CreateDirectory(myDir);
			string source = Path.Combine(myDir, "Sample.cs");
			File.Copy(Path.Combine(Path.GetDirectoryName(typeof(IdeDebugTests).Assembly.Location), "..", "sample", "Sample.cs"), source);
			myForm.Show();
			// Breakpoints may be null when there are none. The list is copied with ToArray before
			// the loop removes items, so the loop never walks a collection that is changing.
			BreakpointManager bpm = myField<BreakpointManager>("myBPM");
			foreach(Breakpoint b in (bpm.Breakpoints ?? new Breakpoint[0]).ToArray())
				bpm.Remove(b);
			myForm.GetType().GetMethod("myShowSourceCommand", Private, null, new[] { typeof(string) }, null).Invoke(myForm, new object[] { source });
		}
		public void Dispose()
		{
			myForm.Close();
			myForm.Dispose();
		}

		private T myField<T>(string name, object owner = null)
		{
			owner = owner ?? myForm;
			Type t = owner.GetType();
			// GetField with these flags finds no private field declared in a base class, so the
			// loop climbs the base types until one declares the name; an unknown name runs off the
			// top and throws.
			while(t.GetField(name, Private) == null)
				t = t.BaseType;
			return (T)t.GetField(name, Private).GetValue(owner);
		}
		private void myClick(string handler, object sender = null)
		{
			// After the handler runs, DoEvents lets any posted messages run before the test looks
			// at the form.
			myForm.GetType().GetMethod(handler, Private).Invoke(myForm, new object[] { sender, EventArgs.Empty });
			Application.DoEvents();
		}
		private string myMode()
		{
			return myField<StatusBarPanel>("statusBarPanel2").Text;
		}
		/// <summary>Pumps events until the condition holds, for at most 30 seconds.</summary>
		private static void myWaitFor(Func<bool> condition)
		{
			// Polls every 10 ms for at most 30 seconds while pumping messages; the final assert
			// turns a timeout into a test failure.
			for(DateTime end = DateTime.Now.AddSeconds(30); !condition() && DateTime.Now < end; Thread.Sleep(10))
				Application.DoEvents();
			Assert.True(condition());
		}
		private TextView myTextView()
		{
			return (TextView)myForm.GetType().GetMethod("myGetActiveTabTextView", Private).Invoke(myForm, null);
		}
		private string[] myChain()
		{
			return myField<TreeView>("treeView1", myField<ChainView>("chainView1")).Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
		}
		/// <summary>The rows of a variable view as "name=value", and whether the value is red.</summary>
		private string[] myRows(string view)
		{
			// The second column holds the value, and " red" is appended when its text is drawn in
			// red.
			return myField<ListView>("listView11", myField<VariableView>(view)).Items.Cast<ListViewItem>()
				.Select(i => i.Text + "=" + i.SubItems[1].Text + (i.SubItems[1].ForeColor == Color.Red ? " red" : "")).ToArray();
		}
		private VisualizationControl myView(string name, string variable = null)
		{
			VisualizationControl v = myField<VisualizationControl>(name);
			// Choosing the entry picks which variable the view shows.
			if(variable != null)
				v.ComboBox.SelectedIndex = v.ComboBox.Items.IndexOf(variable);
			return v;
		}

		/// <summary>Clicks the icon margin beside the Sum and Sleep lines: a breakpoint on each.</summary>
		private void myIconClicks(TextView text)
		{
			MethodInfo iconClick = typeof(TextView).GetMethod("myPanelIcon_MouseDown", Private);
			foreach(int line in new[] { SumLine, SleepLine })
			{
				// The line number is made zero-based. Clicking 2 pixels below the row's top and 4
				// from the left puts the click inside that row of the icon margin.
				int y = (int)text.TextArea.LogicalPositionToPoint(new LogicalPosition(line - 1, 0)).Y + 2;
				iconClick.Invoke(text, new object[] { null, new MouseEventArgs(MouseButtons.Left, 1, 4, y, 0) });
			}
			Assert.Equal(new[] { SumLine - 1, SleepLine - 1 }, myField<BreakpointManager>("myBPM").Breakpoints.Select(b => b.Position.LineNumber));
		}

		[Fact]
		public void DebugStopsAtMainBreakpointsFillTheViewsStepMovesTheLineKillEnds()
		{
			TextView text = myTextView();
			myIconClicks(text);

			// The first Go starts the debugger, which is expected to stop at MainLine, switch to
			// debug mode, mark and highlight the line, and make the text read-only.
			myClick("menuExecAndGo_Click");
			Assert.Equal("デバッグモード", myMode());
			Assert.Equal(MainLine, text.CurrentMarkLineNumber + 1);
			Assert.NotEmpty(text.TextArea.AdditionalHighlightCollection);
			Assert.True(text.ReadOnly);
			myClick("menuStepOver_Click");
			Assert.Equal(MainLine + 1, text.CurrentMarkLineNumber + 1);
			myClick("menuStepOver_Click");
			Assert.Contains("numbers={System.Int32[]} red", myRows("variableView2"));

			myClick("menuExecAndGo_Click");
			Assert.Equal(SumLine, text.CurrentMarkLineNumber + 1);
			Assert.Contains("sum=0", myRows("variableView2"));
			Assert.Equal(new[] { "Main()" }, myChain());
			// At the Sum breakpoint the views show the sample's structures: the array {3, 1, 4}, a
			// list starting with "a", a tree whose root holds 5 and a closed table; the open table
			// does not exist yet.
			Assert.Equal(new[] { 3, 1, 4 }, (int[])myView("arrayViewInt641").Source);
			Assert.Equal("a", ((LinkedList)myView("linkedListView1").Source).Item);
			Assert.Equal(5, ((BinarySearchTreeNode)myView("BinaryTreeView1").Source).Value);
			Assert.IsType<ClosedHashtable>(myView("closedHashtableView1").Source);
			Assert.Null(myView("openHashtableView1").Source);

			myClick("menuStepIn_Click");
			Assert.Equal(TwiceLine, text.CurrentMarkLineNumber + 1);
			// Stepping into Twice puts it above Main in the chain with its argument, and
			// variableView1 shows n=3.
			Assert.Equal(new[] { "Twice(int n = 3)", "Main()" }, myChain());
			Assert.Equal(new[] { "n=3" }, myRows("variableView1"));
			myClick("menuStepOver_Click");
			Assert.Equal(ReturnLine, text.CurrentMarkLineNumber + 1);

			myClick("menuExecAndGo_Click");
			Assert.Equal(SleepLine, text.CurrentMarkLineNumber + 1);
			Assert.IsType<OpenHashtable>(myView("openHashtableView1").Source);
			Assert.IsType<AvlTreeNode>(myView("BinaryTreeView1", "avl").Source);
			// An exception raised while painting goes to Application.ThreadException rather than
			// to the test, so it is recorded here; an all-zero array must draw without one.
			Exception thrown = null;
			ThreadExceptionEventHandler record = (s, e) => thrown = e.Exception;
			Application.ThreadException += record;
			Assert.Equal(new int[5], (int[])myView("arrayViewInt641", "zeros").Source);
			myForm.Refresh();
			Application.DoEvents();
			Application.ThreadException -= record;
			Assert.Null(thrown);
			VisualizationControl array = myView("arrayViewInt641", "numbers");
			myForm.Refresh();
			Bitmap picture = myField<Bitmap>("myBitmap", array);
			// After switching back to "numbers" and repainting, the pixel five sixths of the way
			// across the top row is expected to be pure red.
			Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), picture.GetPixel(picture.Width * 5 / 6, 1).ToArgb());

			// Kill ends the process asynchronously. Back in edit mode the mark is -1, and the
			// views and the chain are empty.
			myClick("menuKill_Click");
			myWaitFor(() => myMode() == "編集モード");
			Assert.Equal(-1, text.CurrentMarkLineNumber);
			Assert.Null(myView("arrayViewInt641").Source);
			Assert.Empty(myChain());
		}

		[Fact]
		public void AnUncheckedBreakpointIsPassedAndDeleteRemovesItFromTheList()
		{
			TextView text = myTextView();
			myIconClicks(text);
			BreakpointManager bpm = myField<BreakpointManager>("myBPM");
			Breakpoint sleep = bpm.Breakpoints[1];
			BreakpointView view = myField<BreakpointView>("breakpointView1");
			ListView list = myField<ListView>("listView", view);
			myClick("menuExecAndGo_Click");
			Assert.True(sleep.Valid);
			// Unchecking the first row disables the Sum breakpoint, so the next Go runs past it to
			// Sleep.
			list.Items[0].Checked = false;
			Assert.False(bpm.Breakpoints[0].Enabled);
			myClick("menuExecAndGo_Click");
			Assert.Equal(SleepLine, text.CurrentMarkLineNumber + 1);

			list.Items[0].Selected = true;
			// menuItem1_Click deletes the breakpoint of the selected row; the row that remains
			// shows the file name and the one-based line.
			view.GetType().GetMethod("menuItem1_Click", Private).Invoke(view, new object[] { null, EventArgs.Empty });
			Assert.Equal(new[] { sleep }, bpm.Breakpoints);
			Assert.Equal(new[] { "Sample.cs " + SleepLine }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + " " + i.SubItems[2].Text));
			myClick("menuExecAndGo_Click");
			myWaitFor(() => myMode() == "編集モード");
			// Once the program has ended, the remaining breakpoint is no longer valid.
			Assert.False(sleep.Valid);
		}

		[Fact]
		public void SlowMotionStepsAtTheChosenSpeedUntilTheProgramEnds()
		{
			myClick("menuExecAndGo_Click");
			// Choosing speed entry 6 is expected to set the stepping timer to 1 ms.
			myField<ComboBox>("mySpeedComboBox").SelectedIndex = 6;
			System.Windows.Forms.Timer timer = myField<System.Windows.Forms.Timer>("timer1");
			Assert.Equal(1, timer.Interval);
			// The timer keeps stepping until the program ends, which turns it off and returns the
			// form to edit mode.
			myClick("menuSlowMotion_Click", myField<object>("mySlowButton"));
			Assert.True(timer.Enabled);
			myWaitFor(() => !timer.Enabled);
			Assert.Equal("編集モード", myMode());
		}

		[Fact]
		public void RunWithoutDebuggingReturnsToEditModeWhenTheProgramEndsOrIsStopped()
		{
			// Running without the debugger builds into a bin folder beside the source and starts
			// the program; the process field goes back to null when it ends.
			myClick("menuExecWithoutDebug_Click");
			Assert.True(File.Exists(Path.Combine(myDir, "bin", "Sample.exe")));
			myWaitFor(() => myField<object>("myRunWithoutDebugProcess") == null);
			Assert.Equal("編集モード", myMode());

			// With a "sleep" file beside the executable, the test expects the program to keep
			// running, so the form stays in run mode until the same command is clicked again to
			// stop it.
			File.WriteAllText(Path.Combine(myDir, "bin", "sleep"), "");
			myClick("menuExecWithoutDebug_Click");
			Assert.Equal("実行モード", myMode());
			myClick("menuExecWithoutDebug_Click");
			myWaitFor(() => myMode() == "編集モード");
		}
	}
}
