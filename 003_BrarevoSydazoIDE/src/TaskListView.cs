/*
 * Lists Task objects (errors, warnings, reports) in five columns with an icon for each type, and
 * raises ItemActivate when a row is clicked, since activation is OneClick. SetTasks copies the
 * tasks into myTasks in the same order it adds the rows, so ActiveTask can index myTasks with the
 * focused row's index. Hovering over a row shows its task's description as a tooltip;
 * myCurrentListViewItem keeps the row last hovered, so the tooltip changes only when the pointer
 * moves to another row or off the rows.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// TaskListView の概要の説明です。
	/// </summary>
	public class TaskListView : System.Windows.Forms.UserControl
	{
		private ListViewXP listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ImageList imageList1;
		private Task[] myTasks;
		private EventHandler myItemActivate;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ListViewItem myCurrentListViewItem = null;	// キャッシュ

		private System.ComponentModel.IContainer components;
		public TaskListView()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();

			// アイコンを予め生成しておく
			this.listView1.MouseMove += new MouseEventHandler(listView1_MouseMove);

			// Order matters: error is image 0 and warning is image 1, which is what the switch in
			// SetTasks uses.
			Assembly assembly = Assembly.GetExecutingAssembly();
			Bitmap errorBitmap = new Bitmap(assembly.GetManifestResourceStream(@"Brarevo.SydazoIDE.icon.error.png"));
			Bitmap warningBitmap = new Bitmap(assembly.GetManifestResourceStream(@"Brarevo.SydazoIDE.icon.warning.png"));
			imageList1.Images.Add(errorBitmap);
			imageList1.Images.Add(warningBitmap);
		}

		/// <summary>
		/// The elements must be Task objects; copying into a Task array or the cast in the foreach
		/// fails otherwise.
		/// </summary>
		public void SetTasks(ICollection col) // Task による要素が入る（キャストできないかも?）
		{
			myTasks = new Task[col.Count];
			col.CopyTo(myTasks, 0);

			listView1.BeginUpdate();
			listView1.Items.Clear();	// Focus over wright された場合は以前のは綺麗さっぱり消すようにする

			foreach (Task t in col)
			{
				string fileName = Path.GetFileName(t.FileName);
				// Columns: an empty icon column, the 1-based line (blank when the position is not
				// valid), the description, the bare file name and the full path.
				string[] array = new string[]{
									string.Empty,
									t.Position.IsValid ? t.Position.LineNumberFrom1.ToString() : string.Empty,
									t.Description,
									fileName,
									t.FileName
								 };
				ListViewItem lvi = new ListViewItem(array);
				// Report and any type not listed keep -1, which shows no icon.
				int imageIndex = -1;
				switch (t.TaskType)
				{
					case TaskType.Report:
						imageIndex = -1;
						break;
					case TaskType.Error:
						imageIndex = 0;
						break;
					case TaskType.Warning:
						imageIndex = 1;
						break;
				}
				lvi.StateImageIndex = imageIndex;
				// The tooltip code reads the task back from Tag.
				lvi.Tag = t;
				listView1.Items.Add(lvi);
			}
			listView1.EndUpdate();
		}

		public Task ActiveTask
		{
			get
			{
				// Needs a focused row, since FocusedItem is null when there is none.
				return myTasks[listView1.FocusedItem.Index];
			}
		}

		private void listView1_MouseMove(object sender, MouseEventArgs e)
		{
			ListViewItem lvi = listView1.GetItemAt(e.X, e.Y);

			// When the pointer leaves all rows, lvi is null, and the tooltip is cleared and turned
			// off.
			if (myCurrentListViewItem != lvi)
			{
				if (lvi != null)
				{
					Task task = (Task)lvi.Tag;
					toolTip1.SetToolTip(listView1, task.Description);
					toolTip1.Active = true;
				}
				else
				{
					toolTip1.RemoveAll();
					toolTip1.Active = false;
				}
			}
			myCurrentListViewItem = lvi;
		}

		public event EventHandler ItemActivate
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				myItemActivate += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				myItemActivate -= value;
			}
		}

		private void OnItemActivate(EventArgs e)
		{
			if (myItemActivate != null)
				myItemActivate(this, e);
		}

		private void listView1_ItemActivate(object sender, System.EventArgs e)
		{
			OnItemActivate(e);
		}

		#region コンポーネント デザイナで生成されたコード 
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

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.listView1 = new ListViewXP();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnHeader1,
																						 this.columnHeader2,
																						 this.columnHeader3,
																						 this.columnHeader4,
																						 this.columnHeader5});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(496, 232);
			this.listView1.StateImageList = this.imageList1;
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "";
			this.columnHeader1.Width = 24;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "行";
			this.columnHeader2.Width = 40;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "説明";
			this.columnHeader3.Width = 275;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "ファイル名";
			this.columnHeader4.Width = 80;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "フルパス";
			this.columnHeader5.Width = 200;
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolTip1
			// 
			this.toolTip1.ShowAlways = true;
			// 
			// TaskListView
			// 
			this.Controls.Add(this.listView1);
			this.Name = "TaskListView";
			this.Size = new System.Drawing.Size(496, 232);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
