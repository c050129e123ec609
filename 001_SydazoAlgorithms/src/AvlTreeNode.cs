/*
 * Keeps integers in an AVL search tree whose top node is a sentinel holding RootValue, with the
 * real tree hanging from its right child. Insert on the sentinel starts the recursive InsertX,
 * which descends by value, links the new node as a leaf, and on the way back up updates each
 * node's lean in myLonger. InsertX returns true while a subtree has grown taller. A node that then
 * leans two levels one way swaps itself out of its parent, through replace, for the root returned
 * by a single or double rotation. Height recomputes depth recursively on every read.
 */
using System;

namespace Sydazo.Algorithms
{
	/// <summary>
	///  AVL木の頂点
	/// </summary>
	public class AvlTreeNode : BinaryTreeNodeBase
	{
		/// <summary>
		///  どっちが重いか
		/// </summary>
		private enum Balance
		{

			/// <summary>
			///  左
			/// </summary>
			Left,

			/// <summary>
			///  右
			/// </summary>
			Right,

			/// <summary>
			///  つり合ってる
			/// </summary>
			Even

		}

		/// <summary>
		///  My longer.
		/// </summary>
		private AvlTreeNode.Balance myLonger;

		/// <summary>
		/// Builds the sentinel node. Insert accepts calls only on a node whose value is RootValue.
		/// </summary>
		public AvlTreeNode() : this(BinaryTreeNodeBase.RootValue)
		{
		
		}

		/// <param name="val">
		///  この頂点の値
		/// </param>
		public AvlTreeNode(int val) : base(val)
		{
			// A new node has no children, so neither side is taller.
			myLonger = AvlTreeNode.Balance.Even;
		}

		/// <summary>
		///  右の子
		/// </summary>
		/// <value/>
		public new AvlTreeNode Right
		{

			// The debugger steps over this getter instead of into it.
			[System.Diagnostics.DebuggerStepThrough]
			
			get
			{
				return (AvlTreeNode)myRight;
			}
		}

		/// <summary>
		///  左の子
		/// </summary>
		/// <value/>
		public new AvlTreeNode Left
		{

			[System.Diagnostics.DebuggerStepThrough]
			
			get
			{
				return (AvlTreeNode)myLeft;
			}
		}

		/// <summary>
		///  どっちが長いか
		/// </summary>
		/// <value/>
		private AvlTreeNode.Balance Longer
		{

			[System.Diagnostics.DebuggerStepThrough]
			
			get
			{
				return myLonger;
			}
		}

		public override BinaryTreeNodeBase Delete()
		{
			return null;
		}

		/// <summary>
		///  木の高さ
		/// </summary>
		/// <value/>
		public override int Height
		{
			// Recursive over the whole subtree, with a missing child counting as 0. For example, a
			// node with only a left leaf gets 1 on the left and 0 on the right, and returns 2.
			get
			{
				int rightHeight, leftHeight;

				leftHeight = 0;
				rightHeight = 0;

				if(Left != null) {
					leftHeight = Left.Height;
				}

				if(Right != null) {
					rightHeight = Right.Height;
				}

				if(leftHeight > rightHeight) {
					return leftHeight + 1;
				} else {
					return rightHeight + 1;
				}
			}
		}

		/// <summary>
		///  single right rotationを実行する
		/// </summary>
		private AvlTreeNode SingleRightRotation()
		{
			AvlTreeNode newRoot;

			// The left child becomes the subtree root, and its right subtree moves across to
			// become this node's left. Both nodes end up Even, which matches the insertion case
			// where the child leaned the same way as this node.
			newRoot = Left;
			newRoot.myLonger = AvlTreeNode.Balance.Even;
			myLonger = AvlTreeNode.Balance.Even;
			myLeft = newRoot.Right;
			newRoot.myRight = this;

			return newRoot;
		}

		/// <summary>
		///  single left rotationを実行する
		/// </summary>
		private AvlTreeNode SingleLeftRotation()
		{
			AvlTreeNode newRoot;

			// Mirror of SingleRightRotation: the right child rises, and its left subtree becomes
			// this node's right.
			newRoot = Right;
			newRoot.myLonger = AvlTreeNode.Balance.Even;
			myLonger = AvlTreeNode.Balance.Even;
			myRight = newRoot.Left;
			newRoot.myLeft = this;

			return newRoot;
		}

