/*
 * Lists the frames of a Chain as flat tree nodes, one per frame, showing the function name and
 * each argument's type, name and value. Setting Source rebuilds the nodes at once: new nodes are
 * appended after the old ones, and then the old ones are removed from the front. A null chain or
 * one with no frames clears the tree.
 */
namespace Brarevo.SydazoIDE
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Brarevo.SydazoIDE;
	using Sydazo.Windows.Debugger;

	/// <summary>
	/// ChainView の概要の説明です。
	/// </summary>
	public class ChainView : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TreeView treeView1;


		Chain myChain;
		private System.ComponentModel.Container components = null;

		public ChainView()
		{
			InitializeComponent();
		}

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

		#region Component Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView1.ImageIndex = -1;
			this.treeView1.Location = new System.Drawing.Point(0, 0);
			this.treeView1.Name = "treeView1";
			this.treeView1.Scrollable = false;
			this.treeView1.SelectedImageIndex = -1;
			this.treeView1.Size = new System.Drawing.Size(616, 240);
			this.treeView1.TabIndex = 0;
			// 
			// ChainView
			// 
			this.Controls.Add(this.treeView1);
			this.Name = "ChainView";
			this.Size = new System.Drawing.Size(616, 240);
			this.ResumeLayout(false);

		}
		#endregion



		public Chain Source
		{
			set
			{
				myChain = value;

				myChainViewSetup();
			}
		}

		/// <summary>
		/// view の更新
		/// </summary>
		private void myChainViewSetup()
		{
			treeView1.BeginUpdate();

			int oldNodeCount = treeView1.Nodes.Count;

			if( myChain != null && myChain.Frames.Length != 0 )
			{
				foreach( Frame f in myChain.Frames )
				{
					// .ctor は特別扱い
					string line;
					if( f.FunctionName == ".ctor")
					{
						// Constructors are prefixed with their class name, so class Foo gives
						// "Foo.ctor" instead of a bare ".ctor".
						line = f.FunctionClassName + f.FunctionName;
					}
					else
					{
						line = f.FunctionName;
					}

					if( f.Args.Length == 0 )
					{
						line += "()";
					}
					else
					{
						line += "(";
						foreach( Value v in f.Args)
						{
							line += v.TypeName + " " + v.Name + " = " + v.ToString() + ", ";
						}
						// Drops the trailing ", " left by the last argument, so "(int a = 1, "
						// becomes "(int a = 1" before the ")" is added.
						line = line.Substring( 0, line.Length-2 );
						line += ")";
					}

					treeView1.Nodes.Add( line );
				}

				// 構築前のnodeを削除
				while( oldNodeCount-- > 0 )
				{
					// The old nodes hold the first oldNodeCount positions, so removing index 0
					// that many times leaves only the new nodes.
					treeView1.Nodes.RemoveAt( 0 );
				}
			}
			// フレームが無かったら全消し
			else
			{
				treeView1.Nodes.Clear();
			}

			treeView1.EndUpdate();
		}
	}
}
