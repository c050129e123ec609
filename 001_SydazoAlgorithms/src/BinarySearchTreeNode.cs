using System;
namespace Sydazo.Algorithms
{
	/// <summary>
	///  二分探索木の頂点
	/// </summary>
	public class BinarySearchTreeNode : BinaryTreeNodeBase
	{
		public BinarySearchTreeNode() : this(BinaryTreeNodeBase.RootValue)
		{
		}

		/// <param name="val">
		///  この頂点の値
		/// </param>
		public BinarySearchTreeNode(int val) : base(val)
		{
			
		}

		/// <summary>
		///  右の子
		/// </summary>
		/// <value/>
		public new BinarySearchTreeNode Right
		{
			get
			{
				return (BinarySearchTreeNode)myRight;
			}
		}

		/// <summary>
		///  左の子
		/// </summary>
		/// <value/>
		public new BinarySearchTreeNode Left
		{
			get
			{
				return (BinarySearchTreeNode)myLeft;
			}
		}

		/// <summary>
		///  木に値を追加する
		/// </summary>
		/// <param name="n">
		///  追加する値
		/// </param>
		public void Insert(int n)
		{
			Insert(new BinarySearchTreeNode(n));
		}

		/// <summary>
		///  木に頂点を追加する
		/// </summary>
		/// <param name="n">
		///  追加する頂点
		/// </param>
		public override void Insert(BinaryTreeNodeBase n)
		{
			// Any node may start an insert, but the incoming value must not equal RootValue, the
			// sentinel.
			if(n.Value == BinaryTreeNodeBase.RootValue) {
				throw new InvalidOperationException("Insertできるのは根だけです。");
			}
			// Values equal to this node go left, so duplicates are stored in the left subtree.
			if(n.Value > Value) {
				if(Right != null) {
					Right.Insert(n);
				} else {
					myRight = (BinarySearchTreeNode)n;
				}
			} else {

				if(Left != null) {
					Left.Insert(n);
				} else {
					myLeft = (BinarySearchTreeNode)n;
				}
			}
		}

		/// <summary>
		///  木から値を削除する
		/// </summary>
		/// <param name="val">
		///  削除する値
		/// </param>
		/// <returns>
		///  削除したか
		/// </returns>
		public bool Delete(int val)
		{
			BinarySearchTreeNode parent, node;

			if(Value != RootValue) {
				throw new InvalidOperationException("値を指定して削除できるのは根だけです");
			}

			// RootValue is never stored as a real key, so deleting it always fails.
			if(val == RootValue) {
				return false;
			}

			parent = this;
			node = (BinarySearchTreeNode)myRight;

			while(node != null) {

				if(node.Value == val) {
					// The parent link that pointed to node is redirected to whatever node.Delete
					// returns, which may be null.
					if(node == parent.myLeft) {
						parent.myLeft = (BinarySearchTreeNode)node.Delete();
					} else {
						parent.myRight = (BinarySearchTreeNode)node.Delete();
					}
					return true;

				}

				if(node.Value < val) {
					if(node.myRight != null) {
						parent = node;
						node = (BinarySearchTreeNode)node.myRight;
					} else {
						return false;
					}
				} else {
					if(node.myLeft != null) {
						parent = node;
						node = (BinarySearchTreeNode)node.myLeft;
					} else {
						return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		///  頂点を削除する
		/// </summary>
		/// <returns>
		///  この頂点の代わりになる頂点
		/// </returns>
		public override BinaryTreeNodeBase Delete()
		{
			BinaryTreeNodeBase replacement, parent;
			replacement = null;

			if(Left == null && Right == null) {
				replacement = null;
			} else if(Left != null && Right == null) {
				replacement = Left;
			} else if(Left == null && Right != null) {
				replacement = Right;
			} else if(Left.Right == null) {
				replacement = Left;
				replacement.Right = Right;
			} else {
				parent = this;
				replacement = Left;
				// Otherwise the predecessor is the rightmost node of the left subtree. Its left
				// subtree moves up into its old slot before it takes this node's children.
				while(replacement.Right != null) {
					parent = replacement;
					replacement = replacement.Right;
				}
				parent.Right = replacement.Left;
				replacement.Left = Left;
				replacement.Right = Right;
			}
			return replacement;
		}
	}
}
