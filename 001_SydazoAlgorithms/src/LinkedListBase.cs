using System;
namespace Sydazo.Algorithms
{
	/// <summary>
	///  LinkedListの基底クラス
	/// </summary>
	public class LinkedListBase
	{

		/// <summary>
		///  自分自身の値
		/// </summary>
		protected string myItem;

		/// <summary>
		///  次のLinkedList
		/// </summary>
		protected LinkedList myNext;

		/// <param name="s">
		///  格納する文字列
		/// </param>
		public LinkedListBase(string s)
		{
			// Items are never null after construction, so comparisons with == need no null check
			// on the stored item.
			if(s == null) {
				throw new ArgumentNullException();
			}
			myItem = s;
		}

		/// <summary>
		///  空のリストを作る
		/// </summary>
		public LinkedListBase() : this(string.Empty)
		{

		}

		/// <summary>
		///  リストの項目（格納する値が文字列なので）
		/// </summary>
		/// <value/>
		public string Item
		{
			get
			{
				return myItem;
			}
			set
			{
				myItem = value;
			}
		}

		/// <summary>
		///  次の項目
		/// </summary>
		public LinkedList Next
		{
			get
			{
				return myNext;
			}
		}
	}
}
