/*
 * Shows debugger values in three columns (symbol, value, type) and flattens object values into
 * their members, recursively. Setting Vars rebuilds the list: new rows are built and compared with
 * the rows on screen, values that differ from the previous set are painted red, and then the new
 * rows replace the old ones. Double buffering is turned on against flicker.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;
namespace Brarevo.SydazoIDE
{
	/// <summary>
	/// VariableView の概要の説明です。
	/// </summary>
	public class VariableView : System.Windows.Forms.UserControl
	{
		private ListViewXP listView11;
		/// <summary>
		/// Null or an empty array clears the list.
		/// </summary>
		private Sydazo.Windows.Debugger.Value[] myVars = null;
		private System.ComponentModel.Container components = null;

		public VariableView()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();

			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			// ちらつき防止対策としてのダブルバッファリング導入
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public Sydazo.Windows.Debugger.Value[] Vars
		{
			get
			{
				return myVars;
			}
			set
			{
				myVars = value;

				myRebuildListView();
			}
		}

		// 値が変更された項目は赤く表示する
		private void myEmphasisListView(ListView lv, ListViewItem[] newItems)
		{
			// Rows are keyed by symbol plus type, with case, as C# names are (sum and Sum are two
			// rows). Two rows of one key (the i of two loops) keep the later value.
			Hashtable oldValues = new Hashtable();
			string pairName;
			string value;
			foreach (ListViewItem lvi in lv.Items)
			{
				pairName = null;
				value = null;
				// Symbol is column 0 and type is column 2; column 1 holds the value.
				pairName = lvi.SubItems[0].Text + lvi.SubItems[2].Text;
				value = lvi.SubItems[1].Text;
				oldValues[pairName] = value;
			}
			// --------

			string newPairName;
			foreach (ListViewItem lvi in newItems)
			{
				newPairName = null;
				newPairName = lvi.SubItems[0].Text + lvi.SubItems[2].Text;
				// A row whose key is new, or whose value is unchanged, goes back to the item's
				// style, so red lasts only until the next update.
				if (oldValues.ContainsKey(newPairName) && lvi.SubItems[1].Text != (string)oldValues[newPairName])
				{
					lvi.UseItemStyleForSubItems = false;
					lvi.SubItems[1].ForeColor = Color.Red;
				}
				else
				{
					lvi.UseItemStyleForSubItems = true;
					lvi.SubItems[1].ForeColor = lvi.ForeColor;
				}
			}
		}

		private void myRebuildListView()
		{
			listView11.BeginUpdate();

			// Windows XP では拡張スタイルを設定する
			if (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 1)
				listView11.SetExStyles();
			// The columns are added on the first rebuild only.
			if (listView11.Columns.Count == 0)
			{
				listView11.Columns.Add("シンボル", 130, HorizontalAlignment.Left);
				listView11.Columns.Add("値", 120, HorizontalAlignment.Left);
				listView11.Columns.Add("型", 160, HorizontalAlignment.Left);
			}
			ListViewItem[] newLvi=null;
			if (myVars != null && myVars.Length != 0)
			{
				newLvi = myAddListView(listView11, myVars);
				myEmphasisListView(listView11, newLvi);	// Listview コントロールのリフレッシュ前に色をつけるのがいいかと。
				// より軽微な処理限定で
				int iCount = listView11.Items.Count;	// 再描画処理特に要素 1000 といった大きさの処理になると現実的な速度で動作しない
				// The new rows are appended after the old ones, and then the old count is removed
				// from the front. For example, with 3 old rows and 5 new ones the list grows to 8,
				// and three RemoveAt(0) calls leave the 5 new rows.
				listView11.Items.AddRange(newLvi);
				for (int i=0; i<iCount; i++)
				{
					listView11.Items.RemoveAt(0);
				}
			}
			else
			{
				listView11.Items.Clear();
			}
			listView11.EndUpdate();
			// Update repaints at once after EndUpdate.
			listView11.Update();
		}

		/// <summary>
		/// A value that is not an object becomes one row. An object value gets no row of its own;
		/// its members follow in its place, depth first. Objects whose type name starts with
		/// "Sydazo.Algorithms" are left out together with their members. Strings are shown in
		/// double quotes and chars in single quotes, so the char a shows as 'a'.
		/// </summary>
		private ListViewItem[] myAddListView(ListView lv, Sydazo.Windows.Debugger.Value[] vars)
		{
			ArrayList al = new ArrayList();
			for (int i = 0; i < vars.Length; i++)
			{
				// Add variable item->after variable item add member variable of value item and so forth
				if (!(vars[i] is Sydazo.Windows.Debugger.ObjectValue))
				{
					ListViewItem lvi = new ListViewItem(vars[i].FullName);
					if (vars[i] is Sydazo.Windows.Debugger.StringValue)
					{
						lvi.SubItems.Add("\"" + vars[i].ToString() + "\"");
					}
					else if (vars[i].Type == Sydazo.Windows.Debugger.ElementType.Char)
					{
						string stemp = vars[i].ToString();
						if (stemp == string.Empty)
							stemp = "''";
						else
							stemp = "'" + stemp + "'";
						lvi.SubItems.Add(stemp);
					}
					else
					{
						lvi.SubItems.Add(vars[i].ToString());
					}
					lvi.SubItems.Add(vars[i].TypeName);
					al.Add(lvi);
				}

				// メンバ変数の表示
				if (vars[i] is Sydazo.Windows.Debugger.ObjectValue && !vars[i].TypeName.StartsWith("Sydazo.Algorithms"))
				{
					Sydazo.Windows.Debugger.Value[] values = ((Sydazo.Windows.Debugger.ObjectValue)vars[i]).AllMembers;
					if (values != null && values.Length != 0)
					{
						ListViewItem[] members = myAddListView(lv, values);
						// add above items 
						foreach (ListViewItem item in members)
						{
							al.Add(item);
						}
					}
				}
			}

			// Turns the collected rows into the array that the rebuild adds and compares.
			ListViewItem[] lviArray = new ListViewItem[al.Count];
			al.CopyTo(lviArray, 0);
			return lviArray;
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.listView11 = new ListViewXP();
			this.SuspendLayout();
			// 
			// listView11
			// 
			this.listView11.AutoArrange = false;
			this.listView11.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView11.GridLines = true;
			this.listView11.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView11.Location = new System.Drawing.Point(0, 0);
			this.listView11.Name = "listView11";
			this.listView11.Size = new System.Drawing.Size(504, 184);
			this.listView11.TabIndex = 0;
			this.listView11.View = System.Windows.Forms.View.Details;
			// 
			// VariableView
			// 
			this.Controls.Add(this.listView11);
			this.Name = "VariableView";
			this.Size = new System.Drawing.Size(504, 184);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
