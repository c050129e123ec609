using System;
namespace Sydazo.Algorithms
{
	/// <summary>
	///  連結リスト
	/// </summary>
	public class LinkedList : LinkedListBase
	{
		/// <summary>
		///  空のリストを作る
		/// </summary>
		public LinkedList() : base(string.Empty)
		{

		}

		/// <summary>
		///  文字列が格納されたリストを作る
		/// </summary>
		/// <param name="s">
		///  リストが格納する文字列
		/// </param>
		public LinkedList(string s) : base(s)
		{

		}

		/// <summary>
		///  位置で検索する
		/// </summary>
		/// <param name="i">
		///  位置（先頭は1番）
		/// </param>
		public LinkedList Find(int i)
		{
			// Position 0 returns null, and position 1 is this node. The chain is followed one step
			// per unit beyond 1.
			if(i < 0) {
				throw new ArgumentOutOfRangeException();
			}
			if(i == 0) {
				return null;
			}
			if(i == 1) {
				return this;
			}
			// If the position goes past the last node, this throws instead of returning null.
			if(myNext == null) {
				throw new ArgumentOutOfRangeException("指定された位置にあるリストは存在しません");
			}
			return myNext.Find(i - 1);
		}

		/// <summary>
		///  トップのリストを返す
		/// </summary>
		public LinkedList Top()
		{
			// A node has no link to earlier nodes, so the node itself counts as the top.
			return this;
		}

		/// <summary>
		///  先頭から見て最も後ろにあるリストを返す
		/// </summary>
		public LinkedList Last()
		{
			if(myNext == null) {
				return this;
			}
			return myNext.Last();
		}

		/// <summary>
		///  文字列sを検索する
		/// </summary>
		/// <returns>
		///  文字列sが格納されたリスト
		/// </returns>
		/// <param name="s">
		///  検索文字列
		/// </param>
		public LinkedList Locate(string s)
		{
			if(s == null) {
				throw new ArgumentNullException();
			}

			if(s == myItem) {
				return this;
			}

			if(myNext != null) {
				return myNext.Locate(s);
			}
			return null;
		}

		/// <summary>
		///  文字列を挿入する
		/// </summary>
		/// <param name="s">
		///  挿入する文字列
		/// </param>
		public void Insert(string s)
		{
			Insert(new LinkedList(s));
		}

		/// <summary>
		///  リストを挿入する
		/// </summary>
		/// <param name="l">
		///  挿入するリスト
		/// </param>
		public void Insert(LinkedList l)
		{
			if(l == null) {
				throw new ArgumentNullException();
			}

			// The new node goes directly after this node, not at the end. The old successor
			// follows the inserted node.
			if(myNext == null) {
				myNext = l;
			} else {
				LinkedList oldNext = myNext;
				myNext = l;
				// Only l's own next link is overwritten, so any nodes that already followed l are
				// dropped.
				l.myNext = oldNext;
			}
		}

		/// <summary>
		///  文字列sを格納したリストを削除する
		/// </summary>
		/// <param name="s">
		///  削除する文字列s
		/// </param>
		public void Delete(string s)
		{
			// The head node is never compared, so this method can't remove it. Only the first
			// match after the head is removed.
			if(Next != null) {
				if(Next.Item == s) {
					Delete();
				} else {
					Next.Delete(s);
				}
			}
		}

		/// <summary>
		///  次のリストを削除する
		/// </summary>
		public void Delete()
		{
			// Deleting after the last node throws instead of doing nothing.
			if(myNext != null) {
				myNext = myNext.myNext;
			} else {
				throw new InvalidOperationException();
			}
		}
	}
}
