/*
 * Shows the breakpoints of an attached BreakpointManager as a checkbox list. Each row holds a file
 * name, a 1-based line number, the full path and an icon chosen from the breakpoint's Valid flag.
 * Setting the BreakpointManager property subscribes to its Changed event, and every change
 * rebuilds the whole list through mySetupView. List row indices are used directly as indices into
 * the manager's Breakpoints array, so both must keep the same order. Ticking a box writes Enabled
 * back to the manager; the context menu deletes the selected breakpoints or raises Jumped for the
 * focused one.
 */
namespace Brarevo.SydazoIDE
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Reflection;
	using System.IO;
	using Sydazo.Windows.Debugger;

	/// <summary>
	/// BreakpointView の概要の説明です。
	/// </summary>
	public class BreakpointView : System.Windows.Forms.UserControl
	{
		private ListViewXP listView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private BreakpointManager myBPM = null;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.ComponentModel.IContainer components;

		public BreakpointView()
		{
			InitializeComponent();

			Assembly assm = Assembly.GetExecutingAssembly();
			// Images are added in this order, so image index 0 comes from valid.png and index 1
			// from enabled.png; the menu logic treats index 0 as a row that can be jumped to.
			Bitmap validBitmap = new Bitmap( assm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.valid.png") );
			Bitmap enabledBitmap = new Bitmap( assm.GetManifestResourceStream("Brarevo.SydazoIDE.icon.enabled.png") );
			imageList1.Images.Add(validBitmap);
			imageList1.Images.Add(enabledBitmap);

			listView.ItemCheck +=new ItemCheckEventHandler(listView_ItemCheck);
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.listView = new Brarevo.SydazoIDE.ListViewXP();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.CheckBoxes = true;
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeader1,
																					   this.columnHeader2,
																					   this.columnHeader3,
																					   this.columnHeader4});
			this.listView.ContextMenu = this.contextMenu1;
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView.Location = new System.Drawing.Point(0, 0);
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(528, 240);
			this.listView.SmallImageList = this.imageList1;
			this.listView.TabIndex = 3;
			this.listView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "";
			this.columnHeader1.Width = 42;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "ファイル名";
			this.columnHeader2.Width = 121;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "行";
			this.columnHeader3.Width = 44;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "フルパス";
			this.columnHeader4.Width = 275;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem1,
																						 this.menuItem2});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.menuItem1.Text = "削除";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "ジャンプ";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// BreakpointView
			// 
			this.Controls.Add(this.listView);
			this.Name = "BreakpointView";
			this.Size = new System.Drawing.Size(528, 240);
			this.ResumeLayout(false);

		}
		#endregion

		public BreakpointManager BreakpointManager
		{
			set
			{
				// The list is not filled here; rows appear only after the manager raises Changed
				// or mySetupView is called.
				myBPM = value;
				myBPM.Changed +=new EventHandler(myBPM_Changed);
			}
		}

		private void myBPM_Changed(object sender, EventArgs e)
		{
			mySetupView();
		}

		/// <summary>
		/// view の全更新
		/// </summary>
		public void mySetupView()
		{
			// BeginUpdate and EndUpdate hold off repainting while every row is cleared and
			// rebuilt.
			listView.BeginUpdate();
			listView.Items.Clear();

			if( myBPM.Breakpoints != null )
			{
				// Rows are built into an array and added with one AddRange, so row i always stands
				// for Breakpoints[i].
				ListViewItem[] items = new ListViewItem[myBPM.Breakpoints.Length];

				for(int i=0; i<myBPM.Breakpoints.Length; i++)
				{
					Breakpoint bp = myBPM.Breakpoints[i];
					items[i] = new ListViewItem("");
					items[i].SubItems.Add( Path.GetFileName(bp.FileName) );
					// LineNumber is 0-based and is shown 1-based; for example, LineNumber 9
					// displays as "10".
					items[i].SubItems.Add( (bp.Position.LineNumber+1).ToString() );
					items[i].SubItems.Add( bp.FileName );
					// During a rebuild the icon depends only on Valid, and Enabled only drives the
					// checkbox; ItemCheck instead requires both Enabled and Valid for icon 0.
					if( bp.Valid )
					{
						items[i].ImageIndex = 0;
					}
					else
					{
						items[i].ImageIndex = 1;
					}

					items[i].Checked = myBPM.Breakpoints[i].Enabled;
				}

				listView.Items.AddRange( items );
			}

			listView.EndUpdate();
		}

		/// <summary>
		/// Jumped イベントハンドラ
		/// </summary>
		public delegate void JumpEventHandler(object sender, EventArgs e, string filename, int line);

		public event JumpEventHandler Jumped;

		protected virtual void OnJumped( EventArgs e, string filename, int line )
		{
			// Raises Jumped only when there is a subscriber, passing the 0-based line unchanged.
			if( Jumped != null)
			{
				Jumped( this, e, filename, line );
			}
		}

		// BreakPointDelete menu
		private void menuItem1_Click(object sender, EventArgs e)
		{
			// All selected breakpoints are collected by index before any is removed, so the
			// removals do not work from row indices that change while they run.
			ArrayList arr = new ArrayList();
			foreach( int i in listView.SelectedIndices )
			{
				arr.Add( myBPM.Breakpoints[i] );
			}

			foreach( Breakpoint bp in arr )
			{
				myBPM.Remove(bp);
			}
		}

		// Jump menu
		private void menuItem2_Click(object sender, EventArgs e)
		{
			// Only rows showing icon 0 can jump, and the row index selects the breakpoint whose
			// file and line are reported.
			if( listView.FocusedItem.ImageIndex == 0 )
			{
				int index = listView.FocusedItem.Index;
				string filename = myBPM.Breakpoints[index].FileName;
				int line = myBPM.Breakpoints[index].Position.LineNumber;
				OnJumped(e, filename, line);
			}
		}

		// 削除メニューの有効無効設定
		private void contextMenu1_Popup(object sender, EventArgs e)
		{
			// Delete needs only a focused row; Jump also requires that row to show icon 0.
			menuItem1.Enabled = ( listView.FocusedItem != null );

			if( listView.FocusedItem != null && listView.FocusedItem.ImageIndex == 0 )
			{
				menuItem2.Enabled = true;
			}
			else
			{
				menuItem2.Enabled = false;
			}
		}

		// BreakPointManager の更新（循環参照を切るため，チェックボックスのON/OFFに関する処理が微妙）
		private void listView_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if( myBPM != null && myBPM.Breakpoints != null )
			{
				// Changed is detached so that Update below does not start a full rebuild while
				// this check event is still being applied, and it is attached again afterwards.
				myBPM.Changed -=new EventHandler(myBPM_Changed);

				// e.NewValue is the state about to be applied, and e.Index is both the row and the
				// Breakpoints index.
				myBPM.Breakpoints[e.Index].Enabled = (e.NewValue == CheckState.Checked);
				if( myBPM.Breakpoints[e.Index].Enabled && myBPM.Breakpoints[e.Index].Valid )
				{
					listView.Items[e.Index].ImageIndex = 0;
				}
				else
				{
					listView.Items[e.Index].ImageIndex = 1;
				}

				myBPM.Update();

				myBPM.Changed +=new EventHandler(myBPM_Changed);
			}
		}
	}
}
