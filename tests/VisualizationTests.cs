/*
 * Checks what the visualization views draw by reading pixels. `Host` docks a view into a 312 × 199
 * form so that it takes the form's client size. A test then sets `Source`, reads the private
 * `myBitmap` the view draws into, and counts pixels of one loose colour class inside fixed
 * rectangles. `BarTop` finds where a bar starts by scanning down one column for the first pixel
 * that differs from the top-left background.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Sydazo.Algorithms;
using Sydazo.Algorithms.Windows.Forms;
using Xunit;

namespace SydazoIDE.Tests
{
	/// <summary>The visualization views, docked as in MainForm's tabs and fed through Source as MainForm does.</summary>
	public class VisualizationTests
	{
		/// <summary>
		/// The form is shown and the queue pumped before `Source` is set, so the view already has
		/// its final size when it first draws.
		/// </summary>
		static Form Host(VisualizationControl view)
		{
			Form form = new Form();
			form.ClientSize = new Size(312, 199);
			view.Dock = DockStyle.Fill;
			form.Controls.Add(view);
			form.Show();
			Application.DoEvents();
			return form;
		}

		static T Field<T>(VisualizationControl view, string name)
		{
			// The field is looked up on the base class, so this works for every view type.
			return (T)typeof(VisualizationControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
		}

		/// <summary>The view's drawing, as the clipboard button copies it.</summary>
		static Bitmap Drawn(VisualizationControl view)
		{
			return Field<Bitmap>(view, "myBitmap");
		}

		/// <summary>
		/// `Left` and `Top` are counted and `Right` and `Bottom` are not, following `Rectangle`'s
		/// bounds.
		/// </summary>
		static int Count(Bitmap b, Rectangle r, Func<Color, bool> match)
		{
			int n = 0;
			for (int x = r.Left; x < r.Right; x++)
				for (int y = r.Top; y < r.Bottom; y++)
					if (match(b.GetPixel(x, y))) n++;
			return n;
		}

		/// <summary>
		/// The thresholds are loose so that blended edge pixels still count.
		/// </summary>
		static bool Red(Color c) { return c.R > 150 && c.G < 100 && c.B < 100; }
		static bool Blue(Color c) { return c.B > 150 && c.R < 100 && c.G < 100; }
		static bool Dark(Color c) { return c.R < 100 && c.G < 100 && c.B < 100; }

		/// <summary>
		/// Returns `Height` when the whole column matches the background, meaning a bar of zero
		/// height; pixel (0, 0) must be background.
		/// </summary>
		static int BarTop(Bitmap b, int x)
		{
			Color back = b.GetPixel(0, 0);
			for (int y = 0; y < b.Height; y++)
				if (b.GetPixel(x, y) != back) return y;
			return b.Height;
		}

		static int[] Ascending(int n)
		{
			int[] a = new int[n];
			for (int i = 0; i < n; i++) a[i] = i + 1;
			return a;
		}

		[Fact]
		public void ArrayViewBarsFollowValuesAndResizeRechoosesBarWidth()
		{
			ArrayViewInt64 view = new ArrayViewInt64();
			using (Form form = Host(view))
			{
				view.Source = new int[] { 100, 200, 50, 0 };
				Bitmap b = Drawn(view);
				// Four elements share 312 pixels, so w = 78, and `w / 2` aims at the middle of a
				// bar.
				int h = b.Height, w = 312 / 4;
				// The largest value, 200, fills the full height, so its top is row 0; 100 reaches
				// about h/2, 50 about 3h/4, and 0 draws nothing, so `BarTop` returns h.
				Assert.Equal(0, BarTop(b, w + w / 2));
				Assert.InRange(BarTop(b, w / 2), h / 2 - 1, h / 2 + 1);
				Assert.InRange(BarTop(b, 2 * w + w / 2), h * 3 / 4 - 1, h * 3 / 4 + 1);
				Assert.Equal(h, BarTop(b, 3 * w + w / 2));
				Assert.Equal(Color.Red.ToArgb(), b.GetPixel(w + w / 2, h - 1).ToArgb());

				// Narrower than the array: one pixel per element, squeezed; wider again: wide bars.
				view.Source = null;
				form.ClientSize = new Size(150, 199);
				view.Source = Ascending(200);
				// With 200 elements and only 150 pixels, the bitmap is 200 wide, one pixel per
				// element, wider than the view.
				Assert.Equal(200, Drawn(view).Width);
				form.ClientSize = new Size(450, 199);
				Application.DoEvents();
				Assert.Equal(450, Drawn(view).Width);
				// x = 25 + 199 × 2 + 1 = 424 is taken as a point inside the last bar, whose value
				// 200 is the largest, so its top is row 0.
				Assert.Equal(0, BarTop(Drawn(view), 25 + 199 * 2 + 1));
			}
		}

		[Fact]
		public void LinkedListViewDrawsNodesInColumnsJoinedByArrows()
		{
			LinkedList head = new LinkedList();
			for (int i = 7; i >= 1; i--) head.Insert("n" + i);
			LinkedListView view = new LinkedListView();
			using (Host(view))
			{
				view.Source = head;
				Bitmap b = Drawn(view);
				// Five rows fit the first column; the empty head is a pointer box only.
				Assert.Equal(0, Count(b, new Rectangle(127, 15, 6, 10), Dark));
				for (int row = 1; row < 5; row++)
					Assert.NotEqual(0, Count(b, new Rectangle(127, 15 + 30 * row, 6, 10), Dark));
				// The arrows between the two columns are blue.
				Assert.NotEqual(0, Count(b, new Rectangle(132, 10, 16, 150), Blue));
				for (int row = 0; row < 3; row++)
					Assert.NotEqual(0, Count(b, new Rectangle(147, 15 + 30 * row, 6, 10), Dark));
				// The fourth row of the second column is empty because only three boxes are left
				// after the first column.
				Assert.Equal(0, Count(b, new Rectangle(147, 15 + 30 * 3, 6, 10), Dark));
			}
		}

		[Fact]
		public void BinaryTreeViewDrawsSearchAndAvlTreesBelowTheRoot()
		{
			BinarySearchTreeNode search = new BinarySearchTreeNode();
			search.Insert(50);
			search.Insert(70);
			AvlTreeNode avl = new AvlTreeNode();
			avl.Insert(1);
			avl.Insert(2);
			avl.Insert(3);
			BinaryTreeView view = new BinaryTreeView();
			using (Host(view))
			{
				// The top 40 pixels of the left and right halves, where the links below the root
				// are drawn.
				Rectangle left = new Rectangle(0, 0, 156, 40), right = new Rectangle(156, 0, 156, 40);
				// Left links are red, right links blue: 50 has only a right child.
				view.Source = search;
				Application.DoEvents();
				Assert.Equal(0, Count(Drawn(view), left, Red));
				Assert.NotEqual(0, Count(Drawn(view), right, Blue));
				// The AVL tree rotated 1-2-3 into 2 with two children.
				view.Source = avl;
				Application.DoEvents();
				Assert.NotEqual(0, Count(Drawn(view), left, Red));
				Assert.NotEqual(0, Count(Drawn(view), right, Blue));
			}
		}

		[Fact]
		public void ClosedHashtableViewDrawsDeletedCellsRedAndOccupiedCellsBlack()
		{
			ClosedHashtable table = new ClosedHashtable(5);
			table.Insert("ab");
			table.Insert("cd");
			table.Delete("ab");
			ClosedHashtableView view = new ClosedHashtableView();
			using (Host(view))
			{
				view.Source = table;
				Bitmap b = Drawn(view);
				// Two columns: cell 2 (deleted) and 3 (occupied "cd/2") in row 1, cell 4 empty.
				Rectangle cell2 = new Rectangle(28, 42, 94, 12), cell3 = new Rectangle(128, 42, 94, 12), cell4 = new Rectangle(28, 62, 94, 12);
				Assert.NotEqual(0, Count(b, cell2, Red));
				Assert.Equal(0, Count(b, cell2, Dark));
				Assert.NotEqual(0, Count(b, cell3, Dark));
				Assert.Equal(0, Count(b, cell3, Red));
				// The empty cell holds only white.
				Assert.Equal(0, Count(b, cell4, c => c.ToArgb() != Color.White.ToArgb()));

				// Too narrow for one column: no cell to draw, and no fault.
				Exception thrown = null;
				// Errors raised while the view draws during `DoEvents` reach `ThreadException`;
				// catching them here makes a fault in drawing fail the test.
				ThreadExceptionEventHandler record = (s, e) => thrown = e.Exception;
				Application.ThreadException += record;
				// 120 pixels is less than the 122 one column needs.
				view.Width = 120;
				view.Source = table;
				Application.DoEvents();
				Application.ThreadException -= record;
				Assert.Null(thrown);
			}
		}

		[Fact]
		public void OpenHashtableViewDrawsTheLastAccessedBucketRed()
		{
			OpenHashtable table = new OpenHashtable(5);
			table.Insert("a");
			table.Insert("b");
			table.Insert("abc");
			OpenHashtableView view = new OpenHashtableView();
			using (Host(view))
			{
				view.Source = table;
				Bitmap b = Drawn(view);
				// Bucket rows 1 and 3: row 3 must hold red and row 1 only dark.
				Rectangle bucket1 = new Rectangle(10, 38, 300, 20), bucket3 = new Rectangle(10, 90, 300, 20);
				Assert.NotEqual(0, Count(b, bucket3, Red));
				Assert.NotEqual(0, Count(b, bucket1, Dark));
				Assert.Equal(0, Count(b, bucket1, Red));
			}
		}

		[Fact]
		public void WrongSourceTypeThrowsAndNullClearsTheView()
		{
			LinkedList list = new LinkedList("x");
			BinarySearchTreeNode tree = new BinarySearchTreeNode();
			tree.Insert(1);
			OpenHashtable open = new OpenHashtable(3);
			open.Insert("a");
			ClosedHashtable closed = new ClosedHashtable(3);
			closed.Insert("a");
			Tuple<VisualizationControl, object>[] cases = {
				Tuple.Create<VisualizationControl, object>(new ArrayViewInt64(), new int[] { 1, 2 }),
				Tuple.Create<VisualizationControl, object>(new LinkedListView(), list),
				Tuple.Create<VisualizationControl, object>(new BinaryTreeView(), tree),
				Tuple.Create<VisualizationControl, object>(new ClosedHashtableView(), closed),
				Tuple.Create<VisualizationControl, object>(new OpenHashtableView(), open),
			};
			foreach (Tuple<VisualizationControl, object> c in cases)
			{
				VisualizationControl view = c.Item1;
				using (Host(view))
				{
					// The test checks the `ArgumentException` only for the three views other than
					// `ArrayViewInt64` and `BinaryTreeView`.
					if (!(view is ArrayViewInt64 || view is BinaryTreeView))
						Assert.Throws<ArgumentException>(() => view.Source = new int[1]);
					// The extra item makes it visible whether setting `Source` to null clears the
					// combo box.
					view.ComboBox.Items.Add("v");
					view.Source = c.Item2;
					view.Source = null;
					Assert.Empty(view.ComboBox.Items);
					Assert.False(view.ComboBox.Enabled);
					PictureBox box = Field<PictureBox>(view, "myPictureBox");
					using (Bitmap shown = new Bitmap(box.Width, box.Height))
					{
						// The picture box is rendered, and every pixel must match the top-left
						// one: the cleared view is blank.
						box.DrawToBitmap(shown, new Rectangle(Point.Empty, box.Size));
						int back = shown.GetPixel(0, 0).ToArgb();
						Assert.Equal(0, Count(shown, new Rectangle(Point.Empty, box.Size), p => p.ToArgb() != back));
					}
				}
			}
		}
	}
}