		/// <summary>
		///  double right rotationを実行する
		/// </summary>
		private AvlTreeNode DoubleRightRotation()
		{
			AvlTreeNode newRoot, newLeft, newRight;

			// Builds three fresh nodes from the values of the grandchild, the child and this node,
			// then reattaches the four existing subtrees under them in key order.
			newRoot = new AvlTreeNode(Left.Right.Value);
			newLeft = new AvlTreeNode(Left.Value);
			newRight = new AvlTreeNode(Value);

			newRoot.myLeft = newLeft;
			newRoot.myRight = newRight;

			newLeft.myLeft = Left.Left;
			newLeft.myRight = Left.Right.Left;

			newRight.myLeft = Left.Right.Right;
			newRight.myRight = Right;

			newRoot.myLonger = AvlTreeNode.Balance.Even;

			// The grandchild's old lean decides which side lost height. For example, a left lean
			// leaves the old root (newRight) one short on its left side, so newRight leans Right.
			switch(Left.Right.myLonger) {
				case AvlTreeNode.Balance.Left:
					newRight.myLonger = AvlTreeNode.Balance.Right;
					newLeft.myLonger = AvlTreeNode.Balance.Even;
					break;
				case AvlTreeNode.Balance.Right:
					newRight.myLonger = AvlTreeNode.Balance.Even;
					newLeft.myLonger = AvlTreeNode.Balance.Left;
					break;
				case AvlTreeNode.Balance.Even:
					newRight.myLonger = AvlTreeNode.Balance.Even;
					newLeft.myLonger = AvlTreeNode.Balance.Even;
					break;
			}
			return newRoot;
		}

		/// <summary>
		///  Double回転left
		/// </summary>
		private AvlTreeNode DoubleLeftRotation()
		{
			AvlTreeNode newRoot, newLeft, newRight;

			// Mirror of DoubleRightRotation: the right child's left child supplies the new root's
			// value.
			newRoot = new AvlTreeNode(Right.Left.Value);
			newLeft = new AvlTreeNode(Value);
			newRight = new AvlTreeNode(Right.Value);
			newRoot.myLeft = newLeft;
			newRoot.myRight = newRight;
			newLeft.myLeft = Left;
			newLeft.myRight = Right.Left.Left;
			newRight.myLeft = Right.Left.Right;
			newRight.myRight = Right.Right;
			newRoot.myLonger = AvlTreeNode.Balance.Even;

			// A right lean in the grandchild means the subtree it passes to newLeft's right side
			// is the shorter one, so newLeft leans Left. A left lean leaves newRight leaning
			// Right.
			switch(Right.Left.myLonger) {
				case AvlTreeNode.Balance.Right:
					newLeft.myLonger = AvlTreeNode.Balance.Left;
					newRight.myLonger = AvlTreeNode.Balance.Even;
					break;
				case AvlTreeNode.Balance.Left:
					newLeft.myLonger = AvlTreeNode.Balance.Even;
					newRight.myLonger = AvlTreeNode.Balance.Right;
					break;
				case AvlTreeNode.Balance.Even:
					newRight.myLonger = AvlTreeNode.Balance.Even;
					newLeft.myLonger = AvlTreeNode.Balance.Even;
					break;
			}

			return newRoot;
		}

		/// <summary>
		///  旧版のdouble right rotationを実行する
		/// </summary>
		/// <returns>
		///  root
		/// </returns>
		private AvlTreeNode DoubleRightRotationOld()
		{
			// Relinks the existing nodes instead of copying them. The grandchild child.Right gives
			// its right subtree to this node and its left subtree to child, then takes child and
			// this node as its own children.
			AvlTreeNode child, newRoot;
			child = Left;
			myLeft = child.Right.Right;

			((AvlTreeNode)child.myRight).myRight = this;
			newRoot = child.Right;
			child.myRight = newRoot.Left;
			newRoot.myLeft = child;

			switch(newRoot.myLonger) {

				case AvlTreeNode.Balance.Left:
					newRoot.Right.myLonger = AvlTreeNode.Balance.Right;
					newRoot.Left.myLonger = AvlTreeNode.Balance.Even;
					break;

				case AvlTreeNode.Balance.Right:
					newRoot.Right.myLonger = AvlTreeNode.Balance.Even;
					newRoot.Left.myLonger = AvlTreeNode.Balance.Left;
					break;

				case AvlTreeNode.Balance.Even:
					newRoot.Right.myLonger = AvlTreeNode.Balance.Even;
					newRoot.Left.myLonger = AvlTreeNode.Balance.Even;
					break;

			}
			newRoot.myLonger=AvlTreeNode.Balance.Even;
			return newRoot;
		}

