using System;

namespace Sydazo.Algorithms
{
	/// <summary>
	///  二分木の頂点の基底クラス
	/// </summary>
	public abstract class BinaryTreeNodeBase
	{
		/// <summary>
		///  根の値にできない数
		/// </summary>
		public const int RootValue = Int32.MinValue;

		/// <summary>
		///  My value.
		/// </summary>
		protected int myValue;

		/// <summary>
		///  My right.
		/// </summary>
		protected BinaryTreeNodeBase myRight;

		/// <summary>
		///  My left.
		/// </summary>
		protected BinaryTreeNodeBase myLeft;

		/// <param name="val">
		///  この頂点の値
		/// </param>
		public BinaryTreeNodeBase(int val)
		{
			// The node value is fixed at construction; Value has no setter, so rotations that need
			// a node holding a different value build new nodes.
			myValue = val;
			myRight = null;
			myLeft = null;
		}

		/// <summary>
		///  木の高さ
		/// </summary>
		/// <value/>
		public virtual int Height
		{
			get
			{
				int rightHeight, leftHeight;

				leftHeight = 0;
				rightHeight = 0;

				// A leaf has height 1 and an absent child counts as 0, so a root with one leaf
				// child has height 2.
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
		///  右の子
		/// </summary>
		/// <value/>
		public virtual BinaryTreeNodeBase Right
		{
			get
			{
				return myRight;
			}
			set
			{
				myRight = value;
			}
		}

		/// <summary>
		///  左の子
		/// </summary>
		/// <value/>
		public virtual BinaryTreeNodeBase Left
		{
			get
			{
				return myLeft;
			}
			set
			{
				myLeft = value;
			}
		}

		/// <summary>
		///  値
		/// </summary>
		/// <value/>
		public int Value
		{
			get
			{
				return myValue;
			}
		}

		/// <summary>
		///  最右上の頂点
		/// </summary>
		public BinaryTreeNodeBase Most()
		{
			// The rightmost node of a search tree holds its largest value.
			if(Right == null) {
				return this;
			}
			return Right.Most();
		}

		/// <summary>
		///  最左上の頂点
		/// </summary>
		public virtual BinaryTreeNodeBase Least()
		{
			if(Left == null) {
				return this;
			}
			return Left.Least();
		}

		/// <summary>
		///  頂点の値を検索する
		/// </summary>
		/// <param name="n">
		///  探す値
		/// </param>
		public BinaryTreeNodeBase Search(int n)
		{
			// A node holding RootValue is the sentinel root: it holds no key, and the whole tree
			// hangs off its right child.
			if(Value == RootValue) {
				if(myRight != null) {
					return myRight.Search(n);
				} else {
					return null;
				}
			}

			if(n == Value) {
				return this;
			}
			if(n < Value) {
				if(Left != null) {
					return Left.Search(n);
				}
			} else {
				if(Right != null) {
					return Right.Search(n);
				}
			}
			return null;
		}

		public abstract void Insert(BinaryTreeNodeBase node);

		public abstract BinaryTreeNodeBase Delete();

		/// <summary>
		///  頂点の値を文字列化して返す（%03d）
		/// </summary>
		public override string ToString()
		{
			// D3 pads with zeros to at least three digits, so 7 prints as "007" and 1234 prints in
			// full.
			return String.Format("{0:D3}", Value);
		}
	}
}
