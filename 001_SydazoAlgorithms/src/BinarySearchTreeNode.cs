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
			BinarySearchTreeNode lp, lq;

			if(Value != RootValue) {
				throw new InvalidOperationException("値を指定して削除できるのは根だけです");
			}

			// RootValue is never stored as a real key, so deleting it always fails.
			if(val == RootValue) {
				return false;
			}

			lp = this;
			lq = (BinarySearchTreeNode)myRight;

			while(lq != null) {

				if(lq.Value == val) {
					// The parent link that pointed to lq is redirected to whatever lq.Delete
					// returns, which may be null.
					if(lq == lp.myLeft) {
						lp.myLeft = (BinarySearchTreeNode)lq.Delete();
					} else {
						lp.myRight = (BinarySearchTreeNode)lq.Delete();
					}
					return true;

				}

				if(lq.Value < val) {
					if(lq.myRight != null) {
						lp = lq;
						lq = (BinarySearchTreeNode)lq.myRight;
					} else {
						return false;
					}
				} else {
					if(lq.myLeft != null) {
						lp = lq;
						lq = (BinarySearchTreeNode)lq.myLeft;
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
			BinaryTreeNodeBase lp, lq;
			lp = null;

			if(Left == null && Right == null) {
				lp = null;
			} else if(Left != null && Right == null) {
				lp = Left;
			} else if(Left == null && Right != null) {
				lp = Right;
			} else if(Left.Right == null) {
				lp = Left;
				lp.Right = Right;
			} else {
				lq = this;
				lp = Left;
				// Otherwise the predecessor is the rightmost node of the left subtree. Its left
				// subtree moves up into its old slot before it takes this node's children.
				while(lp.Right != null) {
					lq = lp;
					lp = lp.Right;
				}
				lq.Right = lp.Left;
				lp.Left = Left;
				lp.Right = Right;
			}
			return lp;
		}
	}
}