		/// <summary>
		///  旧版のdouble left rotationを実行する
		/// </summary>
		/// <returns>
		///  root
		/// </returns>
		private AvlTreeNode DoubleLeftRotationOld()
		{
			AvlTreeNode child, newRoot;
			child = Right;
			// Mirror of DoubleRightRotationOld, using the right child and its left child.
			myRight = child.Left.Left;

			((AvlTreeNode)child.myLeft).myLeft = this;
			newRoot = child.Left;
			child.myLeft = newRoot.Right;
			newRoot.myRight = child;

			switch(newRoot.myLonger) {

				case AvlTreeNode.Balance.Left:
					newRoot.Left.myLonger = AvlTreeNode.Balance.Even;
					newRoot.Right.myLonger = AvlTreeNode.Balance.Right;
					break;

				case AvlTreeNode.Balance.Right:
					newRoot.Left.myLonger = AvlTreeNode.Balance.Left;
					newRoot.Right.myLonger = AvlTreeNode.Balance.Even;
					break;

				case AvlTreeNode.Balance.Even:
					newRoot.Left.myLonger = AvlTreeNode.Balance.Even;
					newRoot.Right.myLonger = AvlTreeNode.Balance.Even;
					break;

			}
			newRoot.myLonger = AvlTreeNode.Balance.Even;
			return newRoot;
		}

		private void replace(AvlTreeNode p, AvlTreeNode v)
		{
			// Redirects whichever link of parent p points at this node, so a rotation's new root
			// takes this node's place.
			if(p.Left == this) {
				p.myLeft = v;
				return;
			}
			p.myRight = v;
		}

		public void Insert(int n)
		{
			Insert(new AvlTreeNode(n));
		}

		public override void Insert(BinaryTreeNodeBase n)
		{
			// Only the sentinel may start an insertion.
			if(Value != RootValue) {
				throw new InvalidOperationException("Insertできるのは根だけです");
			}
			// On an empty tree, the first node is linked directly and needs no balancing.
			if(Right == null) {
				myRight = (AvlTreeNode)n;
			} else {
				// Passing the sentinel as parent lets a rotation at the top of the tree relink the
				// sentinel's right child.
				Right.InsertX(this, (AvlTreeNode)n);
			}
		}

		/// <summary>
		/// Returns true only when the subtree rooted here has become taller, which tells the parent
		/// to update its lean. For example, inserting 10, 20 and 30: 20 goes right of 10, which
		/// leans Right. Then 30 goes right of 20 and 20 returns true, so 10 sees a Right lean under
		/// a Right lean. It calls SingleLeftRotation, and the sentinel gets 20 with children 10 and
		/// 30, all Even.
		/// </summary>
		private bool InsertX(AvlTreeNode p, AvlTreeNode n)
		{
			if(n.Value > myValue) {
				if(Right != null) {
					// A false result means the child subtree's height did not change, so no lean
					// above it changes either.
					if(Right.InsertX(this, n) == false) {
						return false;
					}
				} else {
					myRight = n;
				}
				switch(myLonger) {
					
					case AvlTreeNode.Balance.Left:

						// The taller left side is now matched, so the height stays the same and
						// the method falls through to return false.
						myLonger = AvlTreeNode.Balance.Even;
						break;
					
					case AvlTreeNode.Balance.Even:
						
						// The node was even and is now one deeper on the right, so the growth
						// passes upward.
						myLonger = AvlTreeNode.Balance.Right;
						return true;
					
					case AvlTreeNode.Balance.Right:
						// The right side was already taller and has grown again. The right child's
						// lean chooses the rotation: the same direction needs a single rotation,
						// and the opposite direction needs a double one.
						switch(Right.myLonger) {
							case AvlTreeNode.Balance.Even:
								break;
							case AvlTreeNode.Balance.Left:
								replace(p, DoubleLeftRotation());
								break;
							case AvlTreeNode.Balance.Right:
								replace(p, SingleLeftRotation());
								break;
						}
						break;
				}
			} else if(n.Value < Value) {

				if(Left != null) {
					if(Left.InsertX(this, n) == false) {
						return false;
					}
				} else {
					myLeft = n;
				}

				switch(myLonger) {

					case AvlTreeNode.Balance.Right:
						myLonger = AvlTreeNode.Balance.Even;
						break;

					case AvlTreeNode.Balance.Even:
						myLonger = AvlTreeNode.Balance.Left;
						return true;

					case AvlTreeNode.Balance.Left:
						switch(Left.myLonger) {

							case AvlTreeNode.Balance.Even:
								break;

							case AvlTreeNode.Balance.Right:
								replace(p, DoubleRightRotation());
								break;

							case AvlTreeNode.Balance.Left:
								replace(p, SingleRightRotation());
								break;

						}
						break;
				}
			}

			// Reached after an absorbed growth, after a rotation, or for a duplicate value, which
			// neither branch links. In each case ancestors stop updating.
			return false;
		}
	}
}
